/*
 * Shows a popup that lists the possible rewards of an item. On open it clones a hidden template
 * row once per reward entry, fills in each row's text, icon and rarity circle, and then lays out
 * the grid. On close it destroys every cloned row and runs the optional callback. The rows are
 * kept in uiItems between open and close so that they can be removed. Ref points to whichever
 * instance ran Awake last.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewPossibleRewardsMenu : MenuScript
{
    public static ViewPossibleRewardsMenu Ref;
    internal UIDraggablePanel dragPanel;
    internal UIGrid grid;
    Transform itemTemplate;
    internal List<Transform> uiItems = new List<Transform>();
    void Awake()
    {
        Ref = this;
        itemTemplate = transform.FindRecursive("ItemTemplate");
        dragPanel = transform.FindRecursive("DragPanel").GetComponent<UIDraggablePanel>();
        grid = transform.FindRecursive("Grid").GetComponent<UIGrid>();
    }
    protected override void Start()
    {
        base.Start();
    }
    public void OpenMenu(string title, ViewableItem item, string rewardGroup = null, System.Action OnClosedCallback = null)
    {
        Popup.Open("ViewPossibleRewardsMenu",
            (Transform obj) =>
            {
                OpenMenu();
                obj.FindRecursive("TitleText").SetText(title);
                // The template is active only while rows are copied from it, and it is hidden
                // again once the loop ends.
                itemTemplate.SetActive(true);

                var ar = Rewards.GetRewardsUiData(item, true, false, false, rewardGroup);
                foreach (var a in ar)
                {
                    var go = itemTemplate.CopyNGUI();
                    this.uiItems.Add(go);

                    string text = string.Empty;
                    // An amount of "1" or an empty amount is left out, so an amount of "5" with
                    // the display name "Sword" gives "5 Sword".
                    if (!string.IsNullOrEmpty(a["Amount"]) && a["Amount"] != "1")
                        text += a["Amount"] + " ";
                    // Soft currency, hard currency and XP entries show only the amount, for
                    // example "100 ".
                    if (a["metricType"] != "SoftCurrency" && a["metricType"] != "XP" && a["metricType"] != "HardCurrency")
                        text += a["Display Name"];

                    go.FindRecursive("Desc").SetText(text);

                    var icon = go.FindRecursive("Icon");
                    var qmark = go.FindRecursive("QuestionMarkIcon");
                    // If the icon path cannot be set, a question mark is shown in place of the
                    // icon.
                    if (icon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(a)))
                    {
                        icon.SetActive(true);
                        qmark.SetActive(false);
                    }
                    else
                    {
                        icon.SetActive(false);
                        qmark.SetActive(true);
                    }

                    // Rows that get no rarity circle have their icon enlarged by a factor of 1.59.
                    if (!go.FindRecursive("RarityCircle").SetRarityIcon(a))
                    {
                        icon.localScale *= 1.59f;
                    }

                }
                itemTemplate.SetActive(false);
                // The grid is laid out once after all rows exist, and then the scroll panel is
                // reset.
                grid.Reposition();
                dragPanel.ResetPosition();
            },
            (Transform obj) =>
            {
                this.CloseButton();
                // The clones are deactivated and destroyed, and the list is cleared, so the next
                // opening starts with no rows.
                foreach (var tr in uiItems)
                {
                    tr.gameObject.SetActive(false);
                    Destroy(tr.gameObject);
                }
                uiItems.Clear();
                if (OnClosedCallback != null)
                    OnClosedCallback();
            }
        );
    }
    public override void CloseButton()
    {
        Popup.Close();
    }
    protected override void OnGetEscapeKeyUp()
    {
        // Escape closes the popup only while it is open and the menu allows closing on Escape.
        if (isOpen && closeOnGetEscapeKeyUp)
        {
            Popup.Close();
        }
    }
}
