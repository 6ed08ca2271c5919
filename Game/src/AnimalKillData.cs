/*
 * Records the best kill of each animal per region in the persistent Client key-value store. The
 * constructor captures weight, current weapon, mission region and time at the moment of a kill.
 * Save then compares it with the stored record for that animal and region and overwrites it only
 * when the new kill is not worse. GetKillData reads a record back. Each field lives under its own
 * key: a per-field prefix followed by the animal and region guids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimalKillData
{
	private const string animalGuidKeyPrefix = "KillData_guid_";

	public AnimalData animal;
	public Weapon weaponUsed;
	public AnimalHitLocations killLocation;
	public DateTime dateKilled;
	public Region	region;
	public int weight;

	public AnimalKillData()
	{}

	public AnimalKillData(AnimalData Animal, AnimalHitLocations KillLocation)
	{
		animal = Animal;
		killLocation = KillLocation;
		// Weight comes from the live AI's rolled stat when one is attached; otherwise the species
		// minimum weight is used.
		if(animal.myAI != null)
		{
			weight = animal.myAI.statWeight;
		}
		else
		{
			weight = animal.weightMin;
		}
		// Weapon and region are read from the player's current state, so this must be built at the
		// moment of the kill.
		weaponUsed = PlayerData.m.currentWeapon;
		region = PlayerData.m.currentMission.region;
		dateKilled = InternetChecker.dateTimeNow;

		// These checks only log; the object is still built, and Save later refuses to write it.
		if(UniqueToolItem.IsNullOrEmpty(animal)) { Debug.LogError("AnimalKillData      Animal null"); }
		if(UniqueToolItem.IsNullOrEmpty(weaponUsed)) { Debug.LogError("AnimalKillData      weapon used null"); }
		if(UniqueToolItem.IsNullOrEmpty(region)) { Debug.LogError("AnimalKillData      region null"); }
	}

	public void Save()
	{
		// Only save kills from normal missions.
		if (PlayerData.m.currentMission.missionType != MissionType.Normal)
		{
			return;
		}

		// A record missing its animal, weapon or region is logged as corrupt and never written.
		if(UniqueToolItem.IsNullOrEmpty(animal) || UniqueToolItem.IsNullOrEmpty(weaponUsed) || UniqueToolItem.IsNullOrEmpty(region))
		{
			Debug.LogError("AnimalKillData      Corrupt kill data");
			return;
		}

		AnimalKillData data = GetKillData(animal, region);

		// Return if we already have a better kill.
		if (data != null && !UniqueToolItem.IsNullOrEmpty(data.animal))
		{
			// The stored kill wins if either its location ranks higher by enum order or it is
			// heavier, so a new kill must match or beat both. For example, a stored 150 lb kill
			// blocks a new 120 lb kill even when the new hit location ranks higher.
			if (data.killLocation > killLocation)
			{
				return;
			}
			if (data.weight > weight)
			{
				return;
			}
		}

		Client.SetString(GetKey_AnimalGuid(animal, region), animal.guid);
		Client.SetString(GetKey_Weapon(animal, region), weaponUsed.guid);
		Client.SetString(GetKey_KillLocation(animal, region), killLocation.ToString());
		// The date is kept as its tick count in a string.
		Client.SetString(GetKey_DateKilled(animal, region), dateKilled.Ticks.ToString());
		Client.SetString(GetKey_Region(animal, region), region.guid);
		Client.SetInt(GetKey_Weight(animal, region), weight);
	}

	public override string ToString()
	{
		return "Killed " + animal.name + "(" + weight + "lbs) in " + region.name + " with " + weaponUsed.name + " in the "  + killLocation + " on "+ dateKilled;
	}

	public static AnimalKillData GetKillData(AnimalData animal, Region region)
	{
		if(UniqueToolItem.IsNullOrEmpty(animal) || !Client.HasKey(GetKey_AnimalGuid(animal, region)))
		{
			return null;
		}

		// Only animal, location, region and weight are read back; the weapon and the date keep
		// their default values.
		AnimalKillData killData = new AnimalKillData();
		killData.animal = animal;
		killData.killLocation = ConvertToEnum(Client.GetString(GetKey_KillLocation(animal, region)));
		killData.region = region;
		killData.weight = Client.GetInt(GetKey_Weight(animal, region));
		
		return killData;
	}

	public static List<AnimalKillData> GetKills(Region region)
	{
		return null;
	}

	public static AnimalHitLocations ConvertToEnum(string hitLocation)
	{
		// This parses the names written by killLocation.ToString() in Save; any other string logs
		// an error and falls back to any.
		AnimalHitLocations hit = AnimalHitLocations.any;
		switch(hitLocation)
		{
		case "any":
			hit = AnimalHitLocations.any;
			break;
		case "body":
			hit = AnimalHitLocations.body;
			break;
		case "lungs":
			hit = AnimalHitLocations.lungs;
			break;
		case "heart":
			hit = AnimalHitLocations.heart;
			break;
		default:
			Debug.LogError("Unknown AnimalHitLocations: " + hitLocation);
			break;
		}

		return hit;
	}

	private static string GetKey_AnimalGuid(AnimalData animal, Region region)
	{
		// The two guids are joined with no separator, giving one key per field for each animal and
		// region pair.
		return AnimalKillData.animalGuidKeyPrefix + animal.guid + region.guid;
	}

	private static string GetKey_Weapon(AnimalData animal, Region region)
	{
		return "KillData_weapon_" + animal.guid + region.guid;
	}

	private static string GetKey_KillLocation(AnimalData animal, Region region)
	{
		return "KillData_killLocation_" + animal.guid + region.guid;
	}
	
	private static string GetKey_DateKilled(AnimalData animal, Region region)
	{
		return "KillData_dateKilled_" + animal.guid + region.guid;
	}
	
	private static string GetKey_Region(AnimalData animal, Region region)
	{
		return "KillData_region_" + animal.guid + region.guid;
	}

	private static string GetKey_Weight(AnimalData animal, Region region)
	{
		return "KillData_weight_" + animal.guid + region.guid;
	}
}
