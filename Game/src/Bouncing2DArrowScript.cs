/*
 * Shows an arrow at a UI position, points it one of four ways and bounces it along that axis.
 * Start captures the arrow's rest rotation and position, which TwoDArrowSetUp uses, so Start must
 * run first. TwoDArrowSetUp restores the rest rotation, rotates by the direction's angle and sets
 * a bounce end point 20 units opposite the pointed direction. Update then moves linearly out to
 * that point and back, one second per leg, until StopAndResetArrow hides it.
 */
using UnityEngine;

public class Bouncing2DArrowScript : MonoBehaviour {

	public Transform ArrowObject;

	ArrowState CurArrowState;

	public enum ArrowState
	{
		None,
		PointUp,
		PointDown,
		PointLeft,
		PointRight
	};

	/// <summary>
	/// Z rotations in degrees, applied on top of the rest rotation; 0 points right.
	/// </summary>
	float UpZRot = 90.0f;
	float DownZRot = 270.0f;
	float LeftZRot = 180.0f;
	float RightZRot = 0.0f;

	float BounceAmount = 20.0f;
	Quaternion OriArrowQuaterion;
	Vector3 OriArrowObjectLocalPos;
	Vector3 BounceMaxLocalPos;

	float BounceTimer = 0;

	bool ArrowActive = false;
	bool ArrowGoingBack = true;

	void Start ()
	{
		OriArrowQuaterion = ArrowObject.rotation;
		OriArrowObjectLocalPos = ArrowObject.localPosition;
	}

	public void TwoDArrowSetUp (Vector2 pos, ArrowState StateToSwitchTo)
	{
		ArrowObject.gameObject.SetActive(true);
		ArrowObject.rotation = OriArrowQuaterion;
		CurArrowState = StateToSwitchTo;

		// With ArrowState.None the arrow rotates by -1° and the bounce end equals the rest
		// position, so it does not move.
		float ResetZRot = -1.0f;
		ArrowGoingBack = true;
		BounceMaxLocalPos = OriArrowObjectLocalPos;

		switch (CurArrowState)
		{
			case ArrowState.PointUp:
			ResetZRot = UpZRot;
			// The end point lies opposite the pointed direction, so the arrow pulls back and then
			// moves forward toward what it points at.
			BounceMaxLocalPos = new Vector3 (BounceMaxLocalPos.x, BounceMaxLocalPos.y - BounceAmount, BounceMaxLocalPos.z);
			break;
			case ArrowState.PointDown:
			ResetZRot = DownZRot;
			BounceMaxLocalPos = new Vector3 (BounceMaxLocalPos.x, BounceMaxLocalPos.y + BounceAmount, BounceMaxLocalPos.z);
			break;
			case ArrowState.PointLeft:
			ResetZRot = LeftZRot;
			BounceMaxLocalPos = new Vector3 (BounceMaxLocalPos.x + BounceAmount, BounceMaxLocalPos.y, BounceMaxLocalPos.z);
			break;
			case ArrowState.PointRight:
			ResetZRot = RightZRot;
			BounceMaxLocalPos = new Vector3 (BounceMaxLocalPos.x - BounceAmount, BounceMaxLocalPos.y, BounceMaxLocalPos.z);
			break;
		}

		ArrowObject.Rotate(0,0,ResetZRot,Space.Self);

		transform.localPosition = new Vector3(pos.x, pos.y,transform.position.z);

		ArrowActive = true;
	}

	public void StopAndResetArrow ()
	{
		// The next setup starts again on the rest-to-end leg, from the rest position.
		ArrowActive = false;
		BounceTimer = 0;
		ArrowObject.localPosition = OriArrowObjectLocalPos;
		CurArrowState = ArrowState.None;
		ArrowObject.gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {


		if(ArrowActive)
		{
			// True means the rest-to-end leg. Each leg lasts one second, and time beyond 1.0 is
			// dropped when the timer resets.
			if(ArrowGoingBack == true)
			{
				BounceTimer += Time.deltaTime;
				if(BounceTimer >= 1.0f)
				{
					BounceTimer = 0;
					// Snaps exactly to the leg's end before switching direction.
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
