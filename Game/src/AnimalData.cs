using UnityEngine;


using System;
using System.Collections.Generic;


// data for one type of animal
[System.Serializable]
public class AnimalData : UniqueToolItem
{
	// members
	public GameObject gameObject = null;	// optionally load the animal into this gameObject
	public AnimalAi myAI = null;			// reference to animal's AI
	
	// VARIABLES ===========================================
	public string aiPrefabName {get;protected set;}		// prefab
	public string animationBundleName;					// animations for this animal
	public string skeletonBundle;						// the model
	public string skinBundle;							// the skin
	
	// ui
	public string namePlural {get;protected set;}	// "Deer" or "Rabbits" , etc
	
	// stats
	public bool hasProperName{get{return _v.GetPropBool("Proper Name");}}		// use proper name?
	/// <summary>
	/// Stats are read from _v on every access and never cached, so Load must run first.
	/// </summary>
	public float health{get{return _v.GetPropFloat("Health");}}					// amout of health this animal has
	public float damage{get{return _v.GetPropFloat("Damage");}}					// damage this animal can apply
	public float attackSpeed{get{return _v.GetPropFloat("Attack Speed");}}		// speed at which an animal can attack
	
	public int attackComboMin{get{return _v.GetPropInt("Attack Count Minimum");}}				// minimum attacks in a single combo
	public int attackComboMax{get{return _v.GetPropInt("Attack Count Maximum");}}				// maximum attacks in a single combo
	public float delayBetweenCombosMin{get{return _v.GetPropFloat("Delay Between Attack Interval Minimum");}}	// min time between combos
	public float delayBetweenCombosMax{get{return _v.GetPropFloat("Delay Between Attack Interval Maximum");}}	// max time between combos
	
	public float acceleration{get{return _v.GetPropFloat("acceleration");}}				// variable passed to animal's nav agent
	public float turn{get{return _v.GetPropFloat("Turn");}}								// used to determine how fast the animal can turn
	public float hideToughness{get{return _v.GetPropFloat("Hide Toughness");}}			// how thick the hide / epiderum is.
	public bool eatGrass{get{return _v.GetPropBool("Eat Grass");}}						// maybe only used by cows?
	public float walkSpeed{get{return _v.GetPropFloat("walk Speed");}}					// used by walk animation - and turn rate
	public float runSpeed{get{return _v.GetPropFloat("run Speed");}}						// used by run animation - and turn rate
	public float scale{get{return _v.GetPropFloat("Scale");}}							// scale of the animal
	public float proximity{get{return _v.GetPropFloat("Proximity");}}					// how close animal gets before taking action
	public float activity{get{return _v.GetPropFloat("Activity");}}						// how active aninal is ; a multipler applied to the 'aggression' variable
	public float aggression{get{return _v.GetPropFloat("Aggression");}}					// an animals toughness level
	public float skittishness{get{return _v.GetPropFloat("Skittishness");}}				// how skittish the animal is
	public bool passiveUntilShotAt{get{return _v.GetPropBool("Passive until shot at");}}	// states that the animal locks if it can't get to the player
	public bool predator{get{return _v.GetPropBool("Predator");}}						// if this animal is a predator
	public bool chasePrey{get{return _v.GetPropBool("ChasePrey");}}						// if this animal will chase animals
	public bool charge{get{return _v.GetPropBool("charge");}}							// if animal will charge the player
	public bool melee{get{return _v.GetPropBool("melee");}}								// will this animal attack in melee?
	public bool AttackWhenShotAt{get{return _v.GetPropBool("Attack When Shot At");}}		// if this animal attack if the player shoots it (if passiveUntilShotAt is true)
    public float critMultiplier { get { return _v.GetPropFloat("Crit Multiplier"); } }	// multiplies animal damage amount when it delivers a critical hit
	
	// SFX
	public string HitSFXName {get{return _v.GetProp("Hit SFX");}}									// sfx played when animal is shot
	public string DeathSFXName {get{return _v.GetProp("Death SFX");}}								// sfx played when animal is killed
	public float DeathSFXDelay {get{return _v.GetPropFloat("Death SFX DelayTime");}}				// when to start the Death SFX (to sync with animations)
	public string AttackBlockableSFXName {get{return _v.GetProp("Attack blockable SFX");}}			// sfx played when attacking (left mouse target)
	public string AttackPrepSFXName {get{return _v.GetProp("Attack Prep SFX");}}					// sfx played when animal is prepping attack blockable
	public string AttackDodgeableSFXName {get{return _v.GetProp("Attack Dodgeable SFX");}}			// sfx played when attacking (right mouse target)
	public string NormalSFXName {get{return _v.GetProp("Normal SFX");}}								// templated sfx
	public string icon {get{return _v.GetProp("Icon");}}												// icon picture for the animal
	public string rarePopupIcon {get{return _v.GetProp("Rare Popup Icon");}}		// used when the animal scan finds an animal (and the player can't hunt it - e.g. a deer when its open season on rabbits
	public string footstepPackToolID{get{return _v.GetProp("Footsteps Pack");}}						// additional SFX added for footsteps/ground types
    public float jumpy { get { return _v.GetPropFloat("Jumpy"); } }
    public float proximityRun { get { return _v.GetPropFloat("ProximityRun"); } }
	/// <summary>
	/// Load replaces this with five ground-type lists; until then the outer list is empty.
	/// </summary>
	public List<List<string>> FootstepSFXList = new List <List<string>>();
	
	public int weightMax{get{return _v.GetPropInt("Weight Max");}}
	public int weightMin{get{return _v.GetPropInt("Weight Min");}}
	
	// antlers
	public AntlerTypes antlers {get;protected set;}
	
	// load
	public override void Load (ViewableItem viewableItem)
	{
		base.Load(viewableItem);

		// load some searialized variables
		aiPrefabName = _v.GetProp("Prefab");
		
		// ui variables
		namePlural = _v.GetProp("Plural Name");

		// if no Player name found, default to Name + s
		if(string.IsNullOrEmpty(namePlural))
		{
			// With no "Plural Name", "Rabbit" becomes "Rabbits" and "Deer" becomes "Deers".
			namePlural = name + "s";
		}
		
		// lod
		skeletonBundle = ApplyLod(_v.GetProp("Skeleton Bundle"));
		// ApplyLod swaps the last character of a "-lod" name, so "deer-lod0" with lodInt 2 loads
		// "deer-lod2".
		skinBundle = ApplyLod(_v.GetProp("Skin Bundle"));
		
		// load antlers
		switch(_v.GetProp("Antlers"))
		{
			// Matching is case sensitive, so any other value, including "Normal" or an empty
			// string, gives None.
			case "normal":
				antlers = AntlerTypes.normal;
				break;
			case "small":
				antlers = AntlerTypes.small;
				break;
			case "trophy":
				antlers = AntlerTypes.trophy;
				break;
			case "None":
			default:
				antlers = AntlerTypes.none;
				break;
		}
		
		// set up FootstepSFXList with the right number of sublists
		FootstepSFXList = new List<List<string>>(5);
		// There is one sublist per ground type, so the GroundType values used below must stay
		// within 0 to 4. Each Load replaces the lists and drops earlier entries.
		for(int i = 0; i < 5; i++)
		{
			FootstepSFXList.Add(new List<string>());
		}

		// if this animal uses a footstep pack, load it
		if(!string.IsNullOrEmpty(footstepPackToolID) && footstepPackToolID != "None")
		{
			// load the tooldata
			List<ViewableItem> masterGroup = GenericEditor.GetGroup("Group_Footsteps:UniqueID:" + footstepPackToolID);
			
			// An unknown pack ID matches nothing and leaves all five lists empty.
			if(masterGroup.Count > 0)
			{
				// This is the second lookup: the footstep entries are grouped under the pack's ID,
				// and only the first pack match is used.
				string group = "Group_Footsteps_" + masterGroup[0].UniqueID;
				List<ViewableItem> tool = GenericEditor.GetGroup(group);
	
				// load each FootstepPack object into groups
				
				if(tool != null)
				{
					for(int n = 0; n < tool.Count; n ++)
					{
						// add each footstep sfx to the correct list, per ground type	
						switch(tool[n].GetProp("GroundType"))
						{
						// Ground types other than these five are skipped silently.
						case "rock":
							FootstepSFXList[(int)(HitLocation.GroundType.Rock)].Add(tool[n].GetProp("Footstep SFX"));
							break;
						case "grass":
							FootstepSFXList[(int)(HitLocation.GroundType.Grass)].Add(tool[n].GetProp("Footstep SFX"));
							break;
						case "dirt":
							FootstepSFXList[(int)(HitLocation.GroundType.Dirt)].Add(tool[n].GetProp("Footstep SFX"));
							break;
						case "drygrass":
							FootstepSFXList[(int)(HitLocation.GroundType.DryGrass)].Add(tool[n].GetProp("Footstep SFX"));
							break;
						case "snow":
							FootstepSFXList[(int)(HitLocation.GroundType.Snow)].Add(tool[n].GetProp("Footstep SFX"));
							break;
						}
					}
				}
				else
				{
					Debug.LogError("tooldata is null");
				}
			}
		}
		
		// These checks only log; the values stay as loaded and Load still completes.
		if (attackSpeed <= 0) { Debug.LogError(name + " has invalid attackSpeed"); }
		if (attackComboMin <= 0) { Debug.LogError(name + " has invalid attackComboMin"); }
		if (attackComboMax <= 0) { Debug.LogError(name + " has invalid attackComboMax"); }
		if (delayBetweenCombosMin <= 0) { Debug.LogError(name + " has invalid delayBetweenCombosMin"); }
		if (delayBetweenCombosMax <= 0) { Debug.LogError(name + " has invalid delayBetweenCombosMax"); }
	}
	
	// based on the weapon the player is using, can it damage this animal, exceed the toughness of this animal
	public bool canWeaponDamageMe(Weapon wep)
	{
		// Both rules must hold, and ties pass. With hide toughness 5, damage 8 and penetration 4
		// fails, while damage 5 and penetration 5 succeeds.
		float toughness = wep.dmg;
		toughness -= this.hideToughness;
		if (toughness < 0)
		{
			return false;
		}
		
		if (wep.penetration < this.hideToughness)
		{
			return false;
		}
		
		return true;
	}

	// returns a new, empty AnimalData
	public static AnimalData Instantiate(AnimalData original, Vector3 position, Quaternion rotation)
	{
		// The result has no guid until Load, so IsNullOrEmpty reports it as empty.
		AnimalData newAnimalData = new AnimalData();
		return newAnimalData;
	}	
}
