// The prefabs and resources that the scripts load by path (Resources.Load) or hold as prefab references.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	/// <summary>
	/// Builds every prefab as an inactive root, sets its fields by hand, and registers it with
	/// Engine under the path the scripts load. Mobs is filled as a side effect of RegisterAll.
	/// Waves in Scenes read it only when a level scene is built.
	/// </summary>
	public static class Prefabs
	{
		// The banana types by name, as their prefabs' Mob components (waves refer to them)
		public static readonly Dictionary<string, Mob> Mobs = new Dictionary<string, Mob>();

		/// <summary>
		/// The order matters: Scenes.Waves picks a type by index modulo 9. Each entry must equal a
		/// Mob class name, because Mob&lt;T&gt; keys Mobs by typeof(T).Name. A name with no
		/// registered mob would make the dictionary lookup in Waves throw.
		/// </summary>
		public static readonly string[] Types = { "Bananazooka", "Bananagrenade", "Bananapichon", "Bananaballon", "Bananacopter", "Banazai", "Superbanana", "BananaDino", "Bananabunker" };

		// Animator tables: what the flows wait on (the animation events the scripts in src/ name)
		const string LoadingAnim = "idle; display .6>shown: PlayLoadingPannelClose@0 Complete@.6; shown; hide .6>idle: PlayLoadingPannelOpen@0 Complete@.6; !Display>display; !Hide>hide";
		/// <summary>
		/// In the Moving transitions, "&lt;from" binds the change so move starts only from idle and
		/// idle returns only from move. HitWall fires only from idle, move or shoot, so it never
		/// cuts a punch or death short. Unbound triggers such as Shoot, Punch and Death apply from
		/// any state. All six Last triggers share the .1 second "last" state.
		/// </summary>
		const string PlayerAnim = "apparition .6>idle: ApparitionComplete@.5; idle; move .4*: FootStep@.2; shoot .2>idle; hitwall .2>idle; punch .3>idle: StartPunch@0 EndPunch@.25; death;"
			+ " last .1>idle: StartPunch@0 EndPunch@.06; +Moving>move<idle; -Moving>idle<move; !Shoot>shoot; !HitWall>hitwall<idle; !HitWall>hitwall<move; !HitWall>hitwall<shoot; !Punch>punch; !PunchKill>punch; !Death>death"
			+ "; !LastKick1>last; !LastKick2>last; !LastPunch1>last; !LastPunch2>last; !LastKeke1>last; !LastKeke2>last";
		/// <summary>
		/// The default table for mobs. fire runs 1.2 seconds, sending Fire at .7 and FireComplete
		/// at 1.1, then falls back to idle. Clearing the Fire bool leaves fire early. run loops
		/// every .5 seconds.
		/// </summary>
		const string MobAnim = "apparition .8>idle; idle; run .5*; fire 1.2>idle: Fire@.7 FireComplete@1.1; projectile; +Fire>fire<idle; +Fire>fire<run; -Fire>idle<fire; +Run>run<idle; -Run>idle<run; !Projectile>projectile";
		/// <summary>
		/// fly is the default state. warn loops each second. boom sends Kill at .3, its own length,
		/// and names no next state. The "warning" trigger is lowercase, as written here.
		/// </summary>
		const string FireAnim = "fly; warn 1*; boom .3: Kill@.3; !Boom>boom; !warning>warn<fly";

		/// <summary>
		/// Order matters here. The Shoot prefab must exist before the players that hold it. The
		/// Fire prefabs must exist before the Mob calls that hand them to mobs.
		/// </summary>
		public static void RegisterAll()
		{
			// Mobs is static, so it outlives any reset of the engine. Clearing it drops mob
			// prefabs left from an earlier call.
			Mobs.Clear();
			Register("Prefabs/SoundManager", SoundManager());
			Register("Prefabs/LoadingScreen", LoadingScreen());
			Register("Prefabs/Camera2D", Camera2D());
			Register("Prefabs/Feedback", Feedback());
			Register("Prefabs/MobScore", MobScore());
			Register("Prefabs/Tutorial", Tutorial());
			Register("Prefabs/HUD", Hud());
			// One Shoot prefab serves all four players through their shootPrefab field. Register
			// returns the same object, so shootSpeed can still be set afterwards.
			var shoot = Register("Prefabs/Shoot", B.Root("Shoot", typeof(LineRenderer), typeof(Shoot))).GetComponent<Shoot>();
			shoot.shootSpeed = 300f;
			// Ids 0 to 3 each get a player prefab and a plain image for the level select screen.
			for (int id = 0; id < 4; id++)
			{
				Register("Prefabs/Player/KingTongue" + id, Player(id, shoot));
				Register("Prefabs/LevelSelect/kt" + id, B.Root("kt" + id, typeof(RectTransform), typeof(Image)));
			}
			// Each particle prefab is a root holding the Particle subclass, with a "particles"
			// child carrying the ParticleSystem.
			Register("Particles/hitWall", Particle<HitWall>("hitWall"));
			Register("Particles/powerReady", Particle<PowerReady>("powerReady"));
			Register("Particles/finish", Particle<Finish>("finish"));
			Register("Particles/portal", Particle<PortalOut>("portal"));
			Register("Particles/love", Particle<Love>("love"));
			// Five names, three moves and two variants give 30 paths, from
			// "Illustrations/kt_lastPunch1" to "Illustrations/all_lastKeke2". All of them share
			// the blank sprite.
			foreach (var who in new[] { "kt", "ht", "pt", "qt", "all" })
				foreach (var last in new[] { "Punch", "Kick", "Keke" })
					for (int i = 1; i <= 2; i++)
						Engine.RegisterResource("Illustrations/" + who + "_last" + last + i, B.Blank);

			// The arguments are gravity scale, start speed, speed and whether the collider is a
			// trigger. Trigger shots pass through things. Grenade and Mine get solid, bouncy
			// colliders. Each call registers its own prefab under Prefabs/Fire/.
			var parable = Fire<ParableFire>("ParableFire", 2f, 60f, 70f, true);
			var grenade = Fire<Grenade>("Grenade", 1f, 50f, 50f, false);
			grenade.lifetime = 3f;
			var homing = Fire<HomingFire>("HomingFire", 0f, 30f, 45f, true);
			// A drag of 3 makes the dropped mine slow down quickly after its small start speed of
			// 5.
			var mine = Fire<Mine>("Mine", 0.3f, 5f, 10f, false);
			mine.GetComponent<Rigidbody2D>().drag = 3f;
			var sun = Fire<Sun>("Sun", 0f, 35f, 35f, true);
			// The second argument becomes bananaCount. Bananazooka and BananaDino share the
			// parable shot. Banazai, Superbanana and Bananabunker get no shot prefab.
			Mob<Bananazooka>(parable, 10);
			Mob<Bananagrenade>(grenade, 10);
			Mob<Bananapichon>(sun, 20);
			Mob<Bananaballon>(mine, 20);
			Mob<Bananacopter>(homing, 20);
			Mob<Banazai>(null, 30);
			// Superbanana's fire state lasts only .5 seconds, sends just FireComplete and has no
			// -Fire exit, so it always plays to the end.
			Mob<Superbanana>(null, 30, "apparition .8>idle; idle; run .5*; fire .5>idle: FireComplete@.5; projectile; +Fire>fire<idle; +Fire>fire<run; +Run>run<idle; -Run>idle<run; !Projectile>projectile");
			Mob<BananaDino>(parable, 40, "apparition .8>idle; idle; run .5*: FootStep@.25; fire 1.4>idle: Fire1@.5 Fire2@.7 Fire@.9 FireComplete@1.3; +Fire>fire<idle; +Fire>fire<run; -Fire>idle<fire; +Run>run<idle; -Run>idle<run");
			// Bananabunker has no idle or run. After apparition it loops "open" every 3 seconds,
			// set dangerous at 1 and undangerous at 2. The mine bool switches it into and out of
			// "mine".
			Mob<Bananabunker>(null, 20, "apparition .8>open; open 3*: SetDangerous@1 SetUndangerous@2; mine: SetUndangerous@0; +mine>mine; -mine>open<mine");
		}

		/// <summary>
		/// Roots from B.Root start inactive. Each one is turned into a prefab first and only then
		/// switched on, before the resource is registered. The object is returned so callers can
		/// chain GetComponent.
		/// </summary>
		static GameObject Register(string path, GameObject go)
		{
			Engine.MakePrefab(go);
			go.SetActive(true);
			Engine.RegisterResource(path, go);
			return go;
		}

		/// <summary>
		/// Each mixer field holds a snapshot event path as a plain string.
		/// </summary>
		static GameObject SoundManager()
		{
			var sm = B.Root("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>();
			sm.uisMixEvent = "snapshot:/UIs";
			sm.lastPuncMixEvent = "snapshot:/LastPunch";
			sm.pauseMixEvent = "snapshot:/Pause";
			sm.powerNinjaEvent = "snapshot:/PowerNinja";
			sm.powerPaintballEvent = "snapshot:/PowerPaintball";
			sm.powerLoveEvent = "snapshot:/PowerLove";
			return sm.gameObject;
		}

		/// <summary>
		/// Three single loading screens run their animators in unscaled time, so they keep playing
		/// whatever the time scale is. The two "kings" screens append a second "display" segment
		/// that adds a PlayLoadingPannelKings event at .3.
		/// </summary>
		static GameObject LoadingScreen()
		{
			var go = B.Root("LoadingScreen", typeof(RectTransform), typeof(LoadingScreen));
			var ls = go.GetComponent<LoadingScreen>();
			SingleLoadingScreen Single(string name, string extra)
			{
				var s = B.Ui(name, go.transform, typeof(Image), typeof(SingleLoadingScreen));
				B.Anim(s, LoadingAnim + extra, true);
				return s.GetComponent<SingleLoadingScreen>();
			}
			ls.ktLoadingScreen = Single("ktLoadingScreen", "; display .6>shown: PlayLoadingPannelKings@.3");
			ls.kbLoadingScreen = Single("kbLoadingScreen", "; display .6>shown: PlayLoadingPannelKings@.3");
			ls.levelLoadingScreen = Single("levelLoadingScreen", "");
			return go;
		}

		/// <summary>
		/// The MainCamera tag is what lets Camera.main find this camera. That lookup is how Program
		/// converts tap positions to screen points.
		/// </summary>
		static GameObject Camera2D()
		{
			var go = B.Root("Camera2D", typeof(Camera), typeof(Camera2D));
			go.tag = "MainCamera";
			var cam = go.GetComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 40f;
			var c2d = go.GetComponent<Camera2D>();
			c2d.minZoom = 55f;
			c2d.maxZoom = 75f;
			c2d.followMaxSmoothTime = 0.3f;
			return go;
		}

		/// <summary>
		/// The Feedback component is looked up by name in the assembly that holds Level, so it is
		/// the global-namespace class. Its "show" state sends Hide after .3 seconds.
		/// </summary>
		static GameObject Feedback()
		{
			var go = B.Root("Feedback", typeof(SpriteRenderer));
			B.Anim(go, "idle; show .3: Hide@.3; !Start>show");
			go.AddComponent(typeof(Level).Assembly.GetType("Feedback"));
			return go;
		}

		/// <summary>
		/// The alpha curve fades from 1 to 0. The scale curve stays flat at 1. All four score
		/// colours are white. Fill runs last, so the fields set by hand are kept.
		/// </summary>
		static GameObject MobScore()
		{
			var go = B.Root("MobScore", typeof(RectTransform), typeof(Text), typeof(MobScore));
			var ms = go.GetComponent<MobScore>();
			ms.alphaTween = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
			ms.scaleTween = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
			ms.duration = 0.8f;
			ms.directionY = 8f;
			ms.lowColor = ms.normalColor = ms.highColor = ms.veryHighColor = Color.white;
			return B.Fill(ms).gameObject;
		}

		/// <summary>
		/// Fill has to run first: target, release and power are created by it, and the next lines
		/// reach into their transforms. Each prompt then gets a Text child with its line, and
		/// target also gets a button.
		/// </summary>
		static GameObject Tutorial()
		{
			var t = B.Root("Tutorial", typeof(RectTransform), typeof(Tutorial)).GetComponent<Tutorial>();
			B.Fill(t);
			B.Ui("targetButton", t.target.transform, typeof(Image), typeof(Button));
			foreach (var (prompt, say) in new[] { (t.target, "Tap here!"), (t.release, "Tap to let go!"), (t.power, "Power: two fingers!") })
				B.Ui("text", prompt.transform, typeof(Text)).GetComponent<Text>().text = say;
			return t.gameObject;
		}

		static GameObject Particle<T>(string name) where T : Particle
		{
			var go = B.Root(name, typeof(T));
			B.Go("particles", go.transform, typeof(ParticleSystem));
			return go;
		}

		/// <summary>
		/// The root starts with no components, on the Player layer. The "sprite" child carries the
		/// animator and the event receiver. The player's spriteRenderer field is given that child's
		/// Transform.
		/// </summary>
		static GameObject Player(int id, Shoot shoot)
		{
			var go = B.Root("KingTongue" + id).Layer("Player");
			var sprite = B.Go("sprite", go.transform, typeof(SpriteRenderer), typeof(PlayerEventReceiver));
			B.Anim(sprite, PlayerAnim);
			var container = B.Go("container", go.transform);
			// Each effect child is named after its type, for example "Shockwave", and gets a
			// ParticleSystem beside its component.
			foreach (var t in new[] { typeof(Shockwave), typeof(Flipper), typeof(FlipperStart), typeof(FlipperWarn), typeof(Ninja) })
				B.Go(t.Name, container.transform, t).AddComponent<ParticleSystem>();
			B.Go("trail", go.transform, typeof(TrailRenderer)).GetComponent<TrailRenderer>().time = 0.3f;
			var rb = go.AddComponent<Rigidbody2D>();
			rb.mass = 1f;
			rb.drag = 0.1f;
			rb.angularDrag = 0.5f;
			// The hero's body starts kinematic, so physics does not move it until the scripts
			// change that.
			rb.isKinematic = true;
			var col = go.AddComponent<CircleCollider2D>();
			col.radius = 2.5f;
			col.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.3f, friction = 0.4f };
			var p = go.AddComponent<Player>();
			p.id = id;
			p.shootPrefab = shoot;
			p.spriteRenderer = sprite.transform;
			p.container = container.transform;
			return go;
		}

		/// <summary>
		/// Shots go on the Fire layer. Only solid shots get a bouncy material. The component is
		/// returned so the Mob calls can hand it to the mobs.
		/// </summary>
		static T Fire<T>(string name, float gravity, float startSpeed, float speed, bool trigger) where T : Fire
		{
			var go = B.Root(name, typeof(SpriteRenderer)).Layer("Fire");
			var rb = go.AddComponent<Rigidbody2D>();
			rb.gravityScale = gravity;
			rb.mass = 0.2f;
			var col = go.AddComponent<CircleCollider2D>();
			col.radius = 1.2f;
			col.isTrigger = trigger;
			if (!trigger) col.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.5f, friction = 0.5f };
			B.Anim(go, FireAnim);
			var f = go.AddComponent<T>();
			f.startSpeed = startSpeed;
			f.speed = speed;
			Register("Prefabs/Fire/" + name, go);
			return f;
		}

		/// <summary>
		/// The explosion child removes itself through DestroyOnComplete when its .5 second boom
		/// sends Destroy. The three chunks sit on the Pieces layer, which Scenes.Level sets to
		/// collide only with the map.
		/// </summary>
		static Pieces Pieces(string name)
		{
			var pieces = B.Root(name + "Pieces", typeof(Pieces)).GetComponent<Pieces>();
			var boom = B.Go("explosion", pieces.transform, typeof(SpriteRenderer), typeof(DestroyOnComplete));
			B.Anim(boom, "boom .5: Destroy@.5");
			pieces.explosion = boom.transform;
			// Subtracting 1 from i places the chunks at x = -1, 0 and 1.
			for (int i = 0; i < 3; i++)
			{
				var chunk = B.Go("piece" + i, pieces.transform, typeof(SpriteRenderer)).Layer("Pieces");
				chunk.transform.localPosition = new Vector3(i - 1, 0, 0);
				chunk.AddComponent<Rigidbody2D>().mass = 0.3f;
				chunk.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
			}
			Register("Prefabs/Pieces/" + name, pieces.gameObject);
			return pieces;
		}

		/// <summary>
		/// A mob flies if its class derives from FlyingMob or TargetingMob; flying turns gravity
		/// off. The collider starts disabled. The class name names the prefab path, the Pieces
		/// prefab and the Mobs key alike.
		/// </summary>
		static void Mob<T>(Fire fire, int bananas, string anim = MobAnim) where T : Mob
		{
			string name = typeof(T).Name;
			var go = B.Root(name, typeof(SpriteRenderer)).Layer("Mob");
			B.Go("preview", go.transform, typeof(LineRenderer)).GetComponent<LineRenderer>().positionCount = 2;
			bool flying = typeof(FlyingMob).IsAssignableFrom(typeof(T)) || typeof(TargetingMob).IsAssignableFrom(typeof(T));
			var rb = go.AddComponent<Rigidbody2D>();
			rb.mass = 1f;
			rb.gravityScale = flying ? 0f : 1f;
			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
			rb.isKinematic = true;
			var col = go.AddComponent<BoxCollider2D>();
			col.size = new Vector2(5f, 6f);
			col.enabled = false;
			B.Anim(go, anim);
			var m = go.AddComponent<T>();
			m.flying = flying;
			m.bananaCount = bananas;
			m.pieces = Pieces(name);
			var point = B.Go("firePoint", go.transform).transform;
			point.localPosition = new Vector3(4.5f, 1.5f, 0);
			// The first matching subclass receives the shot prefab and the fire point placed at
			// (4.5, 1.5). A mob that matches none of the three cases keeps its fire field
			// untouched.
			switch ((Mob)m)
			{
				case WalkingMob w: w.fire = fire; w.firePlaceHolder = point; break;
				case FlyingMob f: f.fire = fire; f.firePlaceHolder = point; break;
				case TargetingMob t: t.fire = fire; t.firePlaceHolder = point; break;
			}
			// Registering the same class twice would replace the earlier entry.
			Mobs[name] = m;
			Register("Prefabs/Mobs/" + name, go);
		}

		/// <summary>
		/// The HUD is one 1920 by 1080 UI root. Passing a null spec to B.Anim gives an animator
		/// with no table.
		/// </summary>
		static GameObject Hud()
		{
			var hud = B.Root("HUD", typeof(RectTransform));
			var rt = (RectTransform)hud.transform;
			rt.sizeDelta = new Vector2(1920, 1080);
			Transform h = hud.transform;

			var score = B.Ui("Score", h, typeof(Score)).GetComponent<Score>();
			B.Anim(score.gameObject, null);
			score.total = B.Ui("total", score.transform, typeof(Text), typeof(TextAlign)).GetComponent<Text>();
			B.Anim(score.total.gameObject, null);
			score.total.transform.localPosition = new Vector3(-800, 480, 0);
			var banana = B.Root("Banana", typeof(RectTransform), typeof(Image), typeof(Rigidbody2D), typeof(Banana));
			banana.GetComponent<Rigidbody2D>().gravityScale = 0f;
			// The banana becomes its own registered prefab, which the score spawns. Register
			// switches it on before it is assigned.
			score.bananaPrefab = Register("Prefabs/Banana", banana).GetComponent<Banana>();
			score.maxColor = new Color(1f, 0.9f, 0f);
			// Fill runs after total and bananaPrefab are set, so those two are kept. It must also
			// run before the next line, because comboMask only exists once Fill has created it.
			B.Fill(score);
			((RectTransform)score.comboMask.transform).sizeDelta = new Vector2(100, 60);

			B.Anim(B.Fill(B.Ui("Timer", h, typeof(Timer)).GetComponent<Timer>()).gameObject, null);
			B.Anim(B.Fill(B.Ui("PowerFeedback", h, typeof(PowerFeedback)).GetComponent<PowerFeedback>()).gameObject, null);

			// The pause menu slides in and out on the "Pause" trigger: its panel is on only while open
			var pause = B.Ui("Pause", h, typeof(Pause), typeof(Panel)).GetComponent<Pause>();
			// Both states send their event at time 0, so the menu appears or disappears as soon as
			// the Pause trigger switches state. Unscaled time keeps this working while the game is
			// paused.
			B.Anim(pause.gameObject, "closed: Hide@0; open: Show@0; !Pause>open<closed; !Pause>closed<open", true);
			var menu = B.Ui("menu", pause.transform);
			// Panel's Show and Hide events switch this menu object on and off.
			pause.GetComponent<Panel>().target = menu;
			pause.musicButton = Sound("musicButton", menu.transform, SoundButton.ButtonType.Music);
			pause.sfxButton = Sound("sfxButton", menu.transform, SoundButton.ButtonType.Sfx);
			pause.gameCenterButton = Social("gameCenterButton", menu.transform);
			pause.backButton = B.Ui("backButton", menu.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			pause.retryButton = B.Ui("retryButton", menu.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			pause.levelsButton = B.Ui("levelsButton", menu.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			pause.levelNameText = B.Ui("levelNameText", menu.transform, typeof(Text)).GetComponent<Text>();
			pause.levelNameText2 = B.Ui("levelNameText2", menu.transform, typeof(Text)).GetComponent<Text>();
			pause.objectives = B.Ui("objectives", menu.transform);
			// GetField with no binding flags finds only public fields, so each name must match a
			// public field of Pause exactly.
			foreach (var text in new[] { "scoreText", "timeText" })
				typeof(Pause).GetField(text).SetValue(pause, B.Ui(text, pause.objectives.transform, typeof(Text)).GetComponent<Text>());
			foreach (var medal in new[] { "scoreMedal", "timeMedal" })
				typeof(Pause).GetField(medal).SetValue(pause, B.Ui(medal, pause.objectives.transform, typeof(Image)).GetComponent<Image>());
			// This Fill runs after the explicit assignments and only fills the references still
			// null.
			B.Fill(pause);

			var victory = B.Ui("Victory", h, typeof(Victory)).GetComponent<Victory>();
			B.Anim(victory.gameObject, "show 1: Complete@1", true);
			foreach (var medal in new[] { "completedMedal", "scoreMedal", "timeMedal" })
				typeof(Victory).GetField(medal).SetValue(victory, B.Ui(medal, victory.transform, typeof(Image), typeof(Shadow)).GetComponent<Image>());
			var medalGo = B.Root("Medal", typeof(RectTransform), typeof(Image), typeof(Medal));
			// The medal is filled, registered as Prefabs/Medal and switched on before it becomes
			// victory.medalPrefab.
			victory.medalPrefab = Register("Prefabs/Medal", B.Fill(medalGo.GetComponent<Medal>()).gameObject).GetComponent<Medal>();
			victory.gameCenterButton = Social("gameCenterButton", victory.transform);
			B.Fill(victory);
			// topCrowns and bottomCrowns come from the Fill call just above, so these two lines
			// must follow it.
			B.Ui("image", victory.topCrowns.transform, typeof(Image));
			B.Ui("image", victory.bottomCrowns.transform, typeof(Image));

			B.Anim(B.Fill(B.Ui("NewReward", h, typeof(NewReward)).GetComponent<NewReward>()).gameObject, null);
			B.Anim(B.Ui("Retry", h, typeof(Retry)), "show 1.5: OnEnd@1.5", true);
			B.Anim(B.Fill(B.Ui("CurrentWave", h, typeof(CurrentWave)).GetComponent<CurrentWave>()).gameObject, "idle; display 1.5: Complete@1.5; !Display>display");
			var indicators = B.Ui("WaveIndicators", h);
			// Eight wave indicators, each with an animator that has no table.
			for (int i = 0; i < 8; i++)
				B.Anim(B.Ui("WaveIndicator" + i, indicators.transform, typeof(Image), typeof(WaveIndicator)), null);

			var mobsLeft = B.Ui("MobsLeft", h, typeof(MobsLeft)).GetComponent<MobsLeft>();
			// Each side gets a group holding its arrow. The MobsLeft field with that side's name
			// receives the arrow's Animator, which B.Anim returns. Setting the Tween bool plays a
			// .5 second tween with a sound and then goes back to idle.
			foreach (var side in new[] { "left", "right", "top", "bottom" })
			{
				var group = B.Ui(side + "Group", mobsLeft.transform);
				var arrow = B.Ui(side, group.transform, typeof(Image), typeof(MobsLeftArrow));
				typeof(MobsLeft).GetField(side).SetValue(mobsLeft, B.Anim(arrow, "idle; tween .5>idle: PlayArrowSound@0; +Tween>tween<idle"));
			}

			var start = B.Fill(B.Ui("StartAnimation", h, typeof(StartAnimation)).GetComponent<StartAnimation>());
			// The Start trigger runs a 2.5 second sequence: a shake at .5, the first wave at 1.8
			// and OnComplete at its end.
			B.Anim(start.gameObject, "idle; start 2.5: StartShake@.5 StartWave@1.8 OnComplete@2.5; !Start>start");
			B.Anim(B.Ui("BlackLines", h, typeof(Image), typeof(BlackLines)), null);
			var big = B.Fill(B.Ui("BigSpeedlines", h, typeof(BigSpeedlines)).GetComponent<BigSpeedlines>());
			B.Anim(big.gameObject, "show; transition; hide .3: OnComplete@.3; !transition>transition; !hide>hide", true);
			B.Ui("Speedlines", h, typeof(Image), typeof(Speedlines));
			B.Anim(B.Ui("ScreenFlash", h, typeof(Image), typeof(ScreenFlash)), "flash .15: End@.15", true);
			// The frame counter is built but switched off.
			B.Ui("HUDFPS", h, typeof(HUDFPS)).GetComponent<HUDFPS>().enabled = false;
			B.Ui("GameplayTweaker", h, typeof(GameplayTweaker));
			return hud;
		}

		/// <summary>
		/// This helper is shared by the HUD and Scenes.Home. The button type is set on the
		/// component that Fill returns. The Button is returned so callers can store it in their
		/// button fields.
		/// </summary>
		public static Button Sound(string name, Transform parent, SoundButton.ButtonType type)
		{
			var go = B.Ui(name, parent, typeof(Image), typeof(Button), typeof(SoundButton));
			B.Fill(go.GetComponent<SoundButton>()).type = type;
			return go.GetComponent<Button>();
		}

		public static Button Social(string name, Transform parent)
		{
			var go = B.Ui(name, parent, typeof(Image), typeof(Button), typeof(SocialButton));
			B.Fill(go.GetComponent<SocialButton>());
			return go.GetComponent<Button>();
		}
	}
}
