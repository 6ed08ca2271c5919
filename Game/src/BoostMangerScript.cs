/*
 * Tracks how many of each duck-call boost the player holds, shows those counts and the running
 * timers on tk2d labels, and starts boosts when their UI buttons are pressed. Awake loads the
 * counts from Inventory for each entry in MiniGameManager.m.validBoosts and sets each button's
 * icon. Button_Down routes a button name to TurnOnBoost, which checks the count and applies the
 * effect through HuntController, DuckFX and ShotgunBulletMissManager. ConsumeBoost then lowers the
 * count and the Inventory quantity and saves. Update counts down the active timers and clears the
 * active flags when they run out, and other scripts reach the single instance through the static
 * m.
 */
using System;
using System.Linq;
using UnityEngine;

public class BoostMangerScript : MonoBehaviour
{
	#region duck calls
	//this was easier to add since I made all the code example off of this
	public static BoostMangerScript m;
	#endregion

	//I think i should call this main but a long time ago i chose manager and don't want ot go find each refference and change it currently 1/2017
    public int NumberOfChainLightningBoosts = 5;

    public int NumberOfIceShotBoosts = 5;

    public int NumberOfFreezeTimeBoosts = 5;

    public int NumberOfDuckExplosionBoosts = 5;

    public int NumberOfReloadBoosts = 5;

    public int NumberOf2xBoosts = 5;

    /// <summary>
    /// ChainLightningActiveTime, noReloadActiveTime and score2XActiveTime are the seconds that
    /// TurnOnBoost copies into the matching countdowns.
    /// </summary>
    private float ChainLightningActiveTime = 20;

	private float noReloadActiveTime = 20f;
	
	private float score2XActiveTime = 20f;
	
	private float IceShotActiveTime = 20f;

    private float lightningActiveTime = 20;

    public Transform posHome;
	public Transform posWepSel;

	public GameObject boostUi;

    public tk2dTextMesh ChainLightningNumberOfBoostText;
    public tk2dTextMesh IceShotNumberOfBoostText;
    public tk2dTextMesh FreezeTimeNumberOfBoostText;
    public tk2dTextMesh DuckExplosionNumberOfBoostText;

    public tk2dTextMesh Score2xNumberOfBoostText;
	public tk2dTextMesh NoReloadNumberOfBoostText;
	
	public tk2dTextMesh TextTimerChainLightning;
	public tk2dTextMesh TextTimerFreeze;
	public tk2dTextMesh TextTimerIceShot;
	public tk2dTextMesh TextTimer2xScore;
	public tk2dTextMesh TextTimerReload;
	
	
	
	
	/// <summary>
	/// Remaining seconds of each timed boost: above zero means Update is counting it down, and zero
	/// or less means idle.
	/// </summary>
	private float timerNoReload = 0;
	private float timerScore2x = 0;
    private float timerLightning = 0;
	
	/// <summary>
	/// The active flags are runtime state read by other scripts, so they are hidden from the
	/// inspector; Update clears them when their timers expire.
	/// </summary>
	[HideInInspector]
	public bool ChainLightningActive = false;

	[HideInInspector]
	public bool IceShotActive = false;

	[HideInInspector]
	public bool NoReloadActive = false;
	
	[HideInInspector]
	public bool Score2xActive = false;
	
    void Awake()
    {
        m = this; //kept getting refference error in area 3 with huntcontroller run in area two, not sure what is going on so I am changing this to a singlton

        timerLightning = 0f;
        timerNoReload = 0;
        timerScore2x = 0;

        // The labels start at zero and are hidden at the end of Awake, so they appear only while a
        // boost timer runs.
        TextTimerChainLightning.text = "0";
        TextTimerFreeze.text = "0";
        TextTimerIceShot.text = "0";
        TextTimer2xScore.text = "0";
        TextTimerReload.text = "0";

        //update the quantity of boosts own by checking the Inventory
        var boostContainer = OBMELIA_Class_Extenders.FindRecursive(this.transform.parent, "BoostUi");//v.4 (need to find UI deeper than direct child
        foreach(ViewableItem vi in MiniGameManager.m.validBoosts) {

           // The "Duck Call Type" string must exactly match a DuckBoostFXType name, or Enum.Parse
           // throws and the rest of Awake is skipped.
           SetNumberOfBoosts(vi["Duck Call Type"], Inventory.GetItemQuantity(vi.ID));
           // Each slot is found by its type name, then its "Call" child sprite gets the icon named
           // in the item data.
           var calltype = boostContainer.FindRecursive(vi["Duck Call Type"]);//v.3
           var call = calltype.FindRecursive("Call");//v4
           var t = call.GetComponent<tk2dSprite>();//v4
           t.SetSprite(vi["Icon"]);
        }

        TextTimerFreeze.gameObject.SetActive(false);
        TextTimerChainLightning.gameObject.SetActive(false);
        TextTimerIceShot.gameObject.SetActive(false);
        TextTimer2xScore.gameObject.SetActive(false);
        TextTimerReload.gameObject.SetActive(false);
    }
	
    void Update()
    {
		// The freeze countdown lives on HuntController; this block only shows it, decrements it
		// and hides the label when it ends.
		if (HuntController.m.freezeTimer > 0)
        {
            TextTimerFreeze.gameObject.SetActive(true);
            TextTimerFreeze.text = HuntController.m.freezeTimer.ToString("F1");
            TextTimerFreeze.Commit();
            HuntController.m.freezeTimer -= Time.deltaTime;
            // Example: with 0.05 s left and a 0.1 s frame the value becomes -0.05, so the label
            // hides on this frame.
            if (HuntController.m.freezeTimer <= 0)
            {
                TextTimerFreeze.gameObject.SetActive(false);
            }
        }

		// Each timer follows the same pattern: show the label, print one decimal, subtract the
		// frame time, and at zero or below clear the active flag and hide the label.
		if (timerScore2x > 0) {
			TextTimer2xScore.gameObject.SetActive(true);
			TextTimer2xScore.text = timerScore2x.ToString("F1");
			timerScore2x -= Time.deltaTime;
			if (timerScore2x <= 0) {
				Score2xActive = false;//used by hunt.computeStreak
				TextTimer2xScore.gameObject.SetActive(false);
			}
		}
		
        if (timerNoReload > 0) {
            TextTimerReload.gameObject.SetActive(true);
			TextTimerReload.text = timerNoReload.ToString("F1");
            TextTimerReload.Commit();
			timerNoReload -= Time.deltaTime;
			
			if (timerNoReload <= 0) {
				NoReloadActive = false;
				// HuntController keeps its own copy of the flag, so it is cleared here as well.
				HuntController.m.NoReloadBoostOn = NoReloadActive;
                TextTimerReload.gameObject.SetActive(false);
            }
		}
       
        if (timerLightning > 0)
        {
            TextTimerChainLightning.gameObject.SetActive(true);
            TextTimerChainLightning.text = timerLightning.ToString("F1");
            TextTimerChainLightning.Commit();
            timerLightning -= Time.deltaTime;
            if (timerLightning <= 0)
            {
                ChainLightningActive = false;
                // Chain lightning also has a visual effect, which is switched off together with
                // the flag.
                DuckFX.m.TurnOffFX(DuckBoostFXType.ChainLightning);
                TextTimerChainLightning.gameObject.SetActive(false);
            }
        }

		// Debug keys A, S, D, F and G each add one boost of a type, and the count is capped at 10.
		// Because of the else-if chain, only one key is handled per frame.
		if (Input.GetKeyDown(KeyCode.A))
        {
            NumberOfDuckExplosionBoosts++;
            DuckExplosionNumberOfBoostText.text = NumberOfDuckExplosionBoosts.ToString();
            NumberOfDuckExplosionBoosts = Mathf.Clamp(NumberOfDuckExplosionBoosts, 0, 10);
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            NumberOfFreezeTimeBoosts++;
            FreezeTimeNumberOfBoostText.text = NumberOfFreezeTimeBoosts.ToString();
            NumberOfFreezeTimeBoosts = Mathf.Clamp(NumberOfFreezeTimeBoosts, 0, 10);
        }

        else if (Input.GetKeyDown(KeyCode.D))
        {
            NumberOfChainLightningBoosts++;
            ChainLightningNumberOfBoostText.text = NumberOfChainLightningBoosts.ToString();
            NumberOfChainLightningBoosts = Mathf.Clamp(NumberOfChainLightningBoosts, 0, 10);
        }

        else if (Input.GetKeyDown(KeyCode.F))
        {
            NumberOf2xBoosts++;//double score
			Score2xNumberOfBoostText.text = NumberOf2xBoosts.ToString();
            NumberOf2xBoosts = Mathf.Clamp(NumberOf2xBoosts, 0, 10);
        }
		else if (Input.GetKeyDown(KeyCode.G))
        {
            NumberOfReloadBoosts++;
			NoReloadNumberOfBoostText.text = NumberOfReloadBoosts.ToString();
            NumberOfReloadBoosts = Mathf.Clamp(NumberOfReloadBoosts, 0, 10);
        }

	}

    /// <summary>
    /// Adds one through GetBoostCount and SetNumberOfBoosts, so the label updates too; Fire and Max
    /// change nothing because they have no count.
    /// </summary>
    public void AddBoost(DuckBoostFXType TypeToAddTo)
    {
        SetNumberOfBoosts(TypeToAddTo, GetBoostCount(TypeToAddTo) + 1);
    }

	/// <summary>
	/// The local count drops by one but never below zero. The method then finds the validBoosts
	/// entry whose "Duck Call Type" equals the enum name, lowers its Inventory quantity by one,
	/// reports the use to QuestManager and saves. If no entry matches, only the local count changes
	/// and an error is logged.
	/// </summary>
	public void ConsumeBoost(DuckBoostFXType boostType){
		SetNumberOfBoosts(boostType, Mathf.Max(0, GetBoostCount(boostType) - 1));

		var boostItem = MiniGameManager.m.validBoosts.FirstOrDefault(entry => entry["Duck Call Type"] == boostType.ToString());
		if (boostItem != null)
		{
			Inventory.IncrementItemQuantity(boostItem.ID, -1);
			QuestManager.OnUsedDuckCall(boostItem);
			MainControlScript.Save();
		}else{
			Debug.LogError(string.Format("Could not find valid boost data for type {0}", boostType));
		}
	}

	/// <summary>
	/// Fire, Max and any value without a case return 0.
	/// </summary>
	public int GetBoostCount(DuckBoostFXType Type)
    {
        switch (Type) {
			case DuckBoostFXType.Explosion:return NumberOfDuckExplosionBoosts;
			case DuckBoostFXType.ChainLightning:return NumberOfChainLightningBoosts;
			case DuckBoostFXType.Fire:break;
			case DuckBoostFXType.IceShot:return NumberOfIceShotBoosts;
			case DuckBoostFXType.FreezeTime: return NumberOfFreezeTimeBoosts;
			case DuckBoostFXType.ScoreX2: return NumberOf2xBoosts;
			case DuckBoostFXType.NoReload: return NumberOfReloadBoosts;
			case DuckBoostFXType.Max: break;
        }
        return 0;
    }

    /// <summary>
    /// Parsing is case-sensitive and an unknown name throws ArgumentException; the parsed type is
    /// returned so callers can reuse it.
    /// </summary>
    public DuckBoostFXType SetNumberOfBoosts(string boostType, int amount)
    {
        var type = (DuckBoostFXType)Enum.Parse(typeof(DuckBoostFXType), boostType);
        SetNumberOfBoosts(type, amount);
        return type;
    }

    /// <summary>
    /// Writes each count field together with its label so the two stay in step; Fire and Max are
    /// ignored.
    /// </summary>
    public void SetNumberOfBoosts(DuckBoostFXType fxBoostType, int amount)
    {
        switch (fxBoostType)
        {
			case DuckBoostFXType.Explosion:
				NumberOfDuckExplosionBoosts = amount;
				DuckExplosionNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.ChainLightning:
				NumberOfChainLightningBoosts = amount;
				ChainLightningNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.Fire:
				break;
			case DuckBoostFXType.IceShot:
				NumberOfIceShotBoosts = amount;
				IceShotNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.FreezeTime:
				NumberOfFreezeTimeBoosts = amount;
				FreezeTimeNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.ScoreX2:
				NumberOf2xBoosts = amount;
				Score2xNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.NoReload:
				NumberOfReloadBoosts = amount;
				NoReloadNumberOfBoostText.text = amount.ToString();
				break;
			case DuckBoostFXType.Max:
				break;
		}
    }


	//should probably do this is in huntcontroller becuase one thay here affects bose that you have in your inventory and wont be set to 5 if you closethe huntif the users balance is snow witing, also hunt should manage whe the buff expire
	private void TurnOnBoost(DuckBoostFXType OneToTurnOn) {

        //so player doesn't have boosts set to 0 when they cancel game
        if (HuntController.m.state != HuntController.HuntState.play)
        {
            return;
        }

		// success decides whether a boost is consumed and which sound plays; sfxIndex picks a duck
		// call clip per type, with -1 meaning none.
		var success = false;
		int sfxIndex = -1;
		// With the cheat flag on, the count checks below pass even at zero.
		var freeBoosts = (CheatsUI.m != null && CheatsUI.m.miniGameFreeBoosts); //cheat to test boosts
        switch (OneToTurnOn)
		{
			case DuckBoostFXType.NoReload:
				if (NumberOfReloadBoosts > 0 || freeBoosts)
				{
					success = true;
					sfxIndex = 0;
					HuntController.m.duckBoostCall(OneToTurnOn);
					
					TextTimerReload.gameObject.SetActive(true);
					NoReloadActive = true;
					HuntController.m.NoReloadBoostOn = NoReloadActive;
					// Sets a 20 second countdown that Update runs down; pressing again while the
					// boost is active restarts it from full.
					timerNoReload = noReloadActiveTime;
					Debug.LogWarning("timerNoReload =" + timerNoReload);
				}
				break;
			case DuckBoostFXType.ScoreX2:
				if (NumberOf2xBoosts > 0 || freeBoosts)
				{
					success = true;
					sfxIndex = 1;
					HuntController.m.duckBoostCall(OneToTurnOn);
					
					TextTimer2xScore.gameObject.SetActive(true);
					Score2xActive = true;
					timerScore2x = score2XActiveTime;
					Debug.LogWarning("timerScore2x =" + timerScore2x);
				}
				break;
			// Fire leaves success false, so the fail sound plays and nothing is consumed.
			case DuckBoostFXType.Fire:
				Debug.LogError("fire is a kill streak not a boost don't call this");
				break;
			case DuckBoostFXType.ChainLightning:
				if (NumberOfChainLightningBoosts > 0 || freeBoosts)
				{
					success = true;
					sfxIndex = 2;
					HuntController.m.duckBoostCall(OneToTurnOn);
					TextTimerChainLightning.gameObject.SetActive(true);
					ChainLightningActive = true;
					timerLightning = ChainLightningActiveTime;
					Debug.LogWarning("lightning timer =" + timerLightning);
					DuckFX.m.TurnOnFX(DuckBoostFXType.ChainLightning);
					OBMELIA_Class_Extenders.SetActive(TextTimerChainLightning, true);
				}
				break;
			case DuckBoostFXType.FreezeTime:
				if (NumberOfFreezeTimeBoosts > 0 || freeBoosts)
				{
					success = true;
					sfxIndex = 3;
					HuntController.m.duckBoostCall(OneToTurnOn);
					// FreezeTime keeps no timer here; its label follows
					// HuntController.m.freezeTimer in Update.
					TextTimerFreeze.gameObject.SetActive(true);
					Debug.LogWarning("timerScore2x =" + timerScore2x);
					HuntController.m.testfreezeTime();
					ShotgunBulletMissManager.m.RestoreLifeX();
				}
				break;
			case DuckBoostFXType.Explosion:
				if (NumberOfDuckExplosionBoosts > 0 || freeBoosts)
				{
					success = true;
					sfxIndex = 4;
					HuntController.m.duckBoostCall(OneToTurnOn);
					// Explosion hits all ducks in view and calls RestoreLifeX twice, against once
					// for FreezeTime.
					DuckFX.m.AllDucksInView(DuckBoostFXType.Explosion);
					ShotgunBulletMissManager.m.RestoreLifeX();
					ShotgunBulletMissManager.m.RestoreLifeX();
				}
				break;



			// Like Fire, IceShot leaves success false, so the fail sound plays and nothing is
			// consumed.
			case DuckBoostFXType.IceShot:
				break;
        }

		if (success) {
			// The boost is consumed only after its effect has started, so a failed press costs
			// nothing.
			ConsumeBoost(OneToTurnOn);
			
			if (sfxIndex >= 0 && AUDIO.m.duckCalls.Length > 0) {
				// The modulo wraps the index onto the clips present: with three clips, Explosion's
				// index 4 plays clip 1. With no clips, the ok sound plays instead.
				var modIndex = sfxIndex % AUDIO.m.duckCalls.Length;
				AUDIO.m.playMenuSound(AUDIO.m.duckCalls[modIndex], 0.8f);
			}else{
				AUDIO.m.playMenuSound(AUDIO.m.sfx_ok, 0.6f);
			}
		}else{
			AUDIO.m.playMenuSound(AUDIO.m.sfx_fail, 0.6f);
		}
    }



	public void Button_Down(string button_name) {
		// Presses during weapon selection are ignored; other non-play states are rejected later in
		// TurnOnBoost.
		if (HuntController.m.state == HuntController.HuntState.weaponSelect) {
			return;
		}
		
		// Button names must match the enum names exactly; any other name is only logged.
		switch(button_name){
			case "ChainLightning":			TurnOnBoost(DuckBoostFXType.ChainLightning);break;
			case "Explosion":				TurnOnBoost(DuckBoostFXType.Explosion);break;
			case "FreezeTime":				TurnOnBoost(DuckBoostFXType.FreezeTime);break;
			case "IceShot":					TurnOnBoost(DuckBoostFXType.IceShot);break;
			case "NoReload":				TurnOnBoost(DuckBoostFXType.NoReload);break;
			case "ScoreX2":					TurnOnBoost(DuckBoostFXType.ScoreX2);break;
			default:Debug.LogWarning("unhandled boost button pressed ="+button_name);break;
		}
	}
}
