/*
 * Each test drives Save through the calls the game makes, then checks the result twice: through
 * Save's getters, and through the JSON it keeps in PlayerPrefs under "save". The submit queues and
 * the achievement queue are read only after Save.LazySerialize has written them to their own
 * PlayerPrefs keys. What the signed-in services received is read from the googleplay- files in the
 * device's cloud folder, after Engine.Run has stepped enough frames for sign-in and submission.
 * Restart stands for quitting and relaunching, so a test can check what outlives it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static TestRun;

// Save's rules, driven through Save as the game calls it. Each test is one fresh install (own PlayerPrefs
// file and cloud folder, Android), frames are stepped only where the signed-in services must answer.
public class SaveTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so the device folder exists before
	/// Restart first calls Save.Init, and CloudFile builds every cloud path from it.
	/// </summary>
	private readonly string dir = NewDevice();

	public SaveTests()
	{
		// Set before Restart so the first Init already runs as Android, which is why boards and
		// achievements are read below from the googleplay- files by their LEADERBOARD_ID_ and
		// androidId names.
		Environment.SetEnvironmentVariable("KT_PLATFORM", "Android");
		Restart();
	}

	public void Dispose()
	{
		Engine.Reset();
		// The engine is reset before the save is dropped, so the next test starts with nothing of
		// this one's state.
		DropSave();
	}

	// A new run of the game: memory is gone (Save's instance, PlayerPrefs not yet written), files stay; KingTongueMain calls Save.Init().
	private static Save Restart()
	{
		Engine.Reset();
		// Anything Save has not yet written to PlayerPrefs is dropped here, which is why tests
		// that restart call Save.LazySerialize or PlayerPrefs.Save first.
		DropSave();
		Save.Init();
		return Save.instance;
	}

	/// <summary>
	/// Read through Save.instance on every use, so after a Restart the helpers and the tests reach
	/// whatever instance the new Init left.
	/// </summary>
	private static Save save => Save.instance;

	/// <summary>
	/// With the defaults a level earns all three of its medals, one for completing it and one per
	/// flag: SaveResult(3, ..., true, false) alone counts 2.
	/// </summary>
	private static void Play(int level, bool scoreMedal = true, bool timeMedal = true, int score = 1000, int time = 60) =>
		save.SaveResult(level, score, time, scoreMedal, timeMedal);

	/// <summary>
	/// Only the progress record; the submit queues and the achievement queue live under other keys.
	/// </summary>
	private static JObject Stored() => JObject.Parse(PlayerPrefs.GetString("save"));

	/// <summary>
	/// Sorted so the check does not depend on the order Save stores players in.
	/// </summary>
	private static int[] AvailablePlayers() => Stored()["availablePlayers"].Values<int>().OrderBy(p => p).ToArray();

	private static int[] Queue(string key)
	{
		// LazySerialize first, so entries held only in memory reach PlayerPrefs; an absent key
		// reads as an empty queue, so a queue never written and one emptied by submission look the
		// same.
		Save.LazySerialize();
		return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<int[]>(PlayerPrefs.GetString(key)) : new int[0];
	}

	/// <summary>
	/// Level ids wait here until their record reaches the board; the endless mode uses id 0, and
	/// its time board holds the highest wave.
	/// </summary>
	private static int[] ScoreQueue() => Queue("levels.submit.score");
	private static int[] TimeQueue() => Queue("levels.submit.time");

	private static string[] QueuedAchievements()
	{
		Save.LazySerialize();
		if (!PlayerPrefs.HasKey("achievments.submit"))
			return new string[0];
		// Each stored entry carries a numeric "id"; mapping it through Achievments.GetById lets
		// the tests compare names, in the order they were queued.
		return JArray.Parse(PlayerPrefs.GetString("achievments.submit")).Select(a => Achievments.GetById((int)a["id"]).name).ToArray();
	}

	private string CloudFile(string name) => Path.Combine(dir, "cloud", name);

	private long? Board(string board)
	{
		string file = CloudFile("googleplay-records.json");
		if (!File.Exists(file))
			return null;
		// Only the first property's value of a board is read; a missing file, board or entry gives
		// null rather than throwing, so "never submitted" differs from any score.
		JToken entry = JObject.Parse(File.ReadAllText(file))["boards"]?[board]?.First;
		return entry == null ? null : (long?)(long)((JProperty)entry).Value;
	}

	private bool Achieved(string socialId)
	{
		string file = CloudFile("googleplay-records.json");
		// An achievement counts as reached at a value of 100 or more under "achievements"; a
		// missing id gives a null double, and a comparison with null is false.
		return File.Exists(file) && (double?)JObject.Parse(File.ReadAllText(file))["achievements"]?[socialId] >= 100;
	}

	/// <summary>
	/// Same shape as the record Save writes, so it can be put in PlayerPrefs or in the cloud save
	/// file as another run or device would leave it; infiniteLevelPlayed follows from a score above
	/// zero.
	/// </summary>
	private static JObject SaveData(IEnumerable<object> levels, int[] players, bool infiniteAvailable = false, int infiniteScore = 0, int infiniteWave = 0) => JObject.FromObject(new
	{
		availablePlayers = players,
		levels = levels,
		isInfiniteLevelAvailable = infiniteAvailable,
		infiniteLevelPlayed = infiniteScore > 0,
		infiniteLevelHighScore = infiniteScore,
		infiniteLevelHighestWave = infiniteWave
	});

	/// <summary>
	/// The defaults give a completed level with both medals, three medals in all.
	/// </summary>
	private static object Level(int id, int score = 1000, int time = 60, bool scoreMedal = true, bool timeMedal = true) =>
		new { id, hasScoreMedal = scoreMedal, hasTimeMedal = timeMedal, highScore = score, bestTime = time };

	[Fact]
	public void LevelResult_FirstCompletionStoresRecordsAndMedals()
	{
		// A fresh install points at level 1; after only level 3 the next level is 2, the lowest
		// one not completed rather than one past the highest.
		Assert.Equal(1, save.GetNextLevel());
		save.SaveResult(3, 1200, 45, true, false);

		LevelData level = save.GetLevel(3);
		Assert.Equal((1200, 45, true, false), (level.highScore, level.bestTime, level.hasScoreMedal, level.hasTimeMedal));
		Assert.True(save.HasCompletedLevel(3));
		Assert.False(save.HasCompletedLevel(4));
		// Completion plus the score medal: 2.
		Assert.Equal(2, save.GetMedalCount());
		Assert.Equal(2, save.GetNextLevel());
		Assert.Equal(1200, (int)Stored()["levels"].Single()["highScore"]);
	}

	[Fact]
	public void LevelResult_ReplayKeepsBestRecordsAndEveryMedalEarned()
	{
		save.SaveResult(3, 1200, 45, true, false);
		save.SaveResult(3, 900, 60, false, true);
		LevelData level = save.GetLevel(3);
		// Records merge per field: the higher score, the lower time, and a medal once earned
		// stays, so the second play adds only the time medal (2 to 3).
		Assert.Equal((1200, 45, true, true), (level.highScore, level.bestTime, level.hasScoreMedal, level.hasTimeMedal));
		Assert.Equal(3, save.GetMedalCount());

		save.SaveResult(3, 1500, 30, false, false);
		level = save.GetLevel(3);
		Assert.Equal((1500, 30, true, true), (level.highScore, level.bestTime, level.hasScoreMedal, level.hasTimeMedal));
		// Medals already held count once, so beating both records adds none.
		Assert.Equal(3, save.GetMedalCount());
		Assert.Equal(2, save.GetNextLevel());
		Assert.Equal(30, (int)Stored()["levels"].Single()["bestTime"]);
	}

	[Fact]
	public void Medals_SetTheNextRewardAndTheExtraIllustrations()
	{
		// Rewards come every 10 medals: three full levels (9) plus level 4 completed without
		// medals (1) reach 10 and move the next reward to 20.
		Assert.Equal(10, save.GetNextRewardMedalCount());
		for (int i = 1; i <= 3; i++)
			Play(i);
		Play(4, false, false);
		Assert.Equal(10, save.GetMedalCount());
		Assert.Equal(20, save.GetNextRewardMedalCount());
		// Each 10-medal step unlocks one extra illustration, cycling Punch, Kick, Keke for one
		// index before moving on: 10 is (0, Punch), 30 is (0, Keke), 40 is (1, Punch).
		Assert.True(save.HasExtraIllustration(0, LastType.Punch));
		Assert.False(save.HasExtraIllustration(0, LastType.Kick));

		for (int i = 5; i <= 14; i++)
			Play(i);
		Assert.Equal(40, save.GetMedalCount());
		Assert.True(save.HasExtraIllustration(0, LastType.Keke));
		Assert.True(save.HasExtraIllustration(1, LastType.Punch));
		Assert.False(save.HasExtraIllustration(1, LastType.Kick));

		Play(4);
		for (int i = 15; i <= Save.TOTAL_LEVEL; i++)
			Play(i);
		// At 120 medals the next-reward count stays at the total, and with every level done
		// GetNextLevel returns 0.
		Assert.Equal(Save.TOTAL_MEDAL, save.GetMedalCount());
		Assert.Equal(Save.TOTAL_MEDAL, save.GetNextRewardMedalCount());
		Assert.True(save.HasExtraIllustration(3, LastType.Keke));
		Assert.Equal(0, save.GetNextLevel());
	}

	[Theory]
	[InlineData(1, "Illustrations/ht_lastKeke1")]
	[InlineData(2, "Illustrations/pt_lastKeke1")]
	[InlineData(3, "Illustrations/qt_lastKeke1")]
	[InlineData(4, "Illustrations/all_lastKeke1")]
	public void RewardIllustration_NewPlayerPerWorld(int world, string path) => Assert.Equal(path, Save.GetNewPlayerIllustrationPath(world));

	/// <summary>
	/// Same steps as the extra illustrations: the prefix changes every 30 medals and the last type
	/// cycles every 10, so 80, the second step of 70–90, ends in Kick.
	/// </summary>
	[Theory]
	[InlineData(10, "Illustrations/kt_lastPunch2")]
	[InlineData(40, "Illustrations/ht_lastPunch2")]
	[InlineData(80, "Illustrations/pt_lastKick2")]
	[InlineData(120, "Illustrations/qt_lastKeke2")]
	public void RewardIllustration_ExtraPerMedalCount(int medals, string path) => Assert.Equal(path, Save.GetExtraIllustrationPath(medals));

	[Fact]
	public void SubmitQueues_HoldImprovedRecordsOnceUntilTheLeaderboardTakesThem()
	{
		// A better score in a worse time after the first result: the level is still queued once in
		// each queue.
		save.SaveResult(3, 1200, 45, false, false);
		save.SaveResult(3, 1300, 50, true, false);
		Assert.Equal(new[] { 3 }, ScoreQueue());
		Assert.Equal(new[] { 3 }, TimeQueue());

		Engine.Run(1f); // signs in, then submits
		Assert.Empty(ScoreQueue());
		Assert.Empty(TimeQueue());
		// The boards get the best score and the best time of all results, not the last result's.
		Assert.Equal(1300, Board("LEADERBOARD_ID_SCORE_3"));
		Assert.Equal(45, Board("LEADERBOARD_ID_TIME_3"));

		save.SaveResult(3, 1100, 40, false, true);
		// 1100 does not beat 1300, so the score queue stays empty, while 40 s beats 45 and goes to
		// the time board.
		Assert.Empty(ScoreQueue());
		Engine.Run(1f);
		Assert.Equal(1300, Board("LEADERBOARD_ID_SCORE_3"));
		Assert.Equal(40, Board("LEADERBOARD_ID_TIME_3"));
	}

	[Fact]
	public void InfiniteResult_KeepsBestScoreAndWaveAndQueuesThem()
	{
		Assert.False(save.HasPlayedInfiniteLevel());
		save.SaveInfiniteResult(20000, 7);
		Assert.True(save.HasPlayedInfiniteLevel());
		// The endless mode is queued as level 0 in both queues, and its time board takes the wave.
		Assert.Equal(new[] { 0 }, ScoreQueue());
		Assert.Equal(new[] { 0 }, TimeQueue());
		Engine.Run(1f);
		Assert.Equal(20000, Board("LEADERBOARD_ID_SCORE_0"));
		Assert.Equal(7, Board("LEADERBOARD_ID_TIME_0"));

		save.SaveInfiniteResult(15000, 9);
		Assert.Equal((20000, 9), (save.GetInfiniteHighscore(), save.GetInfiniteHighestWave()));
		Assert.Empty(ScoreQueue());
		// 15000 is below 20000 but wave 9 beats 7, so only the time queue gets an entry.
		Assert.Equal(new[] { 0 }, TimeQueue());
		Engine.Run(1f);
		Assert.Equal(9, Board("LEADERBOARD_ID_TIME_0"));
		save.SaveInfiniteResult(10000, 3);
		Assert.Equal((20000, 9), (save.GetInfiniteHighscore(), save.GetInfiniteHighestWave()));
		Assert.Empty(TimeQueue());
		// Neither 20000 nor wave 9 earned an endless achievement; 50000 and wave 10 then queue
		// both at once.
		Assert.Empty(QueuedAchievements());

		save.SaveInfiniteResult(50000, 10);
		Assert.Equal(new[] { "endlessScore1", "endlessWave1" }, QueuedAchievements());
		Assert.Equal((50000, 10), ((int)Stored()["infiniteLevelHighScore"], (int)Stored()["infiniteLevelHighestWave"]));
	}

	[Fact]
	public void Unlocks_EndOfAWorldGivesItsPlayerAndTheLastLevelTheEndlessMode()
	{
		Assert.Equal(new[] { 0 }, AvailablePlayers());
		// World 2's last level, completed without medals and without world 1 done, is enough to
		// unlock player 2 and queue completeWorld2; replaying it grants nothing new.
		Play(5);
		Play(20, false, false);
		Assert.Equal(new[] { 0, 2 }, AvailablePlayers());
		Assert.Equal(new[] { "completeWorld2" }, QueuedAchievements());

		Play(20);
		Assert.Equal(new[] { 0, 2 }, AvailablePlayers());

		Assert.False((bool)Stored()["isInfiniteLevelAvailable"]);
		// The last level unlocks the endless mode but no player.
		Play(40);
		Assert.Equal(new[] { 0, 2 }, AvailablePlayers());
		Assert.True((bool)Stored()["isInfiniteLevelAvailable"]);
		Assert.Equal(new[] { "completeWorld2", "completeWorld4" }, QueuedAchievements());
	}

	[Fact]
	public void Unlocks_FullMedalsOfAWorldAndOf90And120Medals()
	{
		for (int i = 1; i <= 9; i++)
			Play(i);
		// Level 10 with only the score medal completes world 1; completeMedalsWorld1 waits for its
		// time medal too.
		Play(10, true, false);
		Assert.Equal(new[] { "completeWorld1" }, QueuedAchievements());
		Play(10);
		Assert.Equal(new[] { "completeWorld1", "completeMedalsWorld1" }, QueuedAchievements());

		for (int i = 11; i <= 29; i++)
			Play(i);
		Play(30, true, false);
		// Levels 1–29 with every medal give 87, level 30 with two gives 89.
		Assert.Equal(89, save.GetMedalCount());
		Assert.DoesNotContain("completeMedals90", QueuedAchievements());
		// The threshold is checked on the new total, so a jump past 90 still queues
		// completeMedals90.
		Play(31); // 89 to 92 medals at once
		Assert.Contains("completeMedals90", QueuedAchievements());
		Play(30);
		for (int i = 32; i <= 40; i++)
			Play(i);
		// The queue keeps the order things were earned in, completeMedals90 falling between world
		// 3's completion and its full medals.
		Assert.Equal(new[] { "completeWorld1", "completeMedalsWorld1", "completeWorld2", "completeMedalsWorld2", "completeWorld3",
			"completeMedals90", "completeMedalsWorld3", "completeWorld4", "completeMedalsWorld4", "completeMedals120" }, QueuedAchievements());
	}

	[Fact]
	public void Load_QueuesTheAchievementsTheStoredProgressEarnedUntilReported()
	{
		// Saved to PlayerPrefs at once, so the progress outlives Restart's drop of unwritten
		// prefs.
		PlayerPrefs.SetString("save", SaveData(Enumerable.Range(1, 40).Select(i => Level(i)), new[] { 0, 1, 2, 3 }, true).ToString());
		PlayerPrefs.Save();
		Restart();

		string[] earned = { "completeMedals90", "completeMedals120", "completeWorld1", "completeMedalsWorld1", "completeWorld2", "completeMedalsWorld2",
			"completeWorld3", "completeMedalsWorld3", "completeWorld4", "completeMedalsWorld4" };
		// Init queues every achievement the loaded progress earns, medal totals before the
		// per-world ones.
		Assert.Equal(earned, QueuedAchievements());
		Engine.Run(2f);
		Assert.Empty(QueuedAchievements());
		// Once reported they leave the queue, and each is recorded at 100 under its Android id.
		Assert.All(earned, name => Assert.True(Achieved(Achievments.GetByName(name).androidId)));
	}

	[Fact]
	public void Cloud_SaveIsMergedBothWays()
	{
		save.SetGameUid("local-uid");
		// Local and cloud differ per level and in the endless records; Engine.Run below signs in
		// and syncs them.
		save.SaveResult(3, 1200, 45, true, false);
		save.SaveResult(4, 800, 70, false, false);
		save.SaveInfiniteResult(30000, 12);
		File.WriteAllText(CloudFile("googleplay-save.bin"), SaveData(new[]
		{
			Level(3, 1000, 40, false, true),
			Level(4, 900, 80, false, false),
			Level(7, 500, 90, true, false)
		}, new[] { 0 }, false, 40000, 8).ToString());

		Engine.Run(1f);
		LevelData l3 = save.GetLevel(3), l4 = save.GetLevel(4), l7 = save.GetLevel(7);
		// The merge keeps the higher score (1200 local) and the lower time (40 cloud) and ORs the
		// medals; level 4 takes 900 from the cloud and 70 from local, and level 7, only in the
		// cloud, is added.
		Assert.Equal((1200, 40, true, true), (l3.highScore, l3.bestTime, l3.hasScoreMedal, l3.hasTimeMedal));
		Assert.Equal((900, 70), (l4.highScore, l4.bestTime));
		Assert.Equal((500, 90, true), (l7.highScore, l7.bestTime, l7.hasScoreMedal));
		Assert.Equal((40000, 12), (save.GetInfiniteHighscore(), save.GetInfiniteHighestWave()));
		// 3 + 1 + 2: level 3 with both medals, level 4 completed only, level 7 with the score
		// medal.
		Assert.Equal(6, save.GetMedalCount());

		JObject local = Stored();
		Assert.Equal(new[] { 3, 4, 7 }, local["levels"].Select(l => (int)l["id"]).OrderBy(i => i));
		JObject cloud = JObject.Parse(File.ReadAllText(CloudFile("googleplay-save.bin")));
		// The merged save is written back whole, and the description file carries the game uid.
		Assert.True(JToken.DeepEquals(local, cloud), "the merged save goes back to the cloud");
		Assert.Equal("local-uid", File.ReadAllText(CloudFile("googleplay-save.description")));
	}

	[Fact]
	public void Cloud_EmptyTakesTheLocalSaveAndAnotherDevicesProgressIsAdded()
	{
		for (int i = 1; i <= 5; i++)
			Play(i);
		Engine.Run(1f);
		// An empty cloud receives the local save as it is.
		Assert.Equal(5, JObject.Parse(File.ReadAllText(CloudFile("googleplay-save.bin")))["levels"].Count());

		// Another device's progress: ten levels at score 1 and 999 s, no medals.
		File.WriteAllText(CloudFile("googleplay-save.bin"), SaveData(Enumerable.Range(1, 10).Select(i => Level(i, 1, 999, false, false)), new[] { 0, 1 }).ToString());
		Restart();
		// Locally only levels 1–5 are done, so world 1 is not complete before the sync.
		Assert.False(Achieved(Achievments.completeWorld1.androidId));
		Engine.Run(1f);
		// Ten completions from the merge plus two medals on each of levels 1–5 make 20; level 5
		// keeps the local 1000, and world 1 is now complete, so the next level is 11.
		Assert.Equal(20, save.GetMedalCount());
		Assert.Equal(1000, save.GetLevel(5).highScore);
		Assert.Equal(new[] { 0, 1 }, AvailablePlayers());
		Assert.Equal(11, save.GetNextLevel());
		Assert.True(Achieved(Achievments.completeWorld1.androidId));
	}

	[Fact]
	public void Restart_KeepsProgressSettingsAndPendingSubmits()
	{
		// Progress, endless records, the preferred player and a mute setting, all to be found
		// after the relaunch.
		save.SaveResult(3, 1200, 45, true, false);
		Play(10);
		save.SaveInfiniteResult(60000, 12);
		save.SetPreferredPlayer(1);
		save.ToggleMuteMusic();
		Save.LazySerialize();

		Restart();
		LevelData level = save.GetLevel(3);
		Assert.Equal((1200, 45, true, false), (level.highScore, level.bestTime, level.hasScoreMedal, level.hasTimeMedal));
		Assert.True(save.HasCompletedLevel(10));
		// Level 3 with its score medal (2) and level 10 with all three (3).
		Assert.Equal(5, save.GetMedalCount());
		Assert.Equal(3, save.GetNextLevel());
		Assert.True(save.HasPlayedInfiniteLevel());
		Assert.Equal((60000, 12), (save.GetInfiniteHighscore(), save.GetInfiniteHighestWave()));
		Assert.Equal(1, save.GetPreferredPlayer());
		Assert.Equal((true, false), (save.IsMusicMuted(), save.IsSfxMuted()));
		Assert.Equal(new[] { 0, 1 }, AvailablePlayers());
		// Reloaded in the order they were filled: level 3, level 10, then the endless mode as 0.
		Assert.Equal(new[] { 3, 10, 0 }, ScoreQueue());
		Assert.Equal(new[] { 3, 10, 0 }, TimeQueue());
		// completeWorld1 from finishing level 10 alone, the endless pair from 60000 and wave 12.
		Assert.Equal(new[] { "completeWorld1", "endlessScore1", "endlessWave1" }, QueuedAchievements());

		Engine.Run(2f);
		Assert.Equal(60000, Board("LEADERBOARD_ID_SCORE_0"));
		Assert.Equal(12, Board("LEADERBOARD_ID_TIME_0"));
		Assert.Empty(QueuedAchievements());
		Restart();
		// Queues emptied by submission stay empty across a relaunch.
		Assert.Empty(ScoreQueue());
		Assert.Empty(TimeQueue());
	}
}
