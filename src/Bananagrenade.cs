/*
 * Configures a walking mob with a static fire preview and its own sight box and sounds. It turns
 * more slowly than the other walking mobs here, with a rotation lerp speed of 1.0 against 2.5.
 */
using UnityEngine;

public class Bananagrenade : WalkingMob
{
	protected override float rotationLerpSpeed { get { return 1.0f; } }

	//sons : apparait, explosion, fire, fire-préparation, hit
	/*apparait: bananagrenadeVoiShrtReac
	explosion: bananagrenadeExplose
	fire: bananagrenadeFire
	firePre: bananagrenadeFirePre
	hit: bananagrenadeHit
	projectileSnd: bananagrenadeProj*/

	protected override float firingAngleMin { get { return 85.0f; } }
	/// <summary>
	/// The minimum exceeds the maximum, so a blend from min toward max runs from 85 down to 30
	/// degrees rather than upward.
	/// </summary>
	protected override float firingAngleMax { get { return 30.0f; } }
	protected override FirePreview preview { get { return new StaticFirePreview(0.6f); } }
	protected override Rect los { get { return new Rect(-4.0f, -4.0f, 60.0f, 25.0f); } }
	protected override Sounds hitSnd { get { return Sounds.bananagrenadeHit; } }
	protected override Sounds deathSnd { get { return Sounds.bananagrenadeExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.bananagrenadeVoiShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.bananagrenadeProj; } }
	protected override Sounds firePreSnd { get { return Sounds.bananagrenadeFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.bananagrenadeFire; } }

	protected override int GetBananaType()
	{
		return 4;
	}
}
