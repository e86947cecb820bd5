/*
 * Shows an edge arrow pointing toward the nearest enemy once every enemy has been off-screen for
 * more than a second. Each frame, Update counts the hidden mobs and picks the one nearest the
 * player by 2D distance. While all mobs stay hidden, a timer builds up; after it passes one
 * second, that mob's viewport position picks one of four animators and sets its "Tween" bool.
 * LateUpdate clears all four bools, so each stays true only for the frame that set it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Code.utils;
using UnityEngine;
using UnityEngine.UI;

public class MobsLeft : Resetable
{
	public Animator left;

	public Animator right;

	public Animator top;

	public Animator bottom;

	private const string TRIGGER = "Tween";

	private const float TIMEOUT = 1f;

	private float timer;

	public static MobsLeft instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		MobsLeft.instance = this;
		// On iPhone X style screens the arrow groups move 120 units inward: the left group to the
		// right, the right group to the left.
		if (IPhoneX.isPresent)
		{
			RectTransform arrowGroup = left.transform.parent.GetComponent<RectTransform>();
			arrowGroup.anchoredPosition = new Vector2(arrowGroup.anchoredPosition.x + 120f, arrowGroup.anchoredPosition.y);
			arrowGroup = right.transform.parent.GetComponent<RectTransform>();
			arrowGroup.anchoredPosition = new Vector2(arrowGroup.anchoredPosition.x - 120f, arrowGroup.anchoredPosition.y);
		}
	}

	private void Update()
	{
		int hiddenCount = 0;
		IList<Mob> currentMobs = GameState.instance.currentMobs;
		Player player = Player.instance;
		Mob mob = null;
		float nearestDistance = float.PositiveInfinity;
		foreach (Mob current in currentMobs)
		{
			if (!current.visible)
			{
				hiddenCount++;
				float distance = (player.transform.position - current.transform.position).To2D().magnitude;
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					mob = current;
				}
			}
		}
		// The wait only runs when at least one mob exists and every mob is hidden. No mobs, or any
		// visible mob, restarts it. Because hiddenCount is above zero here, mob is always set.
		if (hiddenCount <= 0 || hiddenCount != currentMobs.Count)
		{
			this.timer = 0f;
			return;
		}
		this.timer += Time.deltaTime;
		if (this.timer <= TIMEOUT)
		{
			return;
		}
		// Viewport coordinates are 0 to 1 inside the view. Values above 1 keep only the overshoot,
		// and in-view values become 0. For example, (1.3, 0.5) becomes (0.3, 0) and picks right.
		// (-0.2, 1.6) becomes (-0.2, 0.6) and picks top, since 0.6 > 0.2.
		Vector2 viewportPosition = Camera2D.instance.cam.WorldToViewportPoint(mob.transform.position).To2D();
		if (viewportPosition.x > 0f)
		{
			viewportPosition.x = Mathf.Max(0f, viewportPosition.x - 1f);
		}
		if (viewportPosition.y > 0f)
		{
			viewportPosition.y = Mathf.Max(0f, viewportPosition.y - 1f);
		}
		if (Mathf.Abs(viewportPosition.x) > Mathf.Abs(viewportPosition.y))
		{
			if (viewportPosition.x < 0f)
			{
				this.left.SetBool(TRIGGER, true);
				return;
			}
			this.right.SetBool(TRIGGER, true);
			return;
		}
		else
		{
			if (viewportPosition.y < 0f)
			{
				this.bottom.SetBool(TRIGGER, true);
				return;
			}
			this.top.SetBool(TRIGGER, true);
			return;
		}
	}

	private void LateUpdate()
	{
		left.SetBool(TRIGGER, false);
		right.SetBool(TRIGGER, false);
		top.SetBool(TRIGGER, false);
		bottom.SetBool(TRIGGER, false);
	}

	/// <summary>
	/// Turning the object off and on restarts the arrow animators, and the timer starts from zero.
	/// </summary>
	public override void Reset()
	{
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		this.timer = 0f;
	}
}
