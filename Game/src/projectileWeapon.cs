using UnityEngine;
using System.Collections.Generic;

// The hunter's gun (on the weapon prefab, held under HuntCamera's hands): a state machine over its
// animations ("<state>_<animNameType>") that fires Projectiles from the camera along the aim and
// keeps a clip of rounds shown on the HUD. Stats come from weaponData (hunts) or from the prefab
// and WeaponCardSelector (mini-games).
public class projectileWeapon : MonoBehaviour
{
	public enum weaponStates { aim, idle, shoot, reload, block, block_impact, swapDown, swapUp }
	public enum weaponAbility { none, rainMaker }

	public GameObject projectilePrefab;		// bullet or pellet: Projectile and a Renderer
	public Transform muzzle;				// where the flash shows (shots leave from the camera)
	public AudioClip sfxFire;
	public AudioClip sfxReload;
	public string animNameType = "shotgun1";
	public weaponAbility ability = weaponAbility.none;

	public WeaponType statType = WeaponType.Shotgun;
	public float statDamage = 100f;
	public float statMinimumDamage = 10f;
	public float statEffectiveRange = 40f;
	public float statMaxRange = 100f;
	public float statPenetration = 10f;
	public float statCritMultiplier = 2f;
	public int statClipSize = 2;
	public float statSpreadAdjust = 1f;		// scales the shotgun cone
	public float statStability = 1f;		// camera sway while aiming
	public float maxZoom = 1f;
	public float muzzleVelocity = 300f;
	public int pelletsPerShot = 8;			// shotguns; other guns fire one projectile
	public float spreadDegrees = 2f;
	public Vector3 statWeaponNodeOffset;
	[HideInInspector] public Vector3 swapAngleOffset;
	[HideInInspector] public Vector3 swapPositionOffset;
	[HideInInspector] public Weapon weaponData;
	[HideInInspector] public bool activeWeapon;
	[HideInInspector] public float nextStateTime;	// seconds left in a timed state (0 in aim/idle)

	public weaponStates state { get; private set; }
	public int bulletsLeft { get; private set; }
	bool setupDone;

	void Start()
	{
		if (!setupDone)
			doMySetup();
	}

	// Takes the stats of the weapon's store item when it has one and fills the clip.
	public void doMySetup()
	{
		if (weaponData == null)
			weaponData = new Weapon();	// mini-game guns carry no store item
		if (!UniqueToolItem.IsNullOrEmpty(weaponData))
		{
			statType = weaponData.weaponType;
			statDamage = weaponData.dmg;
			statMinimumDamage = weaponData.dmg_minimum;
			statEffectiveRange = weaponData.range_effective;
			statMaxRange = weaponData.range_max;
			statPenetration = weaponData.penetration;
			statCritMultiplier = weaponData.crit_dmg_multiplier;
			statClipSize = weaponData.clipSize;
			statStability = weaponData.stability;
			maxZoom = weaponData.scope_maxZoom;
			if (weaponData.muzzle_velocity > 0) muzzleVelocity = weaponData.muzzle_velocity;
			if (!string.IsNullOrEmpty(weaponData.AnimationName)) animNameType = weaponData.AnimationName;
		}
		bulletsLeft = statClipSize;
		setupDone = true;
	}

	bool noReload { get { return HuntController.m != null && HuntController.m.NoReloadBoostOn; } }

	public bool canShoot
	{
		get
		{
			return activeWeapon && (state == weaponStates.aim || state == weaponStates.idle)
				&& (bulletsLeft > 0 || noReload)
				&& HuntController.m.state == HuntController.HuntState.play && !HuntController.m.sloMo;
		}
	}

	public bool canZoom()
	{
		return maxZoom > 1f;
	}

	// Fire pressed while reloading: with a round in the clip the reload stops so the shot can go.
	public void CheckIfReloadIsStopable()
	{
		if (state == weaponStates.reload && bulletsLeft > 0)
			changeState(weaponStates.aim);
	}

	public void changeState(weaponStates newState)
	{
		if (newState == weaponStates.shoot && !canShoot)
		{
			if (bulletsLeft <= 0 && !noReload && activeWeapon)
				changeState(weaponStates.reload);
			return;
		}
		if (newState == weaponStates.reload && (state == weaponStates.reload || bulletsLeft >= statClipSize))
			return;

		weaponStates old = state;
		state = newState;
		nextStateTime = PlayAnim(newState);
		if (old == weaponStates.reload && newState != weaponStates.reload)
			HuntController.m.WeaponReloadEnd();
		if (newState == weaponStates.reload)
			HuntController.m.WeaponReloadBegin();
		if (newState == weaponStates.shoot)
			Fire();
	}

	// Plays the state's clip; timed states last as long as it, aim and idle hold until changed.
	float PlayAnim(weaponStates s)
	{
		Animation anim = animation;
		if (anim == null)
			return (s == weaponStates.aim || s == weaponStates.idle) ? 0f : 0.5f;
		string clip = s + "_" + animNameType;
		anim.Play(clip);
		if (s == weaponStates.aim || s == weaponStates.idle)
			return 0f;
		AnimationState st = anim[clip];
		return st.length / Mathf.Max(st.speed, 0.01f);
	}

	void Update()
	{
		if (!activeWeapon || nextStateTime <= 0f)
			return;
		nextStateTime -= Time.deltaTime;
		if (nextStateTime > 0f)
			return;
		nextStateTime = 0f;
		switch (state)
		{
			case weaponStates.shoot:
				changeState(bulletsLeft <= 0 && !noReload ? weaponStates.reload : weaponStates.aim);
				break;
			case weaponStates.reload:
				// Shotguns load a shell at a time, other guns the whole clip.
				bulletsLeft = statType == WeaponType.Shotgun ? bulletsLeft + 1 : statClipSize;
				HuntController.m.RefreshBulletsGUI(bulletsLeft);
				if (sfxReload != null)
					AUDIO.m.PlaySound(sfxReload, transform.position, 1f, 1f, false, null, 40);
				if (bulletsLeft < statClipSize)
					nextStateTime = PlayAnim(weaponStates.reload);
				else
					changeState(weaponStates.aim);
				break;
			case weaponStates.swapDown:
				PlayerData.m.SwapWeapons();
				break;
			case weaponStates.swapUp:
				changeState(weaponStates.aim);
				HuntController.m.WeaponSwapEnded();
				break;
			default:
				changeState(weaponStates.aim);
				break;
		}
	}

	void Fire()
	{
		if (!noReload)
			bulletsLeft--;
		HuntController.m.RefreshBulletsGUI(bulletsLeft);
		if (HuntController.m.miniGame)
			HuntController.m.duckStatsShoot();

		Transform aim = HuntCamera.m != null ? HuntCamera.m.transform : Camera.main.transform;
		if (sfxFire != null)
			AUDIO.m.PlaySound(sfxFire, aim.position, Random.Range(0.95f, 1.05f), 1f, false, null, 45);
		GameObject flash = FX.m == null ? null : (statType == WeaponType.Shotgun ? FX.m.vfx_muzzleFlashShot : FX.m.vfx_muzzleFlashBig);
		if (flash != null && muzzle != null)
			((GameObject)Instantiate(flash, muzzle.position, muzzle.rotation)).transform.parent = muzzle;
		if (HuntCamera.m != null)
			HuntCamera.m.doWeaponRecoil(1f);
		HuntController.m.QueueEvent(HuntController.events.gunShot, aim.position);

		bool shotgun = statType == WeaponType.Shotgun;
		bool arrow = statType == WeaponType.Bow || statType == WeaponType.Crossbow;
		float spread = shotgun ? Mathf.Tan(spreadDegrees * statSpreadAdjust * Mathf.Deg2Rad) : 0f;
		List<Projectile> shot = new List<Projectile>();
		for (int i = 0; i < (shotgun ? pelletsPerShot : 1); i++)
		{
			Vector2 r = Random.insideUnitCircle * spread;
			Vector3 dir = (aim.forward + aim.right * r.x + aim.up * r.y).normalized;
			GameObject go = (GameObject)Instantiate(projectilePrefab, aim.position, Quaternion.identity);
			Projectile p = go.GetComponent<Projectile>();
			p.setupProjectile(aim.position, dir * muzzleVelocity, this, false, arrow, !shotgun);
			// Hunts follow a single shot that will kill through a vital organ in slow motion.
			if (!HuntController.m.miniGame && !shotgun && p.preCheckForCritHit() && !p.tooClose)
				p.setHomingTarget(p.critTargetNode, true);
			shot.Add(p);
		}
		if (HuntController.m.miniGame && ShotgunBulletMissManager.m != null)
			ShotgunBulletMissManager.m.ShotFired(shot);
	}

	public void setWeaponRender(bool on)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = on;
	}

	// After the kill cam the gun is ready again (or reloads when empty).
	public void SloMoStopped()
	{
		changeState(bulletsLeft <= 0 && !noReload ? weaponStates.reload : weaponStates.aim);
	}
}
