using Xunit;

public class BootTests
{
	// A new game opens on the first-time park tutorial (which hides the top bar until its first task is done); once the save
	// marks it done, the next start comes back from the save to the park's top bar with the new game's level and currencies.
	[Fact]
	public void BootsFromTheSplashToTheParkAndComesBackFromTheSave()
	{
		using var game = new GameRun(false);
		string first = game.Play("wait 30", "screen");
		Assert.Contains("Starting a new game", first);
		Assert.Contains("== scene ParkScene", first);
		Assert.Contains("Tutorial_Initial1/TextBox/Bubble/Label: Tap the ranger to continue.", first);

		game.EditSave(save => save["Tutorial_initialParkComplete"] = "True");
		string second = game.Play("wait 30", "screen");
		Assert.DoesNotContain("Starting a new game", second);
		Assert.DoesNotContain("Tutorial_Initial1", second);
		Assert.Contains("TopBar/Level/LevelLabel: 1", second);
		Assert.Contains("TopBar/Currencies/SoftCurrency/CurrencyAmount: 500", second);
		Assert.Contains("TopBar/Currencies/HardCurrency/CurrencyAmount: 10", second);
	}

	[Fact]
	public void WithTheTimeServerDownTheBootWaitsForRetry()
	{
		using var game = new GameRun();
		string output = game.Start("--offline", "wait 15", "screen", "server start", "click RetryButton", "wait 40", "screen");
		int retry = output.IndexOf("Could not connect to server. / Please check your internet connection.");
		Assert.True(retry >= 0, output);
		Assert.Contains("== scene ParkScene", output.Substring(retry));
	}
}
