using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Live events and micro events, played from the start.</summary>
public class EventTests
{
	const string EventMenu = "UI Root/Camera/uiCommon/EventStartMenu/MenuRoot";
	const string MicroMenu = "UI Root/Camera/uiCommon/MicroEventStartMenu/MenuRoot";
	const string Rose = "(NPC) Ranger Rose";

	// Level 3 as a player reaches it: Settling In and A Proper Kitchen (QuestTests), Mustard Supply with the mustard they leave,
	// then two collections at the Ranger Station (130 XP in all).
	static string NewGameAtLevelThree(GameRun game)
	{
		game.Play(QuestTests.SettlingInAndAProperKitchen);
		game.Play("wait 10", "click " + Rose, "wait 3", "click Grid/Stock the Mustard/DoObjectiveButton", "wait 3", "click QuestCompletedMenu/MenuRoot/CloseButton",
			"tapon Ranger Station(Clone)", "wait 300", "tapon Ranger Station(Clone)", "wait 3");
		return game.SaveFile;
	}

	// A new game, then its saved level set as the save stores it (level + 213): level 4 needs 290 XP, too long to play.
	static string NewGameAtLevel(GameRun game, int level)
	{
		game.Play("wait 12");
		string save = game.SaveFile;
		File.WriteAllText(save, Regex.Replace(File.ReadAllText(save), "\"T Shirts\": \"\\d+\"", "\"T Shirts\": \"" + (level + 213) + "\""));
		return save;
	}

	static int[] Hard(string output) => Regex.Matches(output, @"HardCurrency/CurrencyAmount: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

	[Fact]
	public void LiveEventStartsPaysEachTierOnceAndShowsItsIntroOnce()
	{
		using var game = new GameRun();
		string save = NewGameAtLevelThree(game);

		string play = game.Play("wait 15", "screen",
			"click " + EventMenu + "/uiIntro/IntroPanel1/NextButton", "click " + EventMenu + "/uiIntro/IntroPanel2/StartEventButton",
			"screen", "click QuestMenu/MenuRoot/CloseButton", "click Event Location/Button", "wait 1",
			"click " + EventMenu + "/uiMain/Event Forward Button", "wait 1",
			"click " + EventMenu + "/uiMain/Event Forward Button", "wait 1",
			"click " + EventMenu + "/uiMain/Event Forward Button", "wait 1", "screen",
			"click " + EventMenu + "/uiMain/Event Store Button", "wait 2", "screen", "pause", "wait 1");
		Assert.Contains("[menu] EventStartMenu open", play);
		Assert.Contains("uiIntro/TitleText: Harvest Festival", play);
		Assert.Contains("(NPC) Festival Host", play);
		Assert.Contains("QuestMenu/MenuRoot/QuestName: Acorn Hunt", play);
		Assert.Contains("uiMain/Progress Value: 30 / 30", play);
		Assert.Contains("TopBar/Currencies/CurrencyTemplate/CurrencyAmount: 30", play);
		Assert.Contains("Scarecrow/Amount: + 1", play);
		string store = play.Substring(play.IndexOf("[menu] StoreMenuScript open"));   // the event store: the items bought with acorns
		Assert.Contains("StoreMenu/MenuRoot/EventCurrency/Amount: 30", store);
		Assert.Contains("StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate/NameText: Scarecrow", store);
		Assert.Contains("ItemTemplate/HasCost/CostText: 20", store);
		int[] hard = Hard(play);
		Assert.Equal(hard.First() - 3 * 2 + 5, hard.Last());   // three fast-forwards at 2, the gem tier (5) once
		string saved = File.ReadAllText(save);
		Assert.Contains("\"MainEventData_evt-harvest-festival_RewardsGiven\": \"tier-harvest-scarecrow,tier-harvest-gems\"", saved);

		string again = game.Play("wait 15", "screen");
		Assert.DoesNotContain("[menu] EventStartMenu open", again);
		Assert.Contains("TopBar/Currencies/CurrencyTemplate/CurrencyAmount: 30", again);
		Assert.Contains("(NPC) Festival Host", again);
	}

	[Fact]
	public void LiveEventEndsWhenItsEndDatePasses()
	{
		using var game = new GameRun();
		string save = NewGameAtLevelThree(game);
		// The device's clock has moved on to 100 s before the festival's end date.
		double lead = (new DateTime(2099, 12, 31, 23, 59, 59) - DateTime.Now).TotalSeconds - 100;
		File.WriteAllText(Path.Combine(game.DataDir, "clock.txt"), lead.ToString(CultureInfo.InvariantCulture));

		string[] screens = game.Play("wait 15", "click " + EventMenu + "/uiIntro/IntroPanel1/NextButton", "click " + EventMenu + "/uiIntro/IntroPanel2/StartEventButton",
			"wait 2", "click " + Rose, "wait 30", "click " + Rose, "wait 3", "click Task Gather Acorns/uiUnLocked/StartButton", "wait 3", "screen",
			"wait 100", "screen", "pause", "wait 1").Split("== scene");
		Assert.Contains("Task_Start -> Gather Acorns;Ranger Rose", screens[^3]);
		foreach (string shown in new[] { "(NPC) Festival Host", "CurrencyTemplate/CurrencyAmount: 0", "EventsActiveDisplay/Grid/Template/TimerBar", "NumAcceptedQuests: 3" })
		{
			Assert.Contains(shown, screens[^2]);
			Assert.DoesNotContain(shown, screens[^1]);   // the end date has passed: the host, the acorns, the timer and the event quest are gone
		}
		Assert.Contains("NumAcceptedQuests: 2", screens[^1]);	// Offer Food and a recurring quest stay
		string saved = File.ReadAllText(save);
		Assert.Contains("\"MainEventData_evt-harvest-festival_Initialized\": \"False\"", saved);
		Assert.DoesNotContain("tsk-acorn-gathering", saved);
		Assert.DoesNotContain("qst-acorn-hunt", saved);
	}

	[Fact]
	public void EventOutsideItsDatesDoesNotStart()
	{
		using var game = new GameRun();
		string play = game.Play("wait 15", "screen");   // level 1: the spring fair's level is met, its dates (in 2000) are not
		Assert.Contains("== scene ParkScene", play);
		Assert.DoesNotContain("EventStartMenu open", play);
		Assert.DoesNotContain("CurrencyTemplate/CurrencyAmount", play);
		Assert.DoesNotContain("MainEventData_evt-spring-fair_Initialized", File.ReadAllText(game.SaveFile));
	}

	[Fact]
	public void MicroEventSpawnsCreaturesPaysTapsAndResumesAfterARestart()
	{
		using var game = new GameRun();
		string save = NewGameAtLevel(game, 4);

		// The round starts and the game is closed before the first tap: it comes back whole.
		string play = game.Play("wait 70", "click " + EventMenu + "/CloseButton", "wait 2", "screen",
			"click " + MicroMenu + "/CloseButton", "wait 8");
		Assert.Contains("MicroEventStartMenu/MenuRoot/TitleText: Gophers!", play);
		Assert.Contains("\"MicroEventData_mev-gopher-swarm_remainingZombies\": \"5\"", File.ReadAllText(save));
		play = game.Play("wait 15", "tapon Swarmer(Clone)", "wait 5", "tapon Swarmer(Clone)", "wait 5");
		Assert.Contains("SPAWN MICRO SWARM !!! num=5", play);
		Assert.Equal(2, Regex.Matches(play, "small reward Given").Count);
		string saved = File.ReadAllText(save);
		Assert.Contains("\"MicroEventData_mev-gopher-swarm_active\": \"True\"", saved);
		Assert.Contains("\"MicroEventData_mev-gopher-swarm_remainingZombies\": \"3\"", saved);

		string again = game.Play("wait 15", "screen", "tapon Swarmer(Clone)", "wait 5", "tapon Swarmer(Clone)", "wait 5", "tapon Swarmer(Clone)", "wait 5", "screen");
		Assert.Contains("remain uncollected=3", again);
		Assert.Contains("WINNER", again);
		int[] hard = Hard(again);
		Assert.Equal(hard.First() + 2, hard.Last());   // the final reward
		Assert.Contains("\"MicroEventData_mev-gopher-swarm_active\": \"False\"", File.ReadAllText(save));
	}
}
