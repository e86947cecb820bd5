/*
 * Configures a targeting mob with a horizontal fixed firing angle, a dynamic fire preview and a
 * looping engine sound. The sound instance starts once the appearance completes, and it is stopped
 * with a fade-out and released when the object is destroyed.
 */
using UnityEngine;

public class Bananacopter : TargetingMob
{
	//sons : apparait, explosion, fire, fire-préparation, hit, loop
	/*apparait: bananacopterVoShrtReac
	explosion: bananacopterExplose
	fire: bananacopterFire
	firePre: bananacopterFirePre
	hit: bananacopterHit
	loop: bananacopterMove
	projectileSnd: bananacopterProj*/

	private FMOD.Studio.EventInstance helico;

	protected override float firingAngleMin { get { return 0.0f; } }
	protected override float firingAngleMax { get { return 0.0f; } }
	protected override Vector2 delta { get { return new Vector2(35.0f, 0.0f); } }
	protected override bool hasIdle { get { return true; } }
	/// <summary>
	/// As a Rect this spans x 0 to 60 and y -15 to +15.
	/// </summary>
	protected override Rect los { get { return new Rect(0.0f, -15.0f, 60.0f, 30.0f); } }
	protected override Sounds hitSnd { get { return Sounds.bananacopterHit; } }
	protected override Sounds deathSnd { get { return Sounds.bananacopterExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.bananacopterVoShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.bananacopterProj; } }
	protected override Sounds firePreSnd { get { return Sounds.bananacopterFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.bananacopterFire; } }
	protected override FirePreview preview { get { return new DynamicFirePreview(0.84f); } }

	protected override int GetBananaType()
	{
		return 2;
	}

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		// Kept in a field so OnDestroy stops and releases this same instance.
		helico = FMODUtils.Play(Sounds.bananacopterMove, true, transform);
	}

    protected override void OnDestroy()
	{
		base.OnDestroy();
		// Stopped with a fade-out before the handle is released.
		helico.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		helico.release();
	}
}
