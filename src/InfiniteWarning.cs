/*
 * Plays the warning animation on Warn; Reset toggles the object off and on to return its animator
 * to the initial state.
 */
using UnityEngine;

public class InfiniteWarning : Resetable
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Warn()
    {
        animator.SetTrigger("Warn");
    }

    public override void Reset()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
