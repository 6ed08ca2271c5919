/*
 * Fills one store card from an item's string table. Setup sets the name, icon and cost icon, then
 * toggles the locked and unlocked panels. Next it shows at most one of the pack,
 * building-character or currency info panels. Last, it switches the price display between a text
 * price for real money and a currency icon otherwise. Child objects are looked up by name under
 * the card. StoreItemData holds per-item values such as ids, cost and currency type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreItemScript : MonoBehaviour {

	public int index;
	public UILabel NameText;
	public UILabel CharacterName;
	public Transform Icon;
	public Transform CostIcon;
	public UILabel CostText;

	internal SerializableSortedStrings data;
	internal GpcBtn btn;
    
    public List<UIAtlas> potentialAtlases = new List<UIAtlas>();

	public void Setup(SerializableSortedStrings Data, string cost, MainControlScript.CurrencyTypes ct, string lockedText) {
		// locked is true when lockedText is null or empty. In that case uiUnLocked is shown and
		// uiLocked hidden, otherwise the reverse, and lockedText goes to LockText either way.
		bool locked = string.IsNullOrEmpty(lockedText);

		data = Data;
		NameText.text = data["Display Name"];

		// Packs are recognised only by their exact display name, which also decides the icon
		// layout and the info panel shown below.
		bool isStarterPack = data["Display Name"] == "Starter Pack";
		bool isBoosterPack = data["Display Name"] == "Booster Pack";

		if(isStarterPack || isBoosterPack)
		{
			// Pack icons get a fixed 250 by 250 scale and sit near the centre at y = -7.
			Vector3 scale = Icon.localScale;
			scale.x = 250;
			scale.y = 250;
			Icon.localScale = scale;

			Vector3 position = Icon.localPosition;
			position.x = 0;
			position.y = -7;
			Icon.localPosition = position;
		}

		// Characters with a full-body icon use that image, and every other item uses its named
		// icon; if the icon cannot be set, the Icon object is hidden instead.
		if (data["Tag"] == "Character" && !string.IsNullOrEmpty(data["Full Body Icon"])) {
				if (!Icon.SetIconKeepSizePreserveRatio (ToolHelper.GetIconPath (data) + data ["Full Body Icon"])) {
					Icon.SetActive (false);
				}
		}
		else if (!Icon.SetIconKeepSizePreserveRatio (ToolHelper.GetIconPathWithName(data))) {
			Icon.SetActive(false);
		}
		// An event currency takes precedence over the item's normal currency type when choosing
		// the cost icon.
		if (!string.IsNullOrEmpty(data["Event Currency"])) 
		{
			CostIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(data["Event Currency"]));
		}
		else 
		{
			CostIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType (ToolHelper.GetCurrencyType(data)));
		}
		// cost is already a string, so CostText shows it unchanged; for real-money items it is
		// hidden further down.
		CostText.text = cost.ToString();

		Transform locked_tf = transform.FindRecursive("uiLocked");
		Transform unlocked_tf = transform.FindRecursive("uiUnLocked");

		if (locked) {
			locked_tf.SetActive(false);
			unlocked_tf.SetActive(true);

		} else {
			locked_tf.SetActive(true);
			unlocked_tf.SetActive(false);
		}
		transform.FindRecursive("LockText").SetText(lockedText);

		//Hiding the concession item info part
		Transform concessionInfoParent = transform.FindChild("ConcessionInfoParent");
		// The concession panel starts hidden and is reopened only for buildings below.
		concessionInfoParent.SetActive(false);

        // New - Booster Pack
        // --- Currency Item data if any
        Transform currencyInfoParent = transform.FindChild("CurrencyInfoParent");
        currencyInfoParent.SetActive(false);
        // --- Start Pack data if any
        Transform starterPackInfo = transform.FindChild("StarterPackInfo"); // predefined and moved in the prefab
        if(isStarterPack)
        {
            // get the currency number and activate
            int currencyPack = PluginsManager.GetVariableValue<int>("starter_pack_currency");
            // currency UI
            currencyInfoParent.SetActive(false);
            // Packs show the amount of currency they grant, read through PluginsManager, in the
            // starter-pack panel; the Booster Pack branch does the same with
            // booster_pack_currency.
            starterPackInfo.SetActive(true);
            starterPackInfo.SetText("" + currencyPack);

            // hiding the concession item info part
            concessionInfoParent.SetActive(false);
            concessionInfoParent.FindRecursive("InfoButton").SetActive(false);
            transform.FindRecursive("CharacterNameBack").SetActive(false);
        }
        else if(isBoosterPack)
        {
            // get the currency number and activate
            int currencyPack = PluginsManager.GetVariableValue<int>("booster_pack_currency");
            // currency UI
            currencyInfoParent.SetActive(false);
            starterPackInfo.SetActive(true);
            starterPackInfo.SetText("" + currencyPack);

            // hiding the concession item info part
            concessionInfoParent.SetActive(false);
            concessionInfoParent.FindRecursive("InfoButton").SetActive(false);
            transform.FindRecursive("CharacterNameBack").SetActive(false);
        }
        else
        {
            // hide the starter pack info
            starterPackInfo.SetActive(false);

            // Buildings show the character tied to them; when GenericEditor has no such item, the
            // icon, its back and the name are cleared.
            if (data["Tag"] == "Building") {
                concessionInfoParent.SetActive(true);

                ViewableItem charViewable = GenericEditor.GetItem(data["Character"]);
                if(charViewable != null)
                {
                    concessionInfoParent.FindRecursive("CharacterIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(charViewable) + charViewable["Full Body Icon"]);
                    CharacterName.text = charViewable.Properties["Display Name"];
                }
                else
                {
                    concessionInfoParent.FindRecursive("CharacterIcon").SetActive(false);
                    concessionInfoParent.FindRecursive("CharacterIconBack").SetActive(false);
                    CharacterName.text = string.Empty;
                }

                if(charViewable)
                {
                    // With a character present, the building icon is moved up to y = 20 and the
                    // name strip is shown.
                    Vector3 position = Icon.localPosition;
                    position.x = 0;
                    position.y = 20;
                    Icon.localPosition = position;
                    concessionInfoParent.FindRecursive("CharacterNameBack").SetActive(true);
                    concessionInfoParent.FindRecursive("CharacterName").SetActive(true);
                }
                else
                {
                    concessionInfoParent.FindRecursive("CharacterNameBack").SetActive(false);
                    concessionInfoParent.FindRecursive("CharacterName").SetActive(false);
                }
            }
            else if (data["Tag"] == "Currency") {
                currencyInfoParent.SetActive(true);

                currencyInfoParent.FindRecursive("Amount Given").SetText(data["Amount Given"]);

                UISprite currencyGivenIcon = currencyInfoParent.FindRecursive("CurrencyGivenIcon").sprite();
                // Only "Hard Currency" uses the keys sprite; any other value, including empty,
                // shows coins.
                if (data["Type of Currency Given"] == "Hard Currency") {
                    currencyGivenIcon.spriteName = "icon-keys";
                } else {
                    currencyGivenIcon.spriteName = "icon-coins";
                }
                currencyGivenIcon.MakePixelPerfect();
            }
        }

        // iap specific
        Transform iapPriceText_tf = transform.FindRecursive("IapPriceText");
        UILabel iapPriceText = null;
        // IapPriceText may be absent, so each use below is null-checked.
        if(iapPriceText_tf)
        {
            iapPriceText = iapPriceText_tf.GetComponent<UILabel> ();
        }

		transform.FindRecursive("Button Parent").SetActive(true);
		// Real-money items show the price string in IapPriceText and hide the currency icon, cost
		// text and buy label; all other items show the currency icon and hide the IAP price.
		if (ct == MainControlScript.CurrencyTypes.RealMoney) {
			CostIcon.SetActive(false);
            // get the iap price
            if(iapPriceText)
            {
                iapPriceText.SetActive(true);
                iapPriceText.text = cost;
            }
            // hide the ui
            CostText.SetActive(false);
			transform.FindRecursive("BuyLabel").SetActive(false);
		}
        else
        {
            // cost icon
            CostIcon.SetActive(true);
            // iap price hide
            if(iapPriceText)
            {
                iapPriceText.SetActive(false);
            }
        }
	}

}

/// <summary>
/// An empty component with no behaviour of its own.
/// </summary>
public class StoreKitEventListener : MonoBehaviour {}

[Serializable]
public class StoreItemData {
	public string ToolId;
	public string DisplayName;
	public MainControlScript.CurrencyTypes costCurrencyType;
	public int cost;
    public string IAPID;
	public GameObject sceneObject;
	public ViewableItem data;
	public int unlocked = 100;
    /// <summary>
    /// The three id lists start empty rather than null.
    /// </summary>
    public List<string> animalIds = new List<string>();
    public List<string> placeableIds = new List<string>();
    public List<string> resourceBundleIds = new List<string>();
}
