// The platform services as the game uses them: Save's achievements, boards and cloud sync, InfiniteScreen's ranks,
// IAP against the unpaid store, Ads' timer, remote Settings and the log viewer, SoundButton, GameplayTweaker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Example;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestRun;

/// <summary>
/// Disposable so that after every test Dispose takes back the log subscription, the two environment
/// variables and the default settings.
/// </summary>
public class ServicesTests : IDisposable
{
	/// <summary>
	/// Reaches private and static fields and non-public constructors; Static and PaidStore.New
	/// depend on it.
	/// </summary>
	private const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Each test gets its own device, and everything Write and PutCloud produce lands in its cloud
	/// folder, including the remote settings file whose path KT_REMOTE_SETTINGS carries.
	/// </summary>
	private readonly string dir = Path.Combine(NewDevice(), "cloud");
	/// <summary>
	/// Filled by Keep once Fresh subscribes it; tests search it for lines the services print, such
	/// as "achievement &lt;id&gt; 100" and "[FMOD] VCA &lt;path&gt; &lt;volume&gt;".
	/// </summary>
	private readonly List<string> log = new List<string>();
	/// <summary>
	/// Captured when the test object is built, before Fresh changes them; an unset variable is kept
	/// as null, and setting null back in Dispose removes it.
	/// </summary>
	private readonly Dictionary<string, string> before = new[] { "KT_PLATFORM", "KT_REMOTE_SETTINGS" }.ToDictionary(name => name, Environment.GetEnvironmentVariable);

	private void Keep(string condition, string stackTrace, LogType type) => log.Add(condition);

	// A first run on this platform: empty device, empty cloud, remote settings from the given JSON.
	private void Fresh(string platform = "Android", string remote = null)
	{
		// Both variables are set before Restart and Settings.Init; a null remote removes the
		// variable, so no remote file is used.
		Environment.SetEnvironmentVariable("KT_PLATFORM", platform);
		Environment.SetEnvironmentVariable("KT_REMOTE_SETTINGS", remote == null ? null : Write("remote.json", remote));
		Restart();
		// Stops the test at once if the platform switch did not take, since the platform-named ids
		// in the tests depend on it.
		Assert.True(Application.platform.ToString() == platform, "Application.platform doesn't follow KT_PLATFORM");
		// Subscribed after Restart, so the log holds lines from here on.
		Application.logMessageReceived += Keep;
		// Last, so it reads the remote file just written.
		Settings.Init();
	}

	// A new run of the game on the same device and cloud.
	private static void Restart()
	{
		Engine.Reset();
		DropSave();
		// These private statics outlive Engine.Reset and DropSave; each is set back by name to a
		// first launch's value.
		Static(typeof(Ads), "trigger", false);
		Static(typeof(Ads), "lastAd", 0f);
		Static(typeof(KingTongueMain), "initialized", false);
		Static(typeof(KingTongueMain), "instanceCount", 0);
		Static(typeof(InfiniteScreen), "friendsLoaded", false);
	}

	/// <summary>
	/// SetValue with a null target writes a static field; a name that matches nothing makes
	/// GetField return null, and the call throws.
	/// </summary>
	private static void Static(Type type, string field, object value) => type.GetField(field, Any).SetValue(null, value);

	private static void Steps(int frames = 10)
	{
		for (int i = 0; i < frames; i++)
			Engine.Step();
	}

	private string Write(string file, string text)
	{
		File.WriteAllText(Path.Combine(dir, file), text);
		// Returns the full path, which Fresh passes on through KT_REMOTE_SETTINGS.
		return Path.Combine(dir, file);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Keep;
		foreach (var setting in before)
			Environment.SetEnvironmentVariable(setting.Key, setting.Value);
		Restart();
		Settings.Init(); // back to the default settings (no Haapi server) for the tests that follow
		Restart();
	}

	/// <summary>
	/// Every level has the score medal only and a score of 1000 times its id: SaveJson(1, 2) holds
	/// level 1 at 1000 and level 2 at 2000.
	/// </summary>
	private static string SaveJson(params int[] levels) => JsonConvert.SerializeObject(new
	{
		availablePlayers = new[] { 0 },
		levels = levels.Select(id => new { id, hasScoreMedal = true, hasTimeMedal = false, highScore = 1000 * id, bestTime = 60 }),
		isInfiniteLevelAvailable = false, infiniteLevelPlayed = false, infiniteLevelHighScore = 0, infiniteLevelHighestWave = 0
	});

	/// <summary>
	/// Android keeps the save and the uid in two googleplay- files, other platforms in one
	/// icloud.json under "save" and "gameUid"; a null uid is left out of both forms.
	/// </summary>
	private void PutCloud(string platform, string save, string gameUid)
	{
		if (platform == "Android")
		{
			Write("googleplay-save.bin", save);
			if (gameUid != null)
				Write("googleplay-save.description", gameUid);
		}
		else
			Write("icloud.json", JsonConvert.SerializeObject(new Dictionary<string, string> { ["save"] = save, ["gameUid"] = gameUid }.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value)));
	}

	private static long? Board(string id)
	{
		// Reads back through the Social API, so either platform's board ids work; the result is
		// whatever LoadScores reported within two frames, null if it did not answer or the local
		// user has no score.
		var board = Social.CreateLeaderboard();
		board.id = id;
		long? value = null;
		board.LoadScores(success => value = board.localUserScore?.value);
		Steps(2);
		return value;
	}

	// --- Save: achievements, leaderboards, cloud ---

	[Theory, InlineData("Android", "ACHIEVEMENT_ID_HOME_SCREEN"), InlineData("IPhonePlayer", "homeScreen")]
	public void AnAchievementReachesTheServiceOnceAndNotAgain(string platform, string socialId)
	{
		Fresh(platform);
		Scenes.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
		Steps();
		Home home = UnityEngine.Object.FindObjectOfType<Home>();
		// Placing the hero above the goal earns the home screen achievement on the following
		// frames, with no input.
		home.kingTongue.position = home.achievementGoal.position + Vector3.up; // the hero thrown above the home screen's goal
		Steps();
		Assert.Contains(log, line => line.Contains("achievement " + socialId + " 100"));
		// Adding it again in the same run, and again after the relaunch, must not reach the
		// service a second time.
		Achievments.Add(Achievments.homeScreen);
		Steps();
		// Written before Restart, so the next run knows the achievement was already reported.
		Save.LazySerialize();
		Restart();
		// Restart does not call Save.Init, so the new run's Save is made here.
		Save.Init();
		Steps();
		Achievments.Add(Achievments.homeScreen);
		Steps();
		// The report line is counted over both runs.
		Assert.Single(log, line => line.Contains("achievement " + socialId + " 100"));
	}

	// Android's boards: SaveTests.SubmitQueues_HoldImprovedRecordsOnceUntilTheLeaderboardTakesThem
	[Fact]
	public void LevelScoresAndTimesGoToTheirBoardsOnIOS()
	{
		Fresh("IPhonePlayer");
		Save.Init();
		Steps();
		Save.instance.SaveResult(3, 1234, 42, true, false);
		Steps();
		Save.instance.SaveResult(3, 1000, 30, false, false);
		Steps();
		// iOS ids are score.N and time.N; the board keeps 1234 against the later 1000, takes 30
		// over 42, and level 4, never played, has no score.
		Assert.Equal(1234, Board("score.3"));
		Assert.Equal(30, Board("time.3"));
		Assert.Null(Board("score.4"));
	}

	// Android's saved games: SaveTests.Cloud_SaveIsMergedBothWays
	[Fact]
	public void ICloudAndLocalSavesMergeBothWays()
	{
		Fresh("IPhonePlayer");
		// The cloud holds levels 1 and 2 and no uid; the device holds level 3 and its uid.
		PutCloud("IPhonePlayer", SaveJson(1, 2), null);
		PlayerPrefs.SetString("save", SaveJson(3));
		PlayerPrefs.SetString("gameUid", "local-uid");
		Save.Init();
		Steps(20);
		Assert.True(Save.instance.HasCompletedLevel(1) && Save.instance.HasCompletedLevel(2) && Save.instance.HasCompletedLevel(3));
		JObject cloud = JObject.Parse(File.ReadAllText(Path.Combine(dir, "icloud.json")));
		// The cloud copy is replaced by the merged save, and with no uid of its own it takes the
		// local one.
		Assert.Equal(new[] { 1, 2, 3 }, JObject.Parse((string)cloud["save"])["levels"].Select(l => (int)l["id"]).OrderBy(id => id));
		Assert.Equal("local-uid", (string)cloud["gameUid"]);
	}

	[Theory, InlineData("Android"), InlineData("IPhonePlayer")]
	public void ACloudGameIdThatDiffersIsTakenAndTheOldGhostDeleted(string platform)
	{
		var server = new AnalyticsServer();
		server.Start();
		try
		{
			// Remote settings point HaapiUrl at the local test server, so the deletion can be seen
			// there.
			Fresh(platform, "{\"HaapiUrl\": \"" + server.Url + "\"}");
			// Both sides hold the same progress but different uids.
			PutCloud(platform, SaveJson(1), "cloud-uid");
			PlayerPrefs.SetString("save", SaveJson(1));
			PlayerPrefs.SetString("gameUid", "local-uid");
			Save.Init();
			// Up to 5 s, with a 5 ms sleep between frames so the server's own thread can answer;
			// the assertions after it check the outcome.
			RunUntil(() => server.Deleted.Contains("local-uid"), 5, () => Thread.Sleep(5));
			// The cloud's uid is kept, and the local one is deleted on the server.
			Assert.Equal("cloud-uid", Save.instance.GetGameUid());
			Assert.Contains("local-uid", server.Deleted);
		}
		finally
		{
			for (int i = 0; i < 20; i++) // lets Haapi's requests in flight end before the server stops
			{
				Engine.Step();
				Thread.Sleep(10);
			}
			server.Stop();
		}
	}

	[Theory, InlineData("Android", "LEADERBOARD_ID_SCORE_0"), InlineData("IPhonePlayer", "score.0")]
	public void InfiniteScreenRanksFromTheLoadedScores(string platform, string scoreBoard)
	{
		Fresh(platform);
		Save.Init();
		Steps();
		Save.instance.SaveInfiniteResult(60000, 12);
		Steps();
		// A better score on the board than the 60000 saved on this device.
		Social.ReportScore(90000, scoreBoard, null); // this player's best, from another device
		Steps();
		var screen = B.Fill(new GameObject("InfiniteScreen", typeof(RectTransform)).AddComponent<InfiniteScreen>());
		Steps();
		// The score comes from the board, the wave from the save; as the only entry, the player
		// ranks first overall and among friends.
		Assert.Equal("90000", screen.score.text);
		Assert.Equal("12", screen.wave.text);
		Assert.Equal("#1", screen.rank.text);
		Assert.Equal("#1", screen.friendsRank.text);
	}

	// --- IAP and ads ---

	// A store that has charged the player: only a test makes one. The receipt validator still refuses its receipts.
	private class PaidStore : IStoreController, IExtensionProvider
	{
		public ProductCollection products { get; }

		/// <summary>
		/// One no-ads product; when owned it has a receipt and a transaction id, otherwise both are
		/// null.
		/// </summary>
		public PaidStore(bool owned) => products = New<ProductCollection>(new object[] { new[] { Product(owned) } });

		/// <summary>
		/// Built through non-public constructors, reached with the Any flags.
		/// </summary>
		private static T New<T>(params object[] args) => (T)Activator.CreateInstance(typeof(T), Any, null, args, null);

		private static Product Product(bool receipt) => New<Product>(new ProductDefinition("com.pelnerix.kingtongue.removeads", ProductType.NonConsumable), receipt ? "{\"Store\":\"fake\"}" : null, receipt ? "T-1" : null);

		/// <summary>
		/// Charges at once by handing IAP a product with a receipt, so BuyIAP reaches the receipt
		/// check within the same call, with no frame stepped.
		/// </summary>
		public void InitiatePurchase(Product product) => IAP.instance.ProcessPurchase(New<PurchaseEventArgs>(Product(true)));

		/// <summary>
		/// No extensions: the default of an interface type is null.
		/// </summary>
		public T GetExtension<T>() where T : IStoreExtension => default;
	}

	[Fact]
	public void TheUnpaidStoreOwnsNothingAndDeclinesThePurchase()
	{
		Fresh();
		IAP.Init();
		Steps();
		Assert.True(IAP.instance.IsInitialized());
		Assert.False(IAP.instance.hasNoAdsIAP);
		Assert.True(IAP.instance.displayAds);
		IAP.instance.BuyIAP();
		// The purchase is pending right after BuyIAP; the failure arrives on a later frame and
		// clears it.
		Assert.True(IAP.instance.isPurchasing);
		Steps();
		Assert.False(IAP.instance.isPurchasing);
		Assert.False(IAP.instance.hasNoAdsIAP);
		Assert.Contains(log, line => line.StartsWith("[IAP] OnPurchaseFailed"));
	}

	[Fact]
	public void APaidReceiptIsStillRefusedByTheValidator()
	{
		Fresh();
		var store = new PaidStore(false);
		// Skips Init: the store is handed to IAP as if the purchasing system had finished
		// initializing.
		IAP.instance.OnInitialized(store, store);
		IAP.instance.BuyIAP();
		Assert.False(IAP.instance.hasNoAdsIAP);
		Assert.True(IAP.instance.displayAds);
		// No frame is stepped, so the refusal is logged during BuyIAP itself.
		Assert.Contains("[IAP] ProcessPurchase: FAIL. Invalid receipt.", log);
	}

	[Theory, InlineData("1", true), InlineData("2.0", false)]
	public void OnIOSTheReceiptsOriginalVersionOneGrantsNoAds(string version, bool noAds)
	{
		Fresh("IPhonePlayer");
		// A private static field read by the receipt code; the value held before is put back in
		// finally so later tests see it.
		FieldInfo originalVersion = typeof(ReceiptBinding).GetField("originalApplicationVersion", BindingFlags.NonPublic | BindingFlags.Static);
		object unpaid = originalVersion.GetValue(null);
		originalVersion.SetValue(null, version);
		try
		{
			// Adding KingTongueMain runs the game's startup, which initializes IAP and reads the
			// receipt's original version.
			new GameObject("KingTongueMain").AddComponent<KingTongueMain>();
			Steps();
			// "1" grants no ads, "2.0" does not.
			Assert.Equal(noAds, IAP.instance.hasNoAdsIAP);
			Assert.Equal(!noAds, IAP.instance.displayAds);
		}
		finally
		{
			originalVersion.SetValue(null, unpaid);
		}
	}

	/// <summary>
	/// Only hosts the coroutines Ads.Show needs.
	/// </summary>
	private class Runner : MonoBehaviour { }

	private static bool AdShown(Runner runner)
	{
		Ads.Trigger();
		runner.StartCoroutine(Ads.Show());
		// Read right after StartCoroutine, which runs Show up to its first yield; the 3 s after
		// let the ad end before the next check.
		bool shown = Advertisement.isShowing;
		Engine.Run(3);
		return shown;
	}

	[Fact]
	public void AnAdShowsOnlyOnceItsTimeHasCome()
	{
		Fresh(remote: "{\"AdTimer\": 10, \"AdIncrement\": 5}");
		IAP.Init();
		Steps();
		var runner = new GameObject("runner").AddComponent<Runner>();
		Ads.ResetDisplay();
		Ads.IncrementDisplay(); // an attempt ended without a win: the next ad comes 5 s nearer
		// With AdTimer 10 less the 5 s increment the ad is due 5 s after ResetDisplay; only ten
		// frames have passed.
		Assert.False(AdShown(runner));
		Engine.Run(2.5f);
		// AdShown's 3 s and 2.5 s more are past the 5 s.
		Assert.True(AdShown(runner));
		// The ad ended within AdShown's 3 s.
		Assert.False(Advertisement.isShowing);
		// Showing an ad starts the wait again, so the next one is refused.
		Assert.False(AdShown(runner));
	}

	[Fact]
	public void NoAdWhenNoAdsIsOwned()
	{
		Fresh(remote: "{\"AdTimer\": 10}");
		var store = new PaidStore(true);
		IAP.instance.OnInitialized(store, store);
		var runner = new GameObject("runner").AddComponent<Runner>();
		// 12 s is past the 10 s timer, yet owning no-ads keeps every ad away.
		Engine.Run(12);
		Assert.False(AdShown(runner));
	}

	// --- Remote settings, log viewer, sound, tweaker ---

	[Fact]
	public void SettingsReadRemoteValuesAndTurnTheLogViewerOnAndOff()
	{
		Fresh("Android", "{\"AdTimer\": 30, \"Android_AdTimer\": 45, \"AdIncrement\": 7, \"LogViewerEnabledFor\": \"All\"}");
		// On Android the Android_ key overrides the plain one, so 45 rather than 30; AdIncrement
		// has no Android_ key, so the plain 7 holds.
		Assert.Equal(45, Settings.AdTimer);
		Assert.Equal(7, Settings.AdIncrement);
		// "All" makes the log viewer exist.
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Reporter>());
		Debug.Log("a line for the log viewer");
		Steps(2);
		Assert.True(Engine.PressGUI("Show log"));
		Steps(2);
		// Its window lists lines logged before it was opened.
		Assert.Contains("a line for the log viewer", Engine.GUILabels);
		// A later run: the values cached on the device turn it on, those that arrive a frame later turn it off
		Restart();
		Settings.Init();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Reporter>());
		// A new remote file, read on a later frame: its Android_ value "nobody" overrides "All"
		// and removes the viewer.
		Write("remote.json", "{\"AdTimer\": 30, \"LogViewerEnabledFor\": \"All\", \"Android_LogViewerEnabledFor\": \"nobody\"}");
		Steps(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Reporter>());
		Assert.Equal(30, Settings.AdTimer);
	}

	// The last volume FMOD printed for that VCA
	private float Volume(string vca) => float.Parse(log.Last(line => line.StartsWith("[FMOD] VCA " + vca + " ")).Split(' ').Last());

	[Fact]
	public void TheMusicToggleReachesItsVcaAndSurvivesARestart()
	{
		Fresh();
		var button = Prefabs.Sound("musicButton", new GameObject("Canvas", typeof(RectTransform)).transform, SoundButton.ButtonType.Music);
		Steps(1);
		Assert.True(Engine.PressButton(button));
		// Only the music VCA goes to 0; the sfx VCA stays at 1.
		Assert.Equal(0f, Volume("vca:/music"));
		Assert.Equal(1f, Volume("vca:/sfx"));
		Assert.Same(button.GetComponent<SoundButton>().offSprite, button.GetComponent<Image>().sprite);
		Save.LazySerialize();
		Restart();
		// Cleared so Volume reads only what the new run prints.
		log.Clear();
		Save.Init();
		// Init alone sets the stored mute back on the VCA.
		Assert.Equal(0f, Volume("vca:/music"));
	}

	[Fact]
	public void TheTweakerKeepsTheAdvancedProfileAndLoadsTheBeginnerOne()
	{
		Fresh();
		Scenes.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("level1");
		Engine.Run(1);
		float beginner = Player.instance.maxSpeed;
		// The level starts with the beginner profile, whose maximum speed is not 125.
		Assert.NotEqual(125f, beginner);
		Engine.SetTouchCount(3); // three fingers open or close it on a phone
		Steps(2);
		// Choosing Advanced sets the new maximum speed at once.
		Assert.True(Engine.PressGUI("Advanced"));
		Steps(1);
		Assert.Equal(125f, Player.instance.maxSpeed);
		Engine.SetTouchCount(3); // three fingers open or close it on a phone
		Steps(2);
		// With the tweaker closed again, reloading the level keeps the advanced profile.
		UnityEngine.SceneManagement.SceneManager.LoadScene("level1");
		Engine.Run(1);
		Assert.Equal(125f, Player.instance.maxSpeed);
		Engine.SetTouchCount(3); // three fingers open or close it on a phone
		Steps(2);
		Assert.True(Engine.PressGUI("Beginner"));
		Steps(1);
		// Beginner brings back the speed the level started with.
		Assert.Equal(beginner, Player.instance.maxSpeed);
	}
}
