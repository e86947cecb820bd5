/*
 * A physics-driven enemy that reacts to contact with the player, walls and other mobs. Unity
 * collision and trigger callbacks all funnel into HandleCollision, which chooses between being
 * punched, turning into a spinning projectile, or exploding. Explode is a one-shot teardown
 * guarded by isExploded: it spawns pieces, shakes the camera, reports the kill and destroys the
 * object. LateUpdate runs every frame to track hook time, clear the punched flag, expire
 * projectiles, and end the apparition phase once the animator leaves the apparition state. Freeze
 * and Unfreeze switch the body between kinematic and dynamic.
 */
using UnityEngine;

public abstract class Mob : Element {
    /// <summary>
    /// Passed to GameState.Collect and, in Explode, mapped onto BananaDeath for the kill report.
    /// </summary>
    public enum DestroyedBy {
        HIT_WALL_WHILE_PROJECTILE,
        HIT_MOB_WHILE_PROJECTILE,
        HIT_KT_WHILE_PROJECTILE,
        EXPLODED_BY_MOB,
        EXPLODED_BY_KT,
        SELF_KILLED_ON_WALL,
        SELF_KILLED_ON_MOB,
        SELF_KILLED_ON_KT,
        NINJA
    }
    /// <summary>
    /// Cast to int when handed to KPI.BananaKill.
    /// </summary>
    private enum BananaDeath {
        Punch,
        Sonic,
        Collision,
        Suicide,
        Mob
    }

    private const string APPARITION_ANIMATION_NAME = "apparition";

    public Pieces pieces;
    public bool flying;
    public bool isFreezed { get; protected set; }
    /// <summary>
    /// Threshold compared with impact magnitude and with this mob's own speed; going above it makes
    /// the mob explode or become a projectile.
    /// </summary>
    public float breakSpeed = 70f;
    public bool apparitionCompleted { get; protected set; }
    public int bananaCount;

    public float explosionShakeIntensity = 1;
    public float explosionShakeDuration = 0.5f;
    public bool explosionShakeSmooth = true;

    /// <summary>
    /// isProjectile is set once by SetProjectile; isExploded makes Explode and the enter handlers
    /// do nothing after the first explosion.
    /// </summary>
    protected bool isProjectile, isExploded;
    /// <summary>
    /// Set when the player punches below breakSpeed; while set, further contact with the player is
    /// ignored until they separate and LateUpdate clears it.
    /// </summary>
    protected bool punchedByPlayer;
    protected bool kickedByPlayer;
    /// <summary>
    /// Clearing punchedByPlayer is deferred to LateUpdate instead of happening in the exit callback
    /// itself.
    /// </summary>
    protected bool removePunchedByPlayerOnLateUpdate;

    /// <summary>
    /// Captured at the end of each LateUpdate; TriggerEnter2D uses it as the impact when the other
    /// collider has no rigidbody.
    /// </summary>
    protected Vector2 previousVelocity;
    protected SpriteRenderer spriteRenderer;
    protected Animator animator;
    protected abstract Sounds hitSnd { get; }
    protected abstract Sounds deathSnd { get; }
    protected abstract Sounds voiShrtReacSnd { get; }
    protected abstract Sounds projectileSnd { get; }

    protected FirePreview firePreview;
    protected abstract FirePreview preview { get; }

    protected abstract int GetBananaType();

    private bool isLookingRight = true;
    /// <summary>
    /// Each enter clears lastExit and each exit clears lastEnter, so enter, exit, enter from one
    /// collider is handled every time, but two enters in a row from the same collider are handled
    /// once.
    /// </summary>
    private Collider2D lastEnter;
    private Collider2D lastExit;

    /// <summary>
    /// Bounds on the impulse given to the pieces: a force of magnitude 50 becomes 100, one of 350
    /// becomes 200.
    /// </summary>
    private const float impactMinStrength = 100f;
    private const float impactMaxStrength = 200f;

    /// <summary>
    /// Started by SetProjectile; stopped and released in OnDestroy.
    /// </summary>
    private FMOD.Studio.EventInstance m_projectile;

    public bool visible {
        get { return spriteRenderer.isVisible; }
    }

    protected bool mobIsleft {
        get { return transform.position.x < Player.instance.transform.position.x; }
    }

    protected bool isConnected {
        get { return Shoot.instance.IsConnectedTo(transform); }
    }

    /// <summary>
    /// Flips by setting the sign of the x scale while keeping its size; the early return keeps
    /// firePreview from being flipped when the side does not change.
    /// </summary>
    protected bool lookingRight {
        get { return isLookingRight; }
        set {
            if (value == isLookingRight)
            {
                return;
            }
            isLookingRight = value;
            transform.localScale = new Vector3(
                Mathf.Abs(transform.localScale.x) * (value ? 1 : -1),
                transform.localScale.y,
                transform.localScale.z);
            if (firePreview != null)
            {
                firePreview.Flip();
            }
        }
    }

    /// <summary>
    /// The abstract preview is read once and cached in firePreview, which is initialised with the
    /// first LineRenderer found among the children.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        firePreview = preview;
        if (firePreview != null) {
            firePreview.Init(GetComponentInChildren<LineRenderer>());
        }
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Resetting projectileDuration gives a hooked projectile a fresh five-second budget once it is
    /// released.
    /// </summary>
    public override void OnHooked() {
        FMODUtils.Play(Sounds.uiGrab, true, transform);
        FMODUtils.Play(voiShrtReacSnd, true, transform);
        if (isProjectile)
        {
            Achievments.Add(Achievments.bananaToy);
        }
        hookDuration = 0f;
        projectileDuration = 0f;
    }

    /// <summary>
    /// Returns true only on the first transition, so overrides can run their own setup exactly once
    /// by checking the base result.
    /// </summary>
    protected virtual bool SetProjectile() {
        if (isProjectile) {
            return false;
        }
        isProjectile = true;
        m_projectile = FMODUtils.Play(projectileSnd, true, transform);
        return true;
    }

    protected virtual void OnCollisionEnter2D(Collision2D hit) {
        if (isExploded) {
            return;
        }
        HandleCollision(hit.transform, hit.rigidbody, hit.relativeVelocity);
    }

    void OnTriggerEnter2D(Collider2D hit) {
        if (isExploded) {
            return;
        }
        lastExit = null;
        if (lastEnter == hit) {
            return;
        }
        lastEnter = hit;
        TriggerEnter2D(hit);
    }

    /// <summary>
    /// Builds a momentum difference to stand in for Collision2D.relativeVelocity: mass 2 moving
    /// (30,0) against mass 1 moving (-10,0) gives (60,0) - (-10,0) = (70,0), magnitude 70, which
    /// does not exceed the default breakSpeed of 70.
    /// </summary>
    protected virtual void TriggerEnter2D(Collider2D hit)
    {
        // Handle triggers like a collider
        Vector2 relativeVelocity;
        if (!hit.GetComponent<Rigidbody2D>())
        {
            relativeVelocity = previousVelocity * r2D.mass;
        }
        else
        {
            relativeVelocity = r2D.velocity * r2D.mass - hit.GetComponent<Rigidbody2D>().velocity * hit.GetComponent<Rigidbody2D>().mass;
        }
        HandleCollision(hit.transform, hit.GetComponent<Rigidbody2D>(), relativeVelocity);
    }

    /// <summary>
    /// Leaving the player schedules punchedByPlayer to be cleared in the next LateUpdate.
    /// </summary>
    protected virtual void OnCollisionExit2D(Collision2D hit) {
        if (hit.transform == Player.instance.transform) {
            removePunchedByPlayerOnLateUpdate = true;
        }
    }

    void OnTriggerExit2D(Collider2D hit) {
        lastEnter = null;
        if (lastExit == hit) {
            return;
        }
        lastExit = hit;
        TriggerExit2D(hit);
    }

    protected virtual void TriggerExit2D(Collider2D hit)
    {
        if (hit.transform == Player.instance.transform)
        {
            removePunchedByPlayerOnLateUpdate = true;
        }
    }

    /// <summary>
    /// Three branches: as a projectile the mob explodes on whatever it hits; otherwise an impact
    /// above breakSpeed explodes it; below that, the player punches it and other contacts only
    /// matter if they come from a projectile mob.
    /// </summary>
    protected virtual void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce) {
        bool onKt = hit == Player.instance.transform;
        if (onKt && punchedByPlayer) {
            return;
        }

        // Gets banana angle from the collision
        Vector2 dir = new Vector2();
        float angle;
        if (hitRigidbody) {
            dir = ((transform.position - hit.position).To2D().normalized
                + hitRigidbody.velocity.normalized)
                .normalized;
            angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        } else {
            angle = Mathf.Atan2(Player.instance.r2D.velocity.y, Player.instance.r2D.velocity.x) * Mathf.Rad2Deg;
        }

        if (isProjectile) {  // There was a collision between the banana and the wall or a mob

            if (!hitRigidbody) {  // The banana hits a wall
                Player.instance.Keke(angle);
                Explode(DestroyedBy.HIT_WALL_WHILE_PROJECTILE, impactForce);

            } else {  // The banana hits a Mob

                Mob hitMob = hit.GetComponent<Mob>();

                if (hitMob) {  // Onto a mob

                    // Two projectiles meeting both explode.
                    if (hitMob.isProjectile) {  // Mob is already a projectile
                        hitMob.Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, hitMob.r2D.velocity);
                        Player.instance.Keke(angle);
                        Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, r2D.velocity);

                    } else if (impactForce.magnitude > hitMob.breakSpeed) {  // The hit mob explodes

                        // Strong enough to break the other mob: it is pushed along dir at this
                        // mob's speed and explodes, while this projectile keeps flying.
                        hitMob.r2D.AddForce(dir * r2D.velocity.magnitude, ForceMode2D.Impulse);
                        hitMob.Explode(DestroyedBy.EXPLODED_BY_MOB, hitMob.r2D.velocity);

                    } else {  // The banana just kekes

                        Player.instance.Keke(angle);
                        Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, r2D.velocity);
                    }

                } else {  // Onto KT

                    Player.instance.Punch(angle);
                    Explode(DestroyedBy.HIT_KT_WHILE_PROJECTILE, r2D.velocity);
                }
            }

        } else if (impactForce.magnitude > breakSpeed) {  // The banana explodes

            // A static collider hit at speed does nothing here.
            if (!hitRigidbody) {
                return;
            }
            float force = hitRigidbody.velocity.magnitude;
            // A frozen mob struck by the player gets an impulse of at least 500 and is unfrozen
            // before the push.
            if (isFreezed && onKt) {
                force = Mathf.Max(500f, force);
            }
            if (isFreezed)
            {
                Unfreeze();
            }
            r2D.AddForce(dir * force, ForceMode2D.Impulse);

            if (onKt) {

                Player.instance.Punch(angle);
                FMODUtils.Play(hitSnd, true, "combo", GameState.instance.combo, transform);
                Explode(DestroyedBy.EXPLODED_BY_KT, r2D.velocity);

            } else {

                Explode(DestroyedBy.EXPLODED_BY_MOB, r2D.velocity);

            }

        } else {  // The banana is punched

            // Punch force is the player's punch intensity plus the player's speed; a frozen mob is
            // unfrozen and gets at least 500.
            if (onKt) {
                punchedByPlayer = true;
                float force = Player.instance.punchIntensity + Player.instance.r2D.velocity.magnitude;
                if (isFreezed) {
                    Unfreeze();
                    force = Mathf.Max(force, 500f);
                }
                r2D.AddForce(dir * force, ForceMode2D.Impulse);
                // If the punch raises the speed above breakSpeed the mob becomes a projectile;
                // kickedByPlayer is set only on that transition and later suppresses the extra hit
                // sound in Explode.
                if (r2D.velocity.magnitude > breakSpeed && SetProjectile()) {
                    kickedByPlayer = true;
                }
                FMODUtils.Play(hitSnd, true, "combo", GameState.instance.combo, transform);

                Player.instance.Kick(angle, isProjectile);
            } else {
                // Below the threshold, contact with a non-player body only has an effect when it
                // is a projectile mob, which then explodes.
                var hitMob = hit.GetComponent<Mob>();
                if (hitMob != null && hitMob.isProjectile) {
                    hitMob.Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, hitMob.r2D.velocity);
                }
            }

        }
    }

    protected virtual void LateUpdate() {
        if (firePreview != null) {
            firePreview.Update();
        }

        var connectedToHook = Shoot.instance.IsConnectedTo(transform);
        if (connectedToHook)
        {
            // The achievement fires only on the frame that crosses three seconds, for example 2.99
            // + 0.02.
            if (hookDuration < 3f && hookDuration + Time.deltaTime > 3f)
            {
                Achievments.Add(Achievments.bananaDanse);
            }

            hookDuration += Time.deltaTime;
        }
        // The flag is always reset here, so a separation is acted on once.
        if (removePunchedByPlayerOnLateUpdate) {
            punchedByPlayer = false;
        }
        removePunchedByPlayerOnLateUpdate = false;
        previousVelocity = r2D.velocity;

        // A projectile expires when its velocity equals zero or after more than five seconds of
        // unhooked flight; the zero check uses the velocity captured just above.
        if (isProjectile) {
            if (!connectedToHook) { 
                projectileDuration += Time.deltaTime;
            }
            if (VectorExtensions.EqualTo(previousVelocity, Vector2.zero) || projectileDuration > 5f) {
                Explode(DestroyedBy.HIT_WALL_WHILE_PROJECTILE, Vector2.down);
            }
        }
        if (apparitionCompleted) {
            return;
        }
        // Once animator layer 0 is no longer in the apparition state, ApparitionComplete enables
        // physics and colliders; apparitionCompleted makes this run once.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(APPARITION_ANIMATION_NAME)) {
            ApparitionComplete();
        }
    }

    /// <summary>
    /// Order matters: the hook is released, pieces and camera shake are spawned and the kill is
    /// collected before sounds and reporting; Destroy comes last, and OnDestroy then stops the
    /// projectile sound.
    /// </summary>
    public virtual void Explode(DestroyedBy destroyedBy, Vector2 force) {
        if (isExploded) {
            return;
        }
        isExploded = true;
        if (Shoot.instance.IsConnectedTo(transform)) {
            Player.instance.StopHook();
        }
        // Pieces receive the force direction with its magnitude clamped to 100 through 200.
        Instantiate(pieces, transform.localPosition, transform.localRotation).Init(
            force.normalized * Mathf.Clamp(force.magnitude, impactMinStrength, impactMaxStrength)
        );
        Camera2D.instance.Shake(explosionShakeDuration, explosionShakeIntensity, explosionShakeSmooth, transform.position);
        GameState.instance.Collect(this, destroyedBy);

        // Projectile deaths on walls or mobs play the hit sound unless the mob became a projectile
        // from the player's punch.
        if (destroyedBy == DestroyedBy.HIT_MOB_WHILE_PROJECTILE || destroyedBy == DestroyedBy.HIT_WALL_WHILE_PROJECTILE) {
            if (!kickedByPlayer)
                FMODUtils.Play(hitSnd, true, "combo", GameState.instance.combo, transform);
        }

		FMODUtils.Play(deathSnd, false	, "combo", GameState.instance.combo, transform);
        FMODUtils.Play(Sounds.uiScoreCombo, false, "combo", GameState.instance.combo, transform);

        // Reported only while the player is alive; SELF_KILLED_ON_KT and NINJA fall through the
        // switch and keep Punch.
        if (!Player.instance.IsDead()) {
            BananaDeath bananaDeath = BananaDeath.Punch;
            switch (destroyedBy)
            {
                case DestroyedBy.HIT_WALL_WHILE_PROJECTILE:
                case DestroyedBy.HIT_MOB_WHILE_PROJECTILE:
                case DestroyedBy.HIT_KT_WHILE_PROJECTILE:
                    bananaDeath = BananaDeath.Collision;
                    break;
                case DestroyedBy.EXPLODED_BY_MOB:
                    bananaDeath = BananaDeath.Mob;
                    // The achievement is skipped when the exploded mob is a WalkingMob.
                    if (!(this is WalkingMob))
                    {
                        Achievments.Add(Achievments.bananaception);
                    }
                    break;
                case DestroyedBy.EXPLODED_BY_KT:
                    bananaDeath = Player.instance.isInSonicMode ? BananaDeath.Sonic : BananaDeath.Punch;
                    break;
                case DestroyedBy.SELF_KILLED_ON_WALL:
                case DestroyedBy.SELF_KILLED_ON_MOB:
                    bananaDeath = BananaDeath.Suicide;
                    break;
            }
            KPI.BananaKill(
                Player.instance.id, GetBananaType(), (int)bananaDeath, GameState.instance.level
            );
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// A shockwave strong enough to push the mob past breakSpeed turns it into a projectile.
    /// </summary>
    public override void ApplyShockwave(Vector2 force) {
        base.ApplyShockwave(force);
        if (r2D.velocity.magnitude > breakSpeed) {
            SetProjectile();
        }
    }

    /// <summary>
    /// Refused during apparition, when already frozen, or while a projectile; the return value
    /// tells whether the state changed.
    /// </summary>
    public virtual bool Freeze() {
        if (!apparitionCompleted || isFreezed || isProjectile) {
            return false;
        }
        r2D.isKinematic = true;
        r2D.Sleep();
        isFreezed = true;
        return true;
    }

    public virtual bool Unfreeze() {
        if (!isFreezed) {
            return false;
        }
        r2D.isKinematic = false;
        r2D.WakeUp();
        isFreezed = false;
        return true;
    }

    /// <summary>
    /// Ends the spawn phase: physics becomes dynamic and every collider on this object is enabled.
    /// </summary>
    protected virtual void ApparitionComplete() {
        apparitionCompleted = true;
        r2D.isKinematic = false;
        foreach (Collider2D col in GetComponents<Collider2D>()) {
            col.enabled = true;
        }
    }

    /// <summary>
    /// Time spent on the hook, and time spent flying as an unhooked projectile; both are reset by
    /// OnHooked.
    /// </summary>
    private float hookDuration;
    private float projectileDuration;

    protected virtual void OnDestroy()
    {
        m_projectile.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        m_projectile.release();
    }
}
