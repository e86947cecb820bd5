/*
 * Relays six parameterless calls made on a child GameObject to the same-named methods of
 * Player.instance, so the child needs no Player reference.
 */
using UnityEngine;

public class PlayerEventReceiver : MonoBehaviour
{
	#region Child GameObject Events
	
	public void StartPunch()
	{
		Player.instance.StartPunch();
	}
	
	public void EndPunch()
	{
		Player.instance.EndPunch();
	}
	
	public void ApparitionComplete()
	{
		Player.instance.ApparitionComplete();
	}
	
	public void StartBall()
	{
		Player.instance.StartBall();
	}
	
	public void EndBall()
	{
		Player.instance.EndBall();
	}

	public void FootStep()
	{
		Player.instance.FootStep();
	}

	#endregion
}
