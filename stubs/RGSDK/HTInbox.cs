// Stand-in for the studio's inbox SDK (not the real SDK): the rewards come from the local file
// <app folder>/Resources/RemoteData/inbox.json (missing or empty = no rewards), a JSON array such as
//   [{"Id":1,"RewardName":"Coins","NpcName":"Mavis","NpcImgUrl":"","ImgUrl":"","Quantity":50,
//     "Type":"eHTR_SoftCurrency","Description":"A gift","ExpiredTimeStamp":"","Data":""}]
// Type is one of HTReward.HTRewardType; Data is the save-file URL of an eHTR_Progression reward.
// Visited/collected flags are kept in PlayerPrefs ("HTInbox_<Id>_visited" / "_collected"); collected rewards are not listed again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class HTReward
{
	public enum HTRewardType { eHTR_SoftCurrency, eHTR_HardCurrency, eHTR_Progression }

	public class HTRewardInfo
	{
		public int Id { get; set; }
		public string RewardName { get; set; }
		public string NpcName { get; set; }
		public string NpcImgUrl { get; set; }
		public string ImgUrl { get; set; }
		public int Quantity { get; set; }
		public string Type { get; set; }
		public string Description { get; set; }
		public string expiredTimeStamp { get; set; }
		public string Data { get; set; }
		public bool IsRewardVisited { get { return PlayerPrefs.GetInt(Key("visited"), 0) == 1; } }
		public bool IsRewardCollected { get { return PlayerPrefs.GetInt(Key("collected"), 0) == 1; } }

		string Key(string flag) { return "HTInbox_" + Id + "_" + flag; }
		public void SetIsRewardVisited(bool visited) { PlayerPrefs.SetInt(Key("visited"), visited ? 1 : 0); }
		public void SetIsRewardCollected(bool collected)
		{
			PlayerPrefs.SetInt(Key("collected"), collected ? 1 : 0);
			if (collected) HTInboxSystem.Instance.Rewards.RemoveAll(r => r.m_Reward.Id == Id);
		}
	}

	public HTRewardInfo m_Reward;
	public int m_RewardId { get { return m_Reward.Id; } }
	public string m_ImgURL { get { return m_Reward.ImgUrl; } }
	public int m_Quantity { get { return m_Reward.Quantity; } }
	public string m_Data { get { return m_Reward.Data; } }
	public HTRewardType m_RewardType
	{
		get { HTRewardType t; Enum.TryParse(m_Reward.Type, out t); return t; }
	}
}

public class HTInboxSystem
{
	static HTInboxSystem instance;
	public static HTInboxSystem Instance { get { if (instance == null) { instance = new HTInboxSystem(); instance.FetchRewardList(); } return instance; } }

	public bool InboxInitialized = true;
	public bool RewardsFetched;
	public int NumberOfrewards;
	public List<HTReward> Rewards = new List<HTReward>();

	static List<HTReward.HTRewardInfo> ReadPending()
	{
		string path = Path.Combine(PluginsManager.RemoteDataFolder, "inbox.json");
		string json = File.Exists(path) ? File.ReadAllText(path) : null;
		if (string.IsNullOrWhiteSpace(json)) return new List<HTReward.HTRewardInfo>();
		List<HTReward.HTRewardInfo> all = JsonSerializer.Deserialize<List<HTReward.HTRewardInfo>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
		return all.Where(r => !r.IsRewardCollected).ToList();
	}

	public void FetchRewardList()
	{
		Rewards = ReadPending().Select(r => new HTReward { m_Reward = r }).ToList();
		NumberOfrewards = Rewards.Count;
		RewardsFetched = true;
		Debug.Log("[HTInbox] " + Rewards.Count + " reward(s) in the inbox");
	}

	// Rewards in the file that arrived after the last fetch.
	public int GetNewRewardCount()
	{
		return ReadPending().Count(r => !Rewards.Any(x => x.m_Reward.Id == r.Id));
	}
}
