/*
 * Shows the retry panel by restarting its object, so the animation plays from the start each time.
 * The panel hides again in OnEnd, which is private and parameterless, the form an animation event
 * can invoke.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Code.utils;
using UnityEngine;
using UnityEngine.UI;

public class Retry : MonoBehaviour
{
	public static Retry instance { get; private set; }

	public Animator animator { get; private set; }

	private void Awake()
	{
		Retry.instance = this;
		this.animator = base.GetComponent<Animator>();
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turning it off and on restarts the animation even if the panel is already showing.
	/// </summary>
	public void Display()
	{
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
	}

	private void OnEnd()
	{
		base.gameObject.SetActive(false);
	}
}
