/*
 * Each LateUpdate, also in the editor, places this object between two local positions by a
 * UISprite's fillAmount, plus an offset; assigned transforms overwrite the stored end points
 * first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LerpPositionFromSpriteFill : MonoBehaviour
{
    public UISprite sprite;
    public Transform transform0;
    public Transform transform1;
    public Vector3 vector0;
    public Vector3 vector1;
    public Vector3 offset;

    Transform transform;
    void LateUpdate()
    {
        if (!this.transform)
        {
            this.transform = this.GetComponent<Transform>();
        }
        if (!this.sprite)
            return;

        if (this.transform0)
        {
            this.vector0 = this.transform0.localPosition;
        }
        if (this.transform1)
        {
            this.vector1 = this.transform1.localPosition;
        }

        // Fill 0.5 with ends (0,0,0) and (10,0,0) gives (5,0,0), then the offset is added.
        this.transform.localPosition = Vector3.Lerp(this.vector0, this.vector1, this.sprite.fillAmount) + this.offset;
    }
}
