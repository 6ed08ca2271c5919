/*
 * Holds per-class weapon data: the class number and penetration, both read from the loaded
 * properties on every access, and one WeaponUpgradeData per upgrade type.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class WeaponClassData : UniqueToolItem
{
    public int classNum { get { return _v.GetPropInt("Class"); } }
    public float penetration { get { return _v.GetPropFloat("Penetration"); } }
    public Dictionary<WeaponUpgradeTypes, WeaponUpgradeData> upgradeData = new Dictionary<WeaponUpgradeTypes, WeaponUpgradeData>();

    public override void Load(ViewableItem viewableItem)
    {
        base.Load(viewableItem);

        foreach (WeaponUpgradeTypes t in Enum.GetValues(typeof(WeaponUpgradeTypes)))
        {
            // Keys are built from the enum name, for example "damage Upgrade Amount" and "damage
            // Upgrade Costs".
            WeaponUpgradeData d = new WeaponUpgradeData(this, t, _v.GetPropFloat(t + " Upgrade Amount"), _v.GetProp(t + " Upgrade Costs"));
            upgradeData.Add(t, d);
        }

    }
}
