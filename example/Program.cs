// The host: registers the scenes and prefabs, loads "Main", steps frames and plays typed commands from stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	/// <summary>
	/// Runs the game headless. Each typed command acts through Engine and then advances the frames;
	/// Show prints what is on screen.
	/// </summary>
	public static class Program
	{
		const string Help = "commands: press <button> | tap <x> <y> | tap banana | key Escape|Space|Backspace | fingers <n> | gui <label> | wait <seconds> | show | quit";

		/// <summary>
		/// The order is fixed: the optional analytics server first, then all scenes and prefabs,
		/// then "Main" is loaded and run for one simulated second before the first command is read.
		/// </summary>
		public static void Main()
		{
			// The game is played in landscape: a phone's screen on its side unless KT_SCREEN says otherwise
			if (Environment.GetEnvironmentVariable("KT_SCREEN") == null)
				Environment.SetEnvironmentVariable("KT_SCREEN", "1920x1080");
			AnalyticsServer server = StartAnalyticsServer();
			Scenes.RegisterAll();
			SceneManager.LoadScene("Main");
			Engine.Run(1f);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with "#" are skipped without being echoed, so
				// command scripts can carry notes.
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (line == "quit") break;
				// A failing command prints its exception after "! ", and the loop goes on to the
				// next line.
				try { Command(line); }
				catch (Exception e) { Console.WriteLine("! " + e); }
				if (Engine.HasQuit) break;
			}
			// server is null whenever no loopback URL was configured.
			server?.Stop();
		}

		// The analytics server stand-in, when the remote settings send Haapi to this machine
		static AnalyticsServer StartAnalyticsServer()
		{
			// The server starts only if KT_REMOTE_SETTINGS names an existing JSON file whose
			// HaapiUrl is an absolute loopback URI. Otherwise, including when the key is missing,
			// this returns null. The port comes from that URI. EventName turns a numeric code into
			// its GameEvent name; an undefined code prints as its number.
			string path = Environment.GetEnvironmentVariable("KT_REMOTE_SETTINGS");
			string url = File.Exists(path ?? "") ? (string)JObject.Parse(File.ReadAllText(path))["HaapiUrl"] : null;
			if (!Uri.TryCreate(url ?? "", UriKind.Absolute, out var uri) || !uri.IsLoopback) return null;
			var server = new AnalyticsServer { EventName = code => ((GameEvent)code).ToString() };
			server.Start(uri.Port);
			return server;
		}

		static void Command(string line)
		{
			// The line splits into at most two pieces, the command word and the rest, so the
			// argument can hold spaces, as in "tap 10 20".
			var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "press":
					var button = FindButton(arg);
					Console.WriteLine(button == null ? "no active button " + arg : Engine.PressButton(button) ? "pressed " + Path(button.transform) : "button " + Path(button.transform) + " is disabled");
					Engine.Step();
					break;
				case "tap":
					Vector3 world;
					if (arg == "banana")
					{
						// Takes the mob nearest the hero. With no hero, every distance is 0 and
						// the first mob found wins.
						var mob = Object.FindObjectsOfType<Mob>().OrderBy(m => Player.instance == null ? 0 : (m.transform.position - Player.instance.transform.position).magnitude).FirstOrDefault();
						if (mob == null) { Console.WriteLine("no banana"); break; }
						world = mob.transform.position;
					}
					else
					{
						var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						world = new Vector3(F(xy[0]), F(xy[1]), 0);
					}
					if (Camera.main == null) { Console.WriteLine("no camera"); break; }
					Vector3 screen = Camera.main.WorldToScreenPoint(world);
					if (arg == "banana" && Player.instance != null)
					{
						// A finger stays on the screen: an off-screen banana is aimed at from the hero, at the screen's edge
						Vector3 from = Camera.main.WorldToScreenPoint(Player.instance.transform.position), d = screen - from;
						float k = 1f;
						// Worked example: the hero is on screen at x 960 of 1920 and the banana at
						// x 2960, so d.x is 2000. k becomes (1919 - 960) / 2000 ≈ 0.48, and the
						// tap lands at x 1919.
						if (d.x != 0) k = Mathf.Min(k, ((d.x > 0 ? Screen.width - 1 : 1) - from.x) / d.x);
						if (d.y != 0) k = Mathf.Min(k, ((d.y > 0 ? Screen.height - 1 : 1) - from.y) / d.y);
						// If the hero is itself off screen, k would turn negative. It is clamped
						// to 0, so the tap falls on the hero instead of behind it.
						screen = from + d * Mathf.Max(0f, k);
					}
					Console.WriteLine("tap world " + V(world) + " = screen " + V(screen));
					Engine.Click(new Vector2(screen.x, screen.y));
					Engine.Step();
					break;
				case "key":
					// Key names parse ignoring case, so "escape" and "Escape" both work.
					Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					Engine.Step();
					break;
				case "fingers":
					Engine.SetTouchCount(int.Parse(arg));
					Engine.Step();
					break;
				case "gui":
					// The frame is stepped before the result is printed. The label list shows what
					// was drawn when no control matched.
					bool drawn = Engine.PressGUI(arg);
					Engine.Step();
					Console.WriteLine(drawn ? "gui " + arg : "no gui control " + arg + " (drawn: " + string.Join(" | ", Engine.GUILabels) + ")");
					break;
				case "wait":
					Engine.Run(F(arg));
					break;
				case "show":
					Show();
					break;
				default:
					Console.WriteLine(Help);
					break;
			}
		}

		// An active button by name, or by the end of its path ("Victory/retryButton")
		static Button FindButton(string name) => Object.FindObjectsOfType<Button>()
			.Where(b => b.gameObject.activeInHierarchy && (b.name == name || Path(b.transform).EndsWith("/" + name)))
			.OrderBy(b => b.interactable ? 0 : 1).FirstOrDefault();

		/// <summary>
		/// Builds the path from the scene root down, for example "HUD/Pause/menu/backButton".
		/// FindButton matches on the end of this path.
		/// </summary>
		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

		static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		/// <summary>
		/// Prints at most one decimal place: 12.34 gives "12.3" and 5 gives "5".
		/// </summary>
		static string V(Vector3 v) => "(" + v.x.ToString("0.#", CultureInfo.InvariantCulture) + ", " + v.y.ToString("0.#", CultureInfo.InvariantCulture) + ")";

		static void Show()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s, timeScale " + Time.timeScale);
			foreach (var screen in Object.FindObjectsOfType<SingleLoadingScreen>())
				sb.AppendLine("  loading screen " + screen.name);
			foreach (var text in Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
				sb.AppendLine("  text " + Path(text.transform) + ": " + text.text.Replace("\n", " / "));
			foreach (var b in Object.FindObjectsOfType<Button>())
				sb.AppendLine("  button " + Path(b.transform) + (b.interactable ? "" : " (disabled)") + (b.GetComponent<Image>() is Image img && img.sprite != null ? " [" + img.sprite.name + "]" : "")
					+ (b.GetComponent<LevelButton>() is LevelButton lb ? " medals " + string.Concat(new[] { lb.completed, lb.score, lb.time }.Select(i => i.sprite == lb.medalSprite ? "*" : "-")) : ""));
			// The chosen character is the last child of ktPlaceHolder. It reads as locked while
			// the question mark is active.
			foreach (var levels in Object.FindObjectsOfType<Levels>())
				sb.AppendLine("  character " + levels.ktPlaceHolder.GetChild(levels.ktPlaceHolder.childCount - 1).name + (levels.questionMark.gameObject.activeSelf ? " (locked)" : ""));
			if (Engine.GUILabels.Count > 0)
				sb.AppendLine("  gui: " + string.Join(" | ", Engine.GUILabels));
			if (Score.instance != null && Score.instance.gameObject.activeInHierarchy)
				sb.AppendLine("  score " + Score.instance.total.text + (Score.instance.comboBack.text != "" ? " combo " + Score.instance.comboBack.text : ""));
			if (Timer.instance != null && Timer.instance.gameObject.activeInHierarchy)
				sb.AppendLine("  timer " + Timer.instance.text.text);
			var p = Player.instance;
			if (p != null)
				sb.AppendLine("  hero " + p.name + " at " + V(p.transform.position) + " velocity " + V(p.r2D.velocity) + (p.IsDead() ? " dead" : "")
					+ (p.shoot != null && p.shoot.gameObject.activeSelf ? " tongue at " + V(p.shoot.transform.position) : ""));
			foreach (var m in Object.FindObjectsOfType<Mob>())
				sb.AppendLine("  banana " + m.name + " at " + V(m.transform.position) + (m.gameObject.layer == LayerMask.NameToLayer("Projectile") ? " (projectile)" : ""));
			foreach (var f in Object.FindObjectsOfType<Fire>())
				sb.AppendLine("  shot " + f.name + " at " + V(f.transform.position));
			Console.Write(sb);
		}
	}
}
