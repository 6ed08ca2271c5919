using UnityEngine;

public class DestroyTimer : MonoBehaviour {
	public float disableTime=3.0f;
	public bool disableVFXEmit;
	public float destroyTime=5.0f;
	public bool destroyFall;
	private int lived;
	public float gravity=-9.8f;
	public float fallDestroyHeight=-1.0f;
	private Vector3 move = Vector3.zero;
	
	/// <summary>
	/// When destroyFall is set, destroyTime is counted down in Update as the delay before the fall
	/// starts, so no timed Destroy is scheduled here.
	/// </summary>
	void Start() {
		if(!destroyFall) Destroy(gameObject,destroyTime);
	}
	
	void Update () {
		if(disableTime>0.0f) { //this is the time from spawn that the vfx will stop emitting particles
			disableTime -= Time.deltaTime;
			if(disableTime<=0.0f) {
				ParticleEmitter[] emits = GetComponentsInChildren<ParticleEmitter>();
				if(emits.Length<=0) {
					//if no particle emitters, kill it off!
					Destroy(gameObject);
					return;
				}
				
				int numDead=0; //we may have multiple emitters, so waitfor al of them to die
				foreach(ParticleEmitter em in emits) {
					em.emit=false;
					if(em.particles.Length>0) numDead++;
				}
				if(numDead==0) {
					Destroy(gameObject);//if no mor living particles, kill it off
					return;
				}
			}
		}
		
		if(destroyFall) { //object is a falling leaf, so let it fall and then destroy it
			destroyTime -= Time.deltaTime;
			if(destroyTime<=0.0f) {
				// Detached first so the world-space fall is not carried along by a moving parent.
				if(transform.parent!=null) {
					transform.parent = null; //enable us to move indepd 
				}
				// Speed builds up by gravity each frame; with the default -9.8 it reaches about
				// -9.8 per second after one second of falling.
				move.y+=gravity*Time.deltaTime;
				transform.Translate(move*Time.deltaTime,Space.World);
				if(transform.position.y<fallDestroyHeight) {
					Destroy(gameObject);
					return;
				}
			}
		}
	}
}
