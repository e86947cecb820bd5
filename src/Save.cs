/*
 * Keeps the player's progress in a lazily created singleton: completed levels with scores, times
 * and medals, endless-mode records and unlocked players. It stores that progress as JSON in
 * PlayerPrefs and mirrors it to a cloud copy, which is iCloud on iOS and a Google Play saved game
 * on Android. SaveResult and SaveInfiniteResult update Data, queue leaderboard and achievement
 * reports, then SaveData writes the local copy and pushes or refetches the cloud one. Cloud data
 * is merged both ways with Data.MergeWith, which only adds progress. TriggerSubmit drains the
 * queues one request at a time, and platform callbacks return it to Idle. Settings and queues
 * reach PlayerPrefs only through Serialize, and only when needSerialize is set.
 */
using System.Linq;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Newtonsoft.Json;

public class Save
{
	/// <summary>
	/// The part of the progress that is serialized under the "save" key. Entries are added to
	/// levels when a level is first completed, so the list length is the completed-level count.
	/// </summary>
	private class Data
	{
		public List<int> availablePlayers = new List<int>();
		public List<LevelData> levels = new List<LevelData>();
		public bool isInfiniteLevelAvailable;
		public bool infiniteLevelPlayed;
		public int infiniteLevelHighScore;
		public int infiniteLevelHighestWave;

		/// <summary>
		/// Derived counts are JSON-ignored so they are neither written to the save nor read back
		/// from it.
		/// </summary>
		[JsonIgnore]
		public int levelCompletedCount => levels.Count;

		[JsonIgnore]
		public int medalCount => levels.Sum(level => level.medalCount);

		/// <summary>
		/// Returns null when no entry has this id. HasCompletedLevel treats that as not completed.
		/// </summary>
		public LevelData GetLevel(int id) => levels.FirstOrDefault(level => level.id == id);

		/// <summary>
		/// Merges toward the union of both saves. Players and levels missing here are added,
		/// existing levels go through LevelData.MergeWith, flags only turn true and records only
		/// rise. Nothing is ever removed. Returns true only if this instance changed, which lets
		/// callers merge both ways and act on each direction.
		/// </summary>
		public bool MergeWith(Data data)
		{
			bool updated = false;

			foreach (int availablePlayer in data.availablePlayers)
				if (!this.availablePlayers.Contains(availablePlayer))
				{
					updated = true;
					this.availablePlayers.Add(availablePlayer);
				}
			foreach (LevelData level in data.levels)
			{
				LevelData localLevelData = GetLevel(level.id);

				if (localLevelData == null)
				{
					updated = true;
					levels.Add(level);
				}
				else if (localLevelData.MergeWith(level))
					updated = true;
			}
			// Worked case: if the local high score is 1200 and the other save has 1500, this save
			// takes 1500 and reports a change. If the other save has 900, nothing changes.
			if (data.isInfiniteLevelAvailable && !isInfiniteLevelAvailable)
			{
				updated = true;
				isInfiniteLevelAvailable = true;
			}
			if (data.infiniteLevelPlayed && !infiniteLevelPlayed)
			{
				updated = true;
				infiniteLevelPlayed = true;
			}
			if (data.infiniteLevelHighScore > infiniteLevelHighScore)
			{
				updated = true;
				infiniteLevelHighScore = data.infiniteLevelHighScore;
			}
			if (data.infiniteLevelHighestWave > infiniteLevelHighestWave)
			{
				updated = true;
				infiniteLevelHighestWave = data.infiniteLevelHighestWave;
			}
			return updated;
		}
	}
	/// <summary>
	/// A queued unlock. The date is when it was earned, not when it was reported, and it is handed
	/// to KPI.AchievementUnlock once the report succeeds.
	/// </summary>
	private struct AchievmentSubmit
	{
		public int id;
		public System.DateTime date;
		public AchievmentSubmit(int id, System.DateTime date) => (this.id, this.date) = (id, date);
	}
	/// <summary>
	/// Idle lets TriggerSubmit start the next request. The Submitting values mark which queue's
	/// head is in flight. Busy blocks submissions until the auth or achievement-load callback sets
	/// Idle.
	/// </summary>
	private enum State { Idle, SubmittingScore, SubmittingTime, SubmittingAchievment, Busy }
	/// <summary>
	/// Id 0 stands for endless mode in the score and time queues. Regular level ids start at 1.
	/// </summary>
	public const int INFINITE_LEVEL_ID = 0;
	public const int TOTAL_WORLD = 4;
	public const int AVAILABLE_KT = 4;
	/// <summary>
	/// TOTAL_MEDAL is TOTAL_LEVEL times MEDAL_COUNT_PER_LEVEL (40 × 3). MEDAL_COUNT_PER_WORLD is
	/// LEVEL_COUNT_PER_WORLD times 3.
	/// </summary>
	public const int TOTAL_MEDAL = 120;
	public const int TOTAL_LEVEL = 40;
	public const int MEDAL_COUNT_FOR_REWARD = 10;
	public const int LEVEL_COUNT_PER_WORLD = 10;
	private const int MEDAL_COUNT_PER_LEVEL = 3;
	private const int MEDAL_COUNT_PER_WORLD = 30;
	/// <summary>
	/// Measured in seconds of realtimeSinceStartup. ICloudSave pushes only within this window after
	/// the last sync; past it, ICloudSave fetches first.
	/// </summary>
	private const int ICLOUD_SYNC_INTERVAL = 300;
	/// <summary>
	/// Seconds an achievement report may stay in flight before TriggerSubmit gives up on it.
	/// </summary>
	private const int ACHIEVEMENT_TIMEOUT = 10;
	private static Save s_intance;
	private Data data;
	private VCA sfxVca;
	private VCA musicVca;
	private State state;
	/// <summary>
	/// FIFO queues of level ids that still need a leaderboard report. Index 0 is the one in flight
	/// while the matching state is set.
	/// </summary>
	private readonly List<int> levelsToSubmitScore;
	private readonly List<int> levelsToSubmitTime;
	private readonly List<AchievmentSubmit> achievmentsToSubmit;
	/// <summary>
	/// Null until Social.LoadAchievements returns. It caches which achievements the platform
	/// already reports as completed.
	/// </summary>
	private List<IAchievement> achievments;
	private bool muteSfx;
	private bool muteMusic;
	/// <summary>
	/// These cloud fields also serve the Android saved-game path, despite their names.
	/// </summary>
	private bool iCloudGameUidReceived;
	private bool iCloudSaveReceived;
	private float iCloudLastSync;
	private string iCloudGameUid;
	private bool iCloudInit;
	private int preferredPlayer;
	private bool needSerialize;
	private float achievementLastSubmit;
	/// <summary>
	/// Set when an achievement report times out. It blocks further achievement reports until a
	/// progress callback clears it.
	/// </summary>
	private bool stopSubmittingAchievements;
	/// <summary>
	/// Handle from OnSavedGameOpened. The Android CommitUpdate calls need it, so pushes depend on
	/// the saved game having been opened.
	/// </summary>
	private GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game;

	private Save()
    {
		// Keeps the generic List types that Newtonsoft.Json needs available in ahead-of-time
		// compiled builds, where they could otherwise be missing at runtime.
		Newtonsoft.Json.Utilities.AotHelper.EnsureList<int>();
		Newtonsoft.Json.Utilities.AotHelper.EnsureList<AchievmentSubmit>();
		Newtonsoft.Json.Utilities.AotHelper.EnsureList<LevelData>();

		// Restores report queues left pending by an earlier session. Serialize deletes these keys
		// when a queue is empty.
		if (PlayerPrefs.HasKey("levels.submit.score"))
		{
			levelsToSubmitScore = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("levels.submit.score"));
			Debug.Log($"[Save] {levelsToSubmitScore.Count} restored score(s) to submit");
		}
		else
			levelsToSubmitScore = new List<int>();

		if (PlayerPrefs.HasKey("levels.submit.time"))
		{
			levelsToSubmitTime = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("levels.submit.time"));
			Debug.Log($"[Save] {levelsToSubmitTime.Count} restored time(s) to submit");
		}
		else
			levelsToSubmitTime = new List<int>();

		if (PlayerPrefs.HasKey("achievments.submit"))
		{
			achievmentsToSubmit = JsonConvert.DeserializeObject<List<AchievmentSubmit>>(PlayerPrefs.GetString("achievments.submit"));
			Debug.Log($"[Save] {achievmentsToSubmit.Count} restored achievment(s) to submit");
		}
		else
			achievmentsToSubmit = new List<AchievmentSubmit>();

		preferredPlayer = PlayerPrefs.GetInt("PreferredPlayer", 0);

		// With no stored save, ResetData(0) creates empty progress with only player 0 available.
		if (!PlayerPrefs.HasKey("save"))
		{
			Debug.Log("Creating new save");
			ResetData(0);
		}
		else
		{
			string serializedSave = PlayerPrefs.GetString("save");

			Debug.Log($"restoring local save : {serializedSave}");
			data = JsonConvert.DeserializeObject<Data>(serializedSave);
			// Re-queues every achievement the loaded progress implies. The list of unlocked
			// achievements is still null here, so entries that are already unlocked get filtered
			// later in TriggerSubmit.
			CheckAchievements();

			// Serialize flushes any queue changes made by CheckAchievements. The full SaveData,
			// local plus cloud, runs only when CheckIntegrity changed the data.
			if (CheckIntegrity())
			{
				Serialize();
				SaveData();
			}
			else
				Serialize();
		}
		muteSfx = PlayerPrefs.GetInt("muteSfx", 0) == 1;
		muteMusic = PlayerPrefs.GetInt("muteMusic", 0) == 1;
		UpdateSound();
		// Busy keeps TriggerSubmit idle until OnAuthFinished runs.
		state = State.Busy;
		// Starting the sync window now means an early ICloudSave does nothing, because
		// iCloudSaveReceived is still false until the cloud copy arrives.
		iCloudLastSync = Time.realtimeSinceStartup;

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.OnAchievementsProgress += OnAchievementsProgress;
			GameCenterManager.OnAuthFinished += OnAuthFinished;
			GameCenterManager.Init();
			iCloudManager.OnCloudInitAction += OnCloundInitAction;
			iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
			// The uid is requested at once. The save itself is requested from the init or data
			// callbacks.
			SA.Common.Pattern.Singleton<iCloudManager>.Instance.RequestDataForKey("gameUid");
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.EnableSavedGames()
				.Build());
			GooglePlayGames.PlayGamesPlatform.Activate();
			// Uses the bool overload of OnAuthFinished as the authentication callback.
			Social.localUser.Authenticate(OnAuthFinished);
		}
	}

	/// <summary>
	/// The first access runs the full constructor, including the platform and cloud setup.
	/// </summary>
	public static Save instance => s_intance ?? (s_intance = new Save());

	/// <summary>
	/// Derives unlocks from the completed-level count and returns whether it changed anything. Each
	/// full world of 10 levels maps to player i, for worlds 1 to 3. For example, 25 completed
	/// levels gives i = 1 and 2. Completing all 40 maps to the infinite level instead of a player,
	/// matching SaveResult.
	/// </summary>
	private bool CheckIntegrity()
    {
		bool updated = false;

		if (GetLevelCompletedCount() == TOTAL_LEVEL && !IsInfiniteLevelAvailable())
		{
			SetInfiniteLevelAvailable();
			updated = true;
		}
		for (int i = 1; i * LEVEL_COUNT_PER_WORLD <= GetLevelCompletedCount() && i < TOTAL_WORLD; i++)
			if (!IsPlayerAvailable(i))
			{
				SetPlayerAvailable(i);
				updated = true;
			}
		return updated;
	}

	/// <summary>
	/// Rebuilds achievements from the current progress, after a load or a cloud merge. It relies on
	/// the completed count rather than specific ids. For example, 20 completed levels queues
	/// completeWorld1 and completeWorld2, plus the medal variant for each world that holds all 30
	/// medals. AddAchievment skips entries that are already queued.
	/// </summary>
	private void CheckAchievements()
	{
		if (GetMedalCount() >= 90)
			AddAchievment("completeMedals90");
		if (GetMedalCount() == TOTAL_MEDAL)
			AddAchievment("completeMedals120");
		for (int i = 1; i * LEVEL_COUNT_PER_WORLD <= GetLevelCompletedCount() && i <= TOTAL_WORLD; i++)
		{
			AddAchievment($"completeWorld{i}");
			if (GetMedalCountForWorld(i) == MEDAL_COUNT_PER_WORLD)
				AddAchievment($"completeMedalsWorld{i}");
		}
		if (HasPlayedInfiniteLevel())
		{
			if (GetInfiniteHighestWave() >= 10)
				AddAchievment(Achievments.endlessWave1);
			if (GetInfiniteHighscore() >= 50000)
				AddAchievment(Achievments.endlessScore1);
		}
	}

	/// <summary>
	/// Discards all progress and queued reports and resets the preferred player. It then rebuilds
	/// Data with player 0 and levels 1 to levelCompletedCount filled with random values; a count of
	/// 0 gives empty progress. The data is written by LocalSave, but the cleared queues are only
	/// persisted at the next Serialize.
	/// </summary>
	public void ResetData(int levelCompletedCount)
	{
		if (levelsToSubmitScore != null && levelsToSubmitScore.Count > 0)
		{
			needSerialize = true;
			levelsToSubmitScore.Clear();
		}
		if (levelsToSubmitTime != null && levelsToSubmitTime.Count > 0)
		{
			needSerialize = true;
			levelsToSubmitTime.Clear();
		}
		if (achievmentsToSubmit != null && achievmentsToSubmit.Count > 0)
		{
			needSerialize = true;
			achievmentsToSubmit.Clear();
		}
		if (GetPreferredPlayer() != 0)
		{
			needSerialize = true;
			SetPreferredPlayer(0);
		}
		data = new Data();
		SetPlayerAvailable(0);
		// The integer Random.Range excludes its maximum, so bestTime falls in 5–149 and highScore
		// in 100–999999. Each medal is set with roughly even odds.
		for (int i = 1; i <= levelCompletedCount; i++)
			data.levels.Add(new LevelData(i)
			{
				hasScoreMedal = Random.value > .5f,
				hasTimeMedal = Random.value > .5f,
				bestTime = Random.Range(5, 150),
				highScore = Random.Range(100, 1000000)
			});
		CheckIntegrity();
		LocalSave();
	}

	public static void Init()
	{
		if (s_intance is null)
			s_intance = new Save();
	}

	/// <summary>
	/// On success, requests both cloud keys. The sync timer restarts either way.
	/// </summary>
	private void OnCloundInitAction(SA.Common.Models.Result result)
	{
		iCloudLastSync = Time.realtimeSinceStartup;
		iCloudInit = result.IsSucceeded;
		if (iCloudInit)
		{
			Debug.Log("iCloud Init succeeded");
			SA.Common.Pattern.Singleton<iCloudManager>.Instance.RequestDataForKey("save");
			SA.Common.Pattern.Singleton<iCloudManager>.Instance.RequestDataForKey("gameUid");
		}
		else
			Debug.Log($"iCloud Init failed : {result.Error.Code}:{result.Error.Message}");
	}

	/// <summary>
	/// Data can arrive without the init callback having fired. The first arrival then counts as
	/// init and requests the save.
	/// </summary>
	private void OnCloudDataReceivedAction(iCloudData iCloudData)
    {
		if (!iCloudInit)
		{
			iCloudInit = true;
			Debug.Log("iCloud Init succeeded");
			SA.Common.Pattern.Singleton<iCloudManager>.Instance.RequestDataForKey("save");
		}
		Debug.Log($"iCloud Data Received : {iCloudData.Key} : {iCloudData.StringValue}");
		iCloudLastSync = Time.realtimeSinceStartup;
		// The gameUid key is reconciled by SynchronizeICloudGameUid; the save key goes through the
		// merge below.
		if (string.Equals(iCloudData.Key, "gameUid"))
        {
			iCloudGameUidReceived = true;
			iCloudGameUid = iCloudData.StringValue;
			SynchronizeICloudGameUid();
		}
		else if (string.Equals(iCloudData.Key, "save"))
        {
			iCloudSaveReceived = true;
			string localSave = PlayerPrefs.GetString("save");

			if (iCloudData.IsEmpty)
            {
				Debug.Log("Empty iCloud save data, sending local");
				ICloudSave();
			}
			else if (string.Equals(localSave, iCloudData.StringValue))
				Debug.Log("iCloud & local save are already synchronized");
			else
			{
				// Two-way merge. If the cloud adds anything locally, achievements, queues and
				// unlocks are refreshed and the local copy is rewritten. If the local copy held
				// anything the cloud lacked, it is pushed back. For example, if local has level 5
				// and the cloud has level 6, both merges report changes.
				Data cloudData = JsonConvert.DeserializeObject<Data>(iCloudData.StringValue);

				if (data.MergeWith(cloudData))
				{
					CheckAchievements();
					Serialize();
					CheckIntegrity();
					Debug.Log($"iCloud save has more recent data, applying it locally");
					LocalSave();
				}
				if (cloudData.MergeWith(data))
				{
					Debug.Log($"iCloud save has older data, sending local");
					ICloudSave();
				}
			}
		}
	}

	/// <summary>
	/// Reconciles the local uid with the cloud one, once both are known. An empty cloud value (or
	/// the literal "(null)") gets the local uid uploaded; on Android it goes in the saved-game
	/// description, together with the current save. A different cloud uid replaces the local one,
	/// and the old local uid is passed to Haapi.DeleteGhost. Equal values need nothing.
	/// </summary>
	public void SynchronizeICloudGameUid()
	{
		if (!iCloudGameUidReceived || !HasGameUid())
			return;
		string gameUid = GetGameUid();

		if (string.IsNullOrEmpty(iCloudGameUid) || string.Equals(iCloudGameUid, "(null)"))
		{
			if (Application.platform == RuntimePlatform.Android)
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder()
					.WithUpdatedDescription(gameUid)
					.Build(), System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("save")), OnSavedGameSelected);
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
				SA.Common.Pattern.Singleton<iCloudManager>.Instance.SetString("gameUid", gameUid);
		}
		else if (!string.Equals(iCloudGameUid, gameUid))
		{
			SetGameUid(iCloudGameUid);
			Haapi.DeleteGhost(gameUid);
		}
	}

	public bool IsPlayerAvailable(int player)
	{
		return true;
	}

	/// <summary>
	/// Adds without a duplicate check. MergeWith's Contains test keeps merged lists free of
	/// repeats.
	/// </summary>
	private void SetPlayerAvailable(int player) => data.availablePlayers.Add(player);

	public int GetPreferredPlayer() => preferredPlayer;

	/// <summary>
	/// Only marks the value dirty; it is written at the next Serialize.
	/// </summary>
	public void SetPreferredPlayer(int preferredPlayer)
    {
		this.preferredPlayer = preferredPlayer;
		needSerialize = true;
    }

	public bool IsSfxMuted() => muteSfx;

	public bool IsMusicMuted() => muteMusic;

	public void ToggleMuteSfx()
	{
		muteSfx = !muteSfx;
		needSerialize = true;
		UpdateSound();
	}

	public void ToggleMuteMusic()
	{
		muteMusic = !muteMusic;
		needSerialize = true;
		UpdateSound();
	}

	/// <summary>
	/// Applies the mute flags as volume 0 or 1 on the FMOD VCAs, looked up by path. Runs at startup
	/// and after each toggle.
	/// </summary>
	private void UpdateSound()
	{
		VCA sfx = RuntimeManager.GetVCA("vca:/sfx");
		sfx.setVolume(muteSfx ? 0 : 1);
		VCA music = RuntimeManager.GetVCA("vca:/music");
		music.setVolume(muteMusic ? 0 : 1);
	}

	public bool HasGameUid() => PlayerPrefs.HasKey("gameUid");

	public string GetGameUid() => PlayerPrefs.GetString("gameUid");

	/// <summary>
	/// The uid is written and flushed straight away, outside the needSerialize mechanism.
	/// </summary>
	public void SetGameUid(string gameUid)
    {
		PlayerPrefs.SetString("gameUid", gameUid);
		PlayerPrefs.Save();
    }

	/// <summary>
	/// Forgets the cached cloud uid when it matches the local one. The next
	/// SynchronizeICloudGameUid then treats the cloud as empty and uploads a new local uid instead
	/// of restoring the deleted one.
	/// </summary>
	public void DeleteGameUid()
    {
		if (iCloudGameUidReceived && string.Equals(iCloudGameUid, GetGameUid()))
			iCloudGameUid = null;
		PlayerPrefs.DeleteKey("gameUid");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Records a level result. A first completion always stores score and time, adds the level, and
	/// handles the world's last level. A replay stores only improvements: a higher score or a lower
	/// time. Medals can only be gained. For example, first completing level 20 gives world 2,
	/// queues completeWorld2 and unlocks player 2. Level 40 unlocks the infinite level instead.
	/// </summary>
	public void SaveResult(int levelId, int score, int time, bool scoreMedal, bool timeMedal)
	{
		bool levelAlreadyCompleted = HasCompletedLevel(levelId), scoreUpdate = !levelAlreadyCompleted, timeUpdate = !levelAlreadyCompleted, hasScoreMedal = scoreMedal, hasTimeMedal = timeMedal;
		LevelData level;

		if (levelAlreadyCompleted)
		{
			level = data.GetLevel(levelId);
			scoreUpdate = level.highScore < score;
			timeUpdate = level.bestTime > time;
			// After this block the medal flags mean "newly earned", so the medal checks and saves
			// below run only on a real change.
			hasScoreMedal = scoreMedal && !level.hasScoreMedal;
			hasTimeMedal = timeMedal && !level.hasTimeMedal;
		}
		else
		{
			level = new LevelData(levelId);
			data.levels.Add(level);
			if (levelId % LEVEL_COUNT_PER_WORLD == 0)
			{
				int world = GetWorldFor(levelId);

				AddAchievment($"completeWorld{world}");
				if (levelId == TOTAL_LEVEL)
					SetInfiniteLevelAvailable();
				else
					SetPlayerAvailable(world);
			}
		}
		if (scoreUpdate)
		{
			level.highScore = score;
			AddLevelToSubmitScore(levelId);
		}
		if (timeUpdate)
		{
			level.bestTime = time;
			AddLevelToSubmitTime(levelId);
		}
		if (hasScoreMedal)
			level.hasScoreMedal = true;
		if (hasTimeMedal)
			level.hasTimeMedal = true;
		// Medal achievements are rechecked only when the medal count could have grown.
		if (!levelAlreadyCompleted || hasScoreMedal || hasTimeMedal)
		{
			int world = GetWorldFor(levelId);

			if (GetMedalCountForWorld(world) == MEDAL_COUNT_PER_WORLD)
				AddAchievment($"completeMedalsWorld{world}");
			if (GetMedalCount() >= 90)
				AddAchievment("completeMedals90");
			if (GetMedalCount() == TOTAL_MEDAL)
				AddAchievment("completeMedals120");
		}
		// Local and cloud saving happen only when something was stored.
		if (scoreUpdate || timeUpdate || hasScoreMedal || hasTimeMedal)
			SaveData();
	}

	/// <summary>
	/// Maps ids 1–10 to world 1, 11–20 to world 2, and so on. For example, 10 gives (9/10)+1 = 1
	/// and 11 gives (10/10)+1 = 2.
	/// </summary>
	public static int GetWorldFor(int level) => ((level - 1) / LEVEL_COUNT_PER_WORLD) + 1;

	/// <summary>
	/// Endless mode keeps its highest wave where regular levels keep a time, so the wave goes
	/// through the time queue and is reported to the "time.0" leaderboard.
	/// </summary>
	public void SaveInfiniteResult(int score, int wave)
	{
		if (score >= 50000)
			Achievments.Add(Achievments.endlessScore1);
		if (wave >= 10)
			Achievments.Add(Achievments.endlessWave1);
		// The first play always records both values and marks the mode as played.
		bool levelAlreadyCompleted = HasPlayedInfiniteLevel(), scoreUpdate = !levelAlreadyCompleted, timeUpdate = !levelAlreadyCompleted;

		if (levelAlreadyCompleted)
		{
			scoreUpdate = data.infiniteLevelHighScore < score;
			timeUpdate = data.infiniteLevelHighestWave < wave;
		}
		else
			data.infiniteLevelPlayed = true;
		if (scoreUpdate)
		{
			data.infiniteLevelHighScore = score;
			AddLevelToSubmitScore(INFINITE_LEVEL_ID);
		}
		if (timeUpdate)
		{
			data.infiniteLevelHighestWave = wave;
			AddLevelToSubmitTime(INFINITE_LEVEL_ID);
		}
		if (scoreUpdate || timeUpdate)
			SaveData();
	}

	public LevelData GetLevel(int level) => data.GetLevel(level);

	public bool IsWorldAvailable(int world) => GetAvailableWorldCount() >= world;

	public int GetAvailableWorldCount() => AVAILABLE_KT;

	public bool IsLevelAvailable(int level) => true;

	public bool IsInfiniteLevelAvailable() => true;

	private void SetInfiniteLevelAvailable() => data.isInfiniteLevelAvailable = true;

	public int GetInfiniteHighscore() => data.infiniteLevelHighScore;

	public int GetInfiniteHighestWave() => data.infiniteLevelHighestWave;

	/// <summary>
	/// Assumes levels are completed in order. For example, 12 completed gives 13; once all 40 are
	/// done it returns 0, the infinite level id.
	/// </summary>
	public int GetNextLevel()
	{
		int nextLevel = GetLevelCompletedCount() + 1;

		return nextLevel > TOTAL_LEVEL ? 0 : nextLevel;
	}

	/// <summary>
	/// The threshold is player × 30 plus 10, 20 or 30 for Punch, Kick or Keke; other values add
	/// nothing. For example, player 1 with Kick needs 50 medals.
	/// </summary>
	public bool HasExtraIllustration(int player, LastType lastType)
	{
		int requiredMedalCount = player * MEDAL_COUNT_PER_WORLD;

		switch (lastType)
		{
			case LastType.Punch:
				requiredMedalCount += 10;
				break;
			case LastType.Kick:
				requiredMedalCount += 20;
				break;
			case LastType.Keke:
				requiredMedalCount += MEDAL_COUNT_PER_WORLD;
				break;
		}
		return GetMedalCount() >= requiredMedalCount;
	}

	/// <summary>
	/// Builds a resource path from the world number. A world outside 1–4 gets no prefix.
	/// </summary>
	public static string GetNewPlayerIllustrationPath(int world)
	{
		string illustrationPath = "Illustrations/";
		switch (world)
		{
			case 1:
				illustrationPath += "ht";
				break;
			case 2:
				illustrationPath += "pt";
				break;
			case 3:
				illustrationPath += "qt";
				break;
			case 4:
				illustrationPath += "all";
				break;
		}
		illustrationPath += "_lastKeke1";
		return illustrationPath;
	}

	/// <summary>
	/// Reverses the thresholds of HasExtraIllustration. For example, 50 gives world 1, remainder
	/// 20/10 = 2, so "ht_lastKick2". For 60, world 2 with remainder 0 falls back to world 1 and
	/// Keke. For 10, world 0 and Punch give "kt_lastPunch2".
	/// </summary>
	public static string GetExtraIllustrationPath(int requiredMedalCount)
	{
		string illustrationPath = "Illustrations/";
		int world = requiredMedalCount / MEDAL_COUNT_PER_WORLD;
		int levelForWorld = (requiredMedalCount % MEDAL_COUNT_PER_WORLD) / MEDAL_COUNT_FOR_REWARD;

		if (levelForWorld == 0)
		{
			world--;
			levelForWorld = MEDAL_COUNT_PER_LEVEL;
		}
		switch (world)
		{
			case 0:
				illustrationPath += "kt";
				break;
			case 1:
				illustrationPath += "ht";
				break;
			case 2:
				illustrationPath += "pt";
				break;
			case 3:
				illustrationPath += "qt";
				break;
		}
		illustrationPath += "_last";
		switch (levelForWorld)
		{
			case 1:
				illustrationPath += "Punch";
				break;
			case 2:
				illustrationPath += "Kick";
				break;
			case 3:
				illustrationPath += "Keke";
				break;
		}
		illustrationPath += "2";
		return illustrationPath;
	}

	public bool HasPlayedInfiniteLevel() => data.infiniteLevelPlayed;

	public bool HasCompletedLevel(int level) => GetLevel(level) != null;

	public int GetMedalCount() => data.medalCount;

	/// <summary>
	/// Rounds down to a multiple of 10 and adds 10, capped at 120. For example, 37 gives 40, 40
	/// gives 50, and 120 stays 120.
	/// </summary>
	public int GetNextRewardMedalCount() => Mathf.Min(GetMedalCount() / MEDAL_COUNT_FOR_REWARD * MEDAL_COUNT_FOR_REWARD + MEDAL_COUNT_FOR_REWARD, TOTAL_MEDAL);

	public void AddAchievment(string id) => AddAchievment(Achievments.GetByName(id));

	public void AddAchievment(int id) => AddAchievment(Achievments.GetById(id));

	/// <summary>
	/// Skips queuing when the loaded achievements already show it completed, but still runs
	/// TriggerSubmit. Otherwise it queues the entry unless it is already waiting. An entry that is
	/// only present as the in-flight head gets a second copy, because a successful report removes
	/// index 0.
	/// </summary>
	public void AddAchievment(Achievment achievment)
	{
		if (achievments != null && achievments.Any(achievement => achievement.id.Equals(achievment.socialId) && achievement.completed)) // Already unlocked
		{
			TriggerSubmit();
			return;
		}
		int achievementIdIndex = achievmentsToSubmit.FindIndex(submit => submit.id == achievment.id);
		if (achievementIdIndex == -1 || state == State.SubmittingAchievment && achievementIdIndex == 0)
		{
			achievmentsToSubmit.Add(new AchievmentSubmit(achievment.id, System.DateTime.Now));
			needSerialize = true;
		}
		TriggerSubmit();
	}

	private int GetLevelCompletedCount() => data.levelCompletedCount;

	/// <summary>
	/// Sums medals over completed levels in one world; 30 means all 10 levels hold all 3 medals.
	/// </summary>
	private int GetMedalCountForWorld(int world)
	{
		int medalCount = 0;

		foreach (LevelData level in data.levels)
			if (GetWorldFor(level.id) == world)
				medalCount += level.medalCount;
		return medalCount;
	}

	/// <summary>
	/// Writes only the progress JSON; settings and queues are written by Serialize.
	/// </summary>
	private void LocalSave()
	{
		PlayerPrefs.SetString("save", JsonConvert.SerializeObject(data));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Within the sync window, and once the cloud copy has been received, pushes the stored local
	/// JSON. After the window it restarts the timer, clears the received flag and refetches; the
	/// fetch callback merges and pushes if needed. The refetch keeps a stale cloud copy from being
	/// overwritten without a merge.
	/// </summary>
	private void ICloudSave()
    {
		if (Time.realtimeSinceStartup - iCloudLastSync < ICLOUD_SYNC_INTERVAL)
		{
			if (iCloudSaveReceived)
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Debug.Log("sending local save into iCloud...");
					SA.Common.Pattern.Singleton<iCloudManager>.Instance.SetString("save", PlayerPrefs.GetString("save"));
				}
				else if (Application.platform == RuntimePlatform.Android)
				{
					Debug.Log($"sending local save...");
					GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder updatedBuilder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();

					if (HasGameUid())
						updatedBuilder.WithUpdatedDescription(GetGameUid());
					GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, updatedBuilder.Build(), System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("save")), OnSavedGameSelected);
				}
		}
		else
		{
			iCloudLastSync = Time.realtimeSinceStartup;
			iCloudSaveReceived = false;
			if (Application.platform == RuntimePlatform.IPhonePlayer && iCloudInit)
			{
				Debug.Log("Fetching updated iCloud save...");
				SA.Common.Pattern.Singleton<iCloudManager>.Instance.RequestDataForKey("save");
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				Debug.Log("Fetching updated save...");
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, OnSavedGameOpened);
			}
		}
	}

	/// <summary>
	/// Only logs the commit status.
	/// </summary>
	private static void OnSavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game) => Debug.Log($"Save game status : {status}");

	/// <summary>
	/// Writing locally first matters because ICloudSave uploads the PlayerPrefs string rather than
	/// the Data object.
	/// </summary>
	private void SaveData()
    {
		LocalSave();
		ICloudSave();
	}

	/// <summary>
	/// The queue holds ids, not values, and TriggerSubmit reads the score at submit time, so later
	/// improvements are reported with their latest value.
	/// </summary>
	private void AddLevelToSubmitScore(int level)
    {
		int levelIndex = levelsToSubmitScore.IndexOf(level);

		if (levelIndex == -1 || state == State.SubmittingScore && levelIndex == 0)
		{
			levelsToSubmitScore.Add(level);
			needSerialize = true;
		}
		TriggerSubmit();
	}

	private void AddLevelToSubmitTime(int level)
	{
		int levelIndex = levelsToSubmitTime.IndexOf(level);

		if (levelIndex == -1 || state == State.SubmittingTime && levelIndex == 0)
		{
			levelsToSubmitTime.Add(level);
			needSerialize = true;
		}
		TriggerSubmit();
	}

	/// <summary>
	/// Submissions stay blocked as Busy until OnAchievmentsLoaded sets Idle.
	/// </summary>
	private void LoadAchievements()
    {
		state = State.Busy;
		Debug.Log("Loading achievements...");
		Social.LoadAchievements(OnAchievmentsLoaded);
	}

	private void OnAchievmentsLoaded(IAchievement[] achievements)
    {
		state = State.Idle;
		achievments = new List<IAchievement>(achievements);
		Debug.Log($"{achievments.Count} achievement(s) loaded");
		TriggerSubmit();
	}

	/// <summary>
	/// Sends at most one request at a time, in priority order: scores, then times, then
	/// achievements. An achievement report in flight for over 10 seconds is abandoned, letting
	/// score and time reports continue while achievements stay paused. Nothing is sent until the
	/// local user is authenticated.
	/// </summary>
	public void TriggerSubmit()
	{
		if (state == State.SubmittingAchievment && Time.realtimeSinceStartup - achievementLastSubmit > ACHIEVEMENT_TIMEOUT)
		{
			state = State.Idle;
			Debug.Log($"Achievement unlock '{Achievments.GetById(achievmentsToSubmit[0].id).name}' timed out.");
			stopSubmittingAchievements = true;
		}
		if (state != State.Idle || !Social.localUser.authenticated)
			return;
		if (levelsToSubmitScore.Count > 0)
		{
			state = State.SubmittingScore;
			int level = levelsToSubmitScore.First();
			string leaderboardId = $"score.{level}";

			// On Android the name is mapped to a platform leaderboard id; elsewhere the name
			// itself is used.
			if (Application.platform == RuntimePlatform.Android)
				leaderboardId = Leaderboards.GetByName(leaderboardId);
			Social.ReportScore(level == INFINITE_LEVEL_ID ? GetInfiniteHighscore() : GetLevel(level).highScore, leaderboardId, OnSubmittedScore);
		}
		else if (levelsToSubmitTime.Count > 0)
		{
			state = State.SubmittingTime;
			int level = levelsToSubmitTime.First();
			string leaderboardId = $"time.{level}";

			if (Application.platform == RuntimePlatform.Android)
				leaderboardId = Leaderboards.GetByName(leaderboardId);
			Social.ReportScore(level == INFINITE_LEVEL_ID ? GetInfiniteHighestWave() : GetLevel(level).bestTime, leaderboardId, OnSubmittedTime);
		}
		else if (achievmentsToSubmit.Count > 0)
		{
			// Achievements are loaded lazily on first need. OnAchievmentsLoaded calls this method
			// again.
			if (achievments == null)
			{
				LoadAchievements();
				return;
			}
			if (stopSubmittingAchievements)
				return;
			AchievmentSubmit submit = achievmentsToSubmit.First();
			Achievment achievment = Achievments.GetById(submit.id);
			IAchievement currentAchievment = achievments.FirstOrDefault(achvmnt => achvmnt.id.Equals(achievment.socialId));

			// Entries the platform already reports as completed are dropped, and the next queued
			// item is handled.
			if (currentAchievment != null && currentAchievment.completed) // Already unlocked
			{
				RemoveLastAchievmentSubmit();
				return;
			}
			state = State.SubmittingAchievment;
			achievementLastSubmit = Time.realtimeSinceStartup;
			Debug.Log($"Reporting achievement unlocked : {achievment.name}");
			// The iOS result arrives through the GameCenterManager event registered in the
			// constructor; Android passes the bool handler directly.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				GameCenterManager.SubmitAchievementNoCache(100, achievment.socialId);
			else if (Application.platform == RuntimePlatform.Android)
				Social.ReportProgress(achievment.socialId, 100, OnAchievementsProgress);
		}
	}

	/// <summary>
	/// On failure the entry stays at the head with state Idle, so the next TriggerSubmit call
	/// retries it.
	/// </summary>
	private void OnSubmittedScore(bool success)
    {
		state = State.Idle;
		if (success)
		{
			levelsToSubmitScore.RemoveAt(0);
			needSerialize = true;
			TriggerSubmit();
		}
	}

	private void OnSubmittedTime(bool success)
    {
		state = State.Idle;
		if (success)
        {
			levelsToSubmitTime.RemoveAt(0);
			needSerialize = true;
			TriggerSubmit();
		}
	}

	/// <summary>
	/// Adapts the Game Center result to the bool handler.
	/// </summary>
	private void OnAchievementsProgress(GK_AchievementProgressResult result)
	{
		OnAchievementsProgress(result.IsSucceeded);
		if (!result.IsSucceeded)
			Debug.Log(result.Error.Code + ":" + result.Error.Message);
	}

	private void OnAuthFinished(SA.Common.Models.Result result)
    {
		OnAuthFinished(result.IsSucceeded);
		if (!result.IsSucceeded)
			Debug.Log(result.Error.Code + ":" + result.Error.Message);
    }

	/// <summary>
	/// Handles the queue head that TriggerSubmit reported. On success it marks the cached
	/// achievement as complete, creating one if the platform had none, so later AddAchievment calls
	/// skip it. It then reports the unlock to KPI with the original earn date and moves on. On
	/// failure the entry stays queued.
	/// </summary>
	private void OnAchievementsProgress(bool success)
    {
		state = State.Idle;
		stopSubmittingAchievements = false;
		AchievmentSubmit submit = achievmentsToSubmit.First();
		Achievment achievment = Achievments.GetById(submit.id);
		if (success)
        {
			Debug.Log($"Achievement unlocked : {achievment.name}");
			IAchievement currentAchievment = achievments.FirstOrDefault(achvmnt => achvmnt.id.Equals(achievment.socialId));

			if (currentAchievment == null)
            {
				currentAchievment = Social.CreateAchievement();
				currentAchievment.id = achievment.socialId;
				achievments.Add(currentAchievment);
            }
			currentAchievment.percentCompleted = 100;
			KPI.AchievementUnlock(achievment, submit.date);
			RemoveLastAchievmentSubmit();
		}
        else
			Debug.Log($"Achievement unlocked '{achievment.name}' failed");
	}

	/// <summary>
	/// State becomes Idle either way, ending the constructor's Busy phase. On Android, success also
	/// opens the "save" saved game.
	/// </summary>
	private void OnAuthFinished(bool success)
	{
		state = State.Idle;
		if (success)
        {
			Debug.Log("Social authentication success");
			TriggerSubmit();
			if (Application.platform == RuntimePlatform.Android)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, OnSavedGameOpened);
			}
		}
		else
			Debug.Log("Social authentication failed");
	}

	/// <summary>
	/// The handle is kept for later commits. On the first successful open, the saved-game
	/// description serves as the cloud game uid, the Android counterpart of the iCloud gameUid key.
	/// </summary>
	private void OnSavedGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		this.game = game;
		iCloudLastSync = Time.realtimeSinceStartup;
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			Debug.Log("Save Init succeeded");
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(this.game, OnSavedGameDataRead);
			if (!iCloudGameUidReceived)
			{
				iCloudGameUidReceived = true;
				iCloudGameUid = game.Description;
				SynchronizeICloudGameUid();
			}
		}
		else
			Debug.Log($"Save Init failed : {status}");
	}

	/// <summary>
	/// Follows the same empty, identical or merge-both-ways logic as the iCloud data callback.
	/// </summary>
	private void OnSavedGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] cloudData)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			iCloudSaveReceived = true;
			if (cloudData.Length == 0)
			{
				Debug.Log("Empty save data, sending local");
				ICloudSave();
			}
			else
			{
				string cloudSave = System.Text.Encoding.UTF8.GetString(cloudData);
				string localSave = PlayerPrefs.GetString("save");

				if (string.Equals(localSave, cloudSave))
					Debug.Log("Cloud & local save are already synchronized");
				else
				{
					Data cloudSaveData = JsonConvert.DeserializeObject<Data>(cloudSave);

					if (data.MergeWith(cloudSaveData))
					{
						CheckAchievements();
						Serialize();
						CheckIntegrity();
						Debug.Log($"iCloud save has more recent data, applying it locally");
						LocalSave();
					}
					if (cloudSaveData.MergeWith(data))
					{
						Debug.Log($"iCloud save has older data, sending local");
						ICloudSave();
					}
				}
			}
		}
		else
			Debug.Log($"Save Read failed : {status}");
	}

	/// <summary>
	/// Removes the queue head, the entry just handled, and continues with the next submission.
	/// </summary>
	private void RemoveLastAchievmentSubmit()
	{
		achievmentsToSubmit.RemoveAt(0);
		needSerialize = true;
		TriggerSubmit();
	}

	/// <summary>
	/// Flushes pending settings and queues without creating the singleton.
	/// </summary>
	public static void LazySerialize()
	{
		if (s_intance != null)
			s_intance.Serialize();
	}

	/// <summary>
	/// Does nothing unless a change is flagged. An empty queue deletes its key, so the constructor
	/// later starts with a new list.
	/// </summary>
	private void Serialize()
	{
		if (!needSerialize)
			return;
		PlayerPrefs.SetInt("PreferredPlayer", preferredPlayer);
		PlayerPrefs.SetInt("muteSfx", muteSfx ? 1 : 0);
		PlayerPrefs.SetInt("muteMusic", muteMusic ? 1 : 0);
		if (levelsToSubmitScore.Count == 0)
			PlayerPrefs.DeleteKey("levels.submit.score");
		else
			PlayerPrefs.SetString("levels.submit.score", JsonConvert.SerializeObject(levelsToSubmitScore));
		if (levelsToSubmitTime.Count == 0)
			PlayerPrefs.DeleteKey("levels.submit.time");
		else
			PlayerPrefs.SetString("levels.submit.time", JsonConvert.SerializeObject(levelsToSubmitTime));
		if (achievmentsToSubmit.Count == 0)
			PlayerPrefs.DeleteKey("achievments.submit");
		else
			PlayerPrefs.SetString("achievments.submit", JsonConvert.SerializeObject(achievmentsToSubmit));
		PlayerPrefs.Save();
		needSerialize = false;
	}
}
