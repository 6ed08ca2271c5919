/*
 * Mission holds one hunt's settings, read mostly from the item's string properties through _v,
 * together with the score, kill and timer state of a run in progress. A run is driven in order:
 * LoadLevel or RetryMission opens a random environment, MissionStarted clears the counters, and
 * then Update, AnimalShot and AnimalKilled feed time, shots and kills into the scoring for the
 * mission's type. MissionEnded then settles the run by giving rewards, saving and unlocking
 * follow-up missions. Objective missions hand most of the work to their MissionObjective list,
 * while survival and time-trial missions score here from per-animal point tables. Unlock flags and
 * high scores persist through Client keys built from the mission's guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using System.Reflection;

public class Mission : UniqueToolItem
{
    /// <summary>
    /// Selects the branch taken in MissionStarted, MissionEnded, AnimalShot, AnimalKilled, Update
    /// and Save: objectives, survival or time trial.
    /// </summary>
    public MissionType missionType;

    public Region region;

    public GroundTypes GroundType;

    /// <summary>
    /// Kill counters for the current run, cleared by MissionStarted and raised by AnimalKilled;
    /// killCount also sets the survival wave.
    /// </summary>
    public int killCount = 0;

    public int numHeartKills = 0;

    public int numLungKills = 0;

    public int number = 0;

    public List<Mission> unlockedUponCompletion = new List<Mission>();

    public List<string> environments = new List<string>();
    public List<string> environmentEffects = new List<string>();
    public Dictionary<string, AnimalData> animals = new Dictionary<string, AnimalData>();
    public Dictionary<AnimalData, int> amountToSpawn = new Dictionary<AnimalData, int>();
    public List<MissionObjective> objectives = new List<MissionObjective>();

    /// <summary>
    /// Running score for survival and time-trial runs, raised by AnimalShot and AnimalKilled and
    /// cleared by MissionStarted.
    /// </summary>
    public int currentScore = 0;

    /// <summary>
    /// Cached result of Survival_CalculateWave, starting at 1 for a run with no kills.
    /// </summary>
    public int survival_currentWave = 0;

    /// <summary>
    /// Seconds left in a time-trial run: set from timeTrial_timeToComplete at start, counted down
    /// by Update and extended by heart or lung kills.
    /// </summary>
    public float timeTrial_timeLeft = 0;

    // rare animal spawn - lets a mission type spawn a rare animal like the african wild dog
    public List<RareAnimalSpawn> rareAnimalSpawns = new List<RareAnimalSpawn>();

    public class RareAnimalSpawn
    {
        /// <summary>
        /// spawnChance is compared against an integer roll from 0 to 99 in GetRareAnimalSpawn, so a
        /// value of 100 or more always accepts the entry.
        /// </summary>
        public AnimalData animal;
        public int amountToSpawn;
        public int spawnChance;
    }

    /// <summary>
    /// Point tables keyed by AnimalData; an animal killed in survival or time trial with no entry
    /// here logs an error and scores nothing for the kill.
    /// </summary>
    public Dictionary<AnimalData, Survival_AnimalPointValues> survival_pointValues = new Dictionary<AnimalData, Survival_AnimalPointValues>();

    public Dictionary<AnimalData, TimeTrial_AnimalPointValues> timeTrial_pointValues = new Dictionary<AnimalData, TimeTrial_AnimalPointValues>();

    public class Survival_AnimalPointValues
    {
        public int pointsForKill;
        public int plusPtsForHeartKill;
        public int plusPtsForLungKill;

        public Survival_AnimalPointValues(int PointsForKill, int PlusPtsForHeartKill, int PlusPtsForLungKill)
        {
            pointsForKill = PointsForKill;
            plusPtsForHeartKill = PlusPtsForHeartKill;
            plusPtsForLungKill = PlusPtsForLungKill;
        }
    }

    /// <summary>
    /// Adds the seconds a time-trial kill gives back on top of the survival point values it
    /// inherits.
    /// </summary>
    public class TimeTrial_AnimalPointValues : Survival_AnimalPointValues
    {
        public int plusTimeForHeartKill;
        public int plusTimeForLungKill;

        public TimeTrial_AnimalPointValues(int PointsForKill, int PlusPtsForHeartKill, int PlusPtsForLungKill, int PlusTimeForHeartKill, int PlusTimeForLungKill) : base(PointsForKill, PlusPtsForHeartKill, PlusPtsForLungKill)
        {
            plusTimeForHeartKill = PlusTimeForHeartKill;
            plusTimeForLungKill = PlusTimeForLungKill;
        }
    }

    /// <summary>
    /// Working pool for GetRareAnimalSpawn. It lives across calls, so entries rejected in one draw
    /// stay out of later draws until the pool empties and is refilled from rareAnimalSpawns.
    /// </summary>
    private List<RareAnimalSpawn> tempRareAnimalSpawn = new List<RareAnimalSpawn>();

    /// <summary>
    /// Counts calls to GetRareAnimalSpawn within one draw; TryGetRareAnimalSpawn resets it before
    /// each draw.
    /// </summary>
    private int recursiveCheck = 0;

    public ReportButton button;

    public MapNode mapNode = null;

    /// <summary>
    /// Requires region to be assigned.
    /// </summary>
    public RegionTypes regionType
    {
        get
        {
            return region.regionType;
        }
    }

    public int nodePos
    {
        get
        {
            return _v.GetPropInt("Map Node Position");
        }
    }

    public int energyCost
    {
        get
        {
            return _v.GetPropInt("Energy cost");
        }
    }

    public int softCurrencyCost
    {
        get
        {
            return _v.GetPropInt("Soft currency cost");
        }
    }

    public int hardCurrencyCost
    {
        get
        {
            return _v.GetPropInt("Hard currency cost");
        }
    }

    public string mapIcon
    {
        get
        {
            return _v.GetProp("Map Icon");
        }
    }

    public int playerHpPenalty
    {
        get
        {
            // Mathf.Abs turns a configured value of -20 into a penalty of 20, so the sign used in
            // the data makes no difference.
            return Mathf.Abs(_v.GetPropInt("Player Health Penalty"));
        }
    }

    public bool disableMovement
    {
        get
        {
            return _v.GetPropBool("Disable Player Movement");
        }
    }

    public bool showControlTips
    {
        get
        {
            return _v.GetPropBool("Enable Dangerous Hunt Control Tips");
        }
    }

    public int clothingReq
    {
        get
        {
            return _v.GetPropInt("Clothing Requirement");
        }
    }

    private string GroundTypeString
    {
        get
        {
            return _v.GetProp("GroundType");
        }
    }

    public override void Load(ViewableItem viewableItem)
    {
    }

    public string shakingBushGroup
    {
        get
        {
            return _v.GetProp("Shaking Bush Group");
        }
    }

    public Weapon weaponLoaned
    {
        get
        {
            Weapon weapon = null;

            if (_v.GetProp("Weapon Loaned") != "None")
            {
            }

            return weapon;
        }
    }

    public bool isUnlocked
    {
        get
        {
            // Unlock state is saved per mission under "isUnlocked_" plus the guid and reads as
            // false until something sets it.
            return Client.GetBool("isUnlocked_" + guid, false);
        }
        set
        {
            Client.SetBool("isUnlocked_" + guid, value);
        }
    }

    public bool hasCompletedAnObjective
    {
        get
        {
            // False for an empty objectives list.
            foreach (MissionObjective objective in objectives)
            {
                if (objective.isCompleted)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool hasCompletedAllObjectives
    {
        get
        {
            // An objective-less mission never counts as fully completed, even though no objective
            // is left unfinished.
            if (objectives.Count == 0)
            {
                return false;
            }

            foreach (MissionObjective objective in objectives)
            {
                if (!objective.isCompleted)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void LinkWithRegion()
    {
    }

    public bool eliteFlag
    {
        get
        {
            return _v.GetPropBool("Elite Mission");
        }
    }

    public int elite_starsReq
    {
        get
        {
            return _v.GetPropInt("Elite - Stars Required to Unlock");
        }
    }

    public bool guestFlag
    {
        get
        {
            return _v.GetPropBool("Guest Hunt");
        }
    }

    public int rareAnimalSpawnChance
    {
        get
        {
            return _v.GetPropInt("Rare Animal Spawn Chance");
        }
    }

    public void LoadLevel()
    {
        LoadLevel(false);
    }

    /// <summary>
    /// Random.Range with int arguments leaves out the upper bound, so every index in environments
    /// can be picked, each with equal chance.
    /// </summary>
    public void LoadLevel(bool spendEnergy)
    {
        if (spendEnergy)
        {
        }

        LEVEL.m.LoadSceneThenLevelOnTop(environments[UnityEngine.Random.Range(0, environments.Count)], Level.Hunting);
    }

    public bool RetryMission()
    {
        // Guest hunts are refused with a warning, and no cost or equipment checks are made.
        if (guestFlag)
        {
            Debug.LogWarning("Cannot RetryMission, Guest hunts can only be played from mission prompts");
            return false;
        }
        else
        {
            // The checks form an else-if chain, so only the first one that applies is tested: with
            // a soft currency cost the clothing and weapon checks are skipped, and the weapon
            // check runs only when there are no costs and no clothing requirement.
            bool canPlay = true;
            if (hardCurrencyCost > 0)
            {
                canPlay = false;
            }
            else if (softCurrencyCost > 0)
            {
                canPlay = false;
            }
            else if (clothingReq > 0)
            {
                if (NumClothesPlayerHasForThisRegion() < clothingReq)
                {
                    canPlay = false;
                }
            }
            else if (!PlayerHasRequiredWeapon())
            {
                canPlay = false;
            }

            // Resources are spent only after canPlay passes, and the level loads only if that
            // spending succeeds.
            if (canPlay && TrySpendPlayerResources())
            {
                LoadLevel();

                return true;
            }
        }

        return false;
    }

    public bool TrySpendPlayerResources()
    {
        return false;
    }

    public int NumClothesPlayerHasForThisRegion()
    {
        int clothingCount = 0;

        return clothingCount;
    }

    public bool IsBirdHunt()
    {
        foreach (AnimalData animal in animals.Values)
        {
            // ToLower makes the match case-insensitive, so a prefab name such as "SmallBird_AI"
            // counts as a bird.
            if (animal.aiPrefabName.ToLower().Contains("bird"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true as soon as one unlocked objective has no weapon demand or the player has
    /// equipped one of the weapons or weapon types the unlocked objectives ask for; missions that
    /// are not objective-based pass without checks.
    /// </summary>
    public bool PlayerHasRequiredWeapon()
    {
        if (missionType != MissionType.useObjectives)
        {
            return true;
        }

        List<Weapon> weaponsToEquip = new List<Weapon>();
        List<WeaponType> weaponCatToEquip = new List<WeaponType>();

        foreach (MissionObjective objective in objectives)
        {
            if (objective.isUnlocked)
            {
                // A specific weapon on an objective takes priority over its weapon type; only
                // objectives without a specific weapon add their type to the category list.
                if (!IsNullOrEmpty(objective.killAnimalWithWeapon))
                {
                    if (!weaponsToEquip.Contains(objective.killAnimalWithWeapon))
                    {
                        weaponsToEquip.Add(objective.killAnimalWithWeapon);
                    }
                }
                else if (objective.killAnimWithWeapType != WeaponType.none)
                {
                    if (!weaponCatToEquip.Contains(objective.killAnimWithWeapType))
                    {
                        weaponCatToEquip.Add(objective.killAnimWithWeapType);
                    }
                }
                else if (objective.isUnlocked)
                {
                    return true;
                }
            }
        }

        foreach (Weapon weap in weaponsToEquip)
        {
            if (PlayerData.m.IsItemEquipped(weap))
            {
                return true;
            }
        }

        foreach (WeaponType cat in weaponCatToEquip)
        {
            if (PlayerData.m.IsWeaponTypeEquipped(cat))
            {
                return true;
            }
        }

        return false;
    }

    public AnimalData GetStrongestAnimal()
    {
        AnimalData strongest = null;

        foreach (AnimalData animal in animals.Values)
        {
            // Keeps the highest hideToughness seen, and on a tie the animal found first in
            // dictionary order stays; returns null when animals is empty.
            if (strongest == null || animal.hideToughness > strongest.hideToughness)
            {
                strongest = animal;
            }
        }

        return strongest;
    }

    /// <summary>
    /// Must run before kills are reported, since it clears the counters and score that AnimalKilled
    /// builds on.
    /// </summary>
    public void MissionStarted()
    {
        killCount = 0;
        numLungKills = 0;
        numHeartKills = 0;
        currentScore = 0;

        switch (missionType)
        {
            case MissionType.useObjectives:
                foreach (MissionObjective objective in objectives)
                {
                    objective.MissionStarted();
                }
                break;
            case MissionType.survival:
                // With killCount just set to zero, this sets the wave to 1.
                Survival_CalculateWave();

                break;
            case MissionType.timeTrial:
                // If the time string could not be parsed, timeTrial_timeToComplete returns zero,
                // so the run starts with no time left.
                timeTrial_timeLeft = (float)timeTrial_timeToComplete.TotalSeconds;

                break;
        }
    }

    public void MissionEnded()
    {
        bool saveData = false;
        switch (missionType)
        {
            case MissionType.useObjectives:

                // Saving for objective missions happens only if at least one objective's state is
                // complete; each state is read before that objective's MissionEnded is called.
                foreach (MissionObjective objective in objectives)
                {
                    if (objective.state == MissionObjective.State.complete)
                    {
                        saveData = true;
                    }

                    objective.MissionEnded();
                }

                break;
            case MissionType.survival:
            case MissionType.timeTrial:

                // Survival and time-trial runs always save, so a new high score is kept even when
                // the score is too low for rewards.
                saveData = true;

                Survival_TT_GiveRewards();

                break;
        }

        // do any saving now that we're back outside the level
        if (saveData)
        {
            // Save runs before UnlockNextMissions, so this run's progress is stored before any
            // follow-up mission is unlocked.
            Save();

            UnlockNextMissions();
        }
    }

    public int survival_TT_scoreMin
    {
        get
        {
            return _v.GetPropInt("Score Min");
        }
    }

    public int survival_TT_scoreMax
    {
        get
        {
            return _v.GetPropInt("Score Max");
        }
    }

    /// <summary>
    /// Maps the score onto 0..1 between the configured min and max: with min 100, max 500 and score
    /// 300 the result is 0.5; scores below min give 0 and scores above max give 1.
    /// </summary>
    public float survival_TT_percentScore
    {
        get
        {
            float difference = survival_TT_scoreMax - survival_TT_scoreMin;

            return Mathf.Clamp01((currentScore - survival_TT_scoreMin) / difference);
        }
    }

    public int survival_TT_expRewardMin
    {
        get
        {
            return _v.GetPropInt("EXP reward Min");
        }
    }

    public int survival_TT_expRewardMax
    {
        get
        {
            return _v.GetPropInt("EXP reward Max");
        }
    }

    public int survival_TT_softCurRewardMin
    {
        get
        {
            return _v.GetPropInt("Soft currency reward Min");
        }
    }

    public int survival_TT_softCurRewardMax
    {
        get
        {
            return _v.GetPropInt("Soft currency reward Max");
        }
    }

    public int survival_animalsPerWave
    {
        get
        {
            return _v.GetPropInt("Animals Per Wave");
        }
    }

    /// <summary>
    /// Integer division gives the wave: with 5 animals per wave, 0 to 4 kills is wave 1 and 7 kills
    /// is wave 2.
    /// </summary>
    public int Survival_CalculateWave()
    {
        survival_currentWave = (killCount / survival_animalsPerWave) + 1;

        return survival_currentWave;
    }

    public float survival_difficultyProgression
    {
        get
        {
            return _v.GetPropFloat("Wave Difficulty Progression");
        }
    }

    public int survival_highScore
    {
        get
        {
            return Client.GetInt("survival_highScore_" + guid, 0);
        }
        set
        {
            Client.SetInt("survival_highScore_" + guid, value);
        }
    }

    public int survival_highScore_wave
    {
        get
        {
            return Client.GetInt("survival_highScore_wave_" + guid, 0);
        }
        set
        {
            Client.SetInt("survival_highScore_wave_" + guid, value);
        }
    }

    public float Survival_GetDifficultyMultiplier()
    {
        // Works out to 1 + (wave - 1) * progression, held between 1 and 3: with progression 0.25,
        // wave 3 gives 1.5 and wave 12 stops at 3.
        return Mathf.Clamp(1 + Survival_CalculateWave() * survival_difficultyProgression - survival_difficultyProgression, 1, 3);
    }

    public float survival_attackSpeedMin
    {
        get
        {
            return _v.GetPropFloat("Attack Speed Min");
        }
    }

    public float survival_attackSpeedMax
    {
        get
        {
            return _v.GetPropFloat("Attack Speed Max");
        }
    }

    /// <summary>
    /// Moves linearly from the min to the max attack speed as survival_TT_percentScore goes from 0
    /// to 1; at 0.5 with 1.0 and 2.0 the result is 1.5.
    /// </summary>
    public float Survival_GetAttackSpeed()
    {
        float dif = survival_attackSpeedMax - survival_attackSpeedMin;

        return survival_attackSpeedMin + dif * survival_TT_percentScore;
    }

    public int survival_attackComboMinLower
    {
        get
        {
            return _v.GetPropInt("Lower Limit - Attack Count Minimum");
        }
    }

    public int survival_attackComboMaxLower
    {
        get
        {
            return _v.GetPropInt("Lower Limit - Attack Count Maximum");
        }
    }

    public int survival_attackComboMinUpper
    {
        get
        {
            return _v.GetPropInt("Upper Limit - Attack Count Minimum");
        }
    }

    public int survival_attackComboMaxUpper
    {
        get
        {
            return _v.GetPropInt("Upper Limit - Attack Count Maximum");
        }
    }

    /// <summary>
    /// Same interpolation as attack speed, rounded to a whole count: lower 2, upper 5 at 0.5 gives
    /// 2 + round(1.5) = 4, because Mathf.RoundToInt rounds halves to the even number.
    /// </summary>
    public int Survival_GetAttackComboMin()
    {
        float dif = survival_attackComboMinUpper - survival_attackComboMinLower;

        return survival_attackComboMinLower + Mathf.RoundToInt(dif * survival_TT_percentScore);
    }

    public int Survival_GetAttackComboMax()
    {
        float dif = survival_attackComboMaxUpper - survival_attackComboMaxLower;

        return survival_attackComboMaxLower + Mathf.RoundToInt(dif * survival_TT_percentScore);
    }

    public float survival_delayBetweenCombosMinLower
    {
        get
        {
            return _v.GetPropFloat("Lower Limit - Delay Between Attack Interval Minimum");
        }
    }

    public float survival_delayBetweenCombosMaxLower
    {
        get
        {
            return _v.GetPropFloat("Lower Limit - Delay Between Attack Interval Maximum");
        }
    }

    public float survival_delayBetweenCombosMinUpper
    {
        get
        {
            return _v.GetPropFloat("Upper Limit - Delay Between Attack Interval Minimum");
        }
    }

    public float survival_delayBetweenCombosMaxUpper
    {
        get
        {
            return _v.GetPropFloat("Upper Limit - Delay Between Attack Interval Maximum");
        }
    }

    /// <summary>
    /// Interpolates the shortest pause between attack combos from its lower to its upper limit by
    /// score progress, in the same way as the combo counts but without rounding.
    /// </summary>
    public float Survival_GetDelayBetweenCombosMin()
    {
        float dif = survival_delayBetweenCombosMinUpper - survival_delayBetweenCombosMinLower;

        return survival_delayBetweenCombosMinLower + dif * survival_TT_percentScore;
    }

    public float Survival_GetDelayBetweenCombosMax()
    {
        float dif = survival_delayBetweenCombosMaxUpper - survival_delayBetweenCombosMaxLower;

        return survival_delayBetweenCombosMaxLower + dif * survival_TT_percentScore;
    }

    /// <summary>
    /// Parsed with TimeSpan.TryParse, so "00:02:30" gives 150 seconds; text that fails to parse
    /// logs a warning and returns TimeSpan.Zero.
    /// </summary>
    public TimeSpan timeTrial_timeToComplete
    {
        get
        {
            TimeSpan result = TimeSpan.Zero;

            if (!TimeSpan.TryParse(_v.GetProp("Time to complete"), out result))
            {
                Debug.LogWarning(name + " could not parse time to complete: " + _v.GetProp("Time to complete"));
            }

            return result;
        }
    }

    public int timeTrial_highScore
    {
        get
        {
            return Client.GetInt("timeTrial_highScore_" + guid, 0);
        }
        set
        {
            Client.SetInt("timeTrial_highScore_" + guid, value);
        }
    }

    public void UnlockNextMissions()
    {
        // return if none unlocked
        if (unlockedUponCompletion.Count == 0)
        {
            return;
        }

        // Every listed mission is marked unlocked, including ones that are already unlocked.
        foreach (Mission nextMission in unlockedUponCompletion)
        {
            if (!nextMission.isUnlocked)
            {
            }

            nextMission.isUnlocked = true;
        }
    }

    public void Save()
    {
        // Objective missions save each objective, while survival and time-trial missions store a
        // high score only when the run's score is strictly greater than the saved one.
        switch (missionType)
        {
            case MissionType.useObjectives:
                bool anyIncomplete = false;
                foreach (MissionObjective objective in objectives)
                {
                    if (!objective.isCompleted)
                    {
                        anyIncomplete = true;
                    }

                    objective.Save();
                }

                if (anyIncomplete)
                {
                    bool allCompleted = true;
                    foreach (MissionObjective objective in objectives)
                    {
                        if (!objective.isCompleted)
                        {
                            allCompleted = false;
                            break;
                        }
                    }

                    if (allCompleted)
                    {
                    }
                }

                break;
            case MissionType.survival:

                if (currentScore > survival_highScore)
                {
                    survival_highScore = currentScore;
                    // The wave stored with the high score is worked out again from killCount, so
                    // it belongs to the same run as the score.
                    survival_highScore_wave = Survival_CalculateWave();
                }

                break;
            case MissionType.timeTrial:

                if (currentScore > timeTrial_highScore)
                {
                    timeTrial_highScore = currentScore;
                }

                break;
        }
    }

    private void Survival_TT_GiveRewards()
    {
        // Runs below the minimum score earn nothing, and a score at the minimum gives the minimum
        // rewards.
        if (currentScore < survival_TT_scoreMin)
        {
            return;
        }

        float softCurrencyReward = 0;
        float expReward = 0;

        float dif = survival_TT_softCurRewardMax - survival_TT_softCurRewardMin;
        // Interpolates between the reward bounds by score progress: min 50, max 150 at 0.5 gives
        // 100, which is rounded before it is added to the player's pending cash.
        softCurrencyReward = survival_TT_softCurRewardMin + (dif) * survival_TT_percentScore;

        if (softCurrencyReward > survival_TT_softCurRewardMax)
        {
            softCurrencyReward = survival_TT_softCurRewardMax;
        }

        dif = survival_TT_expRewardMax - survival_TT_expRewardMin;
        expReward = survival_TT_expRewardMin + (dif) * survival_TT_percentScore;

        if (expReward > survival_TT_expRewardMax)
        {
            expReward = survival_TT_expRewardMax;
        }

        Debug.Log("percentScore = " + survival_TT_percentScore + ", softCurrencyReward = " + softCurrencyReward + ", expReward = " + expReward);

        // Rewards are added to totals on PlayerData.m, not paid out directly.
        PlayerData.m.cashFromEnemies += Mathf.RoundToInt(softCurrencyReward);
        PlayerData.m.expToAward += Mathf.RoundToInt(expReward);
    }

    public void AnimalShot(Vector3 playerPos, Vector3 animalPos)
    {
        switch (missionType)
        {
            case MissionType.useObjectives:
                break;
            case MissionType.survival:
            case MissionType.timeTrial:

                // score adjusted by shot distance from 0 to 10 points per shot based on 0-60 feet distance
                float dist = Vector3.Distance(playerPos, animalPos);
                // Distance is scaled over 0 to 60 units and clamped: a 30-unit shot adds 5 points,
                // and any shot at 60 units or more adds 10.
                currentScore += Mathf.RoundToInt(10 * Mathf.Clamp(dist / 60, 0, 1));
                break;
        }
    }

    public void AnimalKilled(AnimalData animal, Weapon weapon, AnimalHitLocations hitLocation)
    {
        // Kill counts, hit-location counts and the PlayerData kill record are updated for every
        // mission type before the type-specific scoring below.
        killCount ++;

        switch (hitLocation)
        {
            case AnimalHitLocations.heart:
                numHeartKills ++;
                break;
            case AnimalHitLocations.lungs:
                numLungKills ++;
                break;
        }

        PlayerData.m.animalsKilled.Add(new AnimalKillData(animal, hitLocation));

        switch (missionType)
        {
            case MissionType.useObjectives:

                foreach (MissionObjective objective in objectives)
                {
                    objective.AnimalKilled(animal, weapon, hitLocation);
                }
                break;

            case MissionType.survival:
                // The wave is worked out again after the kill count has gone up, so a kill that
                // completes a wave moves the run forward straight away.
                Survival_CalculateWave();
                Survival_AnimalPointValues pointValues = null;
                if (survival_pointValues.TryGetValue(animal, out pointValues))
                {
                    int oldScore = currentScore;

                    // The base points are added first, and then any bonus for the hit location: 10
                    // for the kill plus a heart bonus of 5 gives 15; other hit locations get only
                    // the base.
                    currentScore += pointValues.pointsForKill;
                    switch(hitLocation)
                    {
                        case AnimalHitLocations.heart:
                            currentScore += pointValues.plusPtsForHeartKill;
                            break;
                        case AnimalHitLocations.lungs:
                            currentScore += pointValues.plusPtsForLungKill;
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Missing animal point values for " + animal.name);
                }
                break;

            case MissionType.timeTrial:

                TimeTrial_AnimalPointValues ttPointValues = null;
                if (timeTrial_pointValues.TryGetValue(animal, out ttPointValues))
                {
                    int oldScore = currentScore;

                    currentScore += ttPointValues.pointsForKill;
                    switch (hitLocation)
                    {
                        case AnimalHitLocations.heart:
                            currentScore += ttPointValues.plusPtsForHeartKill;
                            // Heart and lung kills also add their configured seconds to the clock,
                            // which lets a time-trial run go on longer.
                            timeTrial_timeLeft += ttPointValues.plusTimeForHeartKill;
                            break;
                        case AnimalHitLocations.lungs:
                            currentScore += ttPointValues.plusPtsForLungKill;
                            timeTrial_timeLeft += ttPointValues.plusTimeForLungKill;
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Missing animal point values for " + animal.name);
                }
                break;
        }
    }

    /// <summary>
    /// transform and gameObject forward to mapNode, so they need mapNode to be assigned first.
    /// </summary>
    public Transform transform 
    {
        get
        {
            return mapNode.transform;
        }
    }

    public GameObject gameObject
    {
        get
        {
            return mapNode.gameObject;
        }
    }

    /// <summary>
    /// Called with the frame's elapsed time; survival missions keep no timer here.
    /// </summary>
    public void Update(float deltaTime)
    {
        switch (missionType)
        {
            case MissionType.useObjectives:

                foreach (MissionObjective objective in objectives)
                {
                    if (objective.state == MissionObjective.State.active)
                    {
                        // Only objectives with time left are counted down, so an objective whose
                        // timeLeft starts at zero or below never fails by time.
                        if (objective.timeLeft > 0)
                        {
                            objective.timeLeft -= deltaTime;

                            if (objective.timeLeft <= 0)
                            {
                                // The moment an objective's timer runs out it is marked failed,
                                // and the hunt moves to its next objective.
                                objective.state = MissionObjective.State.failed;
                                HuntController.m.CycleCurrentObjective();
                            }
                        }
                    }
                }
                break;
            case MissionType.survival:

                break;
            case MissionType.timeTrial:
                if (timeTrial_timeLeft > 0)
                {
                    timeTrial_timeLeft -= deltaTime;
                    // Clamped so the time-trial clock stops at zero and does not go negative.
                    if (timeTrial_timeLeft < 0)
                    {
                        timeTrial_timeLeft = 0;
                    }
                }
                break;
        }
    }

    public RareAnimalSpawn TryGetRareAnimalSpawn()
    {
        RareAnimalSpawn rareSpawn = null;
        // The roll is an integer from 0 to 99 and passes when it is at most the mission's chance,
        // so a chance of 25 passes on 26 of the 100 possible rolls.
        bool hasSpawnChance = UnityEngine.Random.Range(0, 100) <= rareAnimalSpawnChance;

        if (rareAnimalSpawns.Count > 0 && hasSpawnChance)
        {
            recursiveCheck = 0;
            rareSpawn = GetRareAnimalSpawn();

            // A rare animal is only kept if one of the player's equipped weapons can damage it;
            // otherwise the spawn is dropped and null is returned.
            bool weaponNeeded = false;
            foreach (EquipSlot slot in PlayerData.m.equipment)
            {
                if (!IsNullOrEmpty(slot.item) && slot.item is Weapon)
                {
                    if (rareSpawn != null && rareSpawn.animal.canWeaponDamageMe(slot.item as Weapon))
                    {
                        weaponNeeded = true;
                        break;
                    }
                }
            }

            if (!weaponNeeded)
            {
                rareSpawn = null;
            }
        }

        return rareSpawn;
    }

    private RareAnimalSpawn GetRareAnimalSpawn()
    {
        // Stops a draw after 50 calls and returns null, since rejected entries can be redrawn
        // without end once the pool refills.
        recursiveCheck++;
        if (recursiveCheck > 50)
        {
            Debug.LogError("GetRareAnimalSpawn recursive break");
            return null;
        }

        // Once every entry has been rejected and removed, the pool is filled again from the full
        // rareAnimalSpawns list, and the draw continues.
        if (tempRareAnimalSpawn.Count == 0)
        {
            tempRareAnimalSpawn = new List<RareAnimalSpawn>(rareAnimalSpawns);
        }

        RareAnimalSpawn rareSpawn = tempRareAnimalSpawn[UnityEngine.Random.Range(0, tempRareAnimalSpawn.Count)];

        // Each picked entry must pass its own spawnChance roll; a failed entry is removed from the
        // pool and another one is drawn.
        if (UnityEngine.Random.Range(0, 100) > rareSpawn.spawnChance)
        {
            tempRareAnimalSpawn.Remove(rareSpawn);
            rareSpawn = GetRareAnimalSpawn();
        }

        return rareSpawn;
    }
}
