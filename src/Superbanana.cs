/*
 * A flying mob that never opens fire on its own and instead reacts to touching the player: Fire
 * slows it to half its break speed and throws the player away from it at bounceStrength. Other
 * contacts, and contacts while it is a projectile or frozen, use the normal mob handling.
 */
using UnityEngine;

public class Superbanana : FlyingMob {

    public float bounceStrength = 100f;

    protected override Sounds hitSnd { get { return Sounds.superbananaHit; } }
    protected override Sounds deathSnd { get { return Sounds.superbananaDeath; } }
    protected override Sounds voiShrtReacSnd { get { return Sounds.superbananaVoiShrtReac; } }
    protected override Sounds projectileSnd { get { return Sounds.superbananaProj; } }
    protected override Sounds fireSnd { get { return Sounds.superbananaTransform; } }

    protected override int GetBananaType()
    {
        return 5;
    }

    protected override Sounds firePreSnd {
        get { return Sounds.bananazookaFire; }
    }
    protected override Rect los {
        get { return new Rect(); }
    }
    protected override float firingAngleMin {
        get { return 0f; }
    }
    protected override float firingAngleMax {
        get { return 0f; }
    }

    protected override FirePreview preview {
        get { return null; }
    }

    protected override void Awake() {
        base.Awake();
        // Assigned after base.Awake has already copied the old cooldown into cooldownTimer, so it
        // takes effect once firing is next cleared and the timer is reset from it.
        fireCooldown = Mathf.Infinity;
    }

    /// <summary>
    /// Replaces the base checks with braking only, so nothing here cancels firing for being off
    /// camera or behind walls.
    /// </summary>
    protected override void OnFiring(Vector3 playerDelta) {
        ChangeVelocity(Vector2.zero);
    }

    /// <summary>
    /// Player contact while neither projectile nor frozen triggers Fire instead of punch handling;
    /// while already firing, such contact is ignored.
    /// </summary>
    protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce) {
        if (hit == Player.instance.transform && !isProjectile && !isFreezed) {
            if (!firing) {
                Fire();
            }
        } else {
            base.HandleCollision(hit, hitRigidbody, impactForce);
        }
    }

    protected override void Fire() {
        base.Fire();
        firing = true;
        // Caps speed at half of breakSpeed: with breakSpeed 70, a speed of 60 drops to 35 while a
        // speed of 20 is kept.
        r2D.velocity = r2D.velocity.normalized * Mathf.Min(r2D.velocity.magnitude, breakSpeed * 0.5f);
        // The player's velocity is replaced, not added to, pointing straight away from this mob.
        Player.instance.r2D.velocity = (Player.instance.transform.position - transform.position).To2D().normalized * bounceStrength;
        // The achievement fires only when the counter reaches exactly two.
        Player.instance.flipperCount++;
        if (Player.instance.flipperCount == 2)
        {
            Achievments.Add(Achievments.bananaFlipper);
        }
    }

}
