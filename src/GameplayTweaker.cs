/*
 * Shows an in-game tuning window that edits live player, shot, physics and camera values, and
 * keeps them in PlayerPrefs profiles. Update opens or closes the window on Backspace or a fresh
 * three-finger touch, and closing it saves everything to the "current" profile. OnGUI draws the
 * window through CreateWindow, whose sliders write straight into Player, Camera2D and Physics2D
 * values. Start first snapshots the scene's values as the "default" profile and then loads
 * "current", so Beginner and Advanced can always restore the starting values.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Sets some game parameters on the fly.
/// </summary>
public class GameplayTweaker : MonoBehaviour
{
	private const string CURRENT_PROFILE = "current";
	private const string DEFAULT_PROFILE = "default";
	/// <summary>
	/// Key that Save writes first and Load checks for, so a slot that was never saved is left
	/// unchanged when loaded.
	/// </summary>
	private const string KEY_CHECK = "scale";
	/// <summary>
	/// Zero width and height let GUILayout.Window size the window to its content.
	/// </summary>
	private Rect windowRect = new Rect(5, 5, 0, 0);
	public static float DEFAULT_DPI = 164;
	private GUIStyle style;
	private bool display;
	/// <summary>
	/// The GUI matrix from the first OnGUI call, kept so the scale is applied to the original
	/// matrix and not stacked each frame.
	/// </summary>
	private Matrix4x4? initialMatrix;
	private int previousTouchCount;
	/// <summary>
	/// Toolbar index 0 to 3 that maps to a zoom factor of (scale + 1) * 0.5, giving 0.5, 1, 1.5 or
	/// 2.
	/// </summary>
	private int scale = 1;
	/// <summary>
	/// Screen.dpi is 0 when the device does not report it, so the Max falls back to 164 and the UI
	/// is never scaled by zero.
	/// </summary>
	public static float dpi { get { return Mathf.Max(Screen.dpi, DEFAULT_DPI); } }
	private bool initialized;

	private void Update()
	{
		if (!LoadingScreen.instance.loading)
		{
			// On mobile this fires only when the third finger lands, the step from fewer than 3
			// touches to 3 or more, so holding three fingers does not toggle every frame.
			if (Application.isMobilePlatform ? Input.touchCount >= 3 && previousTouchCount < 3 : Input.GetKeyDown(KeyCode.Backspace))
			{
				display = !display;
				Pause.instance.ToggleSilent();
				if (!display)
					Save(CURRENT_PROFILE);
			}
			previousTouchCount = Input.touchCount;
		}
		else
			previousTouchCount = 3;
	}

	private void OnGUI()
	{
		if (!initialMatrix.HasValue) initialMatrix = GUI.matrix;
		if (display)
		{
			if (style == null) style = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleRight };
			// For example, Screen.dpi 328 at the 100% setting gives 328 / 164 * 1 = 2, so the
			// whole window is drawn at double size.
			GUI.matrix = initialMatrix.Value * Matrix4x4.Scale(Vector3.one * (dpi / DEFAULT_DPI * (scale + 1) * .5f));
			windowRect = GUILayout.Window(1, windowRect, CreateWindow, "Gameplay Tweaker");
			GUI.contentColor = Color.black;
			// Divides by the same scale to find the screen bottom in GUI units. With height 1000,
			// dpi 328 and 100%, y is 1000 * 0.5 - 25 = 475, which lands 50 pixels above the
			// bottom.
			GUI.Label(new Rect(5, Screen.height * (DEFAULT_DPI / dpi) / ((scale + 1) * .5f) - 25, 120, 20), "Player speed : " + Player.instance.r2D.velocity.magnitude.ToString("n0", CultureInfo.InvariantCulture));
		}
	}

	private void CreateWindow(int windowID)
	{
		// Locals are needed because Display takes a ref float, and properties and struct members
		// of properties cannot be passed by ref.
		var gravity = Physics2D.gravity;
		var material = Player.instance.col2D.sharedMaterial;
		var bounciness = material.bounciness;
		var friction = material.friction;
		var mass = Player.instance.r2D.mass;

		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		// Cleared before each tracked control so GUI.changed afterwards reflects only that
		// control.
		GUI.changed = false;
		var previous = (scale + 1) * .5f;
		scale = GUILayout.Toolbar(scale, new[] { "50%", "100%", "150%", "200%" });
		GUILayout.EndHorizontal();
		if (GUI.changed)
		{
			var current = (scale + 1) * .5f;
			// Dividing by the scale ratio keeps the window at the same screen spot. Going from
			// 100% to 200% turns x = 100 into 50, which the doubled matrix draws at 100 again.
			windowRect.x /= current / previous;
			windowRect.y /= current / previous;
		}
		if (GUILayout.Button("Display FPS")) HUDFPS.instance.enabled = !HUDFPS.instance.enabled;
		DisplayTitle("Profiles");
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		if (GUILayout.Button("Beginner", GUILayout.Height(40)))
			Load(DEFAULT_PROFILE);
		if (GUILayout.Button("Advanced", GUILayout.Height(40)))
		{
			// Advanced is the default profile with four shot and speed values overridden.
			Load(DEFAULT_PROFILE);
			Player.instance.shoot.elasticity = 15;
			Player.instance.shoot.shootSpeed = 800;
			Player.instance.shoot.smoothElasticity = 0.2f;
			Player.instance.maxSpeed = 125;
		}
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Load : ", style, GUILayout.Width(50), GUILayout.Height(40));
		GUI.color = Color.green;
		if (GUILayout.Button("<b><color=#AAFFAA><size=20>1</size></color></b>", GUILayout.Height(40)))
			Load("profile1");
		if (GUILayout.Button("<b><color=#AAFFAA><size=20>2</size></color></b>", GUILayout.Height(40)))
			Load("profile2");
		if (GUILayout.Button("<b><color=#AAFFAA><size=20>3</size></color></b>", GUILayout.Height(40)))
			Load("profile3");
		if (GUILayout.Button("<b><color=#AAFFAA><size=20>4</size></color></b>", GUILayout.Height(40)))
			Load("profile4");
		GUI.color = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Save : ", style, GUILayout.Width(50), GUILayout.Height(40));
		GUI.color = Color.red;
		if (GUILayout.Button("<b><color=#FFAAAA><size=20>1</size></color></b>", GUILayout.Height(40)))
			Save("profile1");
		if (GUILayout.Button("<b><color=#FFAAAA><size=20>2</size></color></b>", GUILayout.Height(40)))
			Save("profile2");
		if (GUILayout.Button("<b><color=#FFAAAA><size=20>3</size></color></b>", GUILayout.Height(40)))
			Save("profile3");
		if (GUILayout.Button("<b><color=#FFAAAA><size=20>4</size></color></b>", GUILayout.Height(40)))
			Save("profile4");
		GUI.color = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		DisplayTitle("Shoot");
		Display(ref Player.instance.shoot.baseElasticity, "Base elasticity", 500, toString: "n0");
		Display(ref Player.instance.shoot.elasticity, "Elasticity");
		Display(ref Player.instance.shoot.shootSpeed, "Speed", 800, toString: "n0");
		Display(ref Player.instance.shoot.smoothElasticity, "Delay", 1, toString: "n1");
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		GUILayout.Label("Elasticity distribution :", GUILayout.Width(130));
		Player.instance.shoot.forceMode = GUILayout.Toolbar(Player.instance.shoot.forceMode, new[] { "Off", "Static", "Dynamic" });
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		DisplayTitle("Player");
		Display(ref Player.instance.maxSpeed, "Max speed", 150, toString: "n0");
		Display(ref mass, "Mass", 20, toString: "n1");
		// Mass is written back every frame, while bounciness and friction below are written only
		// on change because each write also toggles the collider.
		Player.instance.r2D.mass = mass;
		GUI.changed = false;
		Display(ref bounciness, "Bounciness", 1, toString: "n1");
		if (GUI.changed)
		{
			material.bounciness = bounciness;
			// The collider is switched off and on so the physics engine picks up the edited shared
			// material values.
			Player.instance.col2D.enabled = false;
			Player.instance.col2D.enabled = true;
		}
		GUI.changed = false;
		Display(ref friction, "Friction", 5, toString: "n1");
		if (GUI.changed)
		{
			material.friction = friction;
			Player.instance.col2D.enabled = false;
			Player.instance.col2D.enabled = true;
		}
		GUI.changed = false;
		// Range is -40 to 0, so the slider only allows downward or zero gravity.
		Display(ref gravity.y, "Gravity", 0, "n0", -40);
		// Physics2D.gravity returns a copy, so the edited vector must be assigned back.
		if (GUI.changed) Physics2D.gravity = gravity;
		GUILayout.Space(5);
		Player.instance.invincible = GUILayout.Toggle(Player.instance.invincible, Player.instance.invincible ? "Player is invincible" : "Player is not invincible", GUI.skin.button);
		DisplayTitle("Camera (not saved)");
		Display(ref Camera2D.instance.minZoom, "Min. zoom", 60, "n1", 1);
		Display(ref Camera2D.instance.maxZoom, "Max. zoom", 60, "n1", 1);
		Display(ref Camera2D.instance.sizeSmoothTime, "Zoom smooth", 5, "n1");
		Display(ref Camera2D.instance.followMinSmoothTime, "Min. follow smooth", 1, "n1");
		Display(ref Camera2D.instance.followMaxSmoothTime, "Max. follow smooth", 1, "n1", -3);
		Display(ref Camera2D.instance.followChangeSpeed, "Follow change speed", 1, "n1");
		// The four drag strips cover the top 80 units, the bottom 4, the left 128 and the right
		// 80, so the window can be dragged by its edges while the sliders in between stay usable.
		GUI.DragWindow(new Rect(0, 0, Screen.width, 80));
		GUI.DragWindow(new Rect(0, windowRect.height - 4, Screen.width, 4));
		GUI.DragWindow(new Rect(0, 0, 128, Screen.height));
		GUI.DragWindow(new Rect(windowRect.width - 80, 0, 80, Screen.height));
	}

	private static void DisplayTitle(string title)
	{
		GUILayout.Space(5);
		// A new bold, centred box style is built on each call.
		GUILayout.Label(title, new GUIStyle(GUI.skin.box) { fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter });
	}

	/// <summary>
	/// Draws a labelled slider with its formatted value and repeat -/+ buttons. The step defaults
	/// to 0.02 for one-decimal ("n1") values and 0.2 otherwise.
	/// </summary>
	private void Display(ref float value, string name, float max = 100, string toString = "n0", float min = 0, float? step = null)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(name + " : ", style, GUILayout.Width(130));
		GUILayout.BeginVertical();
		GUILayout.Space(10);
		value = GUILayout.HorizontalSlider(value, min, max);
		GUILayout.EndVertical();
		GUILayout.Label(value.ToString(toString, CultureInfo.InvariantCulture), style, GUILayout.Width(25));
		// RepeatButton keeps returning true while held, so the value keeps stepping. GUI.changed
		// is set by hand so callers that check it also see button edits.
		if (GUILayout.RepeatButton("-", GUILayout.Width(25)))
		{
			value -= step ?? (toString == "n1" ? 0.02f : 0.2f);
			GUI.changed = true;
		}
		if (GUILayout.RepeatButton("+", GUILayout.Width(25)))
		{
			value += step ?? (toString == "n1" ? 0.02f : 0.2f);
			GUI.changed = true;
		}
		GUILayout.EndHorizontal();
	}

	private void Start()
	{
		// Save must run before Load so the default profile holds the scene's own values and not
		// the previous session's.
		if (!initialized)
		{
			initialized = true;
			Save(DEFAULT_PROFILE);
		}
		Load(CURRENT_PROFILE);
	}

	private void Load(string profile)
	{
		// Keys are prefixed with the player object's name and the profile, such as
		// "<name>.profile1.", so different player objects keep separate slots.
		var prefix = Player.instance.gameObject.name + "." + profile + ".";
		// If the slot was never saved, nothing is changed, including the scale.
		if (PlayerPrefs.HasKey(prefix + KEY_CHECK))
		{
			scale = PlayerPrefs.GetInt(prefix + KEY_CHECK);
			Player.instance.shoot.baseElasticity = PlayerPrefs.GetFloat(prefix + "Player.instance.shoot.baseElasticity");
			Player.instance.shoot.elasticity = PlayerPrefs.GetFloat(prefix + "Player.instance.shoot.elasticity");
			Player.instance.shoot.shootSpeed = PlayerPrefs.GetFloat(prefix + "Player.instance.shoot.Player.instance.shootSpeed");
			Player.instance.shoot.smoothElasticity = PlayerPrefs.GetFloat(prefix + "Player.instance.shoot.smoothElasticity");
			Player.instance.shoot.forceMode = PlayerPrefs.GetInt(prefix + "Player.instance.shoot.forceMode");
			Player.instance.maxSpeed = PlayerPrefs.GetFloat(prefix + "Player.instance.maxSpeed");
			Player.instance.invincible = PlayerPrefs.GetInt(prefix + "Player.instance.invicible") == 1;
			Player.instance.r2D.mass = PlayerPrefs.GetFloat(prefix + "Player.instance.rigidbody2D.mass");
			var material = Player.instance.col2D.sharedMaterial;
			material.bounciness = PlayerPrefs.GetFloat(prefix + "Player.instance.collider2D.sharedMaterial.bounciness");
			material.friction = PlayerPrefs.GetFloat(prefix + "Player.instance.collider2D.sharedMaterial.friction");
			Player.instance.col2D.enabled = false;
			Player.instance.col2D.enabled = true;
			// The gravity vector is copied, only y is replaced, and the vector is reassigned, so x
			// keeps its current value.
			var gravity = Physics2D.gravity;
			gravity.y = PlayerPrefs.GetFloat(prefix + "Physics2D.gravity.y");
			Physics2D.gravity = gravity;
			Camera2D.instance.minZoom = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.minZoom");
			Camera2D.instance.maxZoom = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.maxZoom");
			Camera2D.instance.sizeSmoothTime = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.sizeSmoothTime");
			Camera2D.instance.followMinSmoothTime = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.followMinSmoothTime");
			Camera2D.instance.followMaxSmoothTime = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.followMaxSmoothTime");
			Camera2D.instance.followChangeSpeed = PlayerPrefs.GetFloat(prefix + "Camera2D.instance.followChangeSpeed");
		}
	}

	/// <summary>
	/// Writes the same keys that Load reads, and the key names must match exactly between the two
	/// methods. Writing the scale under KEY_CHECK also marks the slot as saved.
	/// </summary>
	private void Save(string profile)
	{
		var prefix = Player.instance.gameObject.name + "." + profile + ".";
		PlayerPrefs.SetInt(prefix + KEY_CHECK, scale);
		PlayerPrefs.SetFloat(prefix + "Player.instance.shoot.baseElasticity", Player.instance.shoot.baseElasticity);
		PlayerPrefs.SetFloat(prefix + "Player.instance.shoot.elasticity", Player.instance.shoot.elasticity);
		PlayerPrefs.SetFloat(prefix + "Player.instance.shoot.Player.instance.shootSpeed", Player.instance.shoot.shootSpeed);
		PlayerPrefs.SetFloat(prefix + "Player.instance.shoot.smoothElasticity", Player.instance.shoot.smoothElasticity);
		PlayerPrefs.SetInt(prefix + "Player.instance.shoot.forceMode", Player.instance.shoot.forceMode);
		PlayerPrefs.SetFloat(prefix + "Player.instance.maxSpeed", Player.instance.maxSpeed);
		// The bool is stored as 1 or 0, and Load treats only 1 as true.
		PlayerPrefs.SetInt(prefix + "Player.instance.invicible", Player.instance.invincible ? 1 : 0);
		PlayerPrefs.SetFloat(prefix + "Player.instance.rigidbody2D.mass", Player.instance.r2D.mass);
		PlayerPrefs.SetFloat(prefix + "Player.instance.collider2D.sharedMaterial.bounciness", Player.instance.col2D.sharedMaterial.bounciness);
		PlayerPrefs.SetFloat(prefix + "Player.instance.collider2D.sharedMaterial.friction", Player.instance.col2D.sharedMaterial.friction);
		PlayerPrefs.SetFloat(prefix + "Physics2D.gravity.y", Physics2D.gravity.y);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.minZoom", Camera2D.instance.minZoom);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.maxZoom", Camera2D.instance.maxZoom);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.sizeSmoothTime", Camera2D.instance.sizeSmoothTime);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.followMinSmoothTime", Camera2D.instance.followMinSmoothTime);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.followMaxSmoothTime", Camera2D.instance.followMaxSmoothTime);
		PlayerPrefs.SetFloat(prefix + "Camera2D.instance.followChangeSpeed", Camera2D.instance.followChangeSpeed);
	}
}
