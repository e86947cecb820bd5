/*
 * Configures a walking mob that fires at a fixed 45-degree angle, with its own preview, sight box
 * and sounds, and adds a paired shot. Fire lowers the stored fire angle by one radian before
 * running the base fire, and Fire1 and Fire2 each spawn a fire object and play the fire sound, one
 * radian apart.
 */
using UnityEngine;

public class BananaDino : WalkingMob
{
	protected override float rotationLerpSpeed { get { return 2.5f; } } // 150 d/s
	//sons : apparait, explosion, fire, fire-préparation, hit, loop

	/*apparait: bananadinoVoiShrt
	explosion: bananadinoExplose
	fire: bananadinoFire
	firePre: bananadinoFirePre
	footstep: bananadinoFsp
	hit: bananadinoHit
	loop: bananadinoMove*/

	protected override float firingAngleMin { get { return 45.0f; } }
	/// <summary>
	/// Min and max are equal, so any angle taken between them is 45 degrees.
	/// </summary>
	protected override float firingAngleMax { get { return 45.0f; } }
	protected override FirePreview preview { get { return new StaticFirePreview(0.0f, 30.0f, 0.0f, 0.52f, FirePreview.DEFAULT_START_COLOR_FROM, FirePreview.DEFAULT_START_COLOR_TO, FirePreview.DEFAULT_END_COLOR_FROM, FirePreview.DEFAULT_END_COLOR_TO, FirePreview.DEFAULT_WIDTH_CURVE, FirePreview.DEFAULT_COLOR_CURVE, 25.0f); } }
	protected override Rect los { get { return new Rect(-3.0f, -3.0f, 70.0f, 70.0f); } }
	protected override Sounds hitSnd { get { return Sounds.bananadinoHit; } }
	protected override Sounds deathSnd { get { return Sounds.bananadinoExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.bananadinoVoiShrt; } }
	protected override Sounds projectileSnd { get { return Sounds.bananacopterProj; } }
	protected override Sounds firePreSnd { get { return Sounds.bananadinoFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.bananadinoFire; } }

	protected override int GetBananaType()
	{
		return 9;
	}

	/// <summary>
	/// Returns false without calling the base, so this mob never reports a switch to projectile
	/// mode from here.
	/// </summary>
	protected override bool SetProjectile()
	{
		return false;
	}

	private void Fire1()
	{
		// Aims one radian above fireAngle. After Fire has lowered fireAngle by one, this matches
		// the angle held before that call. Fire2 aims at the lowered value itself, so the two
		// shots spread about 57 degrees apart.
		Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0, 0, (fireAngle + 1.0f) * Mathf.Rad2Deg)).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
	}

	private void Fire2()
	{
		Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0, 0, fireAngle * Mathf.Rad2Deg)).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
	}

	protected override void Fire()
	{
		fireAngle -= 1.0f;
		base.Fire();
	}

	public void FootStep()
	{
		FMODUtils.Play(Sounds.bananadinoFsp, true, transform);
	}
}
