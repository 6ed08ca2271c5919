using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The mini-game's misses: a shot that hits no target or a target that gets away costs one of the
// lives the chosen gun allows, flashes "Miss"/"Fly Away" and tells HuntController; with no lives
// left the round goes to its results.
public class ShotgunBulletMissManager : MonoBehaviour
{
	public static ShotgunBulletMissManager m;

	public GameObject TimesUpText;
	public GameObject FlyAwayText;
	public GameObject MissText;
	public GameObject[] lifeIcons;		// one per allowed miss, shown while that life is left
	public float textShowTime = 1.5f;

	int livesMax = 2;
	int livesLeft = 2;

	void Awake()
	{
		m = this;
	}

	void Start()
	{
		foreach (GameObject g in new GameObject[] { TimesUpText, FlyAwayText, MissText })
			if (g != null) g.SetActive(false);
		RefreshLives();
	}

	public void setupMissDisplay(int lives)
	{
		livesMax = livesLeft = lives;
		RefreshLives();
	}

	public void RestoreLifeX()
	{
		livesLeft = Mathf.Min(livesLeft + 1, livesMax);
		RefreshLives();
	}

	// A target left the play area unshot.
	public void DuckGone()
	{
		LoseLife(true);
	}

	// The pellets of one trigger pull: when all are gone and none hit a target, that shot missed.
	public void ShotFired(List<Projectile> pellets)
	{
		StartCoroutine(CheckShot(pellets));
	}

	IEnumerator CheckShot(List<Projectile> pellets)
	{
		float timeout = 2f;
		while (pellets.Exists(p => p != null) && (timeout -= Time.deltaTime) > 0f && !pellets.Exists(p => (object)p != null && p.HitDuck))
			yield return null;
		if (!pellets.Exists(p => (object)p != null && p.HitDuck))
			LoseLife(false);
	}

	void LoseLife(bool escaped)
	{
		if (HuntController.m == null || HuntController.m.state != HuntController.HuntState.play)
			return;
		livesLeft--;
		RefreshLives();
		GameObject txt = escaped ? FlyAwayText : MissText;
		string turnOff = escaped ? "TurnOffFlyAway" : "TurnOffMiss";
		if (txt != null)
		{
			txt.SetActive(true);
			CancelInvoke(turnOff);
			Invoke(turnOff, textShowTime);
		}
		if (HuntController.m.OnShotMissOrDuckLeftLevel != null)
			HuntController.m.OnShotMissOrDuckLeftLevel(escaped);
		if (livesLeft <= 0)
			HuntController.m.SetStateToResultsDelayed();
	}

	void RefreshLives()
	{
		if (lifeIcons == null)
			return;
		for (int i = 0; i < lifeIcons.Length; i++)
			if (lifeIcons[i] != null) lifeIcons[i].SetActive(i < livesLeft);
	}

	void TurnOffFlyAway()
	{
		FlyAwayText.SetActive(false);
	}

	void TurnOffMiss()
	{
		MissText.SetActive(false);
	}
}
