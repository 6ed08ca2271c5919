/*
 * Floats a UI sprite over a world object and bounces it 20 units up and down once per second.
 * GetIcon clones a template under the same UI parent and attaches it to an object. Each frame
 * Update finds a camera whose culling mask includes the object's layer, projects the object into
 * UIRoot coordinates and adds the bounce. An icon with no attached object destroys itself after 5
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BounceIconScript : MonoBehaviour {

	public UISprite Icon;
    public List<UIAtlas> potentialAtlases = new List<UIAtlas>();

    float screenPositionModifier = 1f;

    GameObject attachObj;

    float bounceTime;
    Vector3 offset = Vector3.zero;

    Camera attachObjCamera;

    float noObjectTimer = 0f;
    /// <summary>
    /// The modifier converts screen pixels to UIRoot units; an activeHeight of 720 on a
    /// 1440-pixel-high screen gives 0.5. A UIRoot parent is required.
    /// </summary>
    private void Awake()
    {
        var root = GetComponentInParent<UIRoot>();
        screenPositionModifier = ((float)root.activeHeight/(float)Screen.height);
    }

	// Update is called once per frame
	void Update () {
        if (attachObj != null)
        {
            bounceTime += Time.deltaTime;

            noObjectTimer = 0f;

            // Cameras are searched again only when the cached one is missing or no longer renders
            // the object's layer; the first match found is used.
            if (attachObjCamera == null || (attachObjCamera.cullingMask & (1 << attachObj.layer)) == 0){

                attachObjCamera = null;
                Camera[] AllCams = FindObjectsOfType(typeof(Camera)) as Camera[];
                foreach(var cam in AllCams){

                    if((cam.cullingMask & (1 << attachObj.layer)) != 0){
                        attachObjCamera = cam;
                        break;
                    }
                }

            }

            if (attachObjCamera == null)
            {
                // With no matching camera the icon stays where it was.
                return;
            }

            var newTempPos = attachObjCamera.WorldToScreenPoint(attachObj.transform.position + offset);

            // Moves the origin to the screen centre to match UI local coordinates.
            newTempPos.x -= Screen.width / 2f;
            newTempPos.y -= Screen.height / 2f;
            newTempPos.x *= screenPositionModifier;
            newTempPos.y *= screenPositionModifier;
            newTempPos.z = 0;

            // |sin(πt)| repeats every second, lifting the icon between 0 and 20 units.
            newTempPos.y += Mathf.Lerp(0, 20, Mathf.Abs(Mathf.Sin(bounceTime * Mathf.PI)));

            transform.localPosition = newTempPos;
        }
        else
        {
            // A destroyed attached object also compares equal to null in Unity, so the countdown
            // starts then too.
            noObjectTimer += Time.deltaTime;
            if (noObjectTimer > 5f)
            {
                Destroy(gameObject);
            }
        }

	}

    public void SetIcon(string iconName)
    {
        gameObject.SetActive(true);
        GameUtil.ChangeSprite(Icon, iconName, potentialAtlases);
    }


    /// <summary>
    /// Copies the template's parent, position, scale and rotation so the clone sits in the same UI
    /// space.
    /// </summary>
    public static BounceIconScript GetIcon(BounceIconScript template, string iconName, GameObject attachObject, Vector3 offset)
    {
        BounceIconScript temp = (BounceIconScript)Instantiate(template);


        temp.transform.parent = template.transform.parent;
        temp.transform.localPosition = template.transform.localPosition;
        temp.transform.localScale = template.transform.localScale;
        temp.transform.rotation = template.transform.rotation;

        temp.attachObj = attachObject;
        temp.offset = offset;

        temp.SetIcon(iconName);

        return temp;
    }

    /// <summary>
    /// An existing icon only gets its sprite changed; attachObject and offset are ignored in that
    /// case.
    /// </summary>
    public static BounceIconScript SetIcon(BounceIconScript bounceIcon, BounceIconScript template, string iconName, GameObject attachObject, Vector3 offset)
    {
        if (bounceIcon != null)
        {
            bounceIcon.SetIcon(iconName);
            return bounceIcon;
        }

        return GetIcon(template, iconName, attachObject, offset);
    }
	
}
