/*
 * Configures a walking mob that fires at a fixed 35-degree angle, with a static preview and its
 * own sight box and sounds. Its rotation lerp speed matches BananaDino's.
 */
using UnityEngine;

public class Bananazooka : WalkingMob
{
	protected override float rotationLerpSpeed { get { return 2.5f; } } // 150 d/s

	//sons : apparait, explosion, fire, fire-préparation, hit
	/*apparait: bananazookaVoiShrtReac
	explosion: bananazookaExplose
	fire: bananazookaFire
	firePre: bananazookaFirePre
	hit: bananazookaHit
	projectileSnd: bananazookaProj*/

	protected override float firingAngleMin { get { return 35.0f; } }
	/// <summary>
	/// Equal min and max leave no range, so every shot uses 35 degrees.
	/// </summary>
	protected override float firingAngleMax { get { return 35.0f; } }
	protected override FirePreview preview { get { return new StaticFirePreview(1.2f); } }
	protected override Rect los { get { return new Rect(-3.0f, -3.0f, 60.0f, 25.0f); } }
	protected override Sounds hitSnd { get { return Sounds.bananazookaHit; } }
	protected override Sounds deathSnd { get { return Sounds.bananazookaExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.bananazookaVoiShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.bananazookaProj; } }
	protected override Sounds firePreSnd { get { return Sounds.bananazookaFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.bananazookaFire; } }

	protected override int GetBananaType()
	{
		return 1;
	}
}
