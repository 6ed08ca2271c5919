/*
 * Flashes a spending amount and icon with position and color tweens on both. Awake resets and
 * disables the four tweens and hides the object, so it stays invisible until ShowIndicator.
 * ShowIndicator sets the text and icon, activates the object, then enables, resets and plays each
 * tween forward so every call restarts the animation from the start. Hide deactivates the object
 * and rewinds the tweens for the next show. The amount and icon fields must both have
 * TweenPosition and TweenColor components.
 */
using UnityEngine;

public class SpendingIndicator : MonoBehaviour
{
    public UILabel amount;
    public Transform icon;

    Transform parent;

    public Camera UiCamera
    {
        get
        {
            // Requires the parent to carry a UIAnchor; otherwise this throws.
            return transform.parent.GetComponent<UIAnchor>().uiCamera;
        }
    }

    void Awake()
    {
        amount.gameObject.GetComponent<TweenPosition>().Reset();
        amount.gameObject.GetComponent<TweenColor>().Reset();
        amount.gameObject.GetComponent<TweenPosition>().enabled = false;
        amount.gameObject.GetComponent<TweenColor>().enabled = false;

        icon.gameObject.GetComponent<TweenPosition>().Reset();
        icon.gameObject.GetComponent<TweenColor>().Reset();
        icon.gameObject.GetComponent<TweenPosition>().enabled = false;
        icon.gameObject.GetComponent<TweenColor>().enabled = false;

        gameObject.SetActive(false);
    }

    public void ShowIndicator(string inSpriteName, string inAmount)
    {
        amount.text = inAmount;
        icon.SetIconKeepSizePreserveRatio(inSpriteName);

        gameObject.SetActive(true);

        amount.gameObject.GetComponent<TweenPosition>().enabled = true;
        amount.gameObject.GetComponent<TweenColor>().enabled = true;
        // Resetting before Play restarts the tween from its beginning even when a previous show
        // was mid-animation.
        amount.gameObject.GetComponent<TweenPosition>().Reset();
        amount.gameObject.GetComponent<TweenColor>().Reset();
        amount.gameObject.GetComponent<TweenPosition>().Play( true );
        amount.gameObject.GetComponent<TweenColor>().Play(true);

        icon.gameObject.GetComponent<TweenPosition>().enabled = true;
        icon.gameObject.GetComponent<TweenColor>().enabled = true;
        icon.gameObject.GetComponent<TweenPosition>().Reset();
        icon.gameObject.GetComponent<TweenColor>().Reset();
        icon.gameObject.GetComponent<TweenPosition>().Play( true );
        icon.gameObject.GetComponent<TweenColor>().Play(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        amount.gameObject.GetComponent<TweenPosition>().enabled = false;
        amount.gameObject.GetComponent<TweenColor>().enabled = false;
        // Rewinding here leaves the tweens at their start pose for the next ShowIndicator.
        amount.gameObject.GetComponent<TweenPosition>().Reset();
        amount.gameObject.GetComponent<TweenColor>().Reset();

        icon.gameObject.GetComponent<TweenPosition>().enabled = false;
        icon.gameObject.GetComponent<TweenColor>().enabled = false;
        icon.gameObject.GetComponent<TweenPosition>().Reset();
        icon.gameObject.GetComponent<TweenColor>().Reset();
    }
}
