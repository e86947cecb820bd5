/*
 * Moves 2D bodies that enter this trigger to the target portal, keeping their speed but pointing
 * their velocity along the target's z rotation. Other bodies jump at once. The player runs a
 * coroutine that hides its sprite, trail and interactivity, freezes the game time scale and pans
 * the camera across, then restores each. A static flag shared by every portal blocks a second
 * player teleport meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class Portal : Resetable
{
	private static bool teleportingPlayer = false;
	public Portal target;
	public float cameraSpeed = 100f;
	/// <summary>
	/// Bodies just placed on this portal by DoTeleport are ignored until they leave its trigger, so
	/// they do not bounce straight back.
	/// </summary>
	private HashSet<Transform> canNotEnter = new HashSet<Transform>();

	/// <summary>
	/// Abandons any player teleport in progress, so the time scale is reset directly rather than
	/// restored from the saved value.
	/// </summary>
	public override void Reset()
	{
		StopAllCoroutines();
		canNotEnter.Clear();
		KingTongueMain.ResetTimeScale();
		teleportingPlayer = false;
	}

	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Portal");
	}
	
	private void OnTriggerExit2D(Collider2D collider) 
	{
		canNotEnter.Remove(collider.transform);
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if(canNotEnter.Contains(collider.transform) || collider.isTrigger)
		{
			return;
		}

		if(collider == Player.instance.col2D)
		{
			if(!teleportingPlayer)
			{
				StartCoroutine(Teleport(Player.instance));
				FMODUtils.Play(Sounds.envPortal,false,transform);
			}
		}
		else
		{
			DoTeleport(collider.transform);
		}
	}

	private void DoTeleport(Transform item)
	{
		float angle = (target.transform.rotation.eulerAngles.z * Mathf.Deg2Rad);
		Rigidbody2D rb = item.GetComponent<Rigidbody2D>();
		Vector2 vel = rb.velocity;
		float speed = vel.magnitude;
		float bearing = angle;
		// Wraps the angle into -π..π; for example 270° (4.71 rad) becomes -1.57 rad, which points
		// the same way.
		if(bearing > Mathf.PI)
		{
			bearing = (-2*Mathf.PI) + bearing;
		}
		else if(bearing < -Mathf.PI)
		{
			bearing = (2*Mathf.PI) - bearing;
		}

		target.canNotEnter.Add(item);

		rb.velocity = new Vector2(
			Mathf.Cos(bearing) * speed,
			Mathf.Sin(bearing) * speed);

		item.position = target.transform.position;
	}


	IEnumerator Teleport(Player player)
	{
		teleportingPlayer = true;
		
		SpriteRenderer spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
		float oldTrailTime = player.trailRenderer.time;
		Vector3 cameraTargetPosition = Camera2D.instance.FitPosition(new Vector3(target.transform.position.x,target.transform.position.y,Camera2D.instance.position.z));
		// Pan time is distance over cameraSpeed: a 50-unit move at 100 gives a 0.5 second pause.
		float pauseDuration = (cameraTargetPosition - Camera2D.instance.position).magnitude / cameraSpeed;
		Vector3 velocity = Vector3.zero;
		float count = pauseDuration;
		
		player.StopHook();
		var oldInteractivity = player.GetInteractivity();
		player.UpdateInteractivity(false);
		spriteRenderer.enabled = false;
		player.trailRenderer.time = 0;

		DoTeleport(player.transform);
		
		var oldCameraOverride = Camera2D.instance.overrideActive;
		Camera2D.instance.UpdateOverride(true);
		float oldTimeScale = KingTongueMain.timeScale;
		// Freezes gameplay during the pan, so unscaled time drives the countdown.
		KingTongueMain.timeScale = 0f;
		
		while(count > 0)
		{
			yield return 0;
			
			if(!Pause.instance.paused)
			{
				count -= Time.unscaledDeltaTime;
				// The remaining count is SmoothDamp's smooth time, so the camera closes in as the
				// countdown runs out.
				Camera2D.instance.position = Vector3.SmoothDamp(Camera2D.instance.position, cameraTargetPosition, ref velocity, count,Mathf.Infinity,Time.unscaledDeltaTime);
			}
		}
		
		KingTongueMain.timeScale = oldTimeScale;

		spriteRenderer.enabled = true;
		player.trailRenderer.time = oldTrailTime;
		Camera2D.instance.UpdateOverride(oldCameraOverride);
		player.UpdateInteractivity(oldInteractivity);
		PortalOut.instance.Burst();
		FMODUtils.Play(Sounds.envPortal,false,transform);
		teleportingPlayer = false;
	}
}
