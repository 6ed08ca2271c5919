using UnityEngine;

public class ChickenDeathTimer : MonoBehaviour {

    bool DeathTimerStart = false;
    float DeathTimer = 0;

	// Use this for initialization
	void Start () {	}
	
	// Update is called once per frame
	void Update () {
	    // Waits 3 seconds after hitting the floor, then removes the rigidbody so physics stops,
	    // and the body sinks at 0.1 units per second.
	    if (DeathTimerStart)
        {
            if (DeathTimer <= 3)
            {
                DeathTimer += Time.deltaTime;
            }
            else
            {
                if (rigidbody)
                {
                    Destroy(rigidbody);
                }
                transform.position += Vector3.down * Time.deltaTime * 0.1f;
            }
        }

        // Below y = -3 the whole parent is hidden, not destroyed, so it could be reused.
        if (transform.position.y < -3)
        {
            transform.parent.gameObject.SetActive(false);
        }
	}

    void OnCollisionEnter(Collision ColWeHit)//not sure if this will work because coints might be using this function
    {
        // Only the object named "FLOORcollision" starts the timer. An ice block child is shattered
        // at that moment, if the smash effect is set.
        if (ColWeHit.gameObject.name == "FLOORcollision")
        {
            Transform obj = transform.FindChild("iceBlock(Clone)");
            if (FX.m.vfx_iceSmash != null && obj)
            {
                Instantiate(FX.m.vfx_iceSmash, transform.position, Quaternion.identity);
                Destroy(obj.gameObject);
            }
            DeathTimerStart = true;
        }
    }
}
