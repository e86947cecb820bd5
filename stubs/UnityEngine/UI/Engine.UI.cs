// Host entry points for the UI stand-ins (not Unity API): press on-screen buttons and debug GUI controls as a person would.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		// Labels of the GUI controls drawn in the last OnGUI pass, in order (raw text, rich-text tags included).
		public static IReadOnlyList<string> GUILabels => GUI.drawn;

		// In the next OnGUI pass, the first control with this label (raw or with tags stripped) is used:
		// a Button/RepeatButton returns true, a Toggle flips, a Toolbar selects it; GUI.changed is set.
		// Tells whether the last pass drew that label.
		public static bool PressGUI(string label)
		{
			GUI.pending = label;
			foreach (var drawn in GUI.drawn)
				if (GUI.Matches(drawn, label))
					return true;
			return false;
		}

		// A person's tap on the button: only an active, enabled, interactable Button answers. The button is the
		// selected object for the rest of the frame (Step clears it at the frame's end), then onClick runs.
		public static bool PressButton(Button button)
		{
			if (button == null || !button.isActiveAndEnabled || !button.interactable)
				return false;
			EventSystem.current.SetSelectedGameObject(button.gameObject);
			button.onClick.Invoke();
			return true;
		}
	}
}
