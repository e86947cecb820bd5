/*
 * Turns a flying mob into a kamikaze. Its first Fire spawns the shot, then launches the body
 * straight at the player at a fixed speed with a heavier mass. While kamikaze is set, Update only
 * steers toward the stored velocity, shockwaves redirect that velocity, and firing changes and
 * freezes are ignored. Non-Default collisions end the dive in explosions. Nothing in this class
 * clears the flag after Fire sets it.
 */
using UnityEngine;

public class Banazai : FlyingMob
{
	//sons : apparait, explosion, fire, fire-préparation, hit, loop

	/*apparait: banazaiVoiShrtReac
	explosion: banazaiExplose
	fire: banazaiFire
	firePre: banazaiFirePre
	hit: banazaiHit
	loop: banazaiMove
	projectileSnd: banazaiProjectile*/

	private const float kamikazeSpeed = 100.0f;
	private const float kamikazeMass = 10.0f;

	private bool kamikaze;
	private Vector2 kamikazeVelocity;
	private float previousMass;
	private FMOD.Studio.EventInstance engine;

	protected override Sounds hitSnd { get { return Sounds.banazaiHit; } }
	protected override Sounds deathSnd { get { return Sounds.banazaiExplose; } }
	protected override Sounds voiShrtReacSnd { get { return Sounds.banazaiVoiShrtReac; } }
	protected override Sounds projectileSnd { get { return Sounds.banazaiProjectile; } }
	protected override Sounds firePreSnd { get { return Sounds.banazaiFirePre; } }
	protected override Sounds fireSnd { get { return Sounds.banazaiFire; } }

	protected override FirePreview preview { get { return new DynamicFirePreview(1.48f); } }
	protected override Rect los { get { return new Rect(-50.0f, -50.0f,  100.0f, 100.0f); } }

	protected override int GetBananaType()
	{
		return 3;
	}

	protected override float firingAngleMin { get { return 0.0f; } }
	protected override float firingAngleMax { get { return 0.0f; } }

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		engine = FMODUtils.Play(Sounds.banazaiMove, true, transform);
	}

	public override void ApplyShockwave(Vector2 force)
	{
		if (kamikaze)
		{
			// The impulse is applied at the pre-dive mass, so a shockwave pushes as hard as usual,
			// and then the mass goes back to 10. The dive turns along the push: a force of (0, 5)
			// gives (0, 100), faces left because x is not above 0, and rotates to 270 degrees.
			r2D.mass = previousMass;
			r2D.AddForce(force, ForceMode2D.Impulse);
			r2D.mass = kamikazeMass;
			kamikazeVelocity = (force.normalized * kamikazeSpeed);
			lookingRight = kamikazeVelocity.x > 0.0f;
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(kamikazeVelocity.y, kamikazeVelocity.x) * Mathf.Rad2Deg + (lookingRight ? 0.0f : 180.0f));
		}
		else
			r2D.AddForce(force, ForceMode2D.Impulse);
	}

	protected override bool firing
	{
		set
		{
			// Once diving, writes are dropped, so FireComplete cannot reset the idle state or the
			// cooldown.
			if (kamikaze)
				return;
			base.firing = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		previousMass = r2D.mass;
		kamikaze = false;
	}

	protected override void Update()
	{
		if (kamikaze)
		{
			// Skips the base Update entirely, so no sight checks, wandering or projectile switch
			// happen during the dive.
			ChangeVelocity(kamikazeVelocity);
			return;
		}
		base.Update();
	}

	public override void OnHooked()
	{
		base.OnHooked();
		if (kamikaze)
			Achievments.Add(Achievments.bananaRodeo);
	}

	protected override void OnFiring(Vector3 playerDelta)
	{
		lookingRight = transform.position.x < Player.instance.transform.position.x;
		base.OnFiring(playerDelta);
	}

	protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce)
	{
		if (kamikaze && hit.gameObject.layer != LayerMask.NameToLayer("Default"))
		{
			bool isPlayer = hit == Player.instance.transform;
			if (isPlayer)
			{
				GameState.instance.GameOver(GetBananaType());
				Explode(DestroyedBy.SELF_KILLED_ON_KT, r2D.velocity);
			}
			else
			{
				float angle = Mathf.Atan2(Player.instance.r2D.velocity.y, Player.instance.r2D.velocity.x) * Mathf.Rad2Deg;
				if (hitRigidbody == null)
				{
					Player.instance.Keke(angle);
					// A hit on something without a rigidbody passes the impact rescaled from the
					// dive mass back to the normal mass. With a normal mass of 1, this divides it
					// by 10.
					Explode(DestroyedBy.SELF_KILLED_ON_WALL, impactForce / r2D.mass * previousMass);
				}
				else
				{
					Mob mob = hit.GetComponent<Mob>();
					// A rigidbody without a Mob component triggers nothing, and the dive
					// continues.
					if (mob != null)
					{
						mob.Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, hitRigidbody.velocity);
						Player.instance.Keke(angle);
						Explode(DestroyedBy.SELF_KILLED_ON_MOB, r2D.velocity);
					}
				}
			}
		}
		else
			base.HandleCollision(hit, hitRigidbody, impactForce);
	}

	protected override void Fire()
	{
		if (kamikaze)
			return;
		// This must run before kamikaze is set, because the overridden setter ignores writes
		// afterwards. It stops the preview and returns the base state to idle.
		firing = false;
		base.Fire();
		kamikaze = true;
		Vector3 delta = (Player.instance.transform.position - transform.position);
		kamikazeVelocity = (delta.normalized * kamikazeSpeed);
		r2D.velocity = kamikazeVelocity;
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg + (lookingRight ? 0.0f : 180.0f));
		r2D.mass = kamikazeMass;
	}

	protected override void ChangeVelocity(Vector2 targetVelocity)
	{
		// During the dive the fast rate applies even while connected. With the default 250 at 60
		// frames a second, the velocity moves about 4.2 units per frame toward the target.
		r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (kamikaze || !isConnected ? highLerpSpeed : lerpSpeed));
	}

    public override bool Freeze()
	{
		if (kamikaze)
		{
			// Marks the mob frozen but returns false and skips the base freeze, so the dive keeps
			// going.
			isFreezed = true;
			return false;
		}
		return base.Freeze();
	}

    protected override void OnDestroy()
	{
		base.OnDestroy();
		engine.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		engine.release();
	}
}
