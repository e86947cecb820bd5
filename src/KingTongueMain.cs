/*
 * A boot component that, on first use, runs one-time initialization of saves, Haapi, IAP, settings
 * and Adjust, and keeps a single persistent instance alive across scenes. timeScale wraps
 * Time.timeScale and scales fixedDeltaTime with it, so physics steps follow game speed. On iOS the
 * first instance also reads the app receipt and stores the original application version, which
 * IAP.UpdateStatus treats as owning remove-ads when it equals "1". Menu music is held in a static
 * instance shared across scene loads and is only restarted when it is not playing.
 */
using FMOD.Studio;
using UnityEngine;
using com.adjust.sdk;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using System.Text.RegularExpressions;

public class KingTongueMain : MonoBehaviour
{
    private static EventInstance menuMusic;

    /// <summary>
    /// Captured once by Initialize and used as the divisor in the timeScale setter.
    /// </summary>
    public static float defaultTimeScale { get; private set; }
    public static float timeScale
    {
        get
        {
            Initialize();
            return Time.timeScale;
        }
        set
        {
            Initialize();
            // For example, with defaults of 1 and 0.02, setting 0.5 gives a fixedDeltaTime of
            // 0.01, and setting 150 is clamped to 100, giving 2.
            Time.timeScale = Mathf.Clamp(value, 0f, 100f);
            Time.fixedDeltaTime = Time.timeScale * defaultFixedDeltaTime / defaultTimeScale;
        }
    }

    public static void ResetTimeScale()
    {
        Initialize();
        timeScale = defaultTimeScale;
    }

    private const AdjustEnvironment adjustEnvironment = AdjustEnvironment.Production; // Change this to AdjustEnvironment.Sandbox in order to test in sandbox environment
    private const AdjustLogLevel adjustLogLevel = AdjustLogLevel.Suppress; // Change this to AdjustLogLevel.Verbose (or AdjustLogLevel.Debug) in order to get more output
    private static float defaultFixedDeltaTime;
    private static bool initialized = false;

    /// <summary>
    /// Guarded by a static flag, so timeScale, ResetTimeScale and Start can all call it. The time
    /// defaults are captured before anything here changes the time scale.
    /// </summary>
    private static void Initialize()
    {
        if (initialized) 
            return;

        defaultFixedDeltaTime = Time.fixedDeltaTime;
        defaultTimeScale = Time.timeScale;

        // Frame rate
        Application.targetFrameRate = 60;

        // Persistent data and settings
        Save.Init();
        Haapi.Init();
        IAP.Init();
        Settings.Init();

        //Detect JailBreak
        if(Application.platform == RuntimePlatform.IPhonePlayer && !PlayerPrefs.HasKey("JailbreakTested"))
        {
            JailBrakeDetectBinding.InitJailBreakDetect();
            bool crackStatus = JailBrakeDetectBinding.isDeviceCracked();
            PlayerPrefs.SetInt("JailbreakTested", crackStatus ? 1 : 0);
            KPI.Jailbreak(crackStatus);
        }

        // Adjust Instance
        AdjustConfig config = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", adjustEnvironment, true);
        config.setLogLevel(adjustLogLevel);
        Adjust.start(config);

        initialized = true;
    }

    void Start()
    {
        Initialize();

        FMOD.Studio.PLAYBACK_STATE playbackState;
        // Music starts when the state query fails, as for an instance never created or already
        // released by StopMusic, or when the music is not playing; a track already playing carries
        // over into the new scene.
        if (menuMusic.getPlaybackState(out playbackState) != FMOD.RESULT.OK || playbackState != PLAYBACK_STATE.PLAYING)
        {
            menuMusic = SceneManager.GetActiveScene().name.Equals("Main") ? FMODUtils.Play(Sounds.musicMenu) : FMODUtils.Play(Sounds.musicMenu, false, "menu", 1f);
        }
       
        // instanceCount is never decremented, so the first instance persists and every later copy
        // in a loaded scene destroys itself.
        if (instanceCount == 0)
        {
            instanceCount = 1;
            GameObject.DontDestroyOnLoad(gameObject);
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ReceiptBinding.InitReceipt();
                StartCoroutine(CheckReceipt());
            }
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    private static int instanceCount;

    /// <summary>
    /// Started only on iOS. When no version is cached, it polls once per frame until the receipt is
    /// non-empty. The regex takes the value after "original_application_version" = up to the
    /// semicolon, with optional quotes: "1.0"; yields 1.0. With no match, the value is empty,
    /// nothing is stored, and the next launch tries again.
    /// </summary>
    private static IEnumerator CheckReceipt()
    {
        string originalApplicationVersion;
        if(!PlayerPrefs.HasKey("OriginalApplicationVersion"))
        {
            string receipt;
            while (true)
            {
                receipt = ReceiptBinding.GetReceipt();
                if (string.IsNullOrEmpty(receipt))
                {
                    yield return null;
                    continue;
                }
                break;
            }
            Debug.Log("Receipt value : " + receipt);
            // Extract the value with regex
            Match match = Regex.Match(receipt, "\"original_application_version\"\\s=\\s\"?([^\"]+)\"?;");
            originalApplicationVersion = match.Groups[1].Value;
        }
        else
        {
            originalApplicationVersion = PlayerPrefs.GetString("OriginalApplicationVersion");
        }
        if (!string.IsNullOrEmpty(originalApplicationVersion))
        {
            // Stored only the first time, then integrity is invalidated and the status recomputed
            // so hasNoAdsIAP reflects a version of "1".
            if (!PlayerPrefs.HasKey("OriginalApplicationVersion"))
            {
                PlayerPrefs.SetString("OriginalApplicationVersion", originalApplicationVersion);
                IAP.UnvalidateIntegrity();
                IAP.instance.UpdateStatus();
                PlayerPrefs.Save();
            }
            Debug.Log("Original Application Version : " + originalApplicationVersion);
        }
    }

    public static void StopMusic()
    {
        menuMusic.stop(STOP_MODE.ALLOWFADEOUT);
        menuMusic.release();
    }
}
