/*
 * Holds the prize a chest gives; the chest game assigns it through SetTypeOfPrize and reads
 * TypeToGive when the chest opens.
 */
using UnityEngine;

public class ChestInfoScript : MonoBehaviour {

    public enum PrizeType
    {
        BoostChain,
        BoostChainDouble,
        BoostExplode,
        BoostExplodeDouble,
        BoostFreeze,
        BoostFreezeDouble,
        BoostIceShot,
        BoostIceShotDouble,
        Gun,
        None
    }

    public PrizeType TypeToGive;



    public void SetTypeOfPrize(PrizeType Type)
    {
        TypeToGive = Type;
    }



}
