/*
 * When a duck is struck, shocks the nearby living ducks and then swaps the struck duck for its
 * burnt model. StartItUp stores the struck duck's AI and gathers ready ducks that are not dying or
 * dead within 6 units, ordered nearest first. It asks HuntController to draw a chain to each one
 * that still has health and calls OnGotShocked on it. A flag on KillStreakScript can skip one
 * search and is reset when used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Schema;


public class ChainLightning : MonoBehaviour {

   public AnimalAi MyAIScript;
    private float maxRadiusForChain = 6;


    public void StartItUp(AnimalAi script)
    {
        MyAIScript = script;
       
        FindDucksToChainTo();
        MyAIScript.SwapForBurntDuckModel();
            
    }

    void FindDucksToChainTo()
    {
        if (KillStreakScript.m.SkipThisOneForExtraChainLighting){
            KillStreakScript.m.SkipThisOneForExtraChainLighting = false;
        } else {
            List<DuckInfo> info = new List<DuckInfo>(); // this is disterbingly large
            AnimalAi animalAi = null;

            foreach (AnimalAi daCrda in HuntController.m.duckList) // go through list of ducks to find which ones can be affected by this function, then sort by distance
            {
                if (daCrda.ready && daCrda.state != AnimalAi.animalStates.dying && daCrda.state != AnimalAi.animalStates.dead)
                {
                    animalAi = daCrda;
                    // This is the plain distance, not a squared one, and it is compared directly
                    // to the 6 unit radius.
                    float distancefromusSq = (transform.position - animalAi.transform.position).magnitude;

                    if (distancefromusSq <= maxRadiusForChain)
                    {
                        bool entered = false;
                        // Insertion keeps the list sorted: distances 4, 2, 5 build [4], then [2,
                        // 4], then [2, 4, 5]. A tie goes after the existing entry because the test
                        // is strict.
                        for (int i = 0; i < info.Count; i++)
                        {
                            if (distancefromusSq < info[i].DistanceAway)
                            {
                                entered = true;
                                DuckInfo infoThing = new DuckInfo();
                                infoThing.myAi = animalAi;
                                infoThing.DistanceAway = distancefromusSq;
                                info.Insert(i, infoThing);
                                break;
                            }
                        }

                        if (!entered)
                        {
                            DuckInfo infoThing = new DuckInfo();
                            infoThing.myAi = animalAi;
                            infoThing.DistanceAway = distancefromusSq;
                            info.Insert(info.Count, infoThing);
                        }
                    }
                }
            }

            for (int i = 0; i < info.Count; i++)
            {

                // Health is checked again at chain time, so ducks at zero health get no chain.
                if (info[i].myAi.health > 0)
                {
                    GameObject g = info[i].myAi.gameObject;
                    HuntController.m.chainLightning(g, MyAIScript.gameObject);
                    info[i].myAi.OnGotShocked();
                }
            }
        }

    }

    struct DuckInfo {
        public float DistanceAway;
        public AnimalAi myAi; //yup
    }

}
