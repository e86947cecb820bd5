/*
 * Shows the end-of-level results panel and animates it. Init (level mode) or InitInfinite
 * (infinite mode) copies the run's results into fields, picks which texts and containers are
 * visible, activates the panel and starts a coroutine. The coroutine counts up score and time or
 * wave and highlights new records. In level mode it then flies newly earned medals to the counter,
 * shows any reward or unlocked world and unlocks the buttons. Both coroutines end with
 * Haapi.Unpause. Button handlers ignore clicks while a load runs, and Reset stops the animation
 * and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine.Advertisements;

public class Victory : Resetable {
    /// <summary>
    /// Shape of the crown blink: DoBlink samples it at elapsed / duration, so keys from 0 to 1
    /// cover one blink, and its value is scaled by the intensity and added to the base alpha.
    /// </summary>
    public AnimationCurve curve;
    /// <summary>
    /// Set in Awake, so the last instance to run Awake is the one other code reaches.
    /// </summary>
    public static Victory instance;
    public Text levelText;
    public Text levelInfiniteText;
    public Text highscoreText;
    public Text bestTimeText;
    public Text highscoreInfiniteText;
    public Text highestWaveText;
    public Text scoreText;
    public Text timeOrWaveText;
    public Text timeOrWaveTitleText;
    public Image completedMedal;
    public Image scoreMedal;
    public Image timeMedal;
    public Text completedMedalText;
    public Text scoreMedalText;
    public Text timeMedalText;
    public Medal medalPrefab;
    public Image medalIcon;
    public Image giftSprite;
    public Image allMedalsSprite;
    public Text medalText;
    public Sprite medalSprite;
    public Button nextButton;
    public Button retryButton;
    public Button levelsButton;
    public Button gameCenterButton;
    public GlobalAlpha topCrowns;
    public GlobalAlpha bottomCrowns;
    public RectTransform rewardContainer;
    public RectTransform leftContainer;
    public RectTransform rightContainer;
    public RectTransform leftInfiniteContainer;
    public RectTransform rightInfiniteContainer;
    public Gift gift;

    /// <summary>
    /// Results of the run being shown; time is in seconds, as GetString formats it.
    /// </summary>
    private int score;
    private int time;
    private int wave;

    /// <summary>
    /// Previous records, compared with the run's results to decide whether the new-record highlight
    /// plays.
    /// </summary>
    private int bestTime;
    private int highscore;
    private int highestWave;

    /// <summary>
    /// AddMedal increments medalCount as each new medal lands; medalCountUntilNextReward is the
    /// number shown after the slash, and it is replaced by medalCountForNextReward once a reward
    /// has been shown.
    /// </summary>
    private int medalCount;
    private int medalCountUntilNextReward;
    private int medalCountForNextReward;

    /// <summary>
    /// Medals held after this run; the justGot flags mark the ones earned by this run, which Init
    /// leaves empty so that DisplayMedal can fill them during the animation.
    /// </summary>
    private bool gotTimeMedal;
    private bool gotScoreMedal;

    private bool justGotTimeMedal;
    private bool justGotScoreMedal;
    private bool justGotCompletedMedal;

    /// <summary>
    /// When true, no infinite record exists yet, so the record texts are hidden and no record
    /// highlight plays.
    /// </summary>
    private bool firstInfinite;

    /// <summary>
    /// Identifiers passed to NewReward.Display; null or empty means there is nothing to show.
    /// </summary>
    private string justGotReward;
    private string justUnlockedNewWorld;

    /// <summary>
    /// Chooses which highscore text DisplayHighscore writes to and which mode OnRetry restarts.
    /// </summary>
    private bool infinite;

    /// <summary>
    /// Slots of the retry and next buttons after the notch shift in Awake; infinite mode moves the
    /// levels and retry buttons into them because the next button is hidden there.
    /// </summary>
    private Vector3 retryPosition, nextPosition;

    /// <summary>
    /// Looping sounds started by the count-up coroutines; each is stopped and released when its
    /// phase ends and again in OnDisable, so a panel hidden mid-animation does not leave a loop
    /// playing.
    /// </summary>
    private FMOD.Studio.EventInstance sndScoreLp;
    private FMOD.Studio.EventInstance sndTimeLp;
    private FMOD.Studio.EventInstance sndRewardLp;

    /// <summary>
    /// Write-only switch for the four buttons; the leaderboard button also stays off while the
    /// local user is not authenticated.
    /// </summary>
    private bool preventInputs {
        set {
            levelsButton.interactable = !value;
            retryButton.interactable = !value;
            nextButton.interactable = !value;
            gameCenterButton.interactable = Social.localUser.authenticated && !value;
        }
    }

    /// <summary>
    /// Hides the panel at startup; Init and InitInfinite activate it again before starting their
    /// coroutines, since Unity cannot start a coroutine on an inactive object.
    /// </summary>
    void Awake() {
        instance = this;

        gameObject.SetActive(false);
        gameCenterButton.onClick.AddListener(OnGameCenter);
        gameCenterButton.interactable = Social.localUser.authenticated;
        levelsButton.onClick.AddListener(OnLevels);
        retryButton.onClick.AddListener(OnRetry);
        nextButton.onClick.AddListener(OnNext);

        // On notched screens the level and record texts and the leaderboard button move 120 units
        // right, while the three navigation buttons and the reward container move 120 units left.
        if (Code.utils.IPhoneX.isPresent) {
            RectTransform rectTr = levelText.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x + 120, rectTr.anchoredPosition.y);

            rectTr = highscoreText.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x + 120, rectTr.anchoredPosition.y);

            rectTr = bestTimeText.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x + 120, rectTr.anchoredPosition.y);

            rectTr = levelInfiniteText.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x + 120, rectTr.anchoredPosition.y);

            rectTr = gameCenterButton.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x + 120, rectTr.anchoredPosition.y);

            rectTr = retryButton.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x - 120, rectTr.anchoredPosition.y);

            rectTr = levelsButton.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x - 120, rectTr.anchoredPosition.y);

            rectTr = nextButton.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x - 120, rectTr.anchoredPosition.y);

            rectTr = rewardContainer.GetComponent<RectTransform>();
            rectTr.anchoredPosition = new Vector2(rectTr.anchoredPosition.x - 120, rectTr.anchoredPosition.y);
        }

        // Captured after the shift above, so the positions reused by InitInfinite already include
        // it.
        retryPosition = retryButton.GetComponent<RectTransform>().anchoredPosition;
        nextPosition = nextButton.GetComponent<RectTransform>().anchoredPosition;
    }

    void OnNext() {
        if (LoadingScreen.instance.loading) {
            return;
        }

        FMODUtils.Play(Sounds.uiBtnValidation, false, nextButton.transform);

        // When this run unlocked a world, the last world index (available count minus one) is
        // passed to SetPreferredPlayer before the next scene loads.
        if (!String.IsNullOrEmpty(justUnlockedNewWorld)) {
            Save.instance.SetPreferredPlayer(Save.instance.GetAvailableWorldCount() - 1);
        }

        // Ads.Trigger runs before the scene load on the next and level-map paths, but not on
        // retry.
        Ads.Trigger();

        // Level 40 returns to the level map instead of loading a following level scene.
        if (GameState.instance.level == 40) {
            LoadingScreen.instance.Load("LevelSelect");
            KPI.ScreenVisit(UnityEngine.Analytics.ScreenName.Map);
        } else {
            LoadingScreen.instance.Load("level" + (GameState.instance.level + 1));
        }
    }

    void OnRetry() {
        if (LoadingScreen.instance.loading) {
            return;
        }

        FMODUtils.Play(Sounds.uiBtnRetry, false, retryButton.transform);

        // Restarts in the same mode the panel was opened for, using the infinite flag set by Init
        // or InitInfinite.
        GameState.instance.Restart(false, infinite, false);
    }

    void OnLevels() {
        if (LoadingScreen.instance.loading) {
            return;
        }

        FMODUtils.Play(Sounds.uiBtnHome, false, levelsButton.transform);

        Ads.Trigger();

        LoadingScreen.instance.Load("LevelSelect");
        KPI.ScreenVisit(UnityEngine.Analytics.ScreenName.Map);
    }

    /// <summary>
    /// The leaderboard id is "score." plus the level number; iOS opens it through Game Center,
    /// Android looks it up with Leaderboards.GetByName for Google Play Games, and other platforms
    /// only record the screen visit.
    /// </summary>
    void OnGameCenter() {
        FMODUtils.Play(Sounds.uiBtnGameCenter, false, gameCenterButton.transform);
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            GameCenterManager.ShowLeaderboard("score." + GameState.instance.level, GK_TimeSpan.ALL_TIME);
        } else if (Application.platform == RuntimePlatform.Android) {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score." + GameState.instance.level), GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, null);
        }
        KPI.ScreenVisit(UnityEngine.Analytics.ScreenName.Leaderboard);
    }

    /// <summary>
    /// Entry for a finished level. Every argument is stored before anything is shown because
    /// DisplayScoreCoroutine reads the fields later, and infinite must be false first so
    /// DisplayHighscore writes to the level-mode text.
    /// </summary>
    public void Init(int score, int time, int highscore, int bestTime, int objectiveScore, int objectiveTime, int medalCount, int medalCountUntilNextReward, int medalCountForNextReward, bool gotTimeMedal, bool justGotTimeMedal, bool gotScoreMedal, bool justGotScoreMedal, bool justGotCompletedMedal, string justGotReward, string justUnlockedNewWorld) {
        infinite = false;

        // Get score
        this.score = score;
        this.time = time;

        // Get highscores
        this.highscore = highscore;
        this.bestTime = bestTime;

        this.gotTimeMedal = gotTimeMedal;
        this.gotScoreMedal = gotScoreMedal;

        this.justGotTimeMedal = justGotTimeMedal;
        this.justGotScoreMedal = justGotScoreMedal;
        this.justGotCompletedMedal = justGotCompletedMedal;

        this.justGotReward = justGotReward;
        this.justUnlockedNewWorld = justUnlockedNewWorld;

        // Get medals
        this.medalCount = medalCount;

        this.medalCountUntilNextReward = medalCountUntilNextReward;
        this.medalCountForNextReward = medalCountForNextReward;

        // Buttons stay locked while a reward or new world is still to be shown;
        // DisplayScoreCoroutine unlocks them at its end, and Reset does so if the animation is cut
        // short.
        preventInputs = !String.IsNullOrEmpty(justGotReward) || !String.IsNullOrEmpty(justUnlockedNewWorld);

        // Medals held from earlier runs are drawn filled at once; those earned by this run stay
        // empty until DisplayMedal fills them.
        if (gotTimeMedal && !justGotTimeMedal) {
            SetMedalSprite(timeMedal);
        }

        if (gotScoreMedal && !justGotScoreMedal) {
            SetMedalSprite(scoreMedal);
        }

        // A just-earned completion medal means the level had not been finished before, so there
        // are no records to show and DisplayScoreCoroutine skips its record checks.
        if (!justGotCompletedMedal) {
            SetMedalSprite(completedMedal);

            highscoreText.gameObject.SetActive(true);
            bestTimeText.gameObject.SetActive(true);

            DisplayBestTime(bestTime);
            DisplayHighscore(highscore);
        } else {
            highscoreText.gameObject.SetActive(false);
            bestTimeText.gameObject.SetActive(false);
        }

        highscoreInfiniteText.gameObject.SetActive(false);
        highestWaveText.gameObject.SetActive(false);

        leftContainer.gameObject.SetActive(true);
        rightContainer.gameObject.SetActive(true);
        leftInfiniteContainer.gameObject.SetActive(false);
        rightInfiniteContainer.gameObject.SetActive(false);

        levelText.text = GameState.instance.GetCurrentLevelName();
        levelText.gameObject.SetActive(true);
        levelInfiniteText.gameObject.SetActive(false);

        // The objective values are the targets printed beside the score and time medals.
        scoreMedalText.text = objectiveScore.ToString(CultureInfo.InvariantCulture);
        timeMedalText.text = GetString(objectiveTime);
        timeOrWaveTitleText.text = "Time :";

        SetMedalCount();

        // Must come before StartCoroutine; see Awake.
        gameObject.SetActive(true);

        StartCoroutine(DisplayScoreCoroutine());
    }

    /// <summary>
    /// Entry for a finished infinite run: it shows the wave instead of the time, hides the next
    /// button and reward container, and moves the levels and retry buttons into the retry and next
    /// slots. No medal or reward step follows.
    /// </summary>
    public void InitInfinite(int score, int wave, int highscore, int highestWave, bool firstInfinite) {
        infinite = true;

        this.score = score;
        this.wave = wave;

        this.highscore = highscore;
        this.highestWave = highestWave;

        this.firstInfinite = firstInfinite;

        if (!firstInfinite) {
            highscoreInfiniteText.gameObject.SetActive(true);
            highestWaveText.gameObject.SetActive(true);

            DisplayHighscore(highscore);
            DisplayHighestWave(highestWave);
        } else {
            highscoreInfiniteText.gameObject.SetActive(false);
            highestWaveText.gameObject.SetActive(false);
        }

        levelsButton.GetComponent<RectTransform>().anchoredPosition = retryPosition;
        retryButton.GetComponent<RectTransform>().anchoredPosition = nextPosition;

        highscoreText.gameObject.SetActive(false);
        bestTimeText.gameObject.SetActive(false);

        nextButton.gameObject.SetActive(false);
        rewardContainer.gameObject.SetActive(false);

        leftContainer.gameObject.SetActive(false);
        rightContainer.gameObject.SetActive(false);
        leftInfiniteContainer.gameObject.SetActive(true);
        rightInfiniteContainer.gameObject.SetActive(true);        

        levelText.gameObject.SetActive(false);
        levelInfiniteText.gameObject.SetActive(true);

        gameObject.SetActive(true);

        timeOrWaveTitleText.text = "Wave :";

        StartCoroutine(DisplayInfiniteScoreCoroutine());
    }

    /// <summary>
    /// Infinite-mode result animation started by InitInfinite.
    /// </summary>
    IEnumerator DisplayInfiniteScoreCoroutine() {
        // Play sound
        FMODUtils.Play(Sounds.uiVictoryPannelClose, false);

        float highlightHighScoreDuration = 0;

        // Compute strings
        string expectedWave = wave.ToString(CultureInfo.InvariantCulture);

        // Display score
        this.sndScoreLp = FMODUtils.Play(Sounds.uiVictoryScore, false);
        // Counts up in steps of 0.03 s: i runs from 0 to 1 for the score, while the wave uses i /
        // 1.75, so it reaches only about 57% during this loop. Example: a wave of 14 shows (int)(1
        // / 1.75 * 14) = 8 when the score phase ends.
        for (float i = 0; i < 1; i += 0.03f) {
            // A zero score would stay at 0 the whole time, so random digits flicker instead.
            if (score == 0) {
                scoreText.text = UnityEngine.Random.Range(0, 10).ToString(CultureInfo.InvariantCulture);
            } else {
                scoreText.text = ((int)(i / 1 * score)).ToString(CultureInfo.InvariantCulture);
            }
            // GetRandomString keeps digits that already match the final wave text and randomises
            // the rest; for a non-negative wave the counted value never exceeds it, so its text is
            // never longer than expectedWave.
            timeOrWaveText.text = GetRandomString(((int)(i / 1.75f * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
            yield return new WaitForSeconds(0.03f);
        }

        scoreText.text = score.ToString(CultureInfo.InvariantCulture);

        // The in-game HUD is hidden once the score has settled.
        Score.instance.gameObject.SetActive(false);
        PowerFeedback.instance.gameObject.SetActive(false);
        Timer.instance.gameObject.SetActive(false);
        Pause.instance.gameObject.SetActive(false);

        this.sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndScoreLp.release();

        FMODUtils.Play(Sounds.uiVictoryScoreEnd, false);

        // On a new score record the wave keeps counting for 0.2 s more while the highlight plays;
        // the next loop then starts at 1.2, so the wave still ends at i = 1.75.
        if (!firstInfinite && score > highscore) {
            // New record for score
            FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

            DisplayHighscore(score);
            Bounce.Do(this, highscoreInfiniteText, 0.1f, 0.2f);
            Bounce.Do(this, scoreText, 0.1f, 0.2f);
            Flash.Do(this, highscoreInfiniteText, 0.2f);
            Flash.Do(this, scoreText, 0.2f);

            highlightHighScoreDuration = 0.2f;
            for (float i = 1; i < 1 + highlightHighScoreDuration; i += 0.03f) {
                timeOrWaveText.text = GetRandomString(((int)(i / 1.75f * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
                yield return new WaitForSeconds(0.03f);
            }
        }

        // Display wave
        for (float i = 1 + highlightHighScoreDuration; i < 1.75f; i += 0.03f) {
            timeOrWaveText.text = GetRandomString(((int)(i / 1.75f * wave)).ToString(CultureInfo.InvariantCulture), expectedWave);
            yield return new WaitForSeconds(0.03f);
        }
        timeOrWaveText.text = expectedWave;

        // A wave record gets the same sound, bounce and flash, and the coroutine waits 0.2 s
        // before finishing.
        if (!firstInfinite && wave > highestWave) {
            // New record for wave
            FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

            DisplayHighestWave(wave);
            Bounce.Do(this, highestWaveText, 0.1f, 0.2f);
            Bounce.Do(this, timeOrWaveText, 0.1f, 0.2f);
            Flash.Do(this, highestWaveText, 0.2f);
            Flash.Do(this, timeOrWaveText, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }


        Haapi.Unpause();
    }

    /// <summary>
    /// Level-mode animation started by Init, in this order: score and time count-up, record
    /// highlights, a 0.6 s pause, one flight per newly earned medal (completion, then score, then
    /// time), the reward, the unlocked world, then the buttons are unlocked.
    /// </summary>
    IEnumerator DisplayScoreCoroutine() {
        // Play sound
        FMODUtils.Play(Sounds.uiVictoryPannelClose, false);

        float highlightHighScoreDuration = 0;

        // Compute strings
        string expectedTime = GetString(time);

        // Display score
        this.sndScoreLp = FMODUtils.Play(Sounds.uiVictoryScore, false);
        this.sndTimeLp = FMODUtils.Play(Sounds.uiVictoryTime, false);
        for (float i = 0; i < 1; i += 0.03f) {
            scoreText.text = ((int)(i / 1 * score)).ToString(CultureInfo.InvariantCulture);
            // Time uses the same i / 1.75 scaling as the wave; for 70 s it shows GetString(40) =
            // "00:40" when the score phase ends.
            timeOrWaveText.text = GetRandomString(GetString((int)(i / 1.75f * time)), expectedTime);
            yield return new WaitForSeconds(0.03f);
        }
        scoreText.text = score.ToString(CultureInfo.InvariantCulture);

        Score.instance.gameObject.SetActive(false);
        PowerFeedback.instance.gameObject.SetActive(false);
        Timer.instance.gameObject.SetActive(false);
        Pause.instance.gameObject.SetActive(false);

        this.sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndScoreLp.release();

        FMODUtils.Play(Sounds.uiVictoryScoreEnd, false);

        // Records are compared only when the level had been completed before; a higher score beats
        // the old record.
        if (!justGotCompletedMedal && score > highscore) {
            // New record for score
            FMODUtils.Play(Sounds.uiVictoryNewRecord, false);

            DisplayHighscore(score);
            Bounce.Do(this, highscoreText, 0.1f, 0.2f);
            Bounce.Do(this, scoreText, 0.1f, 0.2f);
            Flash.Do(this, highscoreText, 0.2f);
            Flash.Do(this, scoreText, 0.2f);

            highlightHighScoreDuration = 0.2f;
            for (float i = 1; i < 1 + highlightHighScoreDuration; i += 0.03f) {
                timeOrWaveText.text = GetRandomString(GetString((int)(i / 1.75f * time)), expectedTime);
                yield return new WaitForSeconds(0.03f);
            }
        }

        // Display time
        for (float i = 1 + highlightHighScoreDuration; i < 1.75f; i += 0.03f) {
            timeOrWaveText.text = GetRandomString(GetString((int)(i / 1.75f * time)), expectedTime);
            yield return new WaitForSeconds(0.03f);
        }

        this.sndTimeLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndTimeLp.release();

        FMODUtils.Play(Sounds.uiVictoryTimeEnd, false);

        timeOrWaveText.text = expectedTime;

        // For time, a lower value beats the old record.
        if (!justGotCompletedMedal && time < bestTime) {
            // New record for time
            FMODUtils.Play(Sounds.uiVictoryNewRecord, false);
            DisplayBestTime(time);
            Bounce.Do(this, bestTimeText, 0.1f, 0.2f);
            Bounce.Do(this, timeOrWaveText, 0.1f, 0.2f);
            Flash.Do(this, bestTimeText, 0.2f);
            Flash.Do(this, timeOrWaveText, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }
        
        yield return new WaitForSeconds(0.6f);

        if (justGotCompletedMedal) {
            yield return StartCoroutine(DisplayMedal(completedMedal, completedMedalText));
            AddMedal();
            yield return new WaitForSeconds(0.05f);
        }

        if (justGotScoreMedal) {
            // The score medal gets factor 4 when the time medal was already held before this run,
            // since no time medal flight follows it; otherwise it gets 2.
            bool isLastMedal = gotTimeMedal && !justGotTimeMedal;
            yield return StartCoroutine(DisplayMedal(scoreMedal, scoreMedalText, isLastMedal ? 4 : 2));
            AddMedal();
            yield return new WaitForSeconds(0.05f);
        }

        if (justGotTimeMedal) {
            // The time medal flies last whenever it is earned, so it gets factor 4 whenever the
            // score medal is held, whether earned now or earlier.
            bool isLastMedal = gotScoreMedal;
            yield return StartCoroutine(DisplayMedal(timeMedal, timeMedalText, isLastMedal ? 4 : 2));
            AddMedal();
            yield return new WaitForSeconds(0.05f);
        }

        // The gift bounces while the whole counter blinks in steps of 0.075 s for i from 0 to 1.5,
        // about 20 steps. After that, NewReward shows the reward.
        if (!String.IsNullOrEmpty(justGotReward)) {
            gift.Bounce();
            yield return new WaitForSeconds(0.1f);
            bool alternate = true;
            for (float i = 0; i < 1.5f; i += 0.075f) {
                SetMedalCount(alternate ? 2 : 0);
                alternate = !alternate;
                yield return new WaitForSeconds(0.075f);
            }
            gift.Stop();
            SetMedalCount();

            // A count of 120 swaps the gift for the all-medals image and skips the next-target
            // update.
            allMedalsSprite.gameObject.SetActive(medalCount == 120);
            giftSprite.gameObject.SetActive(medalCount != 120);

            yield return StartCoroutine(NewReward.instance.Display(justGotReward, false));

            if (medalCount != 120) {
                yield return StartCoroutine(DisplayNextReward());
            }

            yield return new WaitForSeconds(0.05f);
        }

        if (!String.IsNullOrEmpty(justUnlockedNewWorld)) {
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(NewReward.instance.Display(justUnlockedNewWorld, true));
            yield return new WaitForSeconds(0.05f);
        }

        // Unlocks the buttons that Init locked.
        preventInputs = false;

        Haapi.Unpause();
    }

    /// <summary>
    /// Blinks only the target after the slash for about 14 steps of 0.075 s, then replaces it with
    /// medalCountForNextReward so the counter shows progress toward the following reward.
    /// </summary>
    IEnumerator DisplayNextReward() {
        this.sndRewardLp = FMODUtils.Play(Sounds.uiVictoryReward, false);

        bool alternate = true;
        for (float i = 0; i < 1; i += 0.075f) {
            SetMedalCount(alternate ? 1 : 0);
            alternate = !alternate;
            yield return new WaitForSeconds(0.075f);
        }
        medalCountUntilNextReward = medalCountForNextReward;
        SetMedalCount();

        this.sndRewardLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndRewardLp.release();

        FMODUtils.Play(Sounds.uiVictoryRewardEnd, false);
    }

    /// <summary>
    /// Bounces the slot's text and image with strengths scaled by factor, flashes the text, blinks
    /// the crowns and fills the empty slot. It then spawns a Medal there and waits for its Execute
    /// coroutine, given medalIcon's transform. factor is also passed to the sound as its "crown"
    /// parameter.
    /// </summary>
    IEnumerator DisplayMedal(Image source, Text text, float factor = 1) {
        FMODUtils.Play(Sounds.uiVictoryCrownNew, false, "crown", factor);

        Bounce.Do(this, text, 0.1f * factor, 0.3f);
        Bounce.Do(this, source, 0.175f * factor, 0.3f);
        Flash.Do(this, text, 0.3f);
        Blink();

        SetMedalSprite(source);
        Medal medal = Instantiate(medalPrefab, source.transform.position, Quaternion.identity);
        // Parented to the panel so Reset finds it among its children; set as last sibling so it
        // draws above the other UI.
        medal.GetComponent<RectTransform>().SetParent(transform);
        medal.transform.SetAsLastSibling();
        yield return StartCoroutine(medal.Execute(medalIcon.transform));
    }

    /// <summary>
    /// Called after each medal flight, so the counter rises by one as each medal lands.
    /// </summary>
    void AddMedal() {
        FMODUtils.Play(Sounds.uiVictoryCrownAdd, false);

        Bounce.Do(this, medalIcon, 0.1f, 0.2f);
        Bounce.Do(this, medalText, 0.1f, 0.2f);
        Bounce.Do(this, giftSprite, 0.1f, 0.2f);
        medalCount++;
        SetMedalCount();
    }

    /// <summary>
    /// Turns an empty slot into a held medal: medal sprite, white tint and its Shadow enabled.
    /// </summary>
    void SetMedalSprite(Image emptyMedal) {
        emptyMedal.sprite = medalSprite;
        emptyMedal.color = Color.white;
        emptyMedal.GetComponent<Shadow>().enabled = true;
    }

    /// <summary>
    /// blink 1 hides the target after the slash, 2 hides the whole text, and any other value shows
    /// it all; hidden parts use a fully transparent rich-text colour, so they stay in the string.
    /// Example: 7 medals toward 10 gives "7/10", and with blink 1 only "7/" is visible.
    /// </summary>
    void SetMedalCount(int blink = 0) {
        if (blink == 1) {
            medalText.text = medalCount + "/<color=#00000000>" + medalCountUntilNextReward + "</color>";
        } else if (blink == 2) {
            medalText.text = "<color=#00000000>" + medalCount + "/" + medalCountUntilNextReward + "</color>";
        } else {
            medalText.text = medalCount + "/" + medalCountUntilNextReward;
        }
    }

    /// <summary>
    /// Formats seconds as mm:ss; for example, 125 gives minutes 2 and remainder 5, so "02:05".
    /// Minutes are not wrapped into hours, so 6000 gives "100:00".
    /// </summary>
    public static string GetString(int seconds) {
        int minutes = (int)(seconds / 60f);
        int secondsRemaining = (int)Mathf.Ceil(seconds % 60f);
        if (secondsRemaining == 60) {
            secondsRemaining = 0;
            minutes++;
        }
        return minutes.ToString("00") + ":" + secondsRemaining.ToString("00");
    }

    /// <summary>
    /// Builds a string as long as current, keeping each character equal to expected's character at
    /// the same index and putting a random digit elsewhere, so a ':' stays fixed. expected must be
    /// at least as long as current. Example: "00:41" against "01:45" keeps "0", ":" and "4" and
    /// randomises two digits, giving something like "07:43".
    /// </summary>
    static string GetRandomString(string current, string expected) {
        StringBuilder displayed = new StringBuilder();
        for (int i = 0; i < current.Length; i++) {
            displayed.Append(expected[i] == current[i] ? current[i] : UnityEngine.Random.Range(0, 10).ToString(CultureInfo.InvariantCulture)[0]);
        }
        return displayed.ToString();
    }

    void DisplayHighestWave(int wave) {
        highestWaveText.text = String.Format("Highest Wave : {0}", wave);
    }

    void DisplayBestTime(int bestTime) {
        bestTimeText.text = String.Format("Best Time : {0}", GetString(bestTime));
    }

    /// <summary>
    /// Writes to the infinite or level text according to the infinite flag, so that flag must be
    /// set before the first call.
    /// </summary>
    void DisplayHighscore(int highscore) {
        if (infinite) {
            highscoreInfiniteText.text = String.Format("Highscore : {0}", highscore);
        } else {
            highscoreText.text = String.Format("Highscore : {0}", highscore);
        }
    }

    /// <summary>
    /// Blinks both crown groups. The coroutines run on the GlobalAlpha objects, so
    /// StopAllCoroutines in Reset does not stop them. Only the bottom group's coroutine is
    /// returned.
    /// </summary>
    Coroutine Blink(float intensity = 0.6f, float duration = 0.3f) {
        Blink(topCrowns, intensity, duration);
        return Blink(bottomCrowns, intensity, duration);
    }

    Coroutine Blink(GlobalAlpha globalAlpha, float intensity, float duration) {
        return globalAlpha.StartCoroutine(DoBlink(globalAlpha, intensity, duration));
    }

    /// <summary>
    /// Once per frame it adds curve(elapsed / duration) * intensity to the alpha read at the start,
    /// then restores that base alpha when the duration has passed.
    /// </summary>
    IEnumerator DoBlink(GlobalAlpha globalAlpha, float intensity, float duration) {
        float currentAlpha = globalAlpha.alpha;
        float elapsed = 0;
        do {
            globalAlpha.Apply(currentAlpha + curve.Evaluate(elapsed / duration) * intensity);
            elapsed += Time.deltaTime;
            yield return null;
        } while (elapsed < duration);
        globalAlpha.Apply(currentAlpha);
    }

    void Complete() {
        GameState.CleanUp();
    }

    /// <summary>
    /// Runs whenever the panel is deactivated, including from Reset, and stops any loop sound still
    /// playing.
    /// </summary>
    void OnDisable() {
        this.sndRewardLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndRewardLp.release();

        this.sndTimeLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndTimeLp.release();

        this.sndScoreLp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        this.sndScoreLp.release();
    }

    /// <summary>
    /// Unlocks the buttons, resets every Medal spawned under the panel and stops this component's
    /// coroutines. It then hides the panel, which also runs OnDisable.
    /// </summary>
    public override void Reset() {
        preventInputs = false;
        Medal[] medals = GetComponentsInChildren<Medal>();
        foreach (Medal medal in medals) {
            medal.Reset();
        }
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
}
