// Stand-in for the NGUI plug-in (not the real NGUI): tweens that move their value over time (once, looping or ping-pong).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay, duration = 1f;
	float factor, direction = 1f, delayLeft;
	bool begun;

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!begun) { begun = true; delayLeft = delay; }
		if (delayLeft > 0f) { delayLeft -= dt; return; }
		// The factor moves linearly here and goes straight to OnUpdate; NGUI's UITweener first
		// shapes it with its easing method and animation curve and raises onFinished when a Once
		// tween ends.
		factor += (duration > 0f ? dt / duration : 1f) * direction;
		if (style == Style.Loop && (factor > 1f || factor < 0f)) factor -= Mathf.Floor(factor);
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		if (style == Style.Once && (factor > 1f || factor < 0f))
		{
			factor = Mathf.Clamp01(factor);
			OnUpdate(factor);
			enabled = false;
		}
		else OnUpdate(factor);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction, the value set to match.
	public void Reset()
	{
		begun = false;
		factor = direction < 0f ? 1f : 0f;
		OnUpdate(factor);
	}

	protected abstract void OnUpdate(float f);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), f); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}
