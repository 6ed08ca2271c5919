/*
 * Tracks one timed event described by a ViewableItem: its dates, its linked character, its reward
 * group and the per-event values saved under a key prefix. The constructor loads the saved values
 * and subscribes to the level-up and event-currency callbacks. OnMainControlScriptInitialized must
 * run afterwards to resolve the currency, the prerequisites and the level flag, because
 * canActivate returns false while prerequisitesRemaining is null. While the event is active,
 * currency gains add up in savedData and unlock reward items as their thresholds are reached.
 * SaveData writes the values back under the same prefix, and RemoveCallbacks undoes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable()]
public class EventData
{
	public const string saveDataKeyPrefixConst = "MainEventData_";
	public bool active;
	public bool cheatedSetActive;
	public DateTime startDate;
	public DateTime endDate;
	public Transform topBarUI;
	public ViewableItem data;
	public ViewableItem characterData;
	public CurrencyDesc currencyData;
	public EventMapLocation mapLocation;
	public SharedEventsActiveDisplayData iconAndCountDownUI;

	//System Vars
	private DateTime nextPrereqUpdateTime;

	public EventData(ViewableItem Data)
	{
		active = false;
		cheatedSetActive = false;
		data = Data;
		characterData = GenericEditor.GetItem(data["Character"]);
		savedData = new SerializableSortedStrings();
		// Pulls in earlier saved entries using the same prefix that SaveData writes with, so
		// values persist per event ID.
		savedData.MergeSubset(saveDataKeyPrefix, Client.Ref);

		// If parsing fails, the error is logged and TryParse leaves the date at DateTime.MinValue,
		// so construction still completes.
		if(!DateTime.TryParse(Data["Start Date"], out startDate))
		{
			Debug.LogError("Error: Couldn't parse Start Date for event: " + Data.Name);
		}
		if(!DateTime.TryParse(Data["End Date"], out endDate))
		{
			Debug.LogError("Error: Couldn't parse End Date for event: " + Data.Name);
		}

		group_EventRewards = GenericEditor.GetGroup("Group_EventRewards_"+data.ID);

		// Starting at now means the first canActivate check made after this moment may re-query
		// the prerequisites straight away.
		nextPrereqUpdateTime = InternetChecker.dateTimeNow;

		// These are static events, so they keep this instance referenced until RemoveCallbacks is
		// called.
		MainControlScript.OnPlayerLevelUp += UpdatePlayerLevelRequirement;
		MainControlScript.OnEventCurrencyAdjusted += OnEventCurrencyAdjusted;
	}

	/// <summary>
	/// For example, an event ID of 7 gives "MainEventData_7_".
	/// </summary>
	public string saveDataKeyPrefix { get { return saveDataKeyPrefixConst + data.ID + "_"; } }
	public List<ViewableItem> group_EventRewards { get; private set; }
	public bool levelReqMet { get; private set; }
	public SerializableSortedStrings savedData { get; private set; }
	public List<SerializableSortedStrings> prerequisitesRemaining { get; private set; }

	public bool canActivate
	{
		get
		{
			//Check if Level is Currently Met
			if(!levelReqMet)
				return false;

			//Check if Date is Within Range
			if(!GameUtil.IsDateWithinRange(InternetChecker.dateTimeNow, startDate, endDate))
				return false;

			// Stays null until OnMainControlScriptInitialized has run.
			if(prerequisitesRemaining == null)
				return false;

			//Update Prereqs
			//Check for updates every 10+(0-1) seconds
			if(prerequisitesRemaining.Count > 0 && InternetChecker.dateTimeNow > nextPrereqUpdateTime)
			{
				// Random.value is in [0,1], so the next refresh falls 10 to 11 seconds later. The
				// list is only re-queried while it is non-empty, so once empty it stays empty.
				nextPrereqUpdateTime = InternetChecker.dateTimeNow.AddSeconds(10+UnityEngine.Random.value);
				prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false, null, QuestState.completed);
			}

			//Check if Prereqs all met
			if(prerequisitesRemaining.Count > 0)
				return false;

			//Return that everything is met
			return true;
		}
	}

	public void RemoveCallbacks()
	{
		MainControlScript.OnPlayerLevelUp -= UpdatePlayerLevelRequirement;
		MainControlScript.OnEventCurrencyAdjusted -= OnEventCurrencyAdjusted;
	}

	void OnEventCurrencyAdjusted (string currencyID, int oldAmount, int newAmount)
	{
		//Check for currency type match
		if(currencyData == null || currencyID != currencyData.ID)
			return;

		//If Event isn't Active, Don't Add Currency
		if(!active)
			return;

		//Find Changed Amount
		int changedAmount = newAmount - oldAmount;

		//Ignore Negative amounts
		if(changedAmount <= 0)
			return;

		//Update Amount Collected
		int amountCollected = savedData.Increment("CurrencyCollected",changedAmount);

		if(group_EventRewards != null)
		{
			foreach(ViewableItem vi in group_EventRewards)
			{
				// For example, with a threshold of 50 and the total going from 40 to 55, the
				// reward is granted once; later gains skip it because its ID is now in the
				// RewardsGiven token string.
				if(amountCollected >= vi["Event Currency Collected"].Int() && !savedData["RewardsGiven"].Contains(vi.ID) )
				{
					savedData["RewardsGiven"] = savedData["RewardsGiven"].AddToken(vi.ID);
					List<SerializableSortedStrings> rewardsGiven = Rewards.GiveRewards(vi, true, true);
					MainControlScript.Save(); //To ensure the game counts the new rewards as received before moving on
					SplashDooberScript.QueueSplashDoobers(rewardsGiven);

					List<string> rewardNames = new List<string>();
					for(int i = 0; i < rewardsGiven.Count;i++)
					{
						// Amounts above 1 are prefixed to the name, e.g. "3 Name"; an amount of 1
						// or less shows only the name.
						if(rewardsGiven[i]["Amount"].Int() > 1)
							rewardNames.Add(rewardsGiven[i]["Amount"] + " " + rewardsGiven[i]["Display Name"]);
						else
							rewardNames.Add(rewardsGiven[i]["Display Name"]);
					}

					MessagePopupMenu.Ref.QueueMenu("Item Unlocked!", "You have unlocked: "+GameUtil.CreateSentence(rewardNames)+"! Check your inventory to place unlocked buildings or decorations.");
				}
			}
		}
	}

	public void OnMainControlScriptInitialized()
	{
		//Find Currency Data
		currencyData = MainControlScript.Instance.EventCurrencies.FirstOrDefault(a=>(a.ID == data["Currency Type"]));

		//Find Prereqs
		prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID, false, null, QuestState.completed);

		//Find Level Requirement
		UpdatePlayerLevelRequirement();
	}

	void UpdatePlayerLevelRequirement ()
	{
		// Rechecked on every level-up callback as well as at initialization.
		levelReqMet = MainControlScript.Instance.PlayerLevel >= data["Level Unlocked"].Int();
	}

	public void SaveData()
	{
		foreach(var entry in savedData.Items)
		{
			// Each entry is written under the prefix plus its key, matching what the constructor
			// merges back.
			Client.Ref.AddFastSequential(saveDataKeyPrefix + entry.Key, entry.Value);
		}
	}

	/// <summary>
	/// Lets code test an instance directly, as in if(eventData); any non-null instance counts as
	/// true.
	/// </summary>
	public static implicit operator bool(EventData a)
	{
		return a != null;
	}
}
