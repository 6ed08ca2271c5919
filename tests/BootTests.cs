using Xunit;

public class BootTests
{
	[Fact]
	public void BootsFromTheSplashToTheParkAndComesBackFromTheSave()
	{
		using var game = new GameRun();
		string first = game.Play("wait 30", "screen");
		Assert.Contains("Starting a new game", first);
		Assert.Contains("== scene ParkScene", first);
		Assert.Contains("TopBar/Level/LevelLabel: 1", first);
		Assert.Contains("TopBar/Currencies/SoftCurrency/CurrencyAmount: 500", first);

		string second = game.Play("wait 30", "screen");
		Assert.DoesNotContain("Starting a new game", second);
		Assert.Contains("TopBar/Currencies/SoftCurrency/CurrencyAmount: 500", second);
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
