using UnityEngine;
using System.Collections.Generic;

  //==================================================
  //==================================================
   public class DuckFX : MonoBehaviour {
     
     /// <summary>
     /// Singleton handle assigned in Awake; the most recently awakened instance wins, so only one
     /// DuckFX should exist per scene.
     /// </summary>
     public static DuckFX m;
     public AudioClip[] sfx;
     public List<GameObject> FXList = new List<GameObject>();
     public List<GameObject> FXListVarmint = new List<GameObject>();
     /// <summary>
     /// Indexed by (int)DuckBoostFXType. The constructor argument is only capacity, so the list
     /// starts empty and Awake must add the slots.
     /// </summary>
     public List<bool> WhatFXAreActiveList = new List<bool>(7);//size depndent on number of FX: fire, electrify, spice, ice
     public Camera DuckCam;
     public GameObject WaterSplashFX;
	 
	 /// <summary>
	 /// Fills seven false flags so indexing by effect type works. Calling TurnOnFX before Awake
	 /// would throw ArgumentOutOfRange.
	 /// </summary>
	 void Awake(){
		 m = this;
        
         //size list set based on duck enum
         //otherwise can't add.
         for(int i=0;i<7;i++)
         {
            WhatFXAreActiveList.Add(false);
         }
     }

    void Start()
    {
     
    }

    public void TurnOnFX(DuckBoostFXType WhatToTurnOn)
    {
        // Only a false-to-true change has side effects, so turning the same effect on twice
        // toggles the crosshair once.
        if (WhatFXAreActiveList[(int)WhatToTurnOn] == false) 
        {
            WhatFXAreActiveList[(int)WhatToTurnOn] = true;
            
            if ((WhatToTurnOn == DuckBoostFXType.IceShot)&&(HuntController.m!=null))
                HuntController.m.setCrossHairPrecise(true);
        }
    }

    //======================================
    // AllDucksInView: explode every visible duck
    //======================================  
    public void AllDucksInView(DuckBoostFXType EffectToTrigger)
    {
        if (sfx[0] != null)
          AUDIO.m.PlaySound(sfx[0], Camera.main.transform.position, 1, 0.8f, false, null, 100);

        int numDuckIn = 0;
        Debug.Log("Explosion, numDucks in is HuntController.m.spawnDucks[]=" + HuntController.m.duckList.Count);
        // Walks backwards so that ducks removed from duckList during OnGotExploded do not shift
        // the unvisited indices.
        for (int i = HuntController.m.duckList.Count - 1; i >= 0; i--)
        {//could lag?!
            AnimalAi duckExplode = HuntController.m.duckList[i];

            if (duckExplode == null)
                continue;   

           if ((duckExplode.health > 0)&&(duckExplode!=null)
                    && (duckExplode.gameObject != null))
             {
                SkinnedMeshRenderer r = duckExplode.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                // isVisible is true if any camera renders the mesh, including the scene view
                // camera in the editor, not only DuckCam.
                if (r && r.isVisible)
                {
                    numDuckIn++;
                    duckExplode.OnGotExploded();
                }
             }//if health>0 & it's not null
        
        }//for every duck
    }



    public void WaterSplash(Vector3 posn)
    {
        GameObject waterSplashObj;
        waterSplashObj = Instantiate(WaterSplashFX, posn, Quaternion.identity) as GameObject;

    }

    public void ExplodeDuck(GameObject Duck)
    {
        GameObject explosion;

        explosion = Instantiate(FXList[0], Duck.transform.position, Quaternion.identity) as GameObject;

    }
    public bool iceActive()
    {
        return WhatFXAreActiveList[(int) DuckBoostFXType.IceShot];
    }

    //----------
    //turn off effect that we don't want.
    //Baically turn off effects.
    public void TurnOffFX(DuckBoostFXType WhatToTurnOff)
    {
        if (WhatFXAreActiveList[(int)WhatToTurnOff] == true)
        {
            WhatFXAreActiveList[(int)WhatToTurnOff] = false;
            if ((WhatToTurnOff == DuckBoostFXType.IceShot) && (HuntController.m != null))
                HuntController.m.setCrossHairPrecise(false);
        }

    }
    //----------
    //turn off every effect that we don't want.
    //Baically turn off effects.
    public void TurnOffAllOtherFX(DuckBoostFXType DontTurnOff )
    {

        // Leaves the kept flag as it was rather than forcing it on. Clearing IceShot here skips
        // setCrossHairPrecise(false), unlike TurnOffFX.
        for (int i = 0; i < WhatFXAreActiveList.Count; i++)
        {
            if (i != (int)DontTurnOff)
                WhatFXAreActiveList[i] = false;
        }
    }


    //--------------------------------------------------
    // DeadDuckDoFX: spawn the active booster effects on a killed duck
    //--------------------------------------------------
    public void DeadDuckDoFX(GameObject Duck)
    {
        // Several flags can be active at once, so one kill may spawn several prefabs. FXList and
        // FXListVarmint need an entry for every active index.
        for (int i = 0; i < WhatFXAreActiveList.Count; i++)
        {
            GameObject obj = null;

            if (WhatFXAreActiveList[i] == true)
            {
                //this is a hack to skip one of the chain lightning 
                // chicks so the animation matches
                if ((i == 1) && (KillStreakScript.m.SkipThisOneForExtraChainLighting == true))
                {
                    KillStreakScript.m.SkipThisOneForExtraChainLighting = false;
                }
                else
                {

                    bool isDuckshooter = true;
                    if (MiniGameManager.m.duckShoot)
                    {
                        isDuckshooter = true;
                        obj = Instantiate(FXList[i], Duck.transform.position, Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        isDuckshooter = false;
                        obj = Instantiate(FXListVarmint[i], Duck.transform.position, Quaternion.identity) as GameObject;
                    }


                    //FX prefabs modify to match the object they're handling for a death FX.
                    AnimalAi duckani = Duck.GetComponent<AnimalAi>();
                    // By this point obj always exists, because both branches above instantiate
                    // before the switch runs.
                    switch ((DuckBoostFXType)i)
                    {
                        case DuckBoostFXType.Fire:
                            break;

                        case DuckBoostFXType.Electric:
                            obj.GetComponent<ChainLightning>().StartItUp(Duck.GetComponent<AnimalAi>());
                            break;

                        case DuckBoostFXType.Spice:
                            //explode and Parent under  chicken roast AP
                            if (WhatFXAreActiveList[(int)DuckBoostFXType.Electric] == false)
                            {
                                if (isDuckshooter)
                                {
                                    duckani.SwapForRoastDuckModel();
                                    obj.transform.parent = Duck.transform.FindChild("RoastChicken(Clone)");
                                }
                                else
                                    obj.transform.parent = Duck.transform;
                            }
                            else//electric too
                            {
                                if (isDuckshooter)
                                    obj.transform.parent = Duck.transform.FindChild("CharredChicken(Clone)");
                                else
                                    obj.transform.parent = Duck.transform;
                            }
                            break;

                        case DuckBoostFXType.IceShot:
                            // Freezing is skipped when electric is active, but the ice prefab is
                            // still parented below.
                            if (WhatFXAreActiveList[(int)DuckBoostFXType.Electric] == false)//no ice plus electric now
                            {
                                duckani.iceMe();
                            }


                            Transform FXParent = Duck.transform;
                            
                            //if it's spiced then parent the ice to the roasted body.
                            //otherwise disregard the roast body
                            if((WhatFXAreActiveList[(int)DuckBoostFXType.Spice]) && (isDuckshooter))
                               FXParent = Duck.transform.FindChild("RoastChicken(Clone)");//e.g. instantiate ice as its child

                            obj.transform.parent = FXParent;
                            break;
                        case DuckBoostFXType.Fart:

                            break;
                    }//switch

                }
            } // if fx is active
        }// for every fx
    }//deadducks
}
