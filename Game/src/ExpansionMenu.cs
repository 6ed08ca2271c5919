using UnityEngine;

/// <summary>
/// The park's land expansion menu (ParkSceneScript.ExpansionMenu), opened by tapping a plot: the plot's name and
/// price, and Buy, which asks PurchaseConfirmMenu and, once paid, starts clearing the plot.
/// </summary>
public class ExpansionMenu : MenuScript
{
	public override void OpenMenu()
	{
		ExpansionScript plot = ExpansionScript.selected;
		if (plot != null && plot.data != null)
		{
			transform.FindRecursive("TitleText").SetText(plot.data["Display Name"]);
			transform.FindRecursive("CostText").SetText(ToolHelper.GetItemCost(plot.data, 1).ToString());
		}
		base.OpenMenu();
	}

	void BuyButton()
	{
		ExpansionScript plot = ExpansionScript.selected;
		if (plot == null || plot.data == null || !plot.CanBeCleared()) return;
		PurchaseConfirmMenu.Ref.OpenMenu(plot.data.Properties, paid => { if (paid) plot.StartClearing(); }, 1, false);
	}
}
