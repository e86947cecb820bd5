/*
 * Runs a two-tap reveal of an unlocked reward. Display first shows a bouncing gift with a drumroll
 * loop and speedlines, then waits for a tap. It then swaps in the reward sprite, loaded from
 * Resources by name, along with its text and a jingle. After at least half a second and a second
 * tap, it hides itself. Awake leaves the object inactive, so the coroutine has to be started from
 * another, active component.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class NewReward : MonoBehaviour
{
	public static NewReward instance;

	public Gift gift;

	public Image kt;

	public Text text;

	public Image flash;

	private Animator animator;

	private EventInstance m_drumLp;

	private void Awake()
	{
		NewReward.instance = this;
		this.animator = base.GetComponent<Animator>();
		base.gameObject.SetActive(false);
	}

	public IEnumerator Display(string newReward, bool forNewKt)
	{
		this.m_drumLp = FMODUtils.Play(Sounds.uiVictoryDrumroll, false, null);
		// A reward name containing "all" marks the last unlock. That changes the message, the
		// sprite pivot and the jingle parameter.
		bool last = newReward.Contains("all");
		this.text.text = (forNewKt ? ((!last) ? "World complete!\nNew character unlocked!" : "World complete!\nEndless mode unlocked!") : "New attack skin unlocked!");
		base.gameObject.SetActive(true);
		this.gift.Bounce();
		this.kt.gameObject.SetActive(false);
		this.text.gameObject.SetActive(false);
		this.flash.gameObject.SetActive(true);
		BigSpeedlines.instance.Display();
		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		// The drumroll loop is stopped and released before the ending sound plays, so it does not
		// leak.
		this.m_drumLp.stop(STOP_MODE.IMMEDIATE);
		this.m_drumLp.release();
		FMODUtils.Play(Sounds.uiVictoryDrumrollEnd, false, null);
		this.kt.sprite = Resources.Load<Sprite>(newReward);
		if (last)
		{
			// Sprite.pivot is in pixels. Dividing by the rect size gives the normalized pivot that
			// RectTransform uses. For example, (64, 32) in a 128×128 rect becomes (0.5, 0.25).
			this.kt.rectTransform.pivot = new Vector2(this.kt.sprite.pivot.x / this.kt.sprite.textureRect.width, this.kt.sprite.pivot.y / this.kt.sprite.textureRect.height);
		}
		else
		{
			this.kt.rectTransform.pivot = Vector2.one * 0.5f;
		}
		this.kt.SetNativeSize();
		// Turning it off and on restarts the flash animation for the reveal.
		this.flash.gameObject.SetActive(false);
		this.flash.gameObject.SetActive(true);
		this.kt.gameObject.SetActive(true);
		this.text.gameObject.SetActive(true);
		this.gift.gameObject.SetActive(false);
		if (forNewKt)
		{
			// The "player" parameter is 4 for the last unlock, else 3 for "qt", 2 for "pt" and 1
			// otherwise. The checks run in that order, so a name with both "qt" and "pt" gives 3.
			float player = (!last) ? ((!newReward.Contains("qt")) ? ((!newReward.Contains("pt")) ? 1f : 2f) : 3f) : 4f;
			FMODUtils.Play(Sounds.musicJingleNewWorld, false, "player", player, null);
		}
		else
		{
			FMODUtils.Play(Sounds.musicJingleNewRecord, false, null);
		}
		BigSpeedlines.instance.Transition();
		// Taps during the first half second after the reveal are ignored.
		yield return new WaitForSeconds(0.5f);
		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		BigSpeedlines.instance.Hide();
		this.animator.SetTrigger("hide");
		this.flash.gameObject.SetActive(false);
		// The 0.2 s wait lets the hide animation play before the object is switched off.
		yield return new WaitForSeconds(0.2f);
		base.gameObject.SetActive(false);
		yield break;
	}
}
