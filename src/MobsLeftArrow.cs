/*
 * Plays the mob-left arrow sound at this arrow's position, from a private parameterless method of
 * the form an animation event can invoke.
 */
using FMODUnity;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UnityEngine;


public class MobsLeftArrow : MonoBehaviour
{
	private void PlayArrowSound()
	{
		FMODUtils.Play(Sounds.uiMobLeft, false, base.transform);
	}
}
