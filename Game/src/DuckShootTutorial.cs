/*
 * Runs the duck-shoot tutorial steps on top of the hunt scene. Awake hands off to SetupTutorials,
 * which waits for HuntController.m.ready and then starts the coroutines for steps 1, 5, 7, 8, 9
 * and 10 side by side. Each step looks up its Tutorial by name and waits for a hunt or button
 * event before showing the step. Most steps then pin an arrow and a dimmer onto a hunt UI element
 * with FollowTransform. Steps 8 and 10 share resultsCollect: step 8 hides the results button and
 * stores it, and step 10 shows it again when it activates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using RG;
using RG.CS;
using System;
using RGCrypt;
using System.Linq;

public class DuckShootTutorial : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake only after MainControlScript.Instance exists, so it stays unset when Awake
	/// bails out to scene loading.
	/// </summary>
	public static DuckShootTutorial Ref;
	Transform huntingRoot;
		
	void Awake()
	{
		// Without MainControlScript the object deactivates itself, loads another scene and returns
		// before Ref, huntingRoot or any coroutine is set up.
		if (MainControlScript.Instance == null)
		{
			gameObject.SetActive(false);
			Application.LoadLevel("0LoadFirst");
			return;
		}

		Ref = this;
		
		GameUtil.SetChildrenActive(transform, true);

		// All hunt UI lookups below search under this root with FindRecursive.
		huntingRoot = HuntController.m.transform.root;

		StartCoroutine(SetupTutorials());
	}
	
	IEnumerator SetupTutorials()
	{
		if (Tutorial.printDetails)
			Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] Begin", Time.realtimeSinceStartup));
		GameUtil.SetChildrenActive(transform, false);
		
		// When a cheat or the global flag skips the tutorials, the children stay inactive and no
		// step coroutine starts.
		if (CheatsUI.m)
			if (CheatsUI.m.skipDuckShootTutorials || Tutorial.skipTutorials)
				yield break;
		
		// wait for hunt controller to finish setup
		while (!HuntController.m.ready)
			yield return 0;
		
		GameUtil.SetChildrenActive(transform, true);
		
		// These run concurrently, and each one polls for its own trigger, so their start order
		// does not sequence them.
		StartCoroutine(Tutorial1());
		StartCoroutine(Tutorial5());
		StartCoroutine(Tutorial7());
		StartCoroutine(Tutorial8());
		StartCoroutine(Tutorial9());
		StartCoroutine(Tutorial10());

		yield break;
	}
	
	IEnumerator Tutorial1()
	{
		// If no tutorial comes back, the step ends without changing the scene.
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 1");
		if (!tut)
			yield break;
		
		tut.SetActive(true);
		// Disable leaderboards
		huntingRoot.FindRecursive("SelectWeapon").FindRecursive("Leaderboards").SetActive(false);
		huntingRoot.FindRecursive("ResultsScreen").FindRecursive("Leaderboards").SetActive(false);
		
		// The lambda sets this captured flag and the loop below polls it once per frame. The
		// handler is removed afterwards so that later StartHunt clicks do not reach a finished
		// step.
		bool gotCallback = false;
		ReportButton StartHunt = huntingRoot.FindRecursive("StartHunt").GetComponent<ReportButton>();
		Action<ReportButton> OnClickCallback = (rb) => {
			gotCallback = true;
		};
		StartHunt.OnClickCallback += OnClickCallback;

		// A zero offset in Self space keeps the arrow and the dimmer on the StartHunt button while
		// it moves.
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = StartHunt.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = StartHunt.transform;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
		
		while(!gotCallback)
			yield return 0;
		
		StartHunt.OnClickCallback -= OnClickCallback;
		
		tut.CompleteAndDestroy();
	}
	
	IEnumerator Tutorial2()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 2");
		if (!tut)
			yield break;
		
		tut.SetActive(false);
	}
	
	IEnumerator Tutorial3()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 3");
		if (!tut)
			yield break;
		
		tut.SetActive(false);
	}
	
	IEnumerator Tutorial4()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 4");
		if (!tut)
			yield break;
		
		tut.SetActive(false);
	}
	
	IEnumerator Tutorial5()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 5");
		if (!tut)
			yield break;
		
		// Stays hidden until the first missed shot or escaped duck. The bool argument of the event
		// is ignored.
		tut.SetActive(false);

		// wait for player to miss shot or jump away
		bool gotCallback = false;
		System.Action<bool> OnShotMissOrDuckLeftLevel = (escaped) =>
		{
			gotCallback = true;
		};
		HuntController.m.OnShotMissOrDuckLeftLevel += OnShotMissOrDuckLeftLevel;
		while(!gotCallback)
			yield return 0;
		HuntController.m.OnShotMissOrDuckLeftLevel -= OnShotMissOrDuckLeftLevel;
		
		// After the trigger, the step points at Bird1. Nothing in this coroutine completes it.
		Transform ui = huntingRoot.FindRecursive("Bird1");
		tut.SetActive(true);
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	IEnumerator Tutorial6()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 6");
		if (!tut)
			yield break;
		
		tut.SetActive(false);
	}
	
	IEnumerator Tutorial7()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 7");
		if (!tut)
			yield break;

		// The boost button is found by the enum name, so the object in the hierarchy must be named
		// after DuckBoostFXType.Explosion.
		Transform ui = huntingRoot.FindRecursive(DuckBoostFXType.Explosion.ToString());
		ReportButton btn = ui.GetComponent<ReportButton>();
		System.Action<ReportButton> useBoost = (rb) => {
			// The coroutine this function is called from is likely orphaned after the DestroyAfterDisable is called
			// so don't put any code after this
			BoostMangerScript.m.Button_Down(ui.name);
			tut.CompleteAndDestroy();
		};

		// The setup is deferred until the tutorial activates. At that point it adds the Explosion
		// boost, hooks the button, and adds one inventory item of the validBoosts entry whose Duck
		// Call Type is Explosion, or logs an error if there is none.
		tut.OnActivated = (tutt) =>
		{
			BoostMangerScript.m.AddBoost(DuckBoostFXType.Explosion);
			btn.OnClickCallback += useBoost;
			
			Transform arrow = tut.FindRecursive("Arrow Pointing");
			FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0.0f, 0.0f, 0.0f);

			Transform dimmer = tut.FindRecursive("Dimmer");
			follow = dimmer.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0.0f, 0.0f, 0.0f);

			ViewableItem tmpdata = MiniGameManager.m.validBoosts.FirstOrDefault(entry => entry["Duck Call Type"] == "Explosion");
			if (tmpdata != null)
			    Inventory.IncrementItemQuantity(tmpdata.ID, 1);
			else
				Debug.LogError("Could not find boost data for Duck Call Type Explosion");
		};

		// Unhooks the click handler so that later boost presses no longer complete this tutorial.
		tut.OnCompleted = (tutt) =>
		{
			btn.OnClickCallback -= useBoost;
		};
	}
	
	IEnumerator Tutorial8()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 8");
		if (!tut)
			yield break;
		
		tut.SetActive(false);

		// wait for player to get allocated score
		bool gotCallback = false;
		System.Action OnChangeStateToResults = () =>
		{
            gotCallback = true;
            // The rating is the score over three times the threshold. For example, with a
            // threshold of 100, a score of 200 gives 0.67 and the step completes. A score of 90
            // gives 0.3, so the tutorial is shown and the score is raised to 100.
            float ratingAmount = (float)HuntController.m.duckHuntScore / (MiniGameManager.m.scorePrizeThreshold * 3.0f);
            if (ratingAmount < 0.33f) //if score will result in 1 star or zero stars, set allocated score to 1 star from slot machine
            {
                tut.SetActive(true);
                HuntController.m.duckHuntScore = MiniGameManager.m.scorePrizeThreshold;
            }
            else
				tut.CompleteAndDestroy();
		};
		HuntController.m.OnChangeStateToResults += OnChangeStateToResults;
		while(!gotCallback)
			yield return 0;
		HuntController.m.OnChangeStateToResults -= OnChangeStateToResults;
		
		// Hides the collect button while step 8 is up and keeps it for Tutorial10. The loop then
		// waits until Unity's destroyed-object check makes tut null.
		resultsCollect = huntingRoot.FindRecursive("Results Button").gameObject;
		resultsCollect.SetActive(false);
		while(tut != null)
			yield return 0;
	}
	/// <summary>
	/// Set by Tutorial8 and read by Tutorial10's OnActivated, so Tutorial10 relies on Tutorial8
	/// having reached this point first.
	/// </summary>
	GameObject resultsCollect;

	IEnumerator Tutorial9()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 9");
		if (!tut)
			yield break;
		
		tut.SetActive(false);

		// Declared as null first so the lambda can refer to itself when it unsubscribes.
		Func<int, bool, SerializableSortedStrings, SerializableSortedStrings> OnRevealRewardOverrideItem = null;
		OnRevealRewardOverrideItem = (crateID, grantIt, currentReward) =>
		{
	     SerializableSortedStrings ret = currentReward;
			
            // Only crate 0 gets the fixed specific-item reward, and the other crates keep
            // currentReward. The override stays subscribed until a call with grantIt true removes
            // it.
            if (crateID == 0)
 			{
                 ret = new SerializableSortedStrings(new string[] {
                     "Amount", "1:1",
                     "Reward Type", "Specific Item",
                     "Item", "666c5f44-2b4a-4162-84c1-76e94960fa60"
                 });
            }

            if (grantIt)
                HuntController.m.OnRevealRewardOverrideItem -= OnRevealRewardOverrideItem;

             return ret;
			
		};
		HuntController.m.OnRevealRewardOverrideItem += OnRevealRewardOverrideItem;

		// Shows the tutorial only to wait for tutorialActive, then hides it for 4.5 seconds while
		// the crate box moves in, then shows it again.
		tut.SetActive(true);
		
		//wait for tutorial to activate
		while(!tut.tutorialActive)
			yield return 0;
		
		tut.SetActive(false);
		
		//Delay to allow duck call box to glide into the frame
		yield return new WaitForSeconds(4.5f);
		
		tut.SetActive(true);
		
		Transform ui = HuntController.m.FindRecursive("prizeCrate1");
		
		ReportButton btn = ui.GetComponent<ReportButton>();

		// Plain assignment replaces every handler already on prizeCrate1's OnClickCallback. The
		// null check covers clicks after the tutorial is already destroyed.
		btn.OnClickCallback = (rb) => {
			// The coroutine this function is called from is likely orphaned after the DestroyAfterDisable is called
			// so don't put any code after this
			if (tut != null)
				tut.CompleteAndDestroy();
		};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		follow = dimmer.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = ui;
		follow.offsetSpace = Space.Self;
		follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	IEnumerator Tutorial10()
	{
		Tutorial tut = Tutorial.Get("Tutorial Duck Shoot 10");
		if (!tut)
			yield break;
		
		// Only hooks activation. It shows the results button that Tutorial8 hid and points the
		// arrow and dimmer at it.
		tut.OnActivated = (tutt) =>
		{
			Transform ui = resultsCollect.transform;
			resultsCollect.SetActive(true);

			Transform arrow = tut.FindRecursive("Arrow Pointing");
			FollowTransform follow = arrow.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
			
			Transform dimmer = tut.FindRecursive("Dimmer");
			follow = dimmer.gameObject.AddComponent<FollowTransform>();
			follow.toFollow = ui;
			follow.offsetSpace = Space.Self;
			follow.offset = new Vector3(0.0f, 0.0f, 0.0f);
		};
	}
}
