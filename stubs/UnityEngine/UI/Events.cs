// Stand-in for UnityEngine.Events (outside code): UnityAction and UnityEvent with run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// Listeners added by code are not serialized, so a clone starts with none, as in Unity.
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] private List<UnityAction> listeners;

		public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);

		public void Invoke()
		{
			foreach (UnityAction listener in listeners?.ToArray() ?? new UnityAction[0])
				listener();
		}
	}
}
