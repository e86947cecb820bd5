/*
 * Runs the in-level pause menu and its buttons. Two flags can request a pause. The pause and back
 * buttons and Escape flip visualPause through Toggle, with animation and sounds. ToggleSilent
 * flips silencePause with no visuals. UpdatePause keeps the game paused while either flag is set.
 * Entering a pause saves the time scale and the player's interactivity, zeroes time and blocks
 * input; leaving the pause restores both. Retry and level select do nothing while a load is in
 * progress.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Code.utils;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Pause : Resetable
{
	public Button pauseButton;

	public Button backButton;

	public Button retryButton;

	public Button levelsButton;

	public Button musicButton;

	public Button sfxButton;

	public Button gameCenterButton;

	public Text levelNameText;

	public Text levelNameText2;

	public GameObject objectives;

	public Text scoreText;

	public Text timeText;

	public Image scoreMedal;

	public Image timeMedal;

	private bool silencePause;

	private bool visualPause;

	private float currentTimeScale;

	private bool currentPlayerInteractivity;

	private Animator animator;

	/// <summary>
	/// Created in Awake only when SoundManager names a pause mix event. It plays for as long as the
	/// game is paused.
	/// </summary>
	private	EventInstance mixPause;

	/// <summary>
	/// Set by the first Toggle, so the level texts are filled in once, lazily. Reset refreshes them
	/// again.
	/// </summary>
	private bool initialized;

	public bool paused { get; private set; }

	public static Pause instance { get; private set; }

	private void Awake()
	{
		Pause.instance = this;
		this.animator = base.GetComponent<Animator>();
		if (!string.IsNullOrEmpty(SoundManager.instance.pauseMixEvent))
		{
			this.mixPause = RuntimeManager.CreateInstance(SoundManager.instance.pauseMixEvent);
		}

		// The leaderboard button works only if the user was already authenticated at Awake. This
		// is not checked again later.
		gameCenterButton.interactable = Social.localUser.authenticated;
		gameCenterButton.onClick.AddListener(OnGameCenter);	
	
		this.levelsButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnLevels));
		this.retryButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnRetry));
		this.pauseButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnPause));
		this.backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnBack));
		// The menu stays hidden until Init is called.
		base.gameObject.SetActive(false);

		// On iPhone X style screens, the left-side items move 120 units right and the right-side
		// buttons move 120 units left.
		if (IPhoneX.isPresent)
		{
			RectTransform rectTransform = pauseButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 120f, rectTransform.anchoredPosition.y);
			rectTransform = levelNameText.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 120f, rectTransform.anchoredPosition.y);
			rectTransform = objectives.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + 120f, rectTransform.anchoredPosition.y);
			rectTransform = backButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
			rectTransform = retryButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
			rectTransform = levelsButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
			rectTransform = musicButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
			rectTransform = sfxButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
			rectTransform = gameCenterButton.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - 120f, rectTransform.anchoredPosition.y);
		}
	}

	public void Init()
	{
		base.gameObject.SetActive(true);
	}

	private void OnPause()
	{
		FMODUtils.Play(Sounds.uiPlaceHolder, false, this.backButton.transform);
		this.Toggle();
		KPI.ScreenVisit(ScreenName.Pause);
	}

	private void OnBack()
	{
		FMODUtils.Play(Sounds.uiBtnHome, false, this.backButton.transform);
		this.Toggle();
	}

	private void OnRetry()
	{
		// Ignoring taps during a load keeps a second restart or scene load from starting on top of
		// it.
		if (LoadingScreen.instance.loading)
		{
			return;
		}
		FMODUtils.Play(Sounds.uiBtnRetry, false, this.retryButton.transform);
		GameState.instance.Restart(false, true, false);
	}

	private void OnLevels()
	{
		if (LoadingScreen.instance.loading)
		{
			return;
		}
		FMODUtils.Play(Sounds.uiBtnLevel, false, this.levelsButton.transform);
		GameState.instance.OnQuit();
		Ads.Trigger();
		LoadingScreen.instance.Load("LevelSelect");
		KPI.ScreenVisit(ScreenName.Map);
	}

	private void OnGameCenter()
	{
		FMODUtils.Play(Sounds.uiBtnGameCenter, false, this.gameCenterButton.transform);
		// iOS opens the Game Center leaderboard "score." plus the level, and Android maps the same
		// name through Leaderboards.GetByName. Other platforms show nothing but still log the
		// visit.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.ShowLeaderboard("score." + GameState.instance.level, GK_TimeSpan.ALL_TIME);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
            PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score." + GameState.instance.level), LeaderboardTimeSpan.AllTime, null);
		}
		KPI.ScreenVisit(ScreenName.Leaderboard);
	}

	private void Update()
	{
		// The Android back button arrives as Escape, so it toggles the menu the same way as the
		// buttons.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Toggle();
		}
	}

	/// <summary>
	/// Because UpdatePause ORs the two flags, a silent pause and a visual pause can overlap. The
	/// game resumes only once both are off.
	/// </summary>
	public void ToggleSilent()
	{
		silencePause = !silencePause;
		UpdatePause();
	}

	private void Toggle()
	{
		if (!initialized)
		{
			initialized = true;
			UpdateTexts();
		}
		animator.SetTrigger("Pause");
		visualPause = !visualPause;
		// The pause sound plays when the menu opens, and the game-start sound when it closes.
		FMODUtils.Play((!visualPause) ? Sounds.uiGameStart : Sounds.uiGamePause, false, null);
		UpdatePause();
	}

	private void UpdatePause()
	{
		bool pauseRequested = silencePause || visualPause;
		// Acting only on a change matters. Otherwise a second pause request would overwrite the
		// saved time scale with zero.
		if (paused != pauseRequested)
		{
			paused = pauseRequested;
			if (paused)
			{
				// The value is read from Time.timeScale and written back through
				// KingTongueMain.timeScale. For example, pausing during 0.5 slow motion stores
				// 0.5, and resuming restores 0.5, not 1.
				currentTimeScale = Time.timeScale;
				KingTongueMain.timeScale = 0f;
				currentPlayerInteractivity = Player.instance.GetInteractivity();
				Player.instance.UpdateInteractivity(false);
				mixPause.start();
			}
			else
			{
				KingTongueMain.timeScale = currentTimeScale;
				Player.instance.UpdateInteractivity(currentPlayerInteractivity);
				mixPause.stop(STOP_MODE.ALLOWFADEOUT);
			}
		}
	}

	/// <summary>
	/// Stopping the mix and resetting the time scale here means leaving the scene while paused does
	/// not carry the silence or a zero time scale forward.
	/// </summary>
	private void OnDestroy()
	{
		this.mixPause.stop(STOP_MODE.ALLOWFADEOUT);
		this.mixPause.release();
		KingTongueMain.ResetTimeScale();
	}

	private void UpdateTexts()
	{
		this.levelNameText.text = GameState.instance.GetCurrentLevelName();
		this.levelNameText2.text = GameState.instance.GetCurrentLevelName();
		// With saved data for the level, the objectives panel replaces the plain name. It shows
		// the score and time targets plus any medals already earned. Without data, only the name
		// shows.
		LevelData level = Save.instance.GetLevel(GameState.instance.level);
		if (level != null)
		{
			this.levelNameText.gameObject.SetActive(false);
			this.objectives.SetActive(true);
			// Invariant culture keeps the number the same on every device locale.
			this.scoreText.text = GameState.instance.scoreMedal.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
			this.timeText.text = Victory.GetString(GameState.instance.timeMedal);
			this.scoreMedal.gameObject.SetActive(level.hasScoreMedal);
			this.timeMedal.gameObject.SetActive(level.hasTimeMedal);
			return;
		}
		this.levelNameText.gameObject.SetActive(true);
		this.objectives.SetActive(false);
	}

	/// <summary>
	/// Clears both pause requests and hides the menu. Texts are refreshed because the level may
	/// have changed.
	/// </summary>
	public override void Reset()
	{
		this.UpdateTexts();
		this.paused = false;
		this.silencePause = false;
		this.visualPause = false;
		base.gameObject.SetActive(false);
		this.mixPause.stop(STOP_MODE.ALLOWFADEOUT);
	}
}
