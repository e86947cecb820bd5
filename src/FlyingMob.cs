/*
 * Gives flying mobs a wander-and-shoot loop. Update alternates Idle and Moving on walkTime and
 * pauseTime, and switches to projectile flight above breakSpeed. It starts firing once the
 * cooldown is over, the mob is on camera, the player is inside the facing-mirrored vision box and
 * no Map collider lies between them. The firing property drives the animator, the preview and the
 * idle reset. Fire marks the shot as taken, and FireComplete ends the cycle.
 */
using UnityEngine;

public abstract class FlyingMob : Mob
{
    protected virtual bool firing
    {
        get { return isFiring; }
        set
        {
            // The guard matters because Update writes false on every frame it cannot fire. Without
            // it, the pause timer and cooldown would reset each frame and the mob would never
            // wander.
            if (isFiring == value)
                return;

            isFiring = value;

            animator.SetBool("Fire", value);
            if (isFiring && firePreview != null)
            {
				if (dynamicFire)
					firePreview.Start();
				else
				{
					// A static preview fixes the aim when firing starts, and Fire later shoots
					// along this stored angle. With no preview, only the animator flag changes.
					fireAngle = firingAngle;
					firePreview.Start(fireAngle);
				}
                FMODUtils.Play(firePreSnd, true, transform);
            }
            else if (!isFiring)
            {
                currentState = State.Idle;
                animator.SetBool("Run", false);
                stateTimer = pauseTime;
                cooldownTimer = fireCooldown;
                if (firePreview != null)
                    firePreview.Stop();
            }
        }
    }

    protected virtual float firingAngle
    {
        get
        {
            float playerDistance = Mathf.Abs(Player.instance.transform.position.x - transform.position.x);
            float distance = Mathf.Max(Mathf.Abs(lineOfSight.x), Mathf.Abs(lineOfSight.x + lineOfSight.width));
            // Example: with min 10, max 50, the player 40 units away and a reach of 80, the angle
            // is 10 + 0.5 x 40 = 30 degrees, or 150 when facing left, returned in radians. Beyond
            // the reach, the ratio clamps at 1.
            float angle = firingAngleMin + Mathf.Clamp01(playerDistance / distance) * (firingAngleMax - firingAngleMin);
            return (lookingRight ? angle : 180.0f - angle) * Mathf.Deg2Rad;
        }
    }

    protected virtual Rect vision
    {
        // Facing left mirrors the box around the mob. Bananapichon's (0, -20, 80, 40) spans x to
        // x+80 facing right and x-80 to x facing left, while Banazai's (-50, -50, 100, 100) is the
        // same either way.
        get { return new Rect(lookingRight ? transform.position.x + lineOfSight.x : transform.position.x - lineOfSight.width - lineOfSight.x, transform.position.y + lineOfSight.y, lineOfSight.width, lineOfSight.height); }
    }

	public Fire fire;
	public Transform firePlaceHolder;

	//sons : fire-préparation, fire
	protected abstract Sounds firePreSnd { get; }
	protected abstract Sounds fireSnd { get; }
	protected abstract Rect los { get; }
	protected abstract float firingAngleMin { get; }
	protected abstract float firingAngleMax { get; }

	private const float rotationLerpSpeed = 2.5f; // 150 d/s
	private const float projectileGravity = 3.0f;
	public float speed = 50.0f;
	public float lerpSpeed = 0.5f;
	public float highLerpSpeed = 250.0f;
	public float walkTime = 1.0f;
	public float pauseTime = 1.0f;
	public float fireCooldown = 0.5f;

	private float fireAngle;
	private Rect lineOfSight;
	private bool isFiring;
	private float cooldownTimer;
	private State currentState;
	private float stateTimer;
	private bool dynamicFire;
	private bool fired;

    protected override bool SetProjectile()
    {
        if (base.SetProjectile())
		{
			// Cancelling firing first stops the preview and resets the wander state before
			// projectile flight begins.
			firing = false;
			r2D.gravityScale = projectileGravity;
			animator.SetTrigger("Projectile");
			gameObject.layer = LayerMask.NameToLayer("Projectile");
			return true;
		}
		return false;
    }

    protected override void Awake()
    {
        base.Awake();
		dynamicFire = firePreview is DynamicFirePreview;
        lineOfSight = los;
        // Starts full, so with the default 0.5 the mob cannot fire in its first half second.
        cooldownTimer = fireCooldown;
		fired = false;
        currentState = State.Idle;
        stateTimer = pauseTime;
        lookingRight = Random.value > 0.5f;
    }

    protected virtual void Update()
	{
		if (r2D.isKinematic)
			return;
		
		cooldownTimer -= Time.deltaTime;
		if (!isProjectile && r2D.velocity.magnitude > breakSpeed && SetProjectile())
		{
			if (!Mathf.Approximately(r2D.velocity.x, 0.0f))
				lookingRight = r2D.velocity.x < 0.0f;
		}
		if (isProjectile)
		{
			Vector3 ropePoint = Shoot.instance.FirstPoint();
			if (SetProjectile())
			{
				if (Mathf.Approximately(r2D.velocity.x, 0.0f))
					lookingRight = r2D.velocity.x < 0.0f;
			}
			// On the rope the body snaps to face the first rope point. In free flight it eases
			// toward its travel direction with a lerp factor of 2.5 x deltaTime per frame.
			Vector2 velocity = isConnected ? (ropePoint - transform.position).To2D().normalized : r2D.velocity.normalized;
			Quaternion targetRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + (lookingRight ? 180.0f : 0.0f));

			if (isConnected)
				transform.localRotation = targetRotation;
			else
				transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, rotationLerpSpeed * Time.deltaTime);
			return;
		}

		Vector3 playerDelta = Player.instance.transform.position - transform.position;

		if (firing)
		{
			OnFiring(playerDelta);
			return;
		}

		bool canFire = true;
		if (cooldownTimer > 0.0f)
			canFire = false;
		else if (!Camera2D.instance.IsVisible(transform))
			canFire = false;
        else if (!vision.Contains(Player.instance.transform.position))
            canFire = false;
        else if (Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map")).transform != null)
            canFire = false;

		if (canFire)
        {
            firing = true;
            r2D.velocity = new Vector2(0.0f, r2D.velocity.y);
        }
		else
		{
			firing = false;
			stateTimer -= Time.deltaTime;
			if (stateTimer < 0.0f)
			{
				if (currentState == State.Idle)
				{
					lookingRight = Random.value > 0.5f;
					currentState = State.Moving;
					animator.SetBool("Run", true);
					stateTimer = walkTime;
					r2D.velocity = new Vector2(lookingRight ? speed : -speed, r2D.velocity.y);
				}
				else
				{
					currentState = State.Idle;
					animator.SetBool("Run", false);
					stateTimer = pauseTime;
					r2D.velocity = new Vector2(0.0f, r2D.velocity.y);
				}
			}
			else
			{
				// A mob that should be moving but has stalled on x turns around and reverses its
				// previous velocity.
				if (currentState == State.Moving && !firing && Mathf.Approximately(r2D.velocity.x, 0.0f))
				{
					lookingRight = !lookingRight;
					r2D.velocity = new Vector2(-previousVelocity.x, previousVelocity.y);
				}
				// The target y of 0 also damps vertical drift. Off the rope the rate is 250 per
				// second, so from rest the mob reaches speed 50 in 0.2 s. On the rope the rate is
				// 0.5.
				ChangeVelocity(new Vector2(currentState == State.Idle ? 0.0f : (lookingRight ? speed : -speed), 0.0f));
			}
		}
	}

	protected virtual void OnFiring(Vector3 playerDelta)
	{
		ChangeVelocity(Vector2.zero);
        // After Fire, the checks below stop until FireComplete clears fired, so leaving the camera
        // mid-shot does not cancel it.
        if (fired)
            return;

        if (!Camera2D.instance.IsVisible(transform))
        {
            firing = false;
            return;
        }

        if (dynamicFire)
        {
            if (Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map")).transform != null)
                firing = false;
        }
	}

	protected virtual void Fire()
	{
        // A dynamic preview fires straight ahead, while a static one uses the stored angle. With
        // no fire prefab, the sound still plays and fired is still set.
        if (fire != null)
            Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0, 0, dynamicFire ? (lookingRight ? 0.0f : 180.0f) : (fireAngle * Mathf.Rad2Deg))).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
		if (firePreview != null)
			firePreview.Stop();
        fired = true;
    }

    protected virtual void FireComplete()
    {
        firing = false;
        fired = false;
    }

	protected virtual void ChangeVelocity(Vector2 targetVelocity)
	{
		r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (!isConnected ? highLerpSpeed : lerpSpeed));
	}

    public override bool Freeze()
	{
		if (base.Freeze())
		{
			firing = false;
			currentState = State.Idle;
			animator.SetBool("Run", false);
			// Set after the firing setter, which may have written pauseTime here, so the next
			// unfrozen Update starts wandering at once.
			stateTimer = 0.0f;
			r2D.velocity = new Vector2(0.0f, r2D.velocity.y);
			return true;
		}
		return false;
	}

    protected enum State
	{
		Idle,
		Moving
	}
}
