/*
 * Jiggles a GUI button sideways and swaps its On and Off objects while it does. Shake starts this:
 * it shows On, hides Off and resets Timer. Update then moves the button back and forth until Timer
 * passes 0.5. It then restores the saved local position and shows Off again. The four type flags
 * are public and are not read here.
 */
using UnityEngine;

public class BoostGuiButtonShakeScript : MonoBehaviour 
{
    private bool Shaking;

    private float Timer;
    private float ShakeTimer;
    private bool ShakeSwitch;

    public bool Chain;
    public bool Freeze;
    public bool Explosion;
    public bool IceShot;

    private Vector3 ButtonOrgPosition;

    public GameObject Off;
    public GameObject On;

	// Use this for initialization
	void Start () 
    {
        // The home spot the button snaps back to when shaking ends.
        ButtonOrgPosition = gameObject.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Shaking)
        {
            // Timer grows at twice real time, so the shake lasts about 0.25 s.
            Timer += Time.deltaTime * 2;
            if (Timer > 0.5f)
            {
                gameObject.transform.localPosition = ButtonOrgPosition;
                Shaking = false;

                On.SetActive(false);
                Off.SetActive(true);
            }
            else
            {
                // ShakeTimer grows at four times real time and flips direction past 0.25. Each
                // swing lasts about 0.0625 s.
                ShakeTimer += Time.deltaTime * 4;

                if (ShakeTimer > 0.25f)
                {
                    ShakeSwitch = !ShakeSwitch;
                    ShakeTimer = 0;
                }

                if (ShakeSwitch)
                {
                    // At 0.5 units per second, one swing moves about 0.03 units.
                    gameObject.transform.Translate(Time.deltaTime * 0.5f, 0, 0);
                }
                else
                {
                    gameObject.transform.Translate(-Time.deltaTime * 0.5f, 0, 0);
                }
            }
        }
	}

    public void Shake()
    {
        Shaking = true;
        Timer = 0;

        On.SetActive(true);
        Off.SetActive(false);
    }
}
