using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as `dotnet run --project Player` does, in its own process and data folder, and feeds it commands.</summary>
public sealed class GameRun : IDisposable
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>A fresh data folder (the first start is a new game with the first-time park tutorial), or, with
	/// pastTutorials, a copy of a new game whose save marks the park's tutorials done, for the jobs that come after them.</summary>
	public GameRun(bool pastTutorials = true)
	{
		if (!pastTutorials) return;
		lock (TemplateLock)
		{
			if (template == null)
			{
				var first = new GameRun(false);
				first.Play("wait 10");
				first.EditSave(save =>
				{
					save["Tutorial_initialParkComplete"] = "True";
					foreach (string step in new[] { "_Kitchen1", "_Kitchen2", "_Kitchen3", "_Kitchen4", "_Kitchen5", "_Kitchen6", "_Kitchen7", "_LandExpansion1",
						"_LandExpansion2", " Duck Shoot 1", " Duck Shoot 5", " Duck Shoot 7", " Duck Shoot 8", " Duck Shoot 9", " Duck Shoot 10" })
						save["tutorialComplete_Tutorial" + step] = "True";
				});
				template = first.DataDir;
			}
		}
		Copy(template, DataDir);
	}

	static void Copy(string folder, string to)
	{
		foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(to, Path.GetRelativePath(folder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
	}

	/// <summary>The folder the start runs from: the tests' build, or a developer's copy of it (ChangeViews).</summary>
	public string ProgramDir { get; private set; } = AppContext.BaseDirectory;

	/// <summary>From now on runs a copy of the build whose views have these lines changed, as a developer sets a view's fields.</summary>
	public void ChangeViews(params (string view, string line, string changed)[] changes)
	{
		ProgramDir = DataDir + "-build";
		Copy(AppContext.BaseDirectory, ProgramDir);
		foreach (var (view, line, changed) in changes)
		{
			string path = Path.Combine(ProgramDir, "Resources", view);
			File.WriteAllText(path, File.ReadAllText(path).Replace(line, changed));
		}
	}

	static readonly object TemplateLock = new object();
	static string template;

	/// <summary>Runs the start with these commands (one a line) and returns everything it printed.</summary>
	public string Play(params string[] commands) => Start("", commands);

	/// <summary>The same, with the start's arguments (e.g. --offline).</summary>
	public string Start(string arguments, params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(ProgramDir, "Player.dll") + " " + arguments)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = ProgramDir,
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

	public string SaveFile => Path.Combine(DataDir, "Save.sav");

	/// <summary>The game's save (Client's keys) as it is on disk.</summary>
	public JsonObject Save() => JsonNode.Parse(File.ReadAllText(SaveFile)).AsObject();

	/// <summary>Changes the save between two starts, as a hand edit would.</summary>
	public void EditSave(Action<JsonObject> edit)
	{
		JsonObject save = Save();
		edit(save);
		File.WriteAllText(SaveFile, save.ToJsonString());
	}

	public void Dispose()
	{
		if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
		if (ProgramDir != AppContext.BaseDirectory) Directory.Delete(ProgramDir, true);
	}
}
