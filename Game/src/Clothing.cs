/*
 * Turns a loaded store entry into a wearable item by mapping its "Clothing Type" text onto the
 * ClothingType enum after the base class has loaded.
 */
using UnityEngine;

[System.Serializable]
public class Clothing : StoreItem
{
    public ClothingType clothingType { get; protected set; }
    public Region region;

    public override void Load(ViewableItem viewableItem)
    {
        base.Load(viewableItem);

        // Matching is exact and case-sensitive, so any other text, such as "hat", logs an error
        // and leaves clothingType at its previous value.
        switch (_v.GetProp("Clothing Type"))
        {
            case "Hat":
                clothingType = ClothingType.hat;
                break;
            case "Upper Body":
                clothingType = ClothingType.upperBody;
                break;
            case "Lower Body":
                clothingType = ClothingType.lowerBody;
                break;
            default:
                Debug.LogError(name + " - Unknown clothing type " + _v.GetProp("Clothing Type"));
                break;
        }
    }

    public void LinkWithRegion()
    {
    }

    public override bool IsItemBought()
    {
        return false;
    }

    protected override void OnItemBought()
    {
    }
}
