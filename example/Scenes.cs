// The scenes the scripts load by name, built when loaded: "Main", "LevelSelect", "Credits", "level0" to "level40".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Registers each scene as a build action with Engine. The objects are only created when the
	/// scene loads, through the Scene wrapper.
	/// </summary>
	public static class Scenes
	{
		public const float Width = 1920f, Height = 1080f;

		// Registers every scene and every prefab and resource; tests call it after Engine.Reset()
		public static void RegisterAll()
		{
			// Prefabs go first: level scenes look up Prefabs.Mobs when they build their waves.
			Prefabs.RegisterAll();
			Scene("Main", Home);
			Scene("LevelSelect", LevelSelectScene);
			Scene("Credits", Credits);
			// The bound is inclusive, so levels run from 0 to Save.TOTAL_LEVEL. n is copied into
			// level because every iteration of a for loop shares one variable, so the lambdas
			// would otherwise all see its final value.
			for (int n = 0; n <= Save.TOTAL_LEVEL; n++)
			{
				int level = n;
				Scene("level" + n, () => Level(level));
			}
		}

		// A scene wakes once it is whole: its roots are built inactive, then turned on together
		static void Scene(string name, Action build) => Engine.RegisterScene(name, () =>
		{
			// While B.Built is set, every B.Root call adds its object to this list. Resetting it
			// to null after the build keeps later roots out. Activating the roots only at the end
			// means each root wakes only after all roots are built.
			var roots = B.Built = new List<GameObject>();
			build();
			B.Built = null;
			foreach (var root in roots) root.SetActive(true);
		});

		static RectTransform Canvas()
		{
			var canvas = B.Root("Canvas", typeof(RectTransform));
			var rt = (RectTransform)canvas.transform;
			rt.sizeDelta = new Vector2(Width, Height);
			return rt;
		}

		/// <summary>
		/// The three buttons are set before Fill so Fill leaves them alone. kingTongue and
		/// achievementGoal only exist after Fill, so they are placed afterwards.
		/// </summary>
		static void Home()
		{
			B.Root("KingTongueMain", typeof(KingTongueMain));
			var home = B.Ui("Home", Canvas(), typeof(Home)).GetComponent<Home>();
			home.musicButton = Prefabs.Sound("musicButton", home.transform, SoundButton.ButtonType.Music);
			home.sfxButton = Prefabs.Sound("sfxButton", home.transform, SoundButton.ButtonType.Sfx);
			home.gameCenterButton = Prefabs.Social("gameCenterButton", home.transform);
			B.Fill(home);
			home.kingTongue.gameObject.At(0, -200);
			home.achievementGoal.gameObject.At(0, 400);
		}

		static void Credits()
		{
			B.Root("KingTongueMain", typeof(KingTongueMain));
			B.Fill(B.Ui("Credits", Canvas(), typeof(Credits)).GetComponent<Credits>());
		}

		static void LevelSelectScene()
		{
			B.Root("KingTongueMain", typeof(KingTongueMain));
			var levels = B.Ui("Levels", Canvas(), typeof(Levels)).GetComponent<Levels>();
			levels.content = (RectTransform)B.Ui("content", levels.transform).transform;
			levels.content.sizeDelta = new Vector2(Width, Height);
			// One colour per world of ten levels, shared by all level buttons.
			var colors = new[] { new Color(0.3f, 0.8f, 0.2f), new Color(0.2f, 0.6f, 1f), new Color(0.8f, 0.3f, 0.9f), new Color(1f, 0.3f, 0.2f) };
			for (int w = 1; w <= 5; w++)
			{
				var decor = (RectTransform)B.Ui("decor" + w, levels.transform, typeof(Image)).transform;
				decor.sizeDelta = new Vector2(Width, Height);
				var world = (RectTransform)B.Ui("world" + w, levels.content).transform;
				world.sizeDelta = new Vector2(Width, Height);
				// World w is centred at Width × (w − 0.5): world 1 at 960, world 5 at 8640.
				world.localPosition = new Vector3(Width * (w - 0.5f), 0, 0);
				typeof(Levels).GetField("decor" + w).SetValue(levels, decor);
				typeof(Levels).GetField("world" + w).SetValue(levels, world);
				var button = B.Ui("button" + w, levels.transform, typeof(Image), typeof(Button), typeof(LevelAvailableSpriteSwitch));
				B.Fill(button.GetComponent<LevelAvailableSpriteSwitch>()).world = w;
				typeof(Levels).GetField("button" + w).SetValue(levels, button.GetComponent<Button>());
				var fixedLevel = B.Ui("fixedLevel" + w, levels.transform, typeof(GlobalAlpha));
				B.Ui("image", fixedLevel.transform, typeof(Image));
				typeof(Levels).GetField("fixedLevel" + w).SetValue(levels, fixedLevel.GetComponent<GlobalAlpha>());
				// World 5 has no grid. Its button loads level 0, the endless level.
				if (w == 5)
				{
					B.Fill(B.Ui("InfiniteScreen", world, typeof(InfiniteScreen)).GetComponent<InfiniteScreen>());
					var endless = B.Ui("endlessButton", world, typeof(Image), typeof(Button), typeof(LevelSelect));
					endless.GetComponent<Button>().onClick.AddListener(() => endless.GetComponent<LevelSelect>().LoadLevel("level0"));
					continue;
				}
				var grid = B.Ui("grid", world, typeof(GridLayoutGroup));
				((RectTransform)grid.transform).sizeDelta = new Vector2(1000, 400);
				grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 180);
				for (int i = 1; i <= 10; i++)
				{
					// Level numbers run from 1 to 40: world 2, button 3 gives 13.
					int n = (w - 1) * 10 + i;
					var lb = B.Ui("level" + n, grid.transform, typeof(Image), typeof(Button), typeof(LevelButton)).GetComponent<LevelButton>();
					lb.level = n;
					lb.levelColors = colors;
					lb.completeLevelSprites = new[] { B.Blank, B.Blank, B.Blank };
					B.Fill(lb);
				}
			}
			// Show reports the last child of this placeholder as the chosen character, so it
			// starts with a single "kt" image.
			levels.ktPlaceHolder = (RectTransform)B.Ui("ktPlaceHolder", levels.transform).transform;
			B.Ui("kt", levels.ktPlaceHolder, typeof(Image));
			B.Fill(levels);
			// scrollRectSnap only exists once Fill has run, so its content is linked afterwards.
			levels.scrollRectSnap.content = levels.content;
		}

		// One plain arena for every level: floor, ceiling, walls and a ledge on the Map layer, the scene camera
		// and its bounds, portals for walkers and flyers, a hook point, a bumper and a pair of portals
		static void Level(int n)
		{
			// The project's physics settings: gravity, and pieces of bananas that only bounce on the map
			Physics2D.gravity = new Vector2(0f, -30f);
			// Pieces ignore every other game layer, so they collide only with the Map layer.
			foreach (var other in new[] { "Player", "Mob", "Projectile", "Pieces", "Portal", "TriggerBumper", "Fire" })
				Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Pieces"), LayerMask.NameToLayer(other), true);
			var root = B.Root("Level");
			var level = root.AddComponent<Level>();
			// Level 0 plays musicLv05 and level 1 plays musicTuto. Others use their world: level 2
			// gives musicLv01, and level 40 gives (39 / 10) + 1 = 4, so musicLv04.
			level.music = n == 0 ? "musicLv05" : n == 1 ? "musicTuto" : "musicLv0" + ((n - 1) / 10 + 1);
			// The medal targets grow with the level: level 10 asks for a score of 500 and a time
			// of 70.
			level.scoreMedal = 300 + 20 * n;
			level.timeMedal = 60 + n;
			level.waves = Waves(n);
			Transform t = root.transform;

			// The inner faces of the walls enclose x from -150 to 150 and y from -50 to 100, the
			// same rectangle the camera bounds use below.
			Wall("floor", t, 0, -55, 320, 10);
			Wall("ceiling", t, 0, 105, 320, 10);
			Wall("wallLeft", t, -155, 25, 10, 170);
			Wall("wallRight", t, 155, 25, 10, 170);
			Wall("ledge", t, -70, 30, 50, 4);

			var cam = B.Go("Camera2D", t, typeof(Camera), typeof(Camera2D));
			cam.GetComponent<Camera>().orthographic = true;
			cam.GetComponent<Camera2D>().bounds = new Rect(-150, -50, 300, 150);

			Portal("walkerPortalLeft", t, -75, -40, false);
			Portal("walkerPortalRight", t, 75, -40, false);
			Portal("flyerPortalLeft", t, -90, 70, true);
			Portal("flyerPortalRight", t, 90, 70, true);
			B.Go("HookPoint", t).At(-20, 100);

			var bumper = B.Go("Bumper", t, typeof(SpriteRenderer), typeof(BoxCollider2D)).At(140, 20);
			bumper.GetComponent<BoxCollider2D>().size = new Vector2(10, 10);
			bumper.transform.localRotation = Quaternion.Euler(0, 0, 135);
			B.Anim(bumper, null);
			bumper.AddComponent<Bumper>().intensity = 80f;

			// The two portals point at each other, so each one sends to the other.
			var a = TelePortal("portalA", t, -135, 60, 0);
			var b = TelePortal("portalB", t, 135, 60, 180);
			a.target = b;
			b.target = a;

			// Endless hazards: a warning and an electric spike strip on the floor, three of each
			for (int i = 0; n == 0 && i < 3; i++)
			{
				// Only level 0 runs this loop. The strips sit at x = -90, 0 and 90.
				float x = -90 + 90 * i;
				B.Anim(B.Go("InfiniteWarning" + i, t, typeof(SpriteRenderer)).At(x, -45), null).gameObject.AddComponent<InfiniteWarning>();
				var spike = B.Go("InfiniteSpike" + i, t, typeof(SpriteRenderer), typeof(BoxCollider2D)).At(x, -48);
				spike.GetComponent<BoxCollider2D>().size = new Vector2(40, 4);
				spike.GetComponent<BoxCollider2D>().isTrigger = true;
				B.Anim(spike, "idle; on: PlaySpikeSound@0; !Activate>on");
				spike.AddComponent<InfiniteSpike>();
			}
		}

		static void Wall(string name, Transform parent, float x, float y, float w, float h)
		{
			var go = B.Go(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D)).Layer("Map");
			go.transform.localPosition = new Vector3(x, y, 0);
			go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		}

		/// <summary>
		/// An empty unusedForWaves list lets the portal serve every wave.
		/// </summary>
		static void Portal(string name, Transform parent, float x, float y, bool flying)
		{
			var p = B.Go(name, parent, typeof(MobPortal)).At(x, y).GetComponent<MobPortal>();
			p.flying = flying;
			p.unusedForWaves = new List<int>();
		}

		static Portal TelePortal(string name, Transform parent, float x, float y, float angle)
		{
			var go = B.Go(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D)).At(x, y);
			go.transform.localRotation = Quaternion.Euler(0, 0, angle);
			go.GetComponent<BoxCollider2D>().size = new Vector2(6, 14);
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			return go.AddComponent<Portal>();
		}

		// Waves cycle through the nine banana types, so every type shows up across the levels; level 2 opens on
		// a Bananazooka, the tutorial (level 1) has two waves of one then two Bananazookas.
		static List<WaveData> Waves(int n)
		{
			var waves = new List<WaveData>();
			// Level 1 gets 2 waves and level 0 gets 4. The others get 2 plus one per ten levels
			// past the first: level 2 gets 2, level 40 gets 5.
			int count = n == 1 ? 2 : n == 0 ? 4 : 2 + (n - 1) / 10;
			for (int w = 0; w < count; w++)
			{
				var mobs = new List<WaveMobData>();
				// Level 2, wave 0 gives (2 + 7) % 9 = 0, so it opens with a Bananazooka. Each
				// later wave moves two types along.
				string type = n == 1 ? "Bananazooka" : Prefabs.Types[(n + 7 + w * 2) % 9];
				// Outside the tutorial, the main type's count rises every two waves: 1, 1, 2, 2,
				// 3.
				mobs.Add(new WaveMobData { mob = Prefabs.Mobs[type], count = n == 1 ? w + 1 : 1 + w / 2 });
				// From the second wave on, a single mob of the next type in the list is added.
				if (n != 1 && w > 0)
					mobs.Add(new WaveMobData { mob = Prefabs.Mobs[Prefabs.Types[(n + 8 + w * 2) % 9]], count = 1 });
				waves.Add(new WaveData { waveDatas = mobs.ToArray() });
			}
			return waves;
		}
	}
}
