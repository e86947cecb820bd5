/*
 * Sends gameplay, monetization and ad analytics to up to three back ends. Haapi receives events
 * with a hand-built JSON key/value fragment that has no surrounding braces, Unity Analytics
 * receives events with a dictionary, and Adjust receives events for a few milestones. Each method
 * is a stateless wrapper called by gameplay code, and level names come from
 * GameState.GetLevelName. Boolean values go through the private ToString so they appear as JSON
 * literals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using com.adjust.sdk;

public static class KPI
{
    /// <summary>
    /// Also records a visit to the Map screen.
    /// </summary>
    public static void ClickLevelMenu()
    {
        Haapi.SendEvent(GameEvent.CLICK_LEVEL_MENU);
        ScreenVisit(ScreenName.Map);
    }

    public static void ClickStart()
    {
        Haapi.SendEvent(GameEvent.CLICK_START);
    }

    public static void ScreenVisit(ScreenName screen)
    {
        AnalyticsEvent.ScreenVisit(screen);
    }

    public static void Twitter(string name)
    {
        AnalyticsEvent.Custom("Twitter", new Dictionary<string, object>
        {
            { "name", name },
        });
    }

    /// <summary>
    /// Sent only to Unity Analytics; Haapi gets no event for a quit.
    /// </summary>
    public static void LevelQuit(int level, int character, int wave, int longestStreak)
    {
        AnalyticsEvent.LevelQuit(GameState.GetLevelName(level), level, new Dictionary<string, object>
        {
            { "character", character },
            { "wave", wave },
            { "longestStreak", longestStreak },
        });
    }

    public static void LevelStart(int level, int character)
    {
        // For example, level 3 with character 2 gives the fragment "level_id":3,"character_id":2.
        Haapi.SendEvent(GameEvent.LEVEL_START,
            string.Format("\"level_id\":{0},\"character_id\":{1}", level, character)
        );
        AnalyticsEvent.LevelStart(GameState.GetLevelName(level), level, new Dictionary<string, object>
        {
            { "character", character },
        });
    }

    public static void WaveWin(int level, int character, int wave)
    {
        Haapi.SendEvent(GameEvent.WAVE_WIN,
            string.Format("\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2}", level, character, wave)
        );
    }

    public static void LevelFail(int level, int character, int wave, int bananaType, int playerX, int playerY, int longestStreak)
    {
        // InvariantCulture fixes the number formatting of this payload regardless of device
        // locale.
        Haapi.SendEvent(GameEvent.LEVEL_FAIL,
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2},\"killer_banana_type_id\":{3},\"death_location_x\":{4},\"death_location_y\":{5},\"longest_streak\":{6}", level, character, wave, bananaType, playerX, playerY, longestStreak)
        );
        AnalyticsEvent.LevelFail(GameState.GetLevelName(level), level, new Dictionary<string, object>
        {
            { "character", character },
            { "wave", wave },
            { "bananaType", bananaType },
            { "playerX", playerX },
            { "playerY", playerY },
            { "longestStreak", longestStreak },
        });
    }

    public static void LevelWin(int level, int character, int score, int seconds, bool timeMedalObtained, bool scoreMedalObtained, int longestStreak)
    {
        // For example, score 1500 with the time medal won gives
        // ..."score":1500,...,"time_medal_obtained":true,... in the fragment.
        Haapi.SendEvent(GameEvent.LEVEL_WIN, 
            string.Format("\"level_id\":{0},\"character_id\":{1},\"score\":{2},\"time_seconds\":{3},\"time_medal_obtained\":{4},\"score_medal_obtained\":{5},\"longest_streak\":{6}", level, character, score, seconds, ToString(timeMedalObtained), ToString(scoreMedalObtained), longestStreak)
        );
        AnalyticsEvent.LevelComplete(GameState.GetLevelName(level), level, new Dictionary<string, object>
        {
            { "character", character },
            { "score", score },
            { "seconds", seconds },
            { "timeMedalObtained", timeMedalObtained },
            { "scoreMedalObtained", scoreMedalObtained },
            { "longestStreak", longestStreak },
        });
        // Adjust gets a milestone event only for winning level 1.
        if (level == 1)
        {
            AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_LEVEL1_WIN");
            Adjust.trackEvent(adjustEvent);
        }
    }

    /// <summary>
    /// Reported to Unity Analytics as a LevelComplete under the same level name as LevelWin; it
    /// differs there only by its fields, such as wave, bananaType and the death position.
    /// </summary>
    public static void InfiniteMode(int level, int character, int wave, int bananaType, int playerX, int playerY, int score, int seconds, int longestStreak)
    {
        Haapi.SendEvent(GameEvent.INFINITE_MODE_END, 
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2},\"killer_banana_type_id\":{3},\"death_location_x\":{4},\"death_location_y\":{5},\"score\":{6},\"time_seconds\":{7},\"longest_streak\":{8}", level, character, wave, bananaType, playerX, playerY, score, seconds, longestStreak)
        );
        AnalyticsEvent.LevelComplete(GameState.GetLevelName(level), level, new Dictionary<string, object>
        {
            { "character", character },
            { "wave", wave },
            { "bananaType", bananaType },
            { "playerX", playerX },
            { "playerY", playerY },
            { "score", score },
            { "seconds", seconds },
            { "longestStreak", longestStreak },
        });
    }

    public static void PowerFull(int character, int level)
    {
        Haapi.SendEvent(GameEvent.POWER_FULL,
            string.Format("\"character_id\":{0},\"level_id\":{1}", character, level)
        );
    }

    public static void PowerUsage(int character, int level)
    {
        Haapi.SendEvent(GameEvent.POWER_USAGE,
            string.Format("\"character_id\":{0},\"level_id\":{1}", character, level)
        );
    }

    public static void ComboMaxWasReached(int character, int comboCount, int comboDuration, int level)
    {
        Haapi.SendEvent(GameEvent.COMBO_MAX_WAS_REACHED,
            string.Format("\"character_id\":{0},\"combo_count\":{1},\"combo_duration_seconds\":{2},\"level_id\":{3}", character, comboCount, comboDuration, level)
        );
    }

    public static void BananaKill(int character, int bananaType, int bananaDeathType, int level)
    {
        Haapi.SendEvent(GameEvent.BANANA_KILL,
            string.Format("\"character_id\":{0},\"banana_type_id\":{1},\"banana_death_type\":{2},\"level_id\":{3}", character, bananaType, bananaDeathType, level)
        );
    }

    public static void AttitudeUnlock(int attitude)
    {
        Haapi.SendEvent(GameEvent.ATTITUDE_UNLOCK,
            string.Format("\"attitude_id\":{0}", attitude)
        );
    }

    public static void CharacterUnlock(int character)
    {
        Haapi.SendEvent(GameEvent.CHARACTER_UNLOCK,
            string.Format("\"character_id\":{0}", character)
        );
    }

    /// <summary>
    /// The unlock date goes only to Haapi, while Unity Analytics gets just the achievement name.
    /// </summary>
    public static void AchievementUnlock(Achievment achievement, System.DateTime date)
    {
        Haapi.SendEvent(GameEvent.ACHIEVEMENT_UNLOCK,
            string.Format("\"achievement_id\":{0}", achievement.id),
            date
        );
        AnalyticsEvent.AchievementUnlocked(achievement.name);
    }

    /// <summary>
    /// Called by KingTongueMain.Initialize, only on iOS, on a device not yet tested.
    /// </summary>
    public static void Jailbreak(bool isCracked)
    {
        Haapi.SendEvent(GameEvent.IOS_JAILBREAK, 
            string.Format("\"is_cracked\":{0}", ToString(isCracked))
        );
        AnalyticsEvent.Custom("Jailbreak");
    }

    /// <summary>
    /// Called from IAP.ProcessPurchase only for a validated purchase started by BuyIAP. Unity
    /// Analytics gets the price as a float under a fixed "store" label, while Adjust gets the
    /// double price, the currency and the transaction ID.
    /// </summary>
    public static void IapPurchased(string itemId, double localizedPrice, string currency, string transactionId)
    {
        Haapi.SendEvent(GameEvent.IAP_PURCHASED,
            string.Format("\"item_id\":\"{0}\"", itemId)
        );
        AnalyticsEvent.IAPTransaction("store", (float)localizedPrice, itemId, null, null, transactionId);
        AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_IAP_PURCHASE");
        adjustEvent.setRevenue(localizedPrice, currency); // Set the amount and currency of the event's revenue.
        adjustEvent.setTransactionId(transactionId); // Set the transaction ID to make revenue deduplication possible.
        Adjust.trackEvent(adjustEvent);
    }

    public static void DisplayAd(ShowResult result)
    {
        // A failed ad only produces the custom Ad_failed event, with no Haapi DISPLAY_AD.
        if (result == ShowResult.Failed)
        {
            AnalyticsEvent.Custom("Ad_failed");
            return;
        }

        Haapi.SendEvent(GameEvent.DISPLAY_AD);
        if (result == ShowResult.Skipped)
        {
            AnalyticsEvent.AdSkip(false);
        }
        else
        {
            AnalyticsEvent.AdComplete(false);
            AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_AD_COMPLETE");
            Adjust.trackEvent(adjustEvent);
        }
    }

    /// <summary>
    /// Produces lowercase true/false, which JSON accepts, whereas bool.ToString gives True/False.
    /// </summary>
    private static string ToString(bool value)
    {
        return value ? "true" : "false";
    }
}
