/*
 * Keeps a downward-pointing arrow over a world object in UI space and bounces it 20 units up and
 * back, one second per leg. attachObjCamera and TempRoot must be assigned, and Start captures the
 * rest rotation and position that SetUpThreeDArrow uses. Each Update projects the object's
 * position plus offset through attachObjCamera, converts it to UIRoot units and advances the
 * bounce. The arrow hides itself once the attached object is destroyed.
 */
using UnityEngine;

public class Bouncing3DArrowScript : MonoBehaviour {

	public Transform ArrowObject;

	float DownZRot = 270.0f;

	float BounceAmount = 20.0f;
	Quaternion OriArrowQuaterion;
	Vector3 OriArrowObjectLocalPos;
	Vector3 BounceMaxLocalPos;

	float BounceTimer = 0;

	bool ArrowActive = false;
	bool ArrowGoingBack = true;

    public Camera attachObjCamera;
    GameObject attachObj;
	/// <summary>
	/// World-space offset added to the object's position before projecting; SetUpThreeDArrow
	/// replaces it.
	/// </summary>
	public Vector3 offset = Vector3.up * 10f;

    public UIRoot TempRoot;
    float screenPositionModifier = 1f;

	void Start ()
	{
		OriArrowQuaterion = ArrowObject.rotation;
		OriArrowObjectLocalPos = ArrowObject.localPosition;
        
        // Pixels-to-UI factor; an activeHeight of 720 on a 1440-pixel screen gives 0.5.
        screenPositionModifier = (TempRoot.activeHeight / (float)Screen.height);
	}

	public void SetUpThreeDArrow (GameObject AttachObject, Vector3 Offset)
    {

        attachObj = AttachObject;
        ArrowObject.gameObject.SetActive(true);
		ArrowObject.rotation = OriArrowQuaterion;
		ArrowGoingBack = true;

		BounceMaxLocalPos = OriArrowObjectLocalPos;

		// Pointing down at 270°, the bounce end point is 20 units above the rest position.
		BounceMaxLocalPos = new Vector3 (BounceMaxLocalPos.x, BounceMaxLocalPos.y + BounceAmount, BounceMaxLocalPos.z);

		ArrowObject.Rotate(0,0,DownZRot,Space.Self);
		offset = Offset;

        // Positioning here places the arrow before the first Update.
        Vector3 newTempPos = attachObjCamera.WorldToScreenPoint(attachObj.transform.position + offset);

        newTempPos.x -= Screen.width / 2f;
        newTempPos.y -= Screen.height / 2f;
        newTempPos.x *= screenPositionModifier;
        newTempPos.y *= screenPositionModifier;
        newTempPos.z = 0;

        transform.localPosition = newTempPos;

		ArrowActive = true;
	}

	public void StopAndResetArrow ()
	{
		ArrowActive = false;
		BounceTimer = 0;
		ArrowObject.localPosition = OriArrowObjectLocalPos;
		ArrowObject.gameObject.SetActive(false);
	}

	void Update () {


		if(ArrowActive)
		{

            // A destroyed object tests false in Unity, so the arrow is reset and hidden.
            if (!attachObj)
            {
                StopAndResetArrow();
                return;
            }
            Vector3 newTempPos = attachObjCamera.WorldToScreenPoint(attachObj.transform.position + offset);

            newTempPos.x -= Screen.width / 2f;
            newTempPos.y -= Screen.height / 2f;
            newTempPos.x *= screenPositionModifier;
            newTempPos.y *= screenPositionModifier;
            newTempPos.z = 0;

            transform.localPosition = newTempPos;

			// True means the rest-to-end leg; each leg lasts one second and extra time is dropped.
			if(ArrowGoingBack == true)
			{
				BounceTimer += Time.deltaTime;
				if(BounceTimer >= 1.0f)
				{
					BounceTimer = 0;
					ArrowObject.localPosition = Vector3.Lerp(OriArrowObjectLocalPos, BounceMaxLocalPos, 1.0f);
					ArrowGoingBack = !ArrowGoingBack;
				}
				else
				{
					ArrowObject.localPosition = Vector3.Lerp(OriArrowObjectLocalPos, BounceMaxLocalPos, BounceTimer);
				}
			}
			else
			{
				BounceTimer += Time.deltaTime;
				if(BounceTimer >= 1.0f)
				{
					BounceTimer = 0;
					ArrowObject.localPosition = Vector3.Lerp(BounceMaxLocalPos, OriArrowObjectLocalPos, 1.0f);
					ArrowGoingBack = !ArrowGoingBack;
				}
				else
				{
					ArrowObject.localPosition = Vector3.Lerp(BounceMaxLocalPos, OriArrowObjectLocalPos, BounceTimer);
				}
			}
		}

	}
}
