// The host's building helpers: objects, UI objects, filled serialized references, animator tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	public static class B
	{
		static Texture2D art;
		// Missing art: a blank sprite, named after what it shows
		public static Sprite Sprite(string name)
		{
			var s = UnityEngine.Sprite.Create(art ??= new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}

		static Sprite blank;
		// The roots of the scene being built, turned on once it is whole
		public static List<GameObject> Built;
		public static Sprite Blank => blank ??= Sprite("blank");

		// A root object (a UI one if RectTransform is asked for), inactive until the builder has filled everything
		public static GameObject Root(string name, params Type[] comps)
		{
			var go = Array.IndexOf(comps, typeof(RectTransform)) >= 0 ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.SetActive(false);
			Built?.Add(go);
			foreach (var t in comps) if (t != typeof(RectTransform)) go.AddComponent(t);
			return go;
		}

		// A child object; a child of a UI object is a UI object (RectTransform)
		public static GameObject Go(string name, Transform parent, params Type[] comps) =>
			parent is RectTransform ? Ui(name, parent, comps) : Child(new GameObject(name), parent, comps);

		public static GameObject Ui(string name, Transform parent, params Type[] comps) => Child(new GameObject(name, typeof(RectTransform)), parent, comps);

		static GameObject Child(GameObject go, Transform parent, Type[] comps)
		{
			go.transform.SetParent(parent, false);
			foreach (var t in comps) go.AddComponent(t);
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

		public static GameObject At(this GameObject go, float x, float y)
		{
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		public static GameObject Layer(this GameObject go, string layer)
		{
			go.layer = LayerMask.NameToLayer(layer);
			return go;
		}

		// Fills the null serialized references of c (public or [SerializeField]) with fresh children named after
		// the fields: GameObject, Transform, RectTransform, concrete components (filled in turn), sprites, curves.
		// Abstract types and prefab references are left for the builder.
		public static T Fill<T>(T c, int depth = 3) where T : Component
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					var v = f.GetValue(c);
					if (v != null && !(v is Object o && o == null)) continue;
					Type ft = f.FieldType;
					object nv = null;
					if (ft == typeof(Sprite)) nv = Sprite(f.Name);
					else if (ft == typeof(AnimationCurve)) nv = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
					else if (ft == typeof(GameObject)) nv = Go(f.Name, c.transform);
					else if (ft == typeof(RectTransform)) nv = Ui(f.Name, c.transform).transform;
					else if (ft == typeof(Transform)) nv = Go(f.Name, c.transform).transform;
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
					{
						var go = typeof(Graphic).IsAssignableFrom(ft) || typeof(Selectable).IsAssignableFrom(ft) || typeof(Mask).IsAssignableFrom(ft)
							? Ui(f.Name, c.transform) : Go(f.Name, c.transform);
						var nc = go.AddComponent(ft);
						if (nc is Button) go.AddComponent<Image>();
						if (nc is Gift) go.AddComponent<Animator>();
						if (depth > 0) Fill(nc, depth - 1);
						nv = nc;
					}
					if (nv != null) f.SetValue(c, nv);
				}
			return c;
		}

		// An animator table from a short text: "state [length][>next|*] [: Method@time ...]" segments, the first one
		// the default state, and transitions "!Trigger>state", "+Bool>state", "-Bool>state", each with "<from" if bound.
		public static AnimatorTable Table(string spec)
		{
			AnimatorTable table = null;
			foreach (var raw in spec.Split(';'))
			{
				var seg = raw.Trim();
				if (seg.Length == 0) continue;
				if ("!+-".IndexOf(seg[0]) >= 0)
				{
					var p = seg.Substring(1).Split('>', '<');
					string from = p.Length > 2 ? p[2] : null;
					if (seg[0] == '!') table.OnTrigger(p[0], p[1], from);
					else table.OnBool(p[0], seg[0] == '+', p[1], from);
					continue;
				}
				var halves = seg.Split(':');
				var words = halves[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				table ??= new AnimatorTable(words[0]);
				float length = 0; string next = null; bool loop = false;
				foreach (var w in words[1..])
				{
					var parts = w.TrimEnd('*').Split('>');
					loop |= w.EndsWith("*");
					if (parts[0].Length > 0) length = float.Parse(parts[0], CultureInfo.InvariantCulture);
					if (parts.Length > 1) next = parts[1];
				}
				var state = table.State(words[0], length, next, loop);
				if (halves.Length > 1)
					foreach (var e in halves[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
					{
						var ev = e.Split('@');
						state.Event(float.Parse(ev[1], CultureInfo.InvariantCulture), ev[0]);
					}
			}
			return table;
		}

		public static Animator Anim(GameObject go, string spec, bool unscaled = false)
		{
			var a = Add<Animator>(go);
			a.table = spec == null ? null : Table(spec);
			a.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
			return a;
		}
	}

	// Stands in for an animation clip that turns a panel on and off (Unity's clips can animate an object's
	// active state; the animator tables here only send events): "Show" and "Hide" events
	public class Panel : MonoBehaviour
	{
		public GameObject target;
		void Show() => target.SetActive(true);
		void Hide() => target.SetActive(false);
	}
}
