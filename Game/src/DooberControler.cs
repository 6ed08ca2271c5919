/*
 * Keeps this object over a world point for about two seconds, then destroys it. The point's screen
 * position from the display camera is converted into the menu camera's world space. DoIt arms it,
 * and its owner must call UpdateDoober each frame, as this is not Update.
 */
using UnityEngine;

public class DooberControler : MonoBehaviour
{
    private float Timer = 3f;
    public bool Active;
    public Camera DisplayCam;
    public Camera MenuCam;
    public Vector3 WorldPos;

    private int CurStreak;
	// Use this for initialization
	void Start () {	}

    public void DoIt(Vector3 worldpos, int StreakWeAreOn)
    {
        WorldPos = worldpos;
        Active = true;
        Timer = 2f;
        CurStreak = StreakWeAreOn;
    }

     public void UpdateDoober()
     {
         if (Active)
         {
            gameObject.SetActive(true);
             Vector3 wp = MenuCam.ScreenToWorldPoint(DisplayCam.WorldToScreenPoint(WorldPos));
             // Depth grows slightly with the streak, so a streak of 3 gives z 5.003.
             wp.z = 5 + CurStreak*.001f;
             transform.position = wp;
             Timer -= Time.deltaTime;
             if (Timer <= 0)
             {
                 Destroy(gameObject);
             }
         }
     
     }



}
