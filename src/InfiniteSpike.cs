/*
 * A deadly spike that ends the game with GameOver(0) when the player touches it after Activate has
 * run. Reset disarms it, toggles the object off and on to return its animator to the initial
 * state, and stops and releases the looping sound.
 */
using FMOD.Studio;
using UnityEngine;

public class InfiniteSpike : Resetable
{
    private Animator animator; private bool activated; private EventInstance spikesnd;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        // Before Activate is called, contact with the player is ignored.
        if (activated && hit.transform == Player.instance.transform)
        {
            GameState.instance.GameOver(0);
        }
    }

    public void Activate()
    {
        activated = true;
        animator.SetTrigger("Activate");
    }

    public override void Reset()
    {
        activated = false;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        spikesnd.stop(STOP_MODE.ALLOWFADEOUT);
        spikesnd.release();
       

    }

    private void PlaySpikeSound()
    {
        // The handle is kept so that Reset and OnDestroy can stop and release this sound.
        spikesnd = FMODUtils.Play(Sounds.envElectricTrap, true, transform);
    }

    private void OnDestroy()
    {
        spikesnd.stop(STOP_MODE.ALLOWFADEOUT);
        spikesnd.release();
    }
}
