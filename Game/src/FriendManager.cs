using System;

/// <summary>
/// A visited friend's collection allowance: up to Plugins.friends_city_reward_quantity collections, then a
/// wait of friends_city_reward_interval hours. Kept in Client keys "FriendManager_&lt;id&gt;_CollectTime" and
/// "_CollectAmount" (read by the friends list too).
/// </summary>
public class FriendManager
{
	public string id;

	public FriendManager(string friendId) { id = friendId; }

	string Key(string name) { return "FriendManager_" + id + "_" + name; }

	DateTime CollectTime
	{
		get {
			DateTime t;
			return Client.HasKey(Key("CollectTime")) && DateTime.TryParse(Client.GetString(Key("CollectTime")), out t) ? t : DateTime.MinValue;
		}
	}

	public bool CanCollect()
	{
		return InternetChecker.dateTimeNow >= CollectTime && Client.GetInt(Key("CollectAmount")) < Plugins.m.friends_city_reward_quantity;
	}

	public void Collect()
	{
		int amount = Client.GetInt(Key("CollectAmount")) + 1;
		if (amount >= Plugins.m.friends_city_reward_quantity)
		{
			Client.SetString(Key("CollectTime"), InternetChecker.dateTimeNow.AddHours(Plugins.m.friends_city_reward_interval).ToString("o"));
			amount = 0;
		}
		Client.SetInt(Key("CollectAmount"), amount);
		MainControlScript.Save();
	}
}
