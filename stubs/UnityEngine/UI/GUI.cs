// Stand-in for UnityEngine's immediate-mode GUI (outside code): GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin, TextAnchor, FontStyle.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public FontStyle fontStyle;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			fontStyle = other.fontStyle;
		}
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter };
		public GUIStyle box = new GUIStyle { alignment = TextAnchor.UpperCenter };
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	// One pass a frame (Engine.BeforeGUI starts it, then the OnGUI messages draw): each control records its label
	// in order; the control whose label the host pressed before the pass answers as if a person had used it.
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static bool changed;
		public static Color color = Color.white, contentColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		internal static List<string> drawn = new List<string>();
		internal static string pending;
		private static string pressing;

		static GUI()
		{
			Engine.BeforeGUI += BeginPass;
			Engine.Resetting += () => { drawn.Clear(); pending = pressing = null; };
		}

		private static void BeginPass()
		{
			drawn = new List<string>();
			pressing = pending;
			pending = null;
			changed = false;
		}

		internal static string StripTags(string text) => Regex.Replace(text, "<[^>]*>", "");

		internal static bool Matches(string label, string wanted) => label == wanted || StripTags(label) == wanted;

		// Records a control; true once, for the first control that carries the pressed label.
		internal static bool Draw(string label)
		{
			drawn.Add(label);
			if (pressing == null || !Matches(label, pressing))
				return false;
			pressing = null;
			changed = true;
			return true;
		}

		public static void Label(Rect position, string text) => drawn.Add(text);
		public static void DragWindow(Rect position) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) => GUI.drawn.Add(text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.drawn.Add(text);
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Draw(text);
		public static bool RepeatButton(string text, params GUILayoutOption[] options) => GUI.Draw(text);

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
			GUI.Draw(text) ? !value : value;

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Draw(texts[i]))
					selected = i;
			return selected;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;

		// The window's title, then its contents, drawn in place.
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.drawn.Add(text);
			func(id);
			return screenRect;
		}
	}
}
