// The 2D physics as the game meets it, in the host's level 2 before its first wave comes out, with the few boxes,
// bananas, bumper and portals each test puts in: the tongue hooks a box, not a shot on its way, and wraps round a corner, the hero punches or
// smashes bananas, a punched banana breaks on a wall or breaks another, a fire blows up on a wall, a bumper throws
// the hero back, a portal sends it out of its twin and back, a shot kills the hero whose remains (now on the Pieces
// layer) go through bananas.
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestRun;
using Object = UnityEngine.Object;

public class PhysicsTests
{
	// Where the hero stood on the level's floor when it appeared; the tests place things from there.
	private static Vector2 stand;

	// Level 2 just started, with Bananazookas dropped on its floor at stand.x + xs; back once the hero is out of its
	// apparition and the bananas have landed. The first wave leaves the portals at 1.8 s: these tests are over by then,
	// as a hit on the wave's last banana would play the slow-motion last punch.
	private static Mob[] Level(params float[] xs)
	{
		Engine.Reset();
		Scenes.RegisterAll();
		SceneManager.LoadScene("level2");
		Engine.Step();
		Engine.Step(); // the level has reset what it holds
		stand = Player.instance.transform.position;
		Mob[] mobs = xs.Select(x => Object.Instantiate(Prefabs.Mobs["Bananazooka"], At(x, 1.5f), Quaternion.identity)).ToArray();
		Assert.True(RunUntil(() => !Player.instance.r2D.isKinematic && mobs.All(m => m.apparitionCompleted), 1f));
		Assert.True(RunUntil(() => mobs.All(m => m.transform.position.y < stand.y + 1.2f && Mathf.Abs(m.r2D.velocity.y) < 0.1f), 0.5f), "bananas on the floor");
		return mobs;
	}

	private static Vector3 At(float x, float y) { return new Vector3(stand.x + x, stand.y + y, 0f); }

	private static GameObject Box(float x, float y, float w, float h, params Type[] more)
	{
		var go = new GameObject("box", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Map") };
		go.transform.position = At(x, y);
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		foreach (Type t in more) go.AddComponent(t);
		return go;
	}

	private static Player Launch(float x, float y, Vector2 velocity)
	{
		Player hero = Player.instance;
		hero.transform.position = At(x, y);
		hero.r2D.velocity = velocity;
		return hero;
	}

	private static bool Near(Vector2 a, float x, float y) { return Vector2.Distance(a, At(x, y)) < 0.01f; }

	[Fact]
	public void TheTongueHooksTheMapBoxItIsShotAt()
	{
		Level();
		GameObject box = Box(0f, 50f, 20f, 4f);
		Player.instance.StartHook(At(0f, 50f));
		Assert.True(RunUntil(() => Shoot.instance.IsConnectedTo(box.transform), 0.5f));
		Assert.True(Near(Shoot.instance.transform.position, 0f, 48f), "hooked at " + Shoot.instance.transform.position);
		Assert.True(RunUntil(() => Player.instance.r2D.velocity.y > 20f, 0.3f), "the rope pulls the hero up");
	}

	[Fact]
	public void TheTongueGoesPastAShot()
	{
		Level();
		GameObject box = Box(0f, 50f, 20f, 4f);
		Object.Instantiate(Resources.Load<Mine>("Prefabs/Fire/Mine"), At(0f, 30f), Quaternion.identity);
		Player.instance.StartHook(At(0f, 50f));
		Assert.True(RunUntil(() => Shoot.instance.IsConnectedTo(box.transform), 0.5f));
	}

	[Fact]
	public void TheRopeWrapsRoundABoxCornerAndUnwraps()
	{
		Level();
		GameObject hook = Box(0f, 100f, 40f, 4f);
		Player.instance.StartHook(At(0f, 100f));
		Assert.True(RunUntil(() => Launch(0f, 10f, Vector2.zero) && Shoot.instance.IsConnectedTo(hook.transform), 1f));
		Box(20f, 70f, 10f, 10f);
		// The hero swings right under the box: the line from the hook (0, 98) first meets its lower left corner (15, 65).
		for (float x = 0f; x <= 44f; x += 2f) { Launch(x, 10f, Vector2.zero); Engine.Step(); }
		Assert.True(Near(Shoot.instance.LastPoint(), 15f, 65f), "rope bends at " + Shoot.instance.LastPoint());
		Assert.True(Near(Shoot.instance.FirstPoint(), 15f, 65f), "at one corner only: " + Shoot.instance.FirstPoint());
		for (float x = 44f; x >= 0f; x -= 2f) { Launch(x, 10f, Vector2.zero); Engine.Step(); }
		Assert.True(Near(Shoot.instance.LastPoint(), 0f, 98f), "rope straight again: " + Shoot.instance.LastPoint());
	}

	[Fact]
	public void TheHeroPunchesABananaThatFliesOffAndBreaksOnAWall()
	{
		Mob banana = Level(20f)[0];
		Box(60f, 17.5f, 4f, 40f);
		Launch(0f, 2.5f, new Vector2(40f, 0f));
		Assert.True(RunUntil(() => banana.gameObject.layer == LayerMask.NameToLayer("Projectile"), 0.5f), "punched into a projectile");
		Assert.True(banana.r2D.velocity.x > banana.breakSpeed);
		float x = 0f;
		Assert.True(RunUntil(() => { if (banana) x = banana.transform.position.x - stand.x; return !banana; }, 1f), "broken on the wall");
		Assert.InRange(x, 45f, 58f);
		Assert.NotNull(Object.FindObjectOfType<Pieces>());
	}

	[Fact]
	public void TheHeroSmashesABananaThatItHitsHarderThanItsBreakSpeed()
	{
		Mob banana = Level(20f)[0];
		Launch(0f, 2.5f, new Vector2(100f, 0f));
		Assert.True(RunUntil(() => !banana, 0.4f), "smashed");
		Assert.NotNull(Object.FindObjectOfType<Pieces>());
	}

	[Fact]
	public void APunchedBananaBreaksTheBananaItFliesInto()
	{
		Mob[] bananas = Level(20f, 45f);
		Box(75f, 17.5f, 4f, 40f);
		Launch(0f, 2.5f, new Vector2(40f, 0f));
		Assert.True(RunUntil(() => !bananas[1], 1f), "the second banana breaks");
		Assert.True(bananas[0], "the projectile breaks the other and flies on");
		Assert.True(RunUntil(() => !bananas[0], 1f), "and breaks on the wall");
	}

	[Fact]
	public void AFireBlowsUpOnAWall()
	{
		Level();
		Box(60f, 17.5f, 4f, 40f);
		var fire = Object.Instantiate(Resources.Load<ParableFire>("Prefabs/Fire/ParableFire"), At(30f, 30f), Quaternion.identity);
		float x = 0f;
		Assert.True(RunUntil(() => { if (fire) x = Mathf.Max(x, fire.transform.position.x - stand.x); return !fire; }, 1.2f), "exploded and gone");
		Assert.InRange(x, 50f, 60f);
	}

	[Fact]
	public void ABumperThrowsTheHeroBack()
	{
		Level();
		Box(60f, 30f, 10f, 10f, typeof(Animator), typeof(Bumper)).GetComponent<Bumper>().intensity = 80f;
		Player hero = Launch(35f, 30f, new Vector2(60f, 0f));
		Assert.True(RunUntil(() => hero.r2D.velocity.x < 0f, 0.6f), "thrown back");
		Assert.True(hero.r2D.velocity.magnitude > 90f, "at the bumper's speed, not a bounce: " + hero.r2D.velocity);
	}

	[Fact]
	public void APortalSendsTheHeroOutOfItsTwin()
	{
		Level();
		Portal Make(float x, float angle)
		{
			GameObject go = Box(x, 40f, 6f, 14f, typeof(Portal));
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			return go.GetComponent<Portal>();
		}
		Portal a = Make(-60f, 0f), b = Make(60f, 180f);
		a.target = b;
		b.target = a;
		Player hero = Launch(-45f, 40f, new Vector2(-60f, 0f));
		Assert.True(RunUntil(() => hero.transform.position.x > stand.x, 0.5f), "teleported");
		Assert.True(Vector2.Distance(hero.transform.position, At(60f, 40f)) < 0.5f, "at the twin: " + hero.transform.position);
		Assert.True(hero.r2D.velocity.x < -55f && Mathf.Abs(hero.r2D.velocity.y) < 5f, "leaving it the twin's way: " + hero.r2D.velocity);
		Engine.Run(2f);
		Assert.InRange(hero.transform.position.x - stand.x, -50f, 57f);
		// Out of the twin, the hero may go into it again, and comes out of the first one the first one's way.
		Launch(45f, 40f, new Vector2(60f, 0f));
		Assert.True(RunUntil(() => hero.transform.position.x < stand.x, 0.5f), "teleported back");
		Assert.True(Vector2.Distance(hero.transform.position, At(-60f, 40f)) < 0.5f, "at the first portal: " + hero.transform.position);
		Assert.True(hero.r2D.velocity.x > 55f, "leaving it its way: " + hero.r2D.velocity);
	}

	[Fact]
	public void AShotKillsTheHeroWhoseRemainsGoThroughBananas()
	{
		Mob banana = Level(20f)[0];
		Object.Instantiate(Resources.Load<ParableFire>("Prefabs/Fire/ParableFire"), At(-20f, 1.5f), Quaternion.identity);
		Player hero = Player.instance;
		Assert.True(RunUntil(hero.IsDead, 0.6f), "killed by the shot");
		// The dead hero is on the Pieces layer, which the level keeps off bananas: the frozen moment over, it flies through.
		Launch(0f, 2.5f, new Vector2(100f, 0f));
		Assert.True(RunUntil(() => hero.transform.position.x > stand.x + 30f, 1.5f), "flies on");
		Assert.True(banana, "the banana is untouched");
	}
}
