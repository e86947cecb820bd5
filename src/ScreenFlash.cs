/*
 * Shows a flash overlay by enabling its object, and restarts it if it is already visible. End
 * hides it at Awake and is also shaped for an animation event callback.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ScreenFlash : MonoBehaviour
{
	public static ScreenFlash instance { get; private set; }

	private void Awake()
	{
		ScreenFlash.instance = this;
		this.End();
	}

	public void Flash()
	{
		if (base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
	}

	private void End()
	{
		base.gameObject.SetActive(false);
	}
}
