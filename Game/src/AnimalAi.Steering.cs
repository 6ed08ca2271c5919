using UnityEngine;
using Random = UnityEngine.Random;

// AnimalAi's steering toward the target point, its footsteps and the x-ray organ pulse.
public partial class AnimalAi
{
	// Moves toward currentTargetPos (flyers at their height offset): eases the speed toward the
	// state's target speed, slowing on approach, and turns at statTurn.
	void chaseNavAgent()
	{
		slowApproach();
		Vector3 target = currentTargetPos;
		if (canFly)
			target.y += heightOffset;
		Vector3 dir = target - transform.position;
		if (!canFly)
			dir.y = 0f;
		currentSpeed += (targetSpeed * slowingMult - currentSpeed) * statAccel * Time.deltaTime;
		if (dir.sqrMagnitude > 0.0001f)
			transform.forward = Vector3.Slerp(transform.forward, dir.normalized, Mathf.Clamp01(statTurn * Time.deltaTime));
		actualSpeed = frozen ? 0f : currentSpeed;
		Vector3 move = transform.forward * (backwards ? -actualSpeed : actualSpeed);
		transform.Translate(move * Time.deltaTime, Space.World);
		lastMove = move;
	}

	// A foot that comes back down to its resting height plays a footstep there.
	void CheckForFootStep()
	{
		if (FootstepSFXsList.Count == 0 || actualSpeed <= 0f)
			return;
		for (int i = 0; i < Feet.Length && i < FeetOrginalY.Count; i++)
		{
			if (Feet[i] == null)
				continue;
			bool grounded = Feet[i].position.y <= FeetOrginalY[i] + 0.05f * statScale;
			if (grounded && !FootGrounded[i])
				AUDIO.m.PlaySound(FootstepSFXsList[Random.Range(0, FootstepSFXsList.Count)], Feet[i].position, Random.Range(0.9f, 1.1f), 0.5f, false, null, 1);
			FootGrounded[i] = grounded;
		}
	}

	// A shown vital organ pulses (pulseAlpha) so it stands out in x-ray; hidden, it stops.
	void checkPull(Transform organ, bool display)
	{
		pulseAlpha pulse = organ.GetComponent<pulseAlpha>();
		if (pulse == null && display)
			pulse = organ.gameObject.AddComponent<pulseAlpha>();
		if (pulse != null)
			pulse.enabled = display;
	}
}
