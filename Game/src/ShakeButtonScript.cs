/*
 * Jiggles this object left and right while MainControlScript.RefPtr.NewJob is true, polled every
 * frame. Motion comes in bursts of five full left-right swings, then pauses five seconds. TurnOff
 * restores the original local position.
 */
using UnityEngine;

public class ShakeButtonScript : MonoBehaviour {
	
	private bool ON;
	private bool Shake = true;
	private bool ShakeLeft = true;
	private float ShakeAmount = 3;
	private int NumberOfShakes = 5;
	private float ShakeScalor = 10;
	private float TimeToWaitBetweenShakes = 5;
	private float Timer = 0;
	private int CurShakes = 0;
	private Vector3 OrgLocalPos;

	// Use this for initialization
	void Start () {
		OrgLocalPos = transform.localPosition;
	}
	
	public void TurnOn()
	{
		ON = true;
	}
	
	public void TurnOff()
	{
		ON = false;
		transform.localPosition = OrgLocalPos;
		Timer = 0;
		ShakeLeft = true;
		Shake = true;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(MainControlScript.RefPtr == null)
			return;
		
		if(ON == false && MainControlScript.RefPtr.NewJob == true)
			TurnOn();	
		
		if(ON == true && MainControlScript.RefPtr.NewJob == false)
			TurnOff();
		
		if(ON == true)
		{
			if(Shake == true)
			{
				// With ShakeScalor 10, each half swing takes about 0.1 seconds, so a five-shake
				// burst lasts about one second, moving up to 3 units either side.
				Timer += Time.deltaTime * ShakeScalor;
				// Clamping lets the exact Timer == 1 checks below end each half swing.
				if(Timer > 1)
					Timer = 1;
				
				if(ShakeLeft == true)
				{
					transform.localPosition = new Vector3(OrgLocalPos.x - (ShakeAmount * Timer), OrgLocalPos.y, OrgLocalPos.z);
					if(Timer == 1)
					{
						ShakeLeft = false;
						Timer = 0;
					}
				}
				else
				{
					transform.localPosition = new Vector3(OrgLocalPos.x + (ShakeAmount * Timer), OrgLocalPos.y, OrgLocalPos.z);
					if(Timer == 1)
					{
						ShakeLeft = true;
						Timer = 0;
						CurShakes++;
						if(CurShakes == NumberOfShakes)
						{
							Shake = false;
							CurShakes = 0;
						}
					}
				}
			}
			else
			{
				Timer += Time.deltaTime;
				if(Timer >= TimeToWaitBetweenShakes)
				{
					Timer = 0;				
					Shake = true;
				}
			}
		}
	}
}
