/*
 * Plays a list of force steps on this object's Rigidbody, holding each step for its duration
 * before moving to the next. Update times the current step and switches steps. FixedUpdate applies
 * continuous force modes on every physics step, while impulse modes are applied once when a step
 * begins. After the last step the list restarts if looping is set; otherwise the object is
 * destroyed if autoDestroy is set, or forces simply stop.
 */
using UnityEngine;

public class ApplyRigidbodyForceTimed : MonoBehaviour 
{
	public bool looping = false;
	public bool autoDestroy = false;
	
	[System.Serializable]
	public class Data
	{
		public ApplyForceType forceType = ApplyForceType.Force;
		public ForceMode foreMode = ForceMode.Force;
		public Vector3 force = Vector3.zero;
		public float duration = 0f;
		
		/// <summary>
		/// Seconds spent in the current step. It is reset when Update enters the step; Start does
		/// not reset it for the first step.
		/// </summary>
		internal float timer = 0f;
	}

	public enum ApplyForceType
	{
		Force = 0,
		RelativeForce = 1,
		RelativeTorque = 2,
		Torque = 3,
	}
	
	public Data[] forcesToApply = null;
	
	private int idx = 0;
	internal Data currentData = null;
	private Rigidbody rigidBody = null;
		
	/// <summary>
	/// Needs a non-empty forcesToApply and a Rigidbody on the same object.
	/// </summary>
	void Start ()
	{
		this.idx = 0;
		this.currentData = this.forcesToApply[idx];
		this.rigidBody = this.GetComponent<Rigidbody>();
		
		this.ApplyForce(this.currentData, false);
	}
	
	void Update ()
	{
		if(this.currentData == null)
			return;
		
		this.currentData.timer += Time.deltaTime;
		
		// A step ends on the first frame its timer exceeds its duration, so a duration of 0 lasts
		// one frame. Durations of 0.5 and 1 give about 1.5 s in all.
		if((this.currentData.timer) > this.currentData.duration)
		{
			++idx;
			
			if(idx >= this.forcesToApply.Length)
			{
				if(this.looping)
					idx = 0;
				else if(this.autoDestroy)
					Destroy(this.gameObject);
			}
			

			if(idx < this.forcesToApply.Length)
			{
				this.currentData = this.forcesToApply[idx];
				this.currentData.timer = 0f;
				
				this.ApplyForce(this.currentData, false);
			}
			else
			{
				this.currentData = null;
			}
		}		
	}
	
	void FixedUpdate ()
	{
		this.ApplyForce(this.currentData, true);
	}
	
	void ApplyForce (Data data, bool fromFixedUpdate)
	{
		if(data == null)
			return;
		
		// Force and Acceleration are continuous and are applied only from FixedUpdate. Impulse and
		// VelocityChange are one-off and are applied only when a step starts.
		switch (data.foreMode) 
		{
		case ForceMode.Acceleration:
		case ForceMode.Force:
			if(!fromFixedUpdate)
				return;
			break;
		case ForceMode.Impulse:
		case ForceMode.VelocityChange:
			if(fromFixedUpdate)
				return;
			break;
		}
		
		switch (data.forceType) 
		{
		case ApplyForceType.Force:
			this.rigidBody.AddForce(data.force, data.foreMode);
			break;
		case ApplyForceType.RelativeForce:
			this.rigidBody.AddRelativeForce(data.force, data.foreMode);			
			break;
		case ApplyForceType.RelativeTorque:
			this.rigidBody.AddRelativeTorque(data.force, data.foreMode);
			break;
		case ApplyForceType.Torque:
			this.rigidBody.AddTorque(data.force, data.foreMode);
			break;
		}		
	}
}
