/*
 * Fills one inbox row's labels and handles its buttons. The info button toggles a shared detail
 * view in the owning InboxMenu, and collecting pays the reward. Currency goes through
 * MainControlScript and shows in the menu's popup. The reward is then marked collected, dropped
 * from HTInboxSystem's list and saved, and the row is destroyed. A progression reward instead
 * hands its data to the menu and starts the menu's WWWLoadData coroutine.
 */
using UnityEngine;

/// <summary>
/// One row of the inbox: the reward's texts ("NpcName", "RewardName", "Quantity", "Description", "Expires"),
/// the info button and collecting. Currency rewards are paid at once; a progression reward loads the saved
/// game it points to (InboxMenu.WWWLoadData).
/// </summary>
public class InboxItem : MonoBehaviour
{
	public GameObject InfoButton;
	internal HTReward m_HTReward;
	InboxMenu menu;
	bool infoShown;

	public void SetupItem(string npcName, string rewardName, string npcImgUrl, string imgUrl, string quantity, string description, string expires, InboxMenu inboxMenu, HTReward reward)
	{
		menu = inboxMenu;
		m_HTReward = reward;
		SetLabel("NpcName", npcName);
		SetLabel("RewardName", rewardName);
		SetLabel("Quantity", quantity);
		SetLabel("Description", description);
		SetLabel("Expires", expires);
		// With no button assigned, a child named "InfoButton" is used, and failing that the row
		// itself.
		if (!InfoButton)
		{
			Transform info = transform.FindRecursive("InfoButton");
			InfoButton = info ? info.gameObject : gameObject;
		}
	}

	void SetLabel(string child, string text)
	{
		Transform t = transform.FindRecursive(child);
		// Missing labels are skipped, and null text shows as empty.
		if (t) t.SetText(text ?? string.Empty);
	}

	public void ShowItemInfo()
	{
		// Toggles, so a second tap closes the info. InfoClosed clears the flag when the menu
		// closes it another way, so the next tap opens it again.
		infoShown = !infoShown;
		if (menu) menu.ShowItemInfo(infoShown, this);
	}

	public void InfoClosed()
	{
		infoShown = false;
	}

	public void CollectItem()
	{
		// Does nothing until SetupItem has given the row a reward and a menu.
		if (m_HTReward == null || menu == null) return;
		int amount = m_HTReward.m_Quantity;
		switch (m_HTReward.m_RewardType)
		{
			case HTReward.HTRewardType.eHTR_SoftCurrency:
				MainControlScript.Instance.AdjustCurrency(amount, MainControlScript.CurrencyTypes.SoftCurrency);
				menu.ShowPopup(null, ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.SoftCurrency), amount.ToString());
				break;
			case HTReward.HTRewardType.eHTR_HardCurrency:
				MainControlScript.Instance.AdjustCurrency(amount, MainControlScript.CurrencyTypes.HardCurrency);
				menu.ShowPopup(null, ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.HardCurrency), amount.ToString());
				break;
			case HTReward.HTRewardType.eHTR_Progression:
				menu.SaveData = m_HTReward.m_Data;
				menu.SaveReward = m_HTReward;
				menu.ShowPopup(null, "Loading...", string.Empty, true);
				// Started by name on the menu, so the coroutine keeps running after this row goes.
				// Returning here skips the collected mark, the removal and the save below.
				menu.StartCoroutine("WWWLoadData");
				return;
		}
		// Reached by both currency types and by any other reward type; other types pay nothing
		// here.
		m_HTReward.m_Reward.SetIsRewardCollected(true);
		// The session list is optional; the id is recorded only while it exists.
		if (InboxMenu.CollectedRewardsInSession != null) InboxMenu.CollectedRewardsInSession.Add(m_HTReward.m_RewardId);
		HTInboxSystem.Instance.Rewards.Remove(m_HTReward);
		MainControlScript.Save();
		// Deactivating first hides the row now, because Destroy only takes effect at the end of
		// the frame.
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
