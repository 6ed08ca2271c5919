/*
 * Describes one possible reward drop, an item with an amount and a chance, and hands it out when a
 * random roll succeeds. It can be built from editor data, where amount and chance are checked, or
 * directly from values with no checks. TryGiveLoot picks how to grant the reward from the item's
 * runtime type. Currency packs notify every MenuController in the scene, experience rewards go to
 * PlayerData, and other items are force-bought up to the amount while buying more is still
 * allowed.
 */
using System;
using UnityEngine;

public class LootItem
{
    public LootItem(ViewableItem v)
    {
        amount = v.GetPropInt("Amount");
        dropChance = v.GetPropFloat("Chance");
        storeItem = LoadOrCreateItem(v, amount);

        // The checks run only when an item was produced. A non-positive amount becomes 1, while an
        // out-of-range chance is only reported and kept.
        if (storeItem != null)
        {
            if (amount <= 0)
            {
                Debug.LogWarning("reward item amount set to " + amount + " for item " + storeItem.name);
                amount = 1;
            }

            if (dropChance <= 0 || dropChance > 1)
                Debug.LogWarning("reward drop chance for set to " + dropChance + " for item " + storeItem.name);
        }
    }

    public LootItem(StoreItem itemToDrop, float chanceToDrop, int Amount)
    {
        storeItem = itemToDrop;
        dropChance = chanceToDrop;
        amount = Amount;
    }

    public StoreItem storeItem { get; private set; }
    public float dropChance { get; private set; }
    public int amount { get; private set; }

    public static StoreItem LoadOrCreateItem(ViewableItem v, int amount)
    {
        StoreItem item = null;

        return item;
    }

    public bool TryGiveLoot()
    {
        return TryGiveLoot(dropChance);
    }
    public bool TryGiveLoot(float chanceToDrop)
    {
        // Random.Range over floats includes both ends, so a chance of 1 always succeeds and a
        // negative chance never does.
        bool isRewarded = false;
        //roll the dice
        if (UnityEngine.Random.Range(0f, 1f) <= chanceToDrop)
        {
            // storeItem must be non-null once the roll succeeds, since its name is read before any
            // type test.
            Debug.Log(amount + " " + storeItem.name + "'s rewarded "); //log the handout

            isRewarded = true;
            //give the reward to the receiving person
            if (storeItem is HardCurrencyPack)
            {
                MenuController[] mcs = UnityEngine.Object.FindObjectsOfType(typeof(MenuController)) as MenuController[];
                foreach (MenuController mc in mcs)
                {
                    mc.OnHardCurrencyRefilled();
                }
            }
            else if (storeItem is SoftCurrencyPack)
            {
                MenuController[] mcs = UnityEngine.Object.FindObjectsOfType(typeof(MenuController)) as MenuController[];
                foreach (MenuController mc in mcs)
                {
                    mc.OnSoftCurrencyRefilled();
                }
            }
            else if (storeItem is ExpReward)
            {
                PlayerData.m.AddEXP((storeItem as ExpReward).amount);
            }
            else if (storeItem.CanBuyMore())
            {
                // Example: with amount 3 and only one more purchase allowed, one copy is granted
                // and the method still returns true. It returns false only when nothing could be
                // bought at the start.
                for (int i = 0; i < amount; ++i)
                {
                    if (storeItem.CanBuyMore())
                        storeItem.ForceBuyItem(); //give sword, gun, etc
                    else
                        break;
                }
            }
            else
            {
                Debug.Log(storeItem.name + " quantity limit reached, item not awarded");
                isRewarded = false;
            }
        }

        return isRewarded;
    }

}
