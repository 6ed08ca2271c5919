using Xunit;

public class TouchTests
{
	// A screen tap on the ranger (right after the park loads, before she walks behind a building) reaches her through NGUI (ddCharacter.OnPress) and opens her welcome dialog; Skip ends it at once.
	[Fact]
	public void TappingTheRangerOpensHerDialogAndSkipEndsIt()
	{
		using var game = new GameRun();
		string[] screens = game.Play("wait 12", "tapon (NPC) Ranger Rose", "wait 1", "screen", "click SkipDialogButton", "wait 1", "screen")
			.Split("== scene ParkScene");
		Assert.Contains("[menu] CharacterDialogMenu open", screens[1]);
		Assert.Contains("SpeechBubbleText: Welcome to the park!", screens[1]);
		Assert.DoesNotContain("[menu] CharacterDialogMenu open", screens[2]);
		Assert.Contains("[menu] QuestMenu open", screens[2]);
	}
}
