/*
 * Works out how far one stat of one weapon can be upgraded and what that stat becomes after a
 * given number of upgrades. The constructor ties a Weapon to its class's WeaponUpgradeData for the
 * type and picks a cap from the type, weapon kind and class. GetStatValue applies the per-tier
 * modifier to the weapon's base stat. The bought count is stored through Client per weapon guid
 * and type, so instances for the same pair share it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeaponUpgrade
{
	private const int defaultUpgradeCap = 5;
    
    public WeaponUpgrade(Weapon weap, WeaponUpgradeTypes UpgradeType)
    {
        weapon = weap;
        upgradeType = UpgradeType;


        // Every type starts at 5, and the switch below either keeps it or sets it anew.
        upgradeCap = defaultUpgradeCap;


        WeaponUpgradeData wud = null;
        // The class must have been loaded with data for this type. Otherwise an error is logged
        // and upgradeData stays null.
        if (weapon.weapClass.upgradeData.TryGetValue(upgradeType, out wud))
        {
            upgradeData = wud;
        }
        else
        {
            Debug.LogError("Upgrade data for " + upgradeType + " could not be found on " + weapon.weapClass.name);
        }

        switch (upgradeType)
        {
            case WeaponUpgradeTypes.clip:
                // Bows, crossbows and double-barrel shotguns get no clip upgrades. For other
                // weapons, class 1 allows 2, class 2 allows 3 and class 3 allows 5, while any
                // other class logs an error and keeps 5.
                if (weapon.weaponType == WeaponType.Bow || weapon.weaponType == WeaponType.Crossbow)
                {
                    upgradeCap = 0;
                }
                else if (weapon.weaponType == WeaponType.Shotgun && weapon.doubleBarellShotgun)
                {
                    upgradeCap = 0;
                }
                else
                {
                    switch (weapon.weapClass.classNum)  //the cap is set by the class not by the data. This makes it so that the clip upgrade cap tier is the same for all weapons within the class
                    {
                        case 1:
                            upgradeCap = 2;
                            break;
                        case 2:
                            upgradeCap = 3;
                            break;
                        case 3:
                            upgradeCap = 5;
                            break;
                        default:
                            Debug.LogError("invalid class num for switch case: " + weapon.weapClass.classNum);
                            break;
                    }
                }
                break;
            case WeaponUpgradeTypes.damage:
                break;
            case WeaponUpgradeTypes.recoil:
                upgradeCap = 0;
                // Counts how many tiers can be taken before the reduced stat reaches 0.1 or less,
                // so upgrades never push it below that floor. Example: base 0.5, modifier 0.15
                // gives values 0.5, 0.35, 0.2, 0.05, so the cap is 2. GetStatValue clamps to
                // upgradeCap, which is raised to each next tier before it is probed and lowered
                // again when that tier would reach the floor.
                while (upgradeCap < defaultUpgradeCap)
                {
                    if (GetStatValue(++upgradeCap) <= 0.1f)
                    {
                        upgradeCap--;
                        break;
                    }
                }
                break;
            case WeaponUpgradeTypes.scope:
                // Bows and shotguns get no scope upgrades, and all other weapons keep 5.
                if (weapon.weaponType == WeaponType.Bow || weapon.weaponType == WeaponType.Shotgun)
                {
                    upgradeCap = 0;
                }
                break;
            case WeaponUpgradeTypes.stability:
                // Uses the same floor search as recoil, applied to stability_base, so no allowed
                // tier takes stability to 0.1 or below.
                upgradeCap = 0;
                while (upgradeCap < defaultUpgradeCap)
                {
                    if (GetStatValue(++upgradeCap) <= 0.1f)
                    {
                        upgradeCap--;
                        break;
                    }
                }
                break;
            default:
                break;
        }
    }


    public Weapon weapon { get; protected set; }
    public WeaponUpgradeTypes upgradeType { get; protected set; }
    public WeaponUpgradeData upgradeData { get; protected set; }
    public int upgradeCap { get; protected set; }
    public int upgradeCount
    {
        get 
        { 
            // For example, clip upgrades on a weapon with guid g use the key "clip_Upgrades_g",
            // and a missing key reads as 0.
            return Client.HasKey(upgradeType + "_Upgrades_" + weapon.guid) ? Client.GetInt(upgradeType + "_Upgrades_" + weapon.guid, 0) : 0;
        }
        set 
        { 
            Client.SetInt(upgradeType + "_Upgrades_" + weapon.guid, value);
        }
    }


    public float GetStatValue() { return GetStatValue(upgradeCount); }
    public float GetStatValue(int numUpgrades)
    {
        // Counts above the cap are clamped. For example, asking for 3 tiers with a cap of 2 uses
        // 2, so a clip base of 6 with modifier 2 gives 6 + 2 * 2 = 10.
        if (numUpgrades > upgradeCap)
        {
            numUpgrades = upgradeCap;
        }

        switch (upgradeType)
        {
            case WeaponUpgradeTypes.clip: return weapon.clipSize_base + numUpgrades * upgradeData.statModifier;
            case WeaponUpgradeTypes.damage: return weapon.dmg_base + numUpgrades * upgradeData.statModifier;
            // Recoil and stability are subtracted per tier and the other stats are added. Clip
            // size also comes back as a float.
            case WeaponUpgradeTypes.recoil: return weapon.recoil_base - numUpgrades * upgradeData.statModifier;
            case WeaponUpgradeTypes.scope: return weapon.scope_maxZoom_base + numUpgrades * upgradeData.statModifier;
            case WeaponUpgradeTypes.stability: return weapon.stability_base - numUpgrades * upgradeData.statModifier;
            default:
                {
                    Debug.LogError("Missing from switch case: " + upgradeType);
                    break;
                }
        }
        return 0;
    }

    public bool UpgradeAvailable()
    {
        if (upgradeCount < upgradeCap)
            return true;
        else
            return false;
    }
}

[Serializable]
public class WeaponUpgradeData
{
	
    /// <summary>
    /// Collects every problem into one error log: a non-positive modifier, or a cost string that
    /// yields no integers.
    /// </summary>
    public WeaponUpgradeData(WeaponClassData WeapClass, WeaponUpgradeTypes UpgradeType, float StatModifier, string Costs)
    {
        weapClass = WeapClass;
        upgradeType = UpgradeType;
        statModifier = StatModifier;
        costs = ParseCosts(Costs);


        string errors = string.Empty;
        if (statModifier <= 0) { errors += "\nstat modifier = " + statModifier; }
        if (costs.Count == 0) { errors += "\ncosts could not be parsed from = " + Costs; }

        if (!string.IsNullOrEmpty(errors))
        {
            Debug.LogError(weapClass.name + " has invalid data on upgrade " + upgradeType + errors);
        }
    }

    public WeaponClassData weapClass { get; protected set; }
    public WeaponUpgradeTypes upgradeType { get; protected set; }
    public float statModifier { get; protected set; }
    public List<int> costs = new List<int>();

    /// <summary>
    /// Splits on '/' and keeps each piece that parses as an int, logging the rest. For example,
    /// "100/x/300" gives [100, 300], and an empty string gives one failed piece and an empty list.
    /// </summary>
    private List<int> ParseCosts(string costsStr)
    {
        List<int> temp = new List<int>();

        var splitStrs = costsStr.Split('/');

        for (int i = 0; i < splitStrs.Length; ++i)
        {
            int result = 0;
            if (Int32.TryParse(splitStrs[i], out result))
            {
                temp.Add(result);
            }
            else
            {
                Debug.LogError(splitStrs[i] + " is not an int");
            }
        }

        return temp;
    }
}
