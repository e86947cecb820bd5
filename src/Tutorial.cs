/*
 * Runs three tutorial steps as coroutines that pause play and wait for player input. Each step
 * waits, shows the grey overlay, sets KingTongueMain.timeScale to zero, waits one real-time
 * second, then shows a prompt and loops a waiting sound. When the player responds, the step
 * resumes play, hides the prompt and finally sets state to 1, 2 or 3. Reset stops coroutines
 * started here and hides every prompt. The target button's listener sets the clicked flag that two
 * steps poll.
 */
using System.Collections;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : Resetable
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened Tutorial.
    /// </summary>
    public static Tutorial instance { get; private set; }

    /// <summary>
    /// 0 after Reset, then 1, 2 or 3 when the matching step finishes.
    /// </summary>
    public int state { get; set; }

    public GameObject target;
    public GameObject release;
    public GameObject power;
    public GameObject grey;

    /// <summary>
    /// Set by the target button and cleared only in ResetTuto.
    /// </summary>
    bool clicked;
    /// <summary>
    /// Each step overwrites this with a new looping sound instance.
    /// </summary>
    private EventInstance m_waitingPlayerLp;

    private void Awake()
    {
        instance = this;

        // Registered once here; Reset leaves this listener in place.
        target.GetComponentInChildren<Button>().onClick.AddListener(Clicked);

        Reset();
    }

    public void ResetTuto()
    {
        clicked = false;
        target.SetActive(false);
        release.SetActive(false);
        power.SetActive(false);
        grey.SetActive(false);
        SoundManager.instance.SetLastPunchMix(false);
    }

    public override void Reset()
    {
        state = 0;
        // Cancels coroutines started on this component, including Wait timers, before the prompts
        // are hidden.
        StopAllCoroutines();
        ResetTuto();
    }

    void Clicked()
    {
        clicked = true;
    }

    public IEnumerator DisplayMoveTuto()
    {
        // Stays the zero vector if no direct child of Level is named HookPoint, because only
        // direct children are searched.
        Vector3 hook = default;
        foreach (Transform child in Level.instance.transform)
        {
            if (child.name.Equals("HookPoint"))
            {
                hook = child.position;
                break;
            }
        }

        yield return new WaitForSeconds(1.0f);

        SoundManager.instance.SetLastPunchMix(true);
        grey.SetActive(true);

        // The Wait that follows uses unscaled time, so it still ends while play is frozen.
        KingTongueMain.timeScale = 0.0f;
        yield return Wait(1f);

        target.SetActive(true);
        // Places the UI target at the hook's screen position.
        target.transform.position = RectTransformUtility.WorldToScreenPoint(Camera2D.instance.cam, hook);
        m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);

        while (!clicked) yield return null;
        // Reached only after a click on the target button.
        m_waitingPlayerLp.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        m_waitingPlayerLp.release();

        FMODUtils.Play(Sounds.uiTutoActionPlayer, false, target.transform);
        SoundManager.instance.SetLastPunchMix(false);

        Player.instance.StartHook(hook);

        KingTongueMain.ResetTimeScale();
        target.SetActive(false);
        grey.SetActive(false);

        yield return new WaitForSeconds(3.2f);

        SoundManager.instance.SetLastPunchMix(true);
        grey.SetActive(true);
        KingTongueMain.timeScale = 0.0f;
        yield return Wait(1f);

        release.SetActive(true);
        m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);

        while (!Input.GetMouseButtonDown(0)) yield return null;
        // Any left mouse press ends this wait, not only a click on a button.
        SoundManager.instance.SetLastPunchMix(false);
        m_waitingPlayerLp.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        FMODUtils.Play(Sounds.uiTutoActionPlayer, false, target.transform);

        Player.instance.StopHook();

        KingTongueMain.ResetTimeScale();
        release.SetActive(false);
        grey.SetActive(false);
        Player.instance.UpdateInteractivity(true);

        // state becomes 1 only after this final five-second delay.
        yield return new WaitForSeconds(5f);
        FMODUtils.Play(Sounds.uiGameTransition);
        state = 1;
    }

    public IEnumerator DisplayKillBananaTuto()
    {
        yield return new WaitForSeconds(2.0f);

        grey.SetActive(true);

        SoundManager.instance.SetLastPunchMix(true);
        KingTongueMain.timeScale = 0.0f;
        yield return Wait(1f);

        target.SetActive(true);
        // Expects at least one mob; an empty collection makes this index fail.
        Vector3 bananaPosition = GameState.instance.currentMobs[0].transform.position;
        target.transform.position = RectTransformUtility.WorldToScreenPoint(Camera2D.instance.cam, bananaPosition);
        m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);
        while (!clicked) yield return null;
        m_waitingPlayerLp.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        SoundManager.instance.SetLastPunchMix(false);

        Player.instance.StartHook(bananaPosition);

        KingTongueMain.ResetTimeScale();
        target.SetActive(false);
        grey.SetActive(false);
        yield return new WaitForSeconds(3f);
        FMODUtils.Play(Sounds.uiGameTransition);
        state = 2;
    }

    public IEnumerator DisplayPowerTuto()
    {
        yield return new WaitForSeconds(1.8f);
        SoundManager.instance.SetLastPunchMix(true);
        grey.SetActive(true);

        KingTongueMain.timeScale = 0.0f;
        // Saves the sibling index so draw order can be restored; the last sibling draws above the
        // grey overlay.
        int sibling = PowerFeedback.instance.transform.GetSiblingIndex();
        PowerFeedback.instance.transform.SetAsLastSibling();
        yield return Wait(1f);

        PowerFeedback.instance.SetReadyForTuto();

        yield return Wait(2.5f);
        power.SetActive(true);

        m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, PowerFeedback.instance.transform);
        // Checked once per frame until PowerFeedback reports the expected input.
        while (!PowerFeedback.instance.inputCheck())
            yield return null;
        SoundManager.instance.SetLastPunchMix(false);
        m_waitingPlayerLp.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        // Restores the saved draw order before activating the power.
        PowerFeedback.instance.transform.SetSiblingIndex(sibling);
        PowerFeedback.instance.Activate();

        KingTongueMain.ResetTimeScale();
        power.SetActive(false);
        grey.SetActive(false);
        yield return new WaitForSeconds(3f);
        FMODUtils.Play(Sounds.uiGameTransition);
        state = 3;
    }

    /// <summary>
    /// Started on this component so Reset can cancel it; the caller yields this Coroutine until it
    /// ends.
    /// </summary>
    Coroutine Wait(float duration)
    {
        return StartCoroutine(WaitCoroutine(duration));
    }

    static IEnumerator WaitCoroutine(float duration)
    {
        // Counts down using unscaled frame time, so a 1 s wait takes about 60 frames at 60 fps
        // whatever the time scale; a zero duration ends at once.
        while (duration > 0.0f)
        {
            yield return null;
            duration -= Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Stops and releases the current waiting loop when the component is disabled.
    /// </summary>
    void OnDisable()
    {
        // Eh, stop sounds
        m_waitingPlayerLp.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        m_waitingPlayerLp.release();
    }
}
