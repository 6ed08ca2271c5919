/*
 * Turns a falling box into a boost effect. Start casts one ray straight down against
 * HuntController.m's water collider and remembers whether it hits within 10000 units. If so,
 * Update spawns the effect once the box sinks to y -0.15. Touching an object named
 * "FLOORcollision" also spawns it. SpawnParticle instantiates the prefab matching BoostType,
 * starts its movement with that type and destroys the box.
 */
using UnityEngine;

public class BoostDuckBox : MonoBehaviour 
{
    [HideInInspector]
    public DuckBoostFXType BoostType;

    private bool GonnaHitWater;

    // Use this for initialization
    void Start()
    {
        RaycastHit HitInfo = new RaycastHit();
        // Only the water collider is tested, so other geometry below the box does not affect the
        // result.
        if(HuntController.m.WaterBoxCollider.Raycast(new Ray(transform.position, Vector3.down), out HitInfo, 10000))
        {
            GonnaHitWater = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GonnaHitWater)
        {
            // SpawnParticle destroys the box, so this height check ends with one spawn.
            if (transform.position.y <= -0.15f)
            {
                SpawnParticle();
            }
        }
    }

    private void SpawnParticle()
    {
        GameObject ToSpawn = null;
        switch (BoostType)
        {
            case DuckBoostFXType.IceShot:
                ToSpawn = Instantiate(HuntController.m.BoostIceShotDuckBoostFXPrefab, transform.position, transform.rotation) as GameObject;
                break;
            case DuckBoostFXType.ChainLightning:
                ToSpawn = Instantiate(HuntController.m.BoostChainLightningDuckBoostFXPrefab, transform.position, transform.rotation) as GameObject;
                break;
            case DuckBoostFXType.FreezeTime:
                ToSpawn = Instantiate(HuntController.m.BoostFreezeDuckBoostFXPrefab, transform.position, transform.rotation) as GameObject;
                break;
            case DuckBoostFXType.Explosion:
                ToSpawn = Instantiate(HuntController.m.BoostExplosionDuckBoostFXPrefab, transform.position, transform.rotation) as GameObject;
                break;
        }

        // The effect appears at the box's own position and rotation before the box is removed.
        ToSpawn.GetComponent<BoostParticleScript>().StartMovement(BoostType);
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision ColWeHit)
    {
        // Matched by exact object name only.
        if (ColWeHit.gameObject.name == "FLOORcollision")
        {
            SpawnParticle();
        }

    }
}
