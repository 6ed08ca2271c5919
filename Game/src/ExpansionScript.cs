using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// A plot of land that can be cleared (a placed decoration of type Expansion, item in Group_ExpansionData).
/// Tapped in the normal park state it opens the expansion menu (or a confirm popup); clearing costs the
/// item's price and takes "Minutes to Complete" (Client key "Expansion_&lt;id&gt;_FinishTime", ticks); then the
/// item goes to the inventory and the plot is removed from the park.
/// </summary>
public class ExpansionScript : MonoBehaviour
{
	public static bool purchaseEnabled = true;
	public static ExpansionScript selected;

	public string expansionId;
	internal ViewableItem data;
	ClickControllerScript ccs;

	string FinishKey { get { return string.Format("Expansion_{0}_{1}", data.ID, "FinishTime"); } }

	public DateTime? constructionFinishTime
	{
		get {
			if (data == null || !Client.HasKey(FinishKey)) return null;
			return new DateTime(long.Parse(Client.GetString(FinishKey)));
		}
	}

	public void LayoutSetup(Decoration decor)
	{
		data = GenericEditor.GetItem(decor.toolId);
	}

	void Start()
	{
		if (data == null && !string.IsNullOrEmpty(expansionId)) data = GenericEditor.GetItem(expansionId);
		ccs = GetComponent<ClickControllerScript>();
		if (data != null && Inventory.GetItemQuantity(data.ID) > 0) RemoveFromPark();
	}

	public static ExpansionScript GetExpansion(string id)
	{
		if (LayoutScript.Ref == null) return null;
		ExpansionScript[] all = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
		if (!string.IsNullOrEmpty(id)) return all.FirstOrDefault(e => e.data != null && e.data.ID == id);
		return all.FirstOrDefault(e => e.data != null && e.ConnectedToUnlockedArea() && e.constructionFinishTime == null) ?? all.FirstOrDefault();
	}

	// True when some edge of the plot borders land that is not another uncleared plot.
	public bool ConnectedToUnlockedArea()
	{
		if (LayoutScript.Ref == null) return true;
		Decoration dec = LayoutScript.Ref.getDecoration(gameObject);
		if (dec == null) return true;
		Rect r = LayoutScript.Ref.getDecorationRect(dec);
		var plots = MainControlScript.Instance.decorations.Where(d => d != dec && d.toolData != null && d.toolData.type == DecorationInfo.DecorationType.Expansion).ToList();
		Vector2[] probes = { new Vector2(r.xMin - 1f, r.center.y), new Vector2(r.xMax + 1f, r.center.y), new Vector2(r.center.x, r.yMin - 1f), new Vector2(r.center.x, r.yMax + 1f) };
		foreach (Vector2 p in probes)
		{
			if (p.x < LayoutScript.Ref.areaMin.x || p.y < LayoutScript.Ref.areaMin.y || p.x > LayoutScript.Ref.areaMax.x || p.y > LayoutScript.Ref.areaMax.y) continue;
			if (!plots.Any(o => LayoutScript.Ref.getDecorationRect(o).Contains(p))) return true;
		}
		return false;
	}

	void Update()
	{
		if (data == null) return;
		DateTime? finish = constructionFinishTime;
		if (finish != null && InternetChecker.dateTimeNow >= finish.Value) { Cleared(); return; }
		ParkSceneScript park = MainControlScript.parkSceneController;
		if (ccs == null || !park) return;
		ccs.check = park.parkState == ParkSceneScript.ParkSceneStates.Normal;
		if (ccs.state == ClickControllerScript.ClickStates.Released && purchaseEnabled && park.parkState == ParkSceneScript.ParkSceneStates.Normal)
			SelectExpansion();
	}

	public void SelectExpansion()
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		selected = this;
		if (constructionFinishTime != null)
		{
			if (park && park.NoticeMenu) park.NoticeMenu.SetMessage("This land is being cleared", 3f);
			return;
		}
		if (park && park.ExpansionMenu) { park.ExpansionMenu.OpenMenu(); return; }
		int cost = ToolHelper.GetItemCost(data, 1);
		MessagePopupMenu.Ref.OpenMenu(data["Display Name"], string.Format("Clear this land for {0} {1}?", cost, ToolHelper.GetCurrencyName(cost, ToolHelper.GetCurrencyType(data))), false,
			option => { if (option == "Yes") Purchase(); }, "Yes", "No");
	}

	// Only land that borders the park can be cleared; otherwise the player is told so.
	public bool CanBeCleared()
	{
		if (ConnectedToUnlockedArea()) return true;
		ParkSceneScript park = MainControlScript.parkSceneController;
		if (park && park.NoticeMenu) park.NoticeMenu.SetMessage("Clear the land next to it first", 3f);
		return false;
	}

	// Pays for clearing and starts the timer.
	public bool Purchase()
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		if (!CanBeCleared()) return false;
		MainControlScript.CurrencyTypes type = ToolHelper.GetCurrencyType(data);
		if (!MainControlScript.Instance.AdjustCurrency(-ToolHelper.GetItemCost(data, 1), type))
		{
			if (park && park.NoticeMenu) park.NoticeMenu.SetMessage(type, 3f);
			return false;
		}
		Sound.Play(Sounds.Purchase);
		StartClearing();
		return true;
	}

	// The price is paid: the clearing timer starts.
	public void StartClearing()
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		Client.SetString(FinishKey, InternetChecker.dateTimeNow.AddMinutes(data["Minutes to Complete"].Float()).Ticks.ToString());
		if (park && park.ExpansionMenu && park.ExpansionMenu.isOpen) park.ExpansionMenu.CloseButton();
		MainControlScript.Save();
	}

	void Cleared()
	{
		Client.DeleteKey(FinishKey);
		Inventory.IncrementItemQuantity(data.ID, 1);
		RemoveFromPark();
	}

	void RemoveFromPark()
	{
		if (selected == this) selected = null;
		if (LayoutScript.Ref == null || !LayoutScript.Ref.destroyObject(gameObject)) Destroy(gameObject);
		MainControlScript.Save();
	}
}
