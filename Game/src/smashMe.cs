/*
 * Makes an object break apart on a hard enough hit: it may damage a boat it struck, spawns a smash
 * effect and debris pieces, then destroys itself. Start looks for a MeshWave under the object
 * tagged WaterPlane, which is later passed to each piece's debrisObject. OnCollisionEnter does all
 * the rest in one pass, so each object smashes at most once.
 */
using UnityEngine;
public class smashMe : MonoBehaviour
{
    public GameObject smashEffectPrefab;
    
    public GameObject[] prefabDebris;
    
    public float impactThreshold = 1;
    
    public float boatDamage = 5; 

    public int numDebris = 3;
    public float debrisScalar = 1;
    public float speed = 2;
    public Vector3 initialSpread = new Vector3(0.2f,0.1f,0.2f);
    
    public bool makeSplash = true;
    
    private MeshWave waterMesh;
    
    
    void Start ()
    {
        GameObject waterPlanesObject = GameObject.FindGameObjectWithTag("WaterPlane");
        if (waterPlanesObject != null)
        {
            waterMesh = waterPlanesObject.GetComponentInChildren<MeshWave>();
        }
    }
    
    void OnCollisionEnter ( Collision col )
    {       
        // Comparing squared values avoids a square root: a threshold of 1 needs a squared force
        // above 1, a threshold of 2 above 4.
        if ( col.impactForceSum.sqrMagnitude > impactThreshold*impactThreshold )
        {
            if (boatDamage > 0 && col.gameObject.layer == LayerMask.NameToLayer("Boat"))
            {
                // Without SendMessageOptions, Unity logs an error if nothing on the boat handles
                // onDamageBoat.
                col.gameObject.SendMessage("onDamageBoat", boatDamage);
            }
            
                if (smashEffectPrefab != null)
                {
                    // The effect spawns at the first contact point of the collision.
                    Vector3 p = col.contacts[0].point;
                                
                        Instantiate(smashEffectPrefab, p, Quaternion.identity);
                        
                        
                }
                
                      
            if ( numDebris > 0 && prefabDebris.Length>0 )
            {
                // Each piece is a random prefab from prefabDebris, placed up to initialSpread away
                // along the object's forward and right axes and up to initialSpread.y above it,
                // with a random rotation.
                for ( int i=0 ; i < numDebris ; i++ )
                {
                    int debId = Random.Range(0, prefabDebris.Length);
                    
                    Vector3 startPos = transform.position;
                    startPos += transform.forward*Random.Range(-1f,1f)*initialSpread.z;
                    startPos += transform.right*Random.Range(-1f,1f)*initialSpread.x;
                    startPos += transform.up*Random.value*initialSpread.y;
                    
                    
                    
                    
                    Quaternion rot = Quaternion.Euler(Random.value*360,Random.value*360,Random.value*360);
                    
                    GameObject debObj = Instantiate (prefabDebris[debId] , startPos , rot ) as GameObject;
                    if ( debObj != null )
                    {
                        
                        // Pieces without a debrisObject component are destroyed straight away; the
                        // rest are scaled by debrisScalar and given the water mesh and a launch
                        // velocity.
                        debrisObject debris = debObj.GetComponent<debrisObject>();
                        
                            if ( debris != null )
                            {
                                debObj.transform.localScale = (debObj.transform.localScale)*debrisScalar;
                                
                                    if ( waterMesh != null )
                                    {
                                     debris.waterMesh = waterMesh;
                                    }
                                      
                                      
                                // x and z fall in -speed..speed while y falls in 0..speed, so
                                // pieces are never launched downward; with speed 2, (-1.3, 0.8,
                                // 1.9) is a possible result.
                                Vector3 v = new Vector3 (Random.Range(-1f,1f)*speed,Random.value*speed,Random.Range(-1f,1f)*speed);
                                
                                debris.move = v;
                            }
                            else
                            {
                            Destroy(debObj);
                            }
                    }
                    
                }
            }
                                
                // Sits inside the threshold check, so only a hit that passes it ends the object;
                // weaker hits leave it intact.
                Destroy(gameObject);
            
        }
    }
    
}
