/*
 * Fires the Complete or Current trigger on the Animator fetched from its own object in Awake.
 */
using UnityEngine;

public class WaveIndicator : MonoBehaviour {
    Animator animator;

    void Awake() {
        animator = GetComponent<Animator>();
    }

    public void Complete() {
        animator.SetTrigger("Complete");
    }

    public void Current() {
        animator.SetTrigger("Current");
    }
}
