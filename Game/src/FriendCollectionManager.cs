using System;

/// <summary>
/// Totals of what was collected in friends' parks this visit, the friend managers, and the countdown text.
/// </summary>
public class FriendCollectionManager
{
	public static int AmountToReward;
	public static MainControlScript.CurrencyTypes RewardType = MainControlScript.CurrencyTypes.SoftCurrency;

	public static FriendManager GetFriendManager(string friendId)
	{
		AmountToReward = 0;
		return new FriendManager(friendId);
	}

	public static string GetFormattedTime(TimeSpan span)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
	}
}
