using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestRun;

// Haapi through KPI as the game calls it, against the analytics server stand-in.
public class HaapiTests : IDisposable
{
	readonly AnalyticsServer server = new AnalyticsServer();
	readonly CultureInfo culture = CultureInfo.CurrentCulture;
	// This device's remote settings, and the game id that its cloud save carries (Google Play's description)
	readonly string remote = Path.Combine(NewDevice(), "remote.json"), cloudId = Path.Combine(Environment.GetEnvironmentVariable("KT_CLOUD_DIR"), "googleplay-save.description");

	public HaapiTests()
	{
		server.Start();
		Restart();
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("KT_REMOTE_SETTINGS", null);
		CultureInfo.CurrentCulture = culture;
	}

	// As at the game's start (KingTongueMain): a new Save from the PlayerPrefs file and the cloud, Haapi while
	// no remote setting is read yet, then the settings that point at the server
	void Restart()
	{
		Engine.Reset();
		DropSave();
		typeof(Settings).GetProperty("HaapiUrl").SetValue(null, null);
		File.WriteAllText(remote, "{\"HaapiUrl\":\"" + server.Url + "\"}");
		Environment.SetEnvironmentVariable("KT_REMOTE_SETTINGS", remote);
		Save.Init();
		Haapi.Init();
		Settings.Init();
	}

	// Frames on simulated time, while the requests travel on real time
	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step();
			Thread.Sleep(10);
		}
	}

	// Until the server got them, then a few frames for the answers to reach the game
	static void Until(Func<bool> done)
	{
		RunUntil(done, 5, () => Thread.Sleep(10));
		Frames(10);
	}

	int[] Codes() => server.Events.Select(e => (int)e["code"]).ToArray();

	[Fact]
	public void EventsReachTheServerInOrderOnlyWhenUnpaused()
	{
		var date = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Local);
		CultureInfo.CurrentCulture = new CultureInfo("fi-FI"); // a device that writes 05.06.07 and a minus sign of its own
		KPI.ClickLevelMenu();
		KPI.AchievementUnlock(Achievments.homeScreen, date);
		Until(() => server.Events.Count == 2);
		Assert.Equal(new[] { 306, 319 }, Codes());
		Assert.Equal(8, (int)server.Events[1]["data"]["achievement_id"]);
		Assert.StartsWith("2026-03-04T05:06:07", (string)server.Events[1]["date"]);

		Haapi.Pause();
		KPI.LevelStart(2, 1);
		KPI.BananaKill(1, 3, 0, 2);
		KPI.WaveWin(2, 1, 1);
		KPI.LevelFail(2, 1, 2, 3, -12, 5, 2);
		Frames(60);
		Assert.Equal(2, server.Events.Count);

		Haapi.Unpause();
		Until(() => server.Events.Count == 6);
		Assert.Equal(new[] { 306, 319, 307, 316, 309, 310 }, Codes());
		Assert.Equal(2, (int)server.Events[2]["data"]["level_id"]);
		Assert.Equal(1, (int)server.Events[2]["data"]["character_id"]);
		Assert.Equal(3, (int)server.Events[3]["data"]["banana_type_id"]);
		Assert.Equal(1, (int)server.Events[4]["data"]["wave_id"]);
		Assert.Equal(-12, (int)server.Events[5]["data"]["death_location_x"]);
		Assert.All(server.Events, e => Assert.Equal(Save.instance.GetGameUid(), (string)e["game_uid"]));
	}

	[Fact]
	public void ANewGameGetsAGhostIdOnce()
	{
		Assert.False(Save.instance.HasGameUid());
		KPI.ClickStart();
		Until(() => server.Events.Count == 1);
		Assert.Single(server.Ghosts);
		Assert.Equal(server.Ghosts[0], Save.instance.GetGameUid());

		Restart();
		KPI.ClickLevelMenu();
		Until(() => server.Events.Count == 2);
		Assert.Single(server.Ghosts);
		Assert.Equal(new[] { 308, 306 }, Codes());
		Assert.Equal(server.Ghosts[0], (string)server.Events[1]["game_uid"]);

		Haapi.DeleteGhost(server.Ghosts[0]);
		Until(() => server.Deleted.Count == 1);
		Assert.Equal(server.Ghosts, server.Deleted);
	}

	[Fact]
	public void AnUnsentQueueSurvivesLazySerializeAndARestart()
	{
		Haapi.Pause();
		KPI.LevelStart(3, 0);
		KPI.LevelWin(3, 0, 1200, 45, true, false, 7);
		Haapi.LazySerialize();
		Restart();
		KPI.ClickStart();
		Until(() => server.Events.Count == 3);
		Assert.Equal(new[] { 307, 311, 308 }, Codes());
		Assert.True((bool)server.Events[1]["data"]["time_medal_obtained"]);
		Assert.Equal(1200, (int)server.Events[1]["data"]["score"]);

		// Once sent, a serialized queue is not sent again
		Haapi.LazySerialize();
		Restart();
		KPI.ClickStart();
		Until(() => server.Events.Count == 4);
		Assert.Equal(new[] { 307, 311, 308, 308 }, Codes());
	}

	[Fact]
	public void EventsAreKeptWhileTheServerIsDown()
	{
		server.Stop();
		KPI.CharacterUnlock(2);
		Frames(100);
		KPI.AttitudeUnlock(1);
		Frames(100);
		Assert.False(Save.instance.HasGameUid());

		server.Start(server.Port);
		Haapi.Unpause();
		Until(() => server.Events.Count == 2);
		Assert.Equal(new[] { 318, 317 }, Codes());
		Assert.Equal(2, (int)server.Events[0]["data"]["character_id"]);
		Assert.Single(server.Ghosts);

		server.Stop();
		KPI.PowerFull(1, 4);
		Frames(100);
		server.Start(server.Port);
		KPI.PowerUsage(1, 4);
		Until(() => server.Events.Count == 4);
		Assert.Equal(new[] { 318, 317, 313, 314 }, Codes());
	}

	// A first start on a device whose cloud save carries another device's id takes that id and deletes its ghost
	[Fact]
	public void AFirstStartTakesTheCloudsIdAndLeavesNoGhost()
	{
		File.WriteAllText(cloudId, "cloud-uid");
		Frames(10); // the cloud answers before the ghost is asked for
		KPI.ClickStart();
		Until(() => server.Deleted.Count == 1 && server.Events.Count == 1);
		Assert.Equal("cloud-uid", Save.instance.GetGameUid());
		Assert.Equal(server.Ghosts, server.Deleted);
		Assert.Equal("cloud-uid", (string)server.Events[0]["game_uid"]);
	}

	// Another device deleted this game's id: the refused events go again with a new ghost, which the cloud save then carries
	[Fact]
	public void ARefusedIdGivesWayToANewGhost()
	{
		KPI.ClickStart();
		Until(() => server.Events.Count == 1);
		Assert.Equal(server.Ghosts[0], File.ReadAllText(cloudId));
		Restart();
		Frames(10);
		Haapi.DeleteGhost(server.Ghosts[0]);
		Until(() => server.Deleted.Count == 1);
		KPI.ClickLevelMenu();
		Until(() => server.Events.Count == 2);
		Assert.Equal(2, server.Ghosts.Count);
		Assert.Equal(server.Ghosts[1], Save.instance.GetGameUid());
		Assert.Equal(server.Ghosts[1], (string)server.Events[1]["game_uid"]);
		Assert.Equal(server.Ghosts[1], File.ReadAllText(cloudId));
	}
}
