/*
 * Drives a mob that holds a mine animation while connected and reopens a quarter second after the
 * connection ends. It ends the game on contact with the player while its dangerous flag is set,
 * and becomes a light, drag-free projectile when a shockwave hits it. Update, Freeze and the
 * collision hook share the mine and dangerous flags.
 */
using UnityEngine;

public class Bananabunker : Mob
{
    private const float mineDuration = 0.25f;

    private bool dangerous;
    private float mineTimer;
    private bool mine;

    /*hit: bananabunkerHit
	open: bananabunkerOpen
	close: bananabunkerClose
	explose: bananabunkerExplose*/

    protected override Sounds projectileSnd { get { return Sounds.bananapichonProj; } }
    protected override FirePreview preview { get { return null; } }
    protected override Sounds hitSnd { get { return Sounds.bananabunkerHit; } }
    protected override Sounds deathSnd { get { return Sounds.bananabunkerExplose; } }
    protected override Sounds voiShrtReacSnd { get { return Sounds.bananabunkerClose; } }

    protected override int GetBananaType()
    {
        return 6;
    }

    protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce)
    {
        // Game over fires first, and the base collision handling still runs afterwards.
        if (hit == Player.instance.transform && dangerous)
            GameState.instance.GameOver(GetBananaType());
        base.HandleCollision(hit, hitRigidbody, impactForce);
    }

    protected override bool SetProjectile()
    {
        return false;
    }

    public override void ApplyShockwave(Vector2 force)
    {
        // Zero drag and a mass of 0.5 are set before the base call, so its push acts on the
        // lighter body. isProjectile is set directly because SetProjectile here always returns
        // false.
        r2D.drag = 0;
        r2D.mass = 0.5f;
        isProjectile = true;
        base.ApplyShockwave(force);
    }

    private void Update()
    {
        if (r2D.isKinematic)
            return;

        if (isConnected)
        {
            // Reset on every connected frame, so the countdown only begins once the connection
            // ends.
            mineTimer = 0.0f;
            if (!mine)
            {
                mine = true;
                animator.SetBool("mine", true);
            }
        }
        else if (mine)
        {
            mineTimer += Time.deltaTime;
            // Example: disconnected frames of 0.1 s raise the timer to 0.1, 0.2 and then 0.3, and
            // the mine ends on the third frame. Reconnecting before then clears the timer, and the
            // open sound never plays.
            if (mineTimer > mineDuration)
            {
                mine = false;
                animator.SetBool("mine", false);
                FMODUtils.Play(Sounds.bananabunkerOpen, false, transform);
            }
        }
    }

    public override bool Freeze()
    {
        if (base.Freeze())
        {
            // A successful freeze ends the mine state at once instead of waiting out mineDuration.
            if (mine)
            {
                mine = false;
                animator.SetBool("mine", false);
                FMODUtils.Play(Sounds.bananabunkerOpen, false, transform);
            }
            return true;
        }
        return false;
    }

    private void SetDangerous()
    {
        dangerous = true;
    }

    private void SetUndangerous()
    {
        dangerous = false;
    }
}
