/*
 * Alternates a building between an idle clip and a character clip, each played for a random number
 * of loops, and runs the child particle systems only during the character part. AnimReady adds
 * both clips to the Animation component, rolls the phase lengths and stops the particles. Update
 * then measures the time since LastResetTime and, when the cycle ends, rolls new lengths and
 * starts again.
 */
using UnityEngine;

public class AnimateBuilding : MonoBehaviour {
	/// <summary>
	/// Stays false unless both clips are assigned, and while it is false Update does nothing.
	/// </summary>
	private bool AnimInit = false;
	public AnimationClip IdleAnim;
	public AnimationClip CharacterAnim;
	
	public int MinLoopCountIdle = 4;
	public int MaxLoopCountIdle = 6;		
	
	public int MinLoopCountChar = 1;
	public int MaxLoopCountChar = 1;
		
	public ParticleSystem[] CharacterAnimParticle;
	private float AnimResetTime = 90f;		
	private float IdleAnimTime = 0f;
	private float CharAnimTime = 0f;
	private float extra = 0f;
	private float LastResetTime = 0f;
	private Animation anim;
	

	bool inited = false;		
	void Start () {
		Init();
	}
	void Init(){	
		if(inited) return;
		inited = true;
		AnimInit = false;
		AnimReady();
	}
	void Update () {
		if(!AnimInit) return;

		if (anim != null) {
			// Chooses the phase from the elapsed time t: idle while t <= IdleAnimTime, character
			// until IdleAnimTime + CharAnimTime, then a new cycle. The clips use WrapMode.Once, so
			// IsPlaying turns false when a clip ends and the next frame replays it; this replaying
			// is what produces the loop counts.
			float t = Time.time - LastResetTime;
			if(t<=AnimResetTime+extra){
				if(t<=IdleAnimTime){
					if(!anim.IsPlaying("Idle"))
					{
						anim.Stop();
						anim.wrapMode = WrapMode.Once;
						anim.CrossFade("Idle", 0.5f);
						for(int i = 0; i < CharacterAnimParticle.Length; i++)
						{
							if(CharacterAnimParticle != null)
								CharacterAnimParticle[i].Stop(true);
						}						
					}
				}else if(t>IdleAnimTime && t<=IdleAnimTime+CharAnimTime+extra){
					if(!anim.IsPlaying("Char"))
					{
						anim.Stop();
						anim.wrapMode = WrapMode.Once;
						anim.CrossFade("Char", 0.5f);
						for(int i = 0; i < CharacterAnimParticle.Length; i++)
						{
							if(CharacterAnimParticle != null)
								CharacterAnimParticle[i].Play(true);
						}
						
					}
				}
			}else{
				// Random.Range with ints excludes the maximum: 4 to 6 gives 4 or 5 loops, and 1 to
				// 1 gives 1. For example, a 2 s idle clip played 4 times and a 3 s character clip
				// played once make a cycle of 8 + 3 = 11 s.
				IdleAnimTime = IdleAnim.length * Random.Range(MinLoopCountIdle,MaxLoopCountIdle);
				CharAnimTime = CharacterAnim.length * Random.Range(MinLoopCountChar,MaxLoopCountChar);
				AnimResetTime = IdleAnimTime + CharAnimTime;
				LastResetTime = Time.time;
				extra = 0f;
			}
		}
	}
	public void AnimReady() {
		if(IdleAnim == null || CharacterAnim == null) return;
		
		// add the animation clips by code
		if(gameObject.GetComponent<Animation>() == null)
			anim = gameObject.AddComponent<Animation>();
		else
			anim = gameObject.GetComponent<Animation>();
		
		if(anim != null && IdleAnim != null && CharacterAnim != null){
			anim.AddClip(IdleAnim, "Idle");
			anim.AddClip(CharacterAnim, "Char");
		}
		IdleAnimTime = IdleAnim.length * Random.Range(MinLoopCountIdle,MaxLoopCountIdle);
		CharAnimTime = CharacterAnim.length * Random.Range(MinLoopCountChar,MaxLoopCountChar);
		AnimResetTime = IdleAnimTime + CharAnimTime;
		IdleAnim.wrapMode = WrapMode.Once;
		CharacterAnim.wrapMode = WrapMode.Once;
				
		LastResetTime = Time.time;
		
		// Gathers the particle systems from the children here, replacing any array assigned in the
		// inspector.
		CharacterAnimParticle = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		for(int i = 0; i < CharacterAnimParticle.Length; i++)
		{
			if(CharacterAnimParticle[i] != null)
				CharacterAnimParticle[i].Stop(true);
		}
			
		extra = 0f;
		AnimInit = true;
	}
}
