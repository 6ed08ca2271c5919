/*
 * Loads a purchasable weapon's base stats and kind from editor properties, builds one
 * WeaponUpgrade per upgrade type, and converts stability and recoil into 0 to 100 display
 * percentages. Load first reads the raw values into the *_base fields and maps the projectile and
 * weapon type strings onto enums. Only then does it create the upgrades, because each
 * WeaponUpgrade reads the weapon's type, barrel flag, class and base stats to compute its cap.
 * Class and penetration are read from weapClass on every access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Weapon : StoreItem
{
    public WeaponType weaponType;

    public projectileWeapon projWeapon;
    public List<AnimalData> bonusDmgToAnimals = new List<AnimalData>();
    /// <summary>
    /// Keyed by upgrade type and filled by Load with one entry per WeaponUpgradeTypes value.
    /// </summary>
    public Dictionary<WeaponUpgradeTypes, WeaponUpgrade> upgrades = new Dictionary<WeaponUpgradeTypes, WeaponUpgrade>();

    public static readonly bool useUpgrades = true;


    public WeaponClassData weapClass { get; protected set; }
    public int Class { get { return weapClass.classNum; } }
    public ProjectileType projectileType { get; protected set; }
    public float dmg { get; protected set; }
    /// <summary>
    /// The *_base fields hold the unupgraded editor values. WeaponUpgrade.GetStatValue adds tiers
    /// to them or subtracts tiers from them.
    /// </summary>
    public float dmg_base { get; protected set; }
    public float dmg_minimum { get; protected set; }
    public float crit_dmg_multiplier { get; protected set; }
    public float dmg_animalBonusMultiplier { get; protected set; }
    public float range_max { get; protected set; }
    public float range_effective { get; protected set; }
    public float muzzle_velocity { get; protected set; }
    public float scope_minZoom { get; protected set; }
    public float scope_maxZoom { get; protected set; }
    public float scope_maxZoom_base { get; protected set; }
    public float stability { get; protected set; }
    public float stability_base { get; protected set; }
    public float recoil { get; protected set; }
    public float recoil_base { get; protected set; }
    public float fire_rate { get; protected set; }
    public int clipSize { get; protected set; }
    public int clipSize_base { get; protected set; }
    public bool doubleBarellShotgun { get; protected set; }
    public string AnimationName { get; protected set; }
    public float penetration { get { return weapClass.penetration; } }
    public int health { get; protected set; }
    public int cashBonus { get; protected set; }
    public int expBonus { get; protected set; }

    public override void Load(ViewableItem viewableItem)
    {
        base.Load(viewableItem);

        health = _v.GetPropInt("Health");
        cashBonus = _v.GetPropInt("Cash Bonus");
        expBonus = _v.GetPropInt("EXP Bonus");
        dmg_base = _v.GetPropFloat("Damage");
        dmg_minimum = _v.GetPropFloat("Minimum Damage");
        crit_dmg_multiplier = _v.GetPropFloat("Crit Damage Multiplier");
        dmg_animalBonusMultiplier = _v.GetPropFloat("Animal Bonus Damage Multiplier");
        range_max = _v.GetPropFloat("Max Range");
        range_effective = _v.GetPropFloat("Effective Range");
        muzzle_velocity = _v.GetPropFloat("Muzzle Velocity");
        scope_minZoom = _v.GetPropFloat("Scope Min Zoom");
        scope_maxZoom_base = _v.GetPropFloat("Scope Max Zoom");
        stability_base = _v.GetPropFloat("Stability");
        fire_rate = _v.GetPropFloat("Fire Rate");
        recoil_base = _v.GetPropFloat("Recoil");
        clipSize_base = _v.GetPropInt("Clip Size");
        AnimationName = _v.GetProp("Animation Sub Name");
        doubleBarellShotgun = _v.GetPropBool("Double Barrel Shotgun");


        // A weapon with no animation therefore holds an empty AnimationName rather than the text
        // "None".
        if (AnimationName == "None") { AnimationName = string.Empty; }

        // The group is looked up by this weapon's guid. When one exists, a multiplier below 1 is
        // logged as an error, and when none exists nothing is checked.
        List<ViewableItem> animalBonusDmg = GenericEditor.GetGroup("Group_BonusAmgToAnimals_" + guid);

        if (animalBonusDmg != null)
        {
            if (dmg_animalBonusMultiplier < 1f)
            {
                Debug.LogError(name + " has animals to deal bonus damage to, but the multiplier is incorrect @ " + dmg_animalBonusMultiplier);
            }
        }

        // An unknown projectile string is ignored silently and projectileType keeps its current
        // value. An unknown weapon type below is logged instead.
        switch (_v.GetProp("Projectile Type"))
        {
            case "22":
                projectileType = ProjectileType._22;
                break;
            case "30":
                projectileType = ProjectileType._30;
                break;
            case "45":
                projectileType = ProjectileType._45;
                break;
            case "arrow":
                projectileType = ProjectileType.arrow;
                break;
            case "bolt":
                projectileType = ProjectileType.bolt;
                break;
            case "slug":
                projectileType = ProjectileType.slug;
                break;
            case "shot":
                projectileType = ProjectileType.shot;
                break;
            default: break;
        }

        switch (_v.GetProp("Weapon Type"))
        {
            case "Rifle":
                weaponType = WeaponType.Rifle;
                break;
            case "Pistol":
                weaponType = WeaponType.Pistol;
                break;
            case "Shotgun":
                weaponType = WeaponType.Shotgun;
                break;
            case "Crossbow":
                weaponType = WeaponType.Crossbow;
                break;
            case "Bow":
                weaponType = WeaponType.Bow;
                break;
            default:
                Debug.LogError("Weapon Type unknown: " + _v.GetProp("Weapon Type"));
                break;
        }

        // Dictionary.Add throws on a key that is already present, so running Load twice on the
        // same instance fails here. weapClass must already be set, since each WeaponUpgrade
        // constructor reads its upgrade data.
        foreach (WeaponUpgradeTypes t in Enum.GetValues(typeof(WeaponUpgradeTypes)))
        {
            WeaponUpgrade w = new WeaponUpgrade(this, t);
            upgrades.Add(t, w);
        }

        RefreshStats();
    }

    public int GetStabilityAsPercent() { return GetStabilityAsPercent(stability); }
    /// <summary>
    /// Maps stability linearly from 0.10 to 1.50 onto 100 to 0, so lower values give higher
    /// percentages. Example: 0.8 gives (0.8 - 0.1) / 1.4 = 0.5, then (1 - 0.5) * 100 = 50.
    /// </summary>
    public static int GetStabilityAsPercent(float stability)
    {
        float stabilityMin = 0.10f;
        float stabilityMax = 1.50f;    //if need higher range, adjust these to proper values but monitor any hardcoded values

        float range = stabilityMax - stabilityMin;

        // Out-of-range values are only warned about, not clamped: 1.64 gives -10 and 0.03 gives
        // 105.
        if (stability <= stabilityMin)
            Debug.LogWarning("stability value is <= the hard coded minimum value. Change stability value or the minimum value to keep result between 0 and 100");

        if (stability >= stabilityMax)
            Debug.LogWarning("stability value is >= the hard coded maximum value. Change stability value or the maximum value to keep result between 0 and 100");

        float stabilityAsPercentFloat = (stability - stabilityMin) / range;

        return Mathf.RoundToInt((1.0f-stabilityAsPercentFloat) * 100); //math never checks out, we have to do some rounding
    }

    public int GetRecoilAsPercent() { return GetRecoilAsPercent(recoil); }
    /// <summary>
    /// Uses the same inverted mapping over 0 to 1.7. For example, 0.85 gives 0.85 / 1.7 = 0.5 and
    /// so 50, while 0 gives 100 and 1.7 gives 0. Unlike stability, these warnings fire only
    /// strictly outside the range.
    /// </summary>
    public static int GetRecoilAsPercent(float recoil)
    {
        float recoilMin = 0.00f;
        float recoilMax = 1.7f;

        float range = recoilMax - recoilMin;

        if (recoil < recoilMin)
            Debug.LogWarning("recoil value is <= the hard coded minimum value. Change recoil value or the minimum value to keep result between 0 and 100");

        if (recoil > recoilMax)
            Debug.LogWarning("recoil value is >= the hard coded maximum value. Change recoil value or the maximum value to keep result between 0 and 100");

        float recoilAsPercentFloat = (recoil - recoilMin) / range;

        return Mathf.RoundToInt((1.0f - recoilAsPercentFloat) * 100); //math never checks out, we have to do some rounding
    }

    public override bool IsItemBought()
    {
        return false;
    }

    protected override void OnItemBought()
    {
    }

    public void RefreshStats()
    {
    }

    /// <summary>
    /// Returns true as soon as any upgrade type still has a count below its cap, and false when all
    /// are capped or the dictionary is empty.
    /// </summary>
    public bool UpgradesAvailable()
    {
        foreach (WeaponUpgrade u in upgrades.Values)
        {
            if (u.UpgradeAvailable())
                return true;
        }
        return false;
    }
}
