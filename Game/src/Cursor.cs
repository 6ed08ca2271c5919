/*
 * Per-touch input state: positions, phase, touched object and swipe data, plus lifeTime measured
 * in real time since construction. DoubleTapTracker snapshots a cursor, its current position and
 * the frame it was made in.
 */
using UnityEngine;

public class Cursor
{
	public Vector3 start_position = Vector3.zero;
	public Vector3 last_position = Vector3.zero;
	public Vector3 current_position = Vector3.zero;
	public Vector3 hit_position = Vector3.zero;
	public TouchPhase touch_phase = TouchPhase.Canceled;
	public GameObject touched_object = null;
	public ReportButton buttonTouched = null;
	
	public bool swiping = false;
	public bool swipeFail = false;
	public float swipeLen;
	public Vector3 swipeVector = Vector3.zero;
	
	public float Timeout;
	
	float timeCreated;
	
	public Cursor()
	{
		timeCreated = Time.realtimeSinceStartup;
	}
	
	public float lifeTime
	{
		// Uses real time, so lifeTime keeps growing while Time.timeScale is 0.
		get {return Time.realtimeSinceStartup - timeCreated;}
	}
}

public class DoubleTapTracker
{
	public Cursor c;
	public Vector3 position;
	public int downFrame;
	
	public DoubleTapTracker(Cursor cursor)
	{
		c = cursor;
		position = c.current_position;
		downFrame = Time.frameCount;
	}
}
