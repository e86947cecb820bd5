/*
 * Plays the Sounds value named by a string at this object.
 */
using UnityEngine;

public class UISoundPlayer : MonoBehaviour
{
    public void Play(string sound)
    {
        FMODUtils.Play((Sounds)System.Enum.Parse(typeof(Sounds), sound), false, transform);
    }
}
