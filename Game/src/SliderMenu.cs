/*
 * Resizes a horizontal button bar to fit its visible buttons. SetScale counts hidden Video, Cloud
 * and Redeem buttons, narrows the background by buttonHeight for each, and shifts each visible
 * button right by buttonHeight per hidden button ahead of it. Inventory is never counted as
 * hidden. Call it after changing any button's active state.
 */
using UnityEngine;

public class SliderMenu : MonoBehaviour
{
    public GameObject BG;
    public Vector3 orgBgSize = new Vector3(357,85,1);
    public int buttonHeight = 57;
    public GameObject VideoButton;
    public GameObject CloudButton;
    public GameObject InventoryButton;
    public GameObject RedeemButton;
    public Vector3 VideoButtonPos;
    public Vector3 CloudButtonPos;
    public Vector3 InventoryButtonPos;
    public Vector3 RedeemButtonPos;


    float offset = 0;
    int hiddenBtnCount = 0;

    public void SetScale()
    { 
        //Resize the bg and the button positons
        offset = 0;
        hiddenBtnCount = 0;

        // Cloud visibility comes from its name: any name containing "hide" deactivates it.
        CloudButton.gameObject.SetActive(!CloudButton.name.Contains("hide"));
        if (VideoButton == null || !VideoButton.activeSelf)
            hiddenBtnCount++;
        if (!CloudButton.gameObject.activeSelf)
            hiddenBtnCount++;
        if (RedeemButton == null || !RedeemButton.activeSelf)
            hiddenBtnCount++;

        // Example: Video and Redeem hidden gives offset 2 * 57 = 114, so width becomes 357 - 114 =
        // 243.
        offset = (buttonHeight * hiddenBtnCount);

        float newWidth = orgBgSize.x - offset;

        BG.transform.localScale = new Vector3(newWidth, orgBgSize.y, orgBgSize.z);

        //Move the buttons
        hiddenBtnCount = 0;
        // Only Video lies before Cloud, so at most one slot is counted here.
        if (CloudButton.gameObject.activeSelf)
        {
            if (VideoButton == null || !VideoButton.activeSelf)
                hiddenBtnCount++;
            CloudButton.transform.localPosition = new Vector3(CloudButtonPos.x + (buttonHeight * hiddenBtnCount), CloudButtonPos.y, CloudButtonPos.z);
        }

        hiddenBtnCount = 0;
        if (VideoButton == null || !VideoButton.activeSelf)
            hiddenBtnCount++;
        if (!CloudButton.gameObject.activeSelf)
            hiddenBtnCount++;

        // Inventory follows Video and Cloud; with both hidden it shifts by 114.
        InventoryButton.transform.localPosition = new Vector3(InventoryButtonPos.x + (buttonHeight * hiddenBtnCount), InventoryButtonPos.y, InventoryButtonPos.z);

        if (RedeemButton != null && RedeemButton.activeSelf)
        {
            hiddenBtnCount = 0;
            if (VideoButton == null || !VideoButton.activeSelf)
                hiddenBtnCount++;
            if (!CloudButton.gameObject.activeSelf)
                hiddenBtnCount++;

            // Redeem shifts by hidden buttons ahead of it, not by itself.
            RedeemButton.transform.localPosition = new Vector3(RedeemButtonPos.x + (buttonHeight * hiddenBtnCount), RedeemButtonPos.y, RedeemButtonPos.z);
        }
    }
}
