/*
 * Every frame, copies the active state, image colour and clickable and enabled flags from
 * btnToMatch onto each follower button, each part switched by its own bool. Nothing happens while
 * btnToMatch is null, and null or destroyed followers are skipped.
 */
using UnityEngine;

public class MatchGpcBtn : MonoBehaviour {

    public GpcBtn btnToMatch;
    public GpcBtn[] btnsToFollowMatch;

    public bool matchActive = true;
    public bool matchColor = true;
    public bool matchClickableAndEnabled = true;

    void Update()
    {
        if (btnToMatch == null) return;

        foreach (GpcBtn btn in btnsToFollowMatch)
        {
            if (!btn) continue;

            if (matchActive)
            {
                // SetActive is only called when the two states differ, so followers that are
                // already in sync are left untouched.
                if (!btnToMatch.gameObject.activeInHierarchy && btn.gameObject.activeInHierarchy)
                {
                    btn.SetActive(false);
                }
                else if (btnToMatch.gameObject.activeInHierarchy && !btn.gameObject.activeInHierarchy)
                {
                    btn.SetActive(true);
                }
            }

            if (matchColor)
            {
                // The colour is copied only when both buttons have an image with a target.
                if (btn.imageBtn && btn.imageBtn.target && btnToMatch.imageBtn && btnToMatch.imageBtn.target)
                {
                    btn.imageBtn.target.color = btnToMatch.imageBtn.target.color;
                }
            }

            if (matchClickableAndEnabled)
            {
                btn.clickable = btnToMatch.clickable;
                btn.enabled = btnToMatch.enabled;
            }
        }
    }
}
