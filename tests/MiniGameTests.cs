using Xunit;

public class MiniGameTests
{
	[Fact]
	public void TheDuckPondLoadsTheShootingRoundAndItsCooldownLocksPlay()
	{
		using var game = new GameRun();
		string first = game.Play("wait 30", "tapon Duck Pond(Clone)", "screen",
			"click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "screen", "click StartHunt", "wait 5", "screen");
		Assert.Contains("LoadMiniGameMenu/MenuRoot/TitleText: Duck Shoot", first);
		Assert.Contains("Load level 'SpinWheel'", first);
		Assert.Contains("Weapon Card(Clone)/Name: Pump Shotgun", first);
		Assert.Contains("ChangeState from weaponSelect to play", first);
		Assert.Contains("HuntController/Hunting UI/TimeLeftLabel: 1m", first);

		// The round set the cooldown: the building's menu is locked and Play does not start the game.
		string second = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 5", "screen");
		Assert.Contains("uiLocked/Desc: The spin game will be ready in...", second);
		Assert.DoesNotContain("Load level 'SpinWheel'", second);
		Assert.Contains("== scene ParkScene", second);
	}
}
