/*
 * Drives the special-power gauge and its input. The charge currentCd grows while the player is
 * alive, not using the power and not wave-invincible. When the charge passes the cooldown copied
 * in Init, the ready effects play once. After that, the input check (Space on desktop, two or more
 * touches on mobile) calls Activate, which empties the charge and starts the player's power. In
 * the tutorial, charging uses unscaled time and a one-second cooldown. After the tutorial
 * activation, the cooldown becomes infinite until the next Init.
 */
using FMODUnity;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Code.utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerFeedback : Resetable
{
	public Image image;

	public Animator fireAnimator;

	private Animator animator;

	private float currentCd;

	private bool reloading;

	private float cooldown;

	private bool runningTuto;

	private bool underBlackLines;

	public static PowerFeedback instance { get; private set; }

	public Func<bool> inputCheck { get; private set; }

	/// <summary>
	/// The check is strictly greater than, so an infinite cooldown is never available.
	/// </summary>
	private bool available
	{
		get
		{
			return !Player.instance.IsDead() && this.currentCd > this.cooldown;
		}
	}

	private void Awake()
	{
		PowerFeedback.instance = this;
		this.animator = base.GetComponent<Animator>();
		if (Application.isMobilePlatform)
		{
			this.inputCheck = new Func<bool>(PowerFeedback.MobileCheck);
		}
		else
		{
			this.inputCheck = new Func<bool>(PowerFeedback.DesktopCheck);
		}
		base.gameObject.SetActive(false);
		if (IPhoneX.isPresent)
		{
			RectTransform rectTransform = base.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
		}
	}

	public void Init()
	{
		this.currentCd = 0f;
		this.image.fillAmount = 0f;
		this.reloading = true;
		this.underBlackLines = false;
		this.cooldown = Player.instance.powerCooldown;
		base.gameObject.SetActive(true);
	}

	private static bool DesktopCheck()
	{
		return Input.GetKeyDown(KeyCode.Space);
	}

	private static bool MobileCheck()
	{
		// Only two or more simultaneous touches count, so a single finger does not fire the power.
		return Input.touchCount > 1;
	}

	public void HideUnderBlackLines()
	{
		// If the gauge is ready, the Activation trigger hides it. StopHidingUnderBlackLines
		// replays the availability cue afterwards.
		if (this.available)
		{
			this.animator.SetTrigger("Activation");
		}
		this.underBlackLines = true;
	}

	public void StopHidingUnderBlackLines()
	{
		if (this.available)
		{
			this.DisplayPowerAvailable();
		}
		this.underBlackLines = false;
	}

	private void Update()
	{
		if (this.runningTuto)
		{
			// Both animators are advanced by unscaled time, so they keep moving in the tutorial
			// even when game time is stopped.
			this.fireAnimator.Update(Time.unscaledDeltaTime);
			this.animator.Update(Time.unscaledDeltaTime);
		}
		if (this.inputCheck() && this.available && Player.instance.GetInteractivity() && !GameState.instance.levelComplete)
		{
			this.Activate();
		}
		else
		{
			// Availability is sampled before and after adding charge, so the ready effects fire
			// only on the crossing frame. For example, with a cooldown of 5, the charge going from
			// 4.99 to 5.01 fires them once.
			bool wasAvailable = this.available;
			if (!Player.instance.powerRunning && !Player.instance.IsDead() && !Player.instance.endWaveInvincible)
			{
				this.currentCd += ((!this.runningTuto) ? Time.deltaTime : Time.unscaledDeltaTime);
			}
			bool nowAvailable = this.available;
			// While reloading, the fill is charge over cooldown, clamped to 0..1, so 2.5 of 5
			// gives 0.5. Once ready, the fill stays full.
			this.image.fillAmount = ((!this.reloading) ? 1f : Mathf.Clamp01(this.currentCd / this.cooldown));
			if (!wasAvailable && nowAvailable)
			{
				this.reloading = false;
				if (!this.runningTuto)
				{
					PowerReady.instance.Burst();
					KPI.PowerFull(Player.instance.id, GameState.instance.level);
				}
				if (!this.underBlackLines)
				{
					this.DisplayPowerAvailable();
				}
			}
		}
	}

	private void DisplayPowerAvailable()
	{
		FMODUtils.Play(Sounds.uiPowerFeedback, false, base.transform);
		this.animator.SetTrigger("Available");
	}

	public void SetReadyForTuto()
	{
		this.Init();
		this.runningTuto = true;
		// Init copies the player's cooldown first; the tutorial then overrides it with 1.
		this.cooldown = 1f;
	}

	public void Activate()
	{
		if (!this.runningTuto)
		{
			KPI.PowerUsage(Player.instance.id, GameState.instance.level);
			PowerReady.instance.Stop(true);
		}
		else
		{
			this.runningTuto = false;
			this.cooldown = float.PositiveInfinity;
		}
		this.animator.SetTrigger("Activation");
		this.currentCd = 0f;
		this.reloading = true;
		Player.instance.ActivatePower();
	}

	/// <summary>
	/// This only hides the gauge. Init must run again to restore the charge state.
	/// </summary>
	public override void Reset()
	{
		base.gameObject.SetActive(false);
	}
}
