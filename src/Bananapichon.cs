/*
 * Configures a flying mob that fires horizontally, with a static preview and a looping engine
 * sound. The sound starts after the appearance completes and is stopped with a fade-out and
 * released on destroy.
 */
using UnityEngine;

public class Bananapichon : FlyingMob
{
	private FMOD.Studio.EventInstance engine;
	
	protected override Sounds hitSnd { get { return Sounds.bananapichonHit; } }
	protected override Sounds deathSnd { get { return Sounds.bananapichonExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.bananapichonVoiShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.bananapichonProj; } }
	protected override Sounds firePreSnd { get { return Sounds.bananapichonFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.bananapichonFire; } }

	/// <summary>
	/// Through FlyingMob.vision this covers 80 units ahead of the mob and 20 above and below it,
	/// mirrored when it faces left. With both firing angles at 0, the shot goes straight ahead at 0
	/// or 180 degrees.
	/// </summary>
	protected override Rect los { get { return new Rect(0.0f, -20.0f, 80.0f, 40.0f); } }
	protected override float firingAngleMin { get { return 0.0f; } }
	protected override float firingAngleMax { get { return 0.0f; } }
	protected override FirePreview preview { get { return new StaticFirePreview(0.8f); } }

	protected override int GetBananaType()
	{
		return 7;
	}

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		engine = FMODUtils.Play(Sounds.bananapichonMove, true, transform);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		engine.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		engine.release();
	}
}
