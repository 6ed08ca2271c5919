using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;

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

	/// <summary>A finished building in the save, as the store would leave it once built; it takes its timers from the first one.</summary>
	public void AddFinishedBuilding(string toolId, string uniqueId, int x, int y) => EditSave(save =>
	{
		JsonObject decorations = JsonNode.Parse((string)save["decorations"]).AsObject(), concessions = JsonNode.Parse((string)save["concessions"]).AsObject();
		decorations["DecorationList"].AsArray().Add(new JsonObject { ["toolId"] = toolId, ["uniqueId"] = uniqueId, ["x"] = x.ToString(), ["y"] = y.ToString(), ["rot"] = 0, ["modelIndex"] = 0 });
		JsonObject first = concessions["ConcessionDataList"][0].AsObject();
		concessions["ConcessionDataList"].AsArray().Add(new JsonObject { ["uniqueId"] = uniqueId, ["toolId"] = toolId, ["lastCollectTime"] = (string)first["lastCollectTime"],
			["constructionFinishTime"] = (string)first["constructionFinishTime"], ["level"] = 1, ["underConstruction"] = false });
		save["decorations"] = decorations.ToJsonString();
		save["concessions"] = concessions.ToJsonString();
		save["Quantity_" + toolId] = "1";
	});

	public void Dispose()
	{
		if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
	}
}
