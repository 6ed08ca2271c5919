using UnityEngine;
using System.Collections.Generic;

// Mini-game kill streaks: kills that follow each other within streakWindow seconds build a streak
// (0 for a lone kill) that adds to the score, shows a "STREAK" pop-up over the target, and every
// extraChainLightningEvery-th kill in a row shocks the targets around it.
public class KillStreakScript : MonoBehaviour
{
	public static KillStreakScript m;

	public float streakWindow = 2f;
	public int extraChainLightningEvery = 5;
	[HideInInspector] public int CurKillStreak;
	// Set when the streak's own chain lightning already played for a kill, so that kill's boost
	// effects (DuckFX.DeadDuckDoFX) skip their copy.
	[HideInInspector] public bool SkipThisOneForExtraChainLighting;
	// The streak pop-ups on screen; HuntCamera moves them every frame.
	public List<DooberControler> ActiveDoobers = new List<DooberControler>();

	float lastKillTime = -1000f;

	void Awake()
	{
		m = this;
	}

	void Update()
	{
		if (CurKillStreak > 0 && Time.time - lastKillTime > streakWindow)
			CurKillStreak = 0;
	}

	public void KillForKillStreak(AnimalAi ai)
	{
		CurKillStreak = (Time.time - lastKillTime <= streakWindow) ? CurKillStreak + 1 : 0;
		lastKillTime = Time.time;
		if (CurKillStreak == 0)
			return;
		if (HitLocationDisplayManager.m != null)
			HitLocationDisplayManager.m.StreakDisplay("STREAK x" + (CurKillStreak + 1), ai, CurKillStreak);

		int fx = (int)DuckBoostFXType.ChainLightning;
		if (extraChainLightningEvery <= 0 || (CurKillStreak + 1) % extraChainLightningEvery != 0 || DuckFX.m == null || MiniGameManager.m == null)
			return;
		List<GameObject> list = MiniGameManager.m.duckShoot ? DuckFX.m.FXList : DuckFX.m.FXListVarmint;
		if (list.Count <= fx || list[fx] == null)
			return;
		GameObject obj = (GameObject)Instantiate(list[fx], ai.transform.position, Quaternion.identity);
		ChainLightning chain = obj.GetComponent<ChainLightning>();
		if (chain != null)
			chain.StartItUp(ai);
		SkipThisOneForExtraChainLighting = DuckFX.m.WhatFXAreActiveList[fx];
	}
}
