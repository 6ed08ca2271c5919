/*
 * Start gives each instance slightly different frequencies and amplitudes and caches the mesh's
 * original vertices. Update then rebuilds a sheared copy from those originals every frame, so the
 * offsets swing back and forth instead of accumulating. The object's world position, scaled by
 * positionFactor, shifts the sine phase so neighbouring copies sway out of step.
 */
using UnityEngine;

//===========================
// Shear:
// Animates a mesh by shearing its vertices with a sine wave per axis.
//===========================
public class Shear : MonoBehaviour
{

   public bool on = true;

   public Vector3 frequency;
   public Vector3 amplitude;
   public float positionFactor = 1.0f; //how much/little each tree is offset... 
   public float randFreq = .2f; // sets the % of any randomness in frequency, e.g. .4 = +/- 20%
   public float randAmp = .1f; 

   UnityEngine.Matrix4x4 mat;
   private Vector3[] verts;
   private Vector3[] vertsShear;
   private int numVerts;
   private MeshFilter meshf;

   void Start()
   {
       mat = transform.localToWorldMatrix;

       // Each non-zero component is scaled by a factor in [1-randFreq, 1+randFreq]. The default
       // 0.2 gives 0.8 to 1.2, and 0.4 would give ±40%.
       if (frequency.x != 0)
           frequency.x *= Random.Range(1f-randFreq, 1f+randFreq);
       if (frequency.y != 0)
            frequency.y *= Random.Range(1f-randFreq, 1f+randFreq);
       if (frequency.z != 0)
           frequency.z *= Random.Range(1f-randFreq, 1f+randFreq);

       if (amplitude.x != 0)
           amplitude.x *= Random.Range(1f - randAmp, 1f + randAmp);
       if (amplitude.y != 0)
           amplitude.y *= Random.Range(1f - randAmp, 1f + randAmp);
       if (amplitude.z != 0)
           amplitude.z *= Random.Range(1f - randAmp, 1f + randAmp);

       meshf = GetComponent<MeshFilter>();
       if (meshf != null)
       {
           numVerts = meshf.mesh.vertexCount;
           verts = new Vector3[numVerts];
           vertsShear = new Vector3[numVerts];

           verts = meshf.mesh.vertices;
       }
   }

   void Update()
   {
       if (on && (meshf != null) && (numVerts > 0))
       {
           // Multiplying by 2π makes frequency count full cycles per second.
           float time = Time.time * 2 * 3.142f; //time in radians, increasing over time
           float mx = 0, my = 0, mz = 0;
           Vector3 chaosPos = transform.position *positionFactor;

           if (frequency.x != 0)
               mx = Mathf.Sin((time * frequency.x) + chaosPos.x) * amplitude.x;

           if (frequency.y != 0)
               my = Mathf.Sin((time * frequency.y) + chaosPos.y) * amplitude.y;

           if (frequency.z != 0)
               mz = Mathf.Sin((time * frequency.z) + chaosPos.z) * amplitude.z;

           for (int i = 0; i < numVerts; i++)
           {
               Vector3 vtx = verts[i];

               // X leans in proportion to height. With mx 0.1, a vertex at (0, 2, 0) moves to x
               // 0.2.
               if (mx != 0)
                    vtx.x = vtx.x + vtx.y * mx;

               if (my != 0)
                    vtx.y =  vtx.y + vtx.z*my;

               if (mz != 0)
                    vtx.z =  vtx.z + vtx.y * mz;
				   


               // Results go into vertsShear, while verts keeps the untouched originals for the
               // next frame.
               vertsShear[i] = vtx;
            }
            meshf.mesh.vertices = vertsShear;
        }
   }// update

}//class
