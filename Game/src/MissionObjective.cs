using UnityEngine;

// One goal of an objective mission: kill a number of an animal (optionally with a given weapon or
// weapon type, and a given hit location or better), optionally within a time limit. Completion is
// kept in Client once the mission saves.
public class MissionObjective : UniqueToolItem
{
	public enum State { active, complete, failed }

	public State state = State.active;
	public float timeLeft;
	public bool isUnlocked = true;

	public AnimalData animal;						// null: any animal
	public int amountToKill = 1;
	public AnimalHitLocations hitLocation = AnimalHitLocations.any;
	public float timeLimit;							// seconds, 0 = untimed
	public Weapon killAnimalWithWeapon;
	public WeaponType killAnimWithWeapType = WeaponType.none;
	int killCount;

	public bool isCompleted { get { return Client.GetBool("MissionObjective_completed_" + guid, false); } }

	public void MissionStarted()
	{
		killCount = 0;
		timeLeft = timeLimit;
		state = State.active;
	}

	// Whatever is still open when the hunt ends has failed.
	public void MissionEnded()
	{
		if (state == State.active)
			state = State.failed;
	}

	public void Save()
	{
		if (state == State.complete)
			Client.SetBool("MissionObjective_completed_" + guid, true);
	}

	public void AnimalKilled(AnimalData killed, Weapon weapon, AnimalHitLocations location)
	{
		if (state != State.active || !isUnlocked)
			return;
		if (animal != null && animal != killed)
			return;
		if (!IsNullOrEmpty(killAnimalWithWeapon) && killAnimalWithWeapon != weapon)
			return;
		if (killAnimWithWeapType != WeaponType.none && (weapon == null || weapon.weaponType != killAnimWithWeapType))
			return;
		if (location < hitLocation)
			return;
		killCount++;
		if (killCount >= amountToKill)
			state = State.complete;
	}

	// e.g. "Kill 2 Deer with a heart shot using Rifle (1/2) in 1:30".
	public string GetObjText(bool showProgress, bool showTime)
	{
		string txt = "Kill " + amountToKill + " " + (animal != null ? animal.name : "animal" + (amountToKill == 1 ? "" : "s"));
		if (hitLocation != AnimalHitLocations.any)
			txt += " with a " + hitLocation + " shot";
		if (!IsNullOrEmpty(killAnimalWithWeapon))
			txt += " using " + killAnimalWithWeapon.name;
		else if (killAnimWithWeapType != WeaponType.none)
			txt += " using a " + killAnimWithWeapType;
		if (showProgress)
			txt += " (" + Mathf.Min(killCount, amountToKill) + "/" + amountToKill + ")";
		if (showTime && timeLimit > 0)
			txt += " in " + GameUtil.FormatTimeSpan(Mathf.Max(timeLeft, 0) / 60f);
		return txt;
	}
}
