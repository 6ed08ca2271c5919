using System;
using System.Collections;
using System.Collections.Generic;
using WyrmTale;

/// <summary>
/// The player's state for one craftable item (recipe, weapon, vehicle): not started, in progress
/// on a timer, or complete. A "BonusDuration" timer (after consuming a recipe) returns the item to
/// not started; any other timer (crafting, unlocking) ends in "Complete", and a "CraftNew" timer (a
/// duck call crafted again) also puts one of the item in the inventory.
/// </summary>
[Serializable]
public class CraftItem
{
	public string ID;
	public string timerType;
	public float timerMinutes;
	// Shared by reference with the timer bar and the speed-up menu, so it is changed in place.
	public DateTimeWrapper finishTime = new DateTimeWrapper();
	string _state = string.Empty;

	public ViewableItem data
	{
		get { return GenericEditor.GetItem(ID); }
	}

	public string state
	{
		get {
			if (_state == "InProgress" && InternetChecker.dateTimeNow >= finishTime.time)
			{
				SetState(timerType == "BonusDuration" ? string.Empty : "Complete");
				if (timerType == "CraftNew")
					Inventory.IncrementItemQuantity(ID);
			}
			return _state;
		}
		set { _state = value; }
	}

	public bool onTimer
	{
		get { return state == "InProgress"; }
	}

	public void StartTimer(string reason, float minutes)
	{
		timerType = reason;
		timerMinutes = minutes;
		finishTime.time = InternetChecker.dateTimeNow.AddMinutes(minutes);
		if (CheatsUI.m != null && CheatsUI.m.quickTimers)
			finishTime.time = InternetChecker.dateTimeNow.AddSeconds(2.0);
		SetState("InProgress");
	}

	void SetState(string newState)
	{
		_state = newState;
		WatchCraft();
		if (CraftingMenu.Ref != null && CraftingMenu.Ref.OnCraftItemTimerStateChanged != null)
			CraftingMenu.Ref.OnCraftItemTimerStateChanged(this);
	}

	// A cooking craft (set or loaded) has its state read each frame from the next one (after a load the menus listening to
	// the inventory have started), so the crafted item reaches the inventory when its timer ends with no menu showing it.
	void WatchCraft()
	{
		if (_state == "InProgress" && timerType == "CraftNew")
			GameUtil.surrogateMono.StartCoroutine(CraftWhenDue());
	}

	IEnumerator CraftWhenDue()
	{
		do
			yield return null;
		while (onTimer);
	}

	public static implicit operator JSON(CraftItem value)
	{
		JSON json = new JSON();
		json["ID"] = value.ID;
		json["state"] = value._state;
		json["timerType"] = value.timerType ?? string.Empty;
		json["timerMinutes"] = value.timerMinutes.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		json["finishTime"] = value.finishTime.time.Ticks.ToString();
		return json;
	}

	public static explicit operator CraftItem(JSON value)
	{
		CraftItem c = new CraftItem();
		c.ID = value.ToString("ID");
		c._state = value.ToString("state");
		c.timerType = value.ToString("timerType");
		c.timerMinutes = value.ToString("timerMinutes").Float();
		c.finishTime = new DateTimeWrapper(new DateTime(long.Parse(value.ToString("finishTime"))));
		c.WatchCraft();
		return c;
	}

	public static string SerializeList(List<CraftItem> list)
	{
		List<JSON> json_list = new List<JSON>();
		foreach (var item in list)
			json_list.Add(item);
		JSON json = new JSON();
		json["CraftItemList"] = json_list.ToArray();
		return json.serialized;
	}

	public static List<CraftItem> DeserializeList(string data)
	{
		JSON json = new JSON(){serialized=data};
		List<CraftItem> list = new List<CraftItem>();
		foreach (JSON entry in json.ToArray<JSON>("CraftItemList"))
			list.Add((CraftItem)entry);
		return list;
	}
}
