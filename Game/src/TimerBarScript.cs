/*
 * Drives a countdown label and fill bar each frame from one of two sources: a fixed finish time
 * compared with InternetChecker's current time, or a caller-supplied function that returns the
 * time left. Every SetupTimer overload selects one source and clears the other. The finish-time
 * overloads all end in the DateTimeWrapper and float version.
 */
using System;
using UnityEngine;

public class TimerBarScript : MonoBehaviour
{
	public UIFilledSprite bar;

	public UISprite uiSptBar;

	public UILabel time;

	public string labelPrefix;

	public bool inverseFillDirection;

	public float secondsLeft;

	private float totalSeconds;

	private DateTimeWrapper finishTime;

	private float fillAmount;

	private TimeSpan timeLeft;

	private Func<TimeSpan> OverrideTimeLeft;

	private void Update()
	{
		if (finishTime != null || OverrideTimeLeft != null)
		{
			// The override function wins whenever it is set. secondsLeft is clamped at zero, but
			// the label formats the unclamped span.
			timeLeft = ((OverrideTimeLeft == null) ? ((DateTime)finishTime - InternetChecker.dateTimeNow) : OverrideTimeLeft());
			secondsLeft = Mathf.Clamp((float)timeLeft.TotalSeconds, 0f, float.MaxValue);
			if ((bool)time)
			{
				time.text = labelPrefix + GameUtil.FormatTimeSpan(timeLeft);
			}
			// With totalSeconds 100 and 25 left, normal fill is 0.75 (the elapsed share) and
			// inverse fill is 1 - 75/100 = 0.25 (the remaining share).
			if (!inverseFillDirection)
			{
				fillAmount = Mathf.Clamp01(1f - (float)timeLeft.TotalSeconds / totalSeconds);
			}
			else
			{
				fillAmount = Mathf.Clamp01(1f - (totalSeconds - (float)timeLeft.TotalSeconds) / totalSeconds);
			}
		}
		// Bars are written every frame, so with no timer set they keep the last computed fill.
		if ((bool)bar)
		{
			bar.fillAmount = fillAmount;
		}
		if ((bool)uiSptBar)
		{
			uiSptBar.fillAmount = fillAmount;
		}
	}

	public void SetupTimer(TimeSpan timeSpan, Func<TimeSpan> GetOverrideTimeLeft)
	{
		totalSeconds = (float)timeSpan.TotalSeconds;
		OverrideTimeLeft = GetOverrideTimeLeft;
		timeLeft = OverrideTimeLeft();
		secondsLeft = Mathf.Clamp((float)timeLeft.TotalSeconds, 0f, float.MaxValue);
		finishTime = null;
	}

	public void SetupTimer(float secondsLeft, float totalSeconds)
	{
		this.secondsLeft = secondsLeft;
		this.totalSeconds = totalSeconds;
		finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddSeconds(secondsLeft));
		OverrideTimeLeft = null;
	}

	public void SetupTimer(DateTime FinishTime, TimeSpan timeSpan)
	{
		SetupTimer(new DateTimeWrapper(FinishTime), (float)timeSpan.TotalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, TimeSpan timeSpan)
	{
		SetupTimer(FinishTime, (float)timeSpan.TotalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, double totalSeconds)
	{
		SetupTimer(FinishTime, (float)totalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, float totalSeconds)
	{
		finishTime = FinishTime;
		secondsLeft = (float)((DateTime)finishTime - InternetChecker.dateTimeNow).TotalSeconds;
		this.totalSeconds = totalSeconds;
		OverrideTimeLeft = null;
	}
}
