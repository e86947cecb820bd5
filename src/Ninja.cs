/*
 * Exposes the most recently awakened Ninja through a static property.
 */
using UnityEngine;

public class Ninja : Particle
{
    public static Ninja instance { get; private set; }

	protected override void Awake()
	{
		// Particle setup finishes before other code can reach this object through instance.
		base.Awake();
		instance = this;
	}
}
