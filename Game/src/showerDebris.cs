/*
 * Spawns numspawn copies of prefab as debris and moves them each frame with hand-rolled physics
 * until they fall below deleteY. Start creates the pieces and records each one's velocity and spin
 * in a Bits entry. Update applies gravity, moves and rotates the pieces and destroys those under
 * deleteY. Once no piece remains at or above that height, it destroys this spawner.
 */
using UnityEngine;
using System.Collections.Generic;

public class showerDebris : MonoBehaviour
{
    public GameObject prefab;
    public Vector3 gravity;
    public int numspawn;
    public float deleteY = -1;
    public Vector3 initialVelocity;
    /// <summary>
    /// Per-axis half-range added to initialVelocity: with initialVelocity (0, 5, 0) and the default
    /// (1, 1, 1), each piece starts with x and z in -1..1 and y in 4..6.
    /// </summary>
    public Vector3 randomVelocity = Vector3.one;
    
    public bool randomOrientation = false;
    public Vector3 randomRot;

    public float scaleMultiplier = 1;
        
    /// <summary>
    /// Per-piece state: the spawned object, its world velocity, its rotation speed in degrees per
    /// second per axis, and a flag marking it for removal.
    /// </summary>
    public class Bits{public GameObject obj;public Vector3 spd;public Vector3 rot;public bool destroyMe;}
    public List<Bits> debris = new List<Bits>();
    
    void Start()
    {
        // With a zero count or no prefab, the spawner destroys itself at once.
        if (numspawn > 0 && prefab != null)
        {
            // numspawn is counted down to zero, so the configured count is consumed here; a failed
            // Instantiate still uses up one count.
            while (numspawn > 0)
            {
                GameObject g = (GameObject)Instantiate (prefab, transform.position, Quaternion.identity);

         
                if ( g != null )
                {

                if (randomOrientation)
                {
                    Vector3 randomDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                    g.transform.forward = randomDir.normalized;
                }

                    g.transform.localScale = scaleMultiplier * g.transform.localScale; 
                
                        Bits b = new Bits();
                
                b.obj = g;

                    b.spd = initialVelocity;

                    b.spd += Vector3.forward * Random.Range(-randomVelocity.z, randomVelocity.z);
                    b.spd += Vector3.up * Random.Range(-randomVelocity.y, randomVelocity.y);
                    b.spd += Vector3.right * Random.Range(-randomVelocity.x, randomVelocity.x);

                b.rot =new Vector3(Random.Range(-randomRot.x,randomRot.x),Random.Range(-randomRot.y,randomRot.y),Random.Range(-randomRot.z,randomRot.z));
               
                debris.Add(b);
            }
                
                numspawn--;
            }
        }
        else
        Destroy(gameObject);
    }

    void Update()
    {
        
        // Stays true unless some piece is still at or above deleteY, so an empty list also
        // destroys the spawner.
        bool destroyMyself = true;
        bool needsCleanup = false;

        if (debris.Count > 0)

        foreach (Bits b in debris)
        {
            
            // Gravity is added to the velocity before moving, and the move happens in world space
            // whatever the piece's own rotation.
            b.spd += gravity*Time.deltaTime;
            
            b.obj.transform.Translate(b.spd*Time.deltaTime, Space.World);
            b.obj.transform.Rotate(b.rot*Time.deltaTime);
            
            if (b.obj.transform.position.y < deleteY)
            {
                    // Pieces can't be removed while the foreach runs, so they are flagged here and
                    // removed in the pass below.
                    needsCleanup = true;
                    b.destroyMe = true;
            }
                else
                {
                    destroyMyself = false;
                }
        }
        
        if (needsCleanup)
        {
            // Walking backwards keeps the remaining indices valid as entries are removed.
            for ( int i=debris.Count -1 ; i >= 0 ; i-- )
            {
                if ( debris[i].destroyMe )
                {
                        Destroy(debris[i].obj);
                        debris.RemoveAt(i);
                }
            }
            
        }
        
        if (destroyMyself)
            Destroy(gameObject);
    }

}
