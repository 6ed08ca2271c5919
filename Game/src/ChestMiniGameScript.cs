using UnityEngine;
using System.Collections.Generic;

public class ChestMiniGameScript : MenuController {
    
    string ChestOpenName = "chest-open";

    /// <summary>
    /// These are cumulative upper edges for a roll of 1 to 100. Explosion is 1 to 5 (5%), Chain is
    /// 6 to 15 (10%), Freeze is 16 to 40 (25%) and IceShot is 41 to 100 (60%). The values must stay
    /// ascending.
    /// </summary>
    int ExplosionChance = 5; // sorted in 10s for readiblity,  will make the next chance the upper edge, like 1-10, 11-25, 126-40, 41-100
    int ChainChance = 15;
    int FreezeChance = 40;
    int IceShotChance = 100;
    
    int NumberOfPicks; //the number you want displaed in text
    int NumberOfChests; // number of chests in game, kinda

    [HideInInspector]
    public static ChestMiniGameScript m;

    public List<GameObject> SetUpParents;
    public tk2dTextMesh TitleText;

    int ParentIndex;

    void Start () {
        m = this;
        _camera.enabled = false;
        this.enabled = false;
        
	}

    /// <summary>
    /// SetUpParents is indexed by chest count minus one, so it needs an entry for every chest count
    /// used. Each layout needs that many children with ChestInfoScript, in button order.
    /// </summary>
    public void SetUpChestGame(int PassedNumberOfChests, int PassedNumberOfPicks)
    {
        MenuController.SetMenu(this, false, false);
        _camera.enabled = true;
        this.enabled = true;

        NumberOfPicks = PassedNumberOfPicks;
        NumberOfChests = PassedNumberOfChests;
        ParentIndex = NumberOfChests-1; // hack to get it to work easly
        if (NumberOfPicks == 1) { 
            TitleText.text = "PICK " + NumberOfPicks.ToString() + " CHEST"; // im being a jerk on pluralization, never took to consideration other langues do u know
        }                                                                   // this used to be a 50 line switch statment not it is one line funny how that happens
        else                                                                // custom fonts will blow up if they don't support the string
        {
            TitleText.text = "PICK " + NumberOfPicks.ToString() + " CHESTS"; // has text
        }

        SetUpParents[ParentIndex].SetActive(true);
        for(int i = 0; i < PassedNumberOfChests; i++)// since my set up parents are childrend of gameobject the fist child is at 0
        {
            // sets the gameobject up to the correct type
            SetUpParents[ParentIndex].transform.GetChild(i).GetComponent<ChestInfoScript>().SetTypeOfPrize(GetPrizeType());
        }
    }

    ChestInfoScript.PrizeType GetPrizeType()
    {
        // Range(1, 101) gives 1 to 100 for integers, because the upper bound is excluded.
        int rando = Random.Range(1, 101);
        ChestInfoScript.PrizeType Thetr = ChestInfoScript.PrizeType.None;

        if (rando <= ExplosionChance) {
            Thetr = ChestInfoScript.PrizeType.BoostExplode;
        } else if (rando <= ChainChance) {
            Thetr = ChestInfoScript.PrizeType.BoostChain;
        } else if (rando <= FreezeChance) {
            Thetr = ChestInfoScript.PrizeType.BoostFreeze;
        } else if (rando <= IceShotChance) {
            Thetr = ChestInfoScript.PrizeType.BoostIceShot;
        }    
            
        return Thetr;
    }

    public override bool Button_Pressed(string button_name) {

        Debug.Log("CHEST MINIGAME button pressed name is " + button_name);
        bool Success = true;
        switch (button_name)
        {
            case "Button_Back":
            case "Back": BackButtonPressed(); break;
			// Clicks are ignored once no picks are left.
			case "Chest1":case "Chest2":case "Chest3":case "Chest4":case "Chest5":case "Chest6":
				if (NumberOfPicks > 0) {
					ClickedChest(button_name);
				}
				break;
            default: Success = false; break;
        }
        return Success;
    }

	void ClickedChest(string ButtonName)
    {
        GameObject obj = SetUpParents[ParentIndex].transform.FindChild(ButtonName).gameObject;
        tk2dSprite s = obj.GetComponent<tk2dSprite>();
        // An already open chest does not use up a pick. The open sprite also marks the chest as
        // taken.
        if (s.spriteId != s.GetSpriteIdByName(ChestOpenName))
        {
            Debug.Log("CLICKED CHEST, play sound");
            AUDIO.m.playMenuSound(AUDIO.m.sfx_wonCash, 1f);
            NumberOfPicks--;
            s.spriteId = s.GetSpriteIdByName(ChestOpenName);
            switch (obj.GetComponent<ChestInfoScript>().TypeToGive)
            {
                case ChestInfoScript.PrizeType.None: break;
                case ChestInfoScript.PrizeType.BoostChain: break;
                case ChestInfoScript.PrizeType.BoostExplode: break;
                case ChestInfoScript.PrizeType.BoostFreeze: break;
                case ChestInfoScript.PrizeType.BoostIceShot: break;

            }
            Debug.LogError("Prize is " + obj.GetComponent<ChestInfoScript>().TypeToGive);
        }

        // When the last pick is used, the menu closes after 2 seconds so the result can be seen.
        if (NumberOfPicks == 0)
        {
            Debug.LogError("chest game done do other stuff yet to be determaned");
            Invoke("BackButtonPressed", 2);
        }
    }

    /// <summary>
    /// Hides every layout so the next SetUpChestGame starts with only one active.
    /// </summary>
    public override void BackButtonPressed()
    {
        MenuController.GoBackOneMenu();
        foreach (GameObject g in SetUpParents)
        {
            g.SetActive(false);
        }
        _camera.enabled = false;
        this.enabled = false;

    }
}
