using System;
using System.Diagnostics;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as `dotnet run --project Player` does, in its own process and data folder, and feeds it commands.</summary>
public sealed class GameRun : IDisposable
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>Runs the start with these commands (one a line) and returns everything it printed.</summary>
	public string Play(params string[] commands) => Start("", commands);

	/// <summary>The same, with the start's arguments (e.g. --offline).</summary>
	public string Start(string arguments, params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " " + arguments)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["PLAYER_DATA_DIR"] = DataDir;
		using Process player = Process.Start(start);
		var error = player.StandardError.ReadToEndAsync();
		foreach (string command in commands) player.StandardInput.WriteLine(command);
		player.StandardInput.WriteLine("quit");
		player.StandardInput.Close();
		string output = player.StandardOutput.ReadToEnd();
		player.WaitForExit();
		return output + error.Result;
	}

	public void Dispose()
	{
		if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
	}
}
