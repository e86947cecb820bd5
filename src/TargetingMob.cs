/*
 * A mob that hovers at an offset beside the player and shoots at them. Each Update it counts down
 * its cooldown, turns into a projectile past breakSpeed, and otherwise either steers toward its
 * station or enters the firing state once the cooldown has expired, the player is inside its
 * mirrored vision rectangle, it is on camera and no Map geometry lies between them. While firing
 * it brakes, and before Fire runs it may cancel; Fire spawns the shot and sets fired, and
 * FireComplete clears both flags. Clearing firing always restarts the cooldown.
 */
using UnityEngine;

public abstract class TargetingMob : Mob {
    private const float rotationBackSpeed = 5f;
    const float torqueSpeed = 30f;
    /// <summary>
    /// Chosen once per instance in Awake: x in [0,25] and y in [-10,10], added to delta to spread
    /// the mobs' stations.
    /// </summary>
    private static readonly Vector2 randomOffsetBounds = new Vector2(25f, 10f);
    const float projectileGravity = 2f;
    const float runSpeed = 20f;

    public float speed = 40f;
    public float lerpSpeed = 0.5f;
    public float highLerpSpeed = 250f;
    public float fireCooldown = 3f;
    public Fire fire;
    public Transform firePlaceHolder;

    /// <summary>
    /// Counts down in Update; reset to fireCooldown whenever firing turns false.
    /// </summary>
    protected float cooldownTimer;

    private Vector2 deltaPosition;
    private Rect lineOfSight;
    private bool isFiring;
    private Vector2 offsetPlayerPosition;
    private bool dynamicFire;
    private float fireAngle;
    /// <summary>
    /// Set by Fire and cleared by FireComplete; while set, OnFiring only brakes and never cancels.
    /// </summary>
    private bool fired;

    protected abstract Vector2 delta { get; }
    protected abstract bool hasIdle { get; }
    protected abstract Rect los { get; }
    protected abstract Sounds firePreSnd { get; }
    protected abstract Sounds fireSnd { get; }
    protected abstract float firingAngleMin { get; }
    protected abstract float firingAngleMax { get; }

    /// <summary>
    /// On the first transition, firing is cancelled, gravity is applied, rotation is unlocked and
    /// the object moves to the Projectile layer.
    /// </summary>
    protected override bool SetProjectile() {
        if (base.SetProjectile()) {
            firing = false;

            r2D.gravityScale = projectileGravity;
            r2D.constraints = RigidbodyConstraints2D.None;
            animator.SetTrigger("Projectile");
            gameObject.layer = LayerMask.NameToLayer("Projectile");
            return true;
        }
        return false;
    }

    /// <summary>
    /// On entry, the preview starts either free-moving or at an angle fixed now in fireAngle, which
    /// Fire later reuses; on exit, the cooldown restarts.
    /// </summary>
    protected virtual bool firing {
        get { return isFiring; }
        set {
            if (isFiring == value) {
                return;
            }
            isFiring = value;

            animator.SetBool("Fire", value);
            if (isFiring) {
                if (dynamicFire) {
                    firePreview.Start();
                } else {
                    fireAngle = firingAngle;
                    firePreview.Start(fireAngle);
                }
                FMODUtils.Play(firePreSnd, false, transform);
            } else {
                cooldownTimer = fireCooldown;
                firePreview.Stop();
            }

        }
    }

    /// <summary>
    /// Interpolates with horizontal distance: with lineOfSight.x 10 and width 50, xMax is 60; a
    /// player 30 away gives 0.5, so angles 20 to 60 yield 40 degrees, or 140 when facing left,
    /// returned in radians.
    /// </summary>
    protected virtual float firingAngle {
        get {
            float xDiff = Mathf.Abs(Player.instance.transform.position.x - transform.position.x);
            float xMax = Mathf.Max(Mathf.Abs(lineOfSight.x), Mathf.Abs(lineOfSight.x + lineOfSight.width));
            float angleDegrees = firingAngleMin + Mathf.Clamp01(xDiff / xMax) * (firingAngleMax - firingAngleMin);
            return (lookingRight ? angleDegrees : 180f - angleDegrees) * Mathf.Deg2Rad;
        }
    }

    /// <summary>
    /// Mirrors the rectangle around the mob: at x 0 with lineOfSight.x 10 and width 50 it covers 10
    /// to 60 facing right and -60 to -10 facing left.
    /// </summary>
    protected virtual Rect vision {
        get {
            return new Rect(
                lookingRight ? transform.position.x + lineOfSight.x : transform.position.x - lineOfSight.width - lineOfSight.x,
                transform.position.y + lineOfSight.y,
                lineOfSight.width,
                lineOfSight.height
            );
        }
    }

    protected override void Awake() {
        base.Awake();
        dynamicFire = firePreview is DynamicFirePreview;
        lineOfSight = los;
        deltaPosition = delta;
        cooldownTimer = fireCooldown;
        fired = false;
        offsetPlayerPosition = new Vector2(
            Random.Range(0f, randomOffsetBounds.x),
            Random.Range(-randomOffsetBounds.y, randomOffsetBounds.y)
        );
    }

    /// <summary>
    /// Nothing runs while the body is kinematic, as after Freeze, so the cooldown also stops.
    /// </summary>
    protected virtual void Update() {
        if (r2D.isKinematic) {
            return;
        }
        cooldownTimer -= Time.deltaTime;

        if (r2D.velocity.magnitude > breakSpeed) {
            SetProjectile();
        }

        // Projectiles just spin and skip steering and firing.
        if (isProjectile) {
            r2D.AddTorque(torqueSpeed);
            return;
        }

        lookingRight = mobIsleft;

        // Gradually rights the mob after any rotation.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, Time.deltaTime * rotationBackSpeed);
        var playerDelta = Player.instance.transform.position - transform.position;
        if (firing) {

            OnFiring(playerDelta);

        } else {
            var canFire = true;

            // Checked from cheapest to costliest; the raycast only tests the Map layer.
            if (cooldownTimer > 0) {
                canFire = false;
            } else if (!vision.Contains(Player.instance.transform.position)) {
                canFire = false;
            } else if (!Camera2D.instance.IsVisible(transform)) {
                canFire = false;
            } else if (Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map")).transform != null) {
                canFire = false;
            }

            if (canFire) {
                firing = true;
            } else {
                firing = false;

                // Station beside the player on the side the mob is on: with delta (30,5) and
                // offset (10,-2), a mob facing right aims for the player's position plus (-40,3).
                Vector3 targetPosition = Player.instance.transform.position
                    + (Vector3.right * (lookingRight ? -1 : 1) * (deltaPosition.x + offsetPlayerPosition.x))
                    + (Vector3.up * (deltaPosition.y + offsetPlayerPosition.y));
                Vector3 toTarget = targetPosition - transform.position;
                Vector3 targetVelocity = toTarget.normalized * speed;
                // Velocity changes by at most lerpSpeed times the frame time per frame, giving
                // slow steering.
                r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * lerpSpeed);
            }
        }

        if (hasIdle) {
            animator.SetBool("Run", r2D.velocity.magnitude > runSpeed);
        }
    }

    /// <summary>
    /// Brakes every frame; until Fire has run, firing is cancelled when the mob leaves the camera
    /// or, for a dynamic preview, when Map geometry blocks the line to the player.
    /// </summary>
    protected virtual void OnFiring(Vector3 playerDelta) {
        ChangeVelocity(Vector2.zero);
        if (fired) return;

        if (!Camera2D.instance.IsVisible(transform)) {
            firing = false;
        } else if (dynamicFire) {
            // Updates dynamic fire line renderer
            if (Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map")).transform != null) {
                firing = false;
            }
        }
    }

    /// <summary>
    /// Braking is slow while hooked (lerpSpeed) and fast otherwise (highLerpSpeed).
    /// </summary>
    protected virtual void ChangeVelocity(Vector2 targetVelocity) {
        r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (isConnected ? lerpSpeed : highLerpSpeed));
    }

    /// <summary>
    /// A dynamic shot faces straight left or right; a fixed one uses the angle captured when firing
    /// began. firing stays true until FireComplete.
    /// </summary>
    protected virtual void Fire() {
        Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(
            0, 0, dynamicFire ? (lookingRight ? 0 : 180) : fireAngle * Mathf.Rad2Deg
        )).OverrideOwner(GetBananaType());
        FMODUtils.Play(fireSnd, false, transform);
        firePreview.Stop();
        fired = true;
    }

    protected virtual void FireComplete() {
        firing = false;
        fired = false;
    }

    /// <summary>
    /// A successful freeze also cancels firing, which restarts the cooldown.
    /// </summary>
    public override bool Freeze() {
        if (base.Freeze()) {
            firing = false;
            return true;
        }
        return false;
    }
}
