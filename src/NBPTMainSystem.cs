using System;
using UnityEngine;

/// <summary>
/// Global state of the story game: server settings and session, the store, the story gauge and the
/// dates kept in PlayerPrefs (the free reward video's next time, the last login bonus).
/// </summary>
public static class NBPTMainSystem
{
    /// <summary>
    /// Prefix of every story API url; the player points it at its server.
    /// </summary>
    public static string apiURL = "http://127.0.0.1:8765/api/";
    public static string userToken = string.Empty;
    public static string deviceID = string.Empty;

    /// <summary>
    /// The persistent EventSystem object; screens deactivate it to block input during requests.
    /// </summary>
    public static GameObject eventSystemObj;

    public static UnityIAP unityIAP;
    public static Purchaser purchaser;
    /// <summary>
    /// Store products from storeitem/get; empty until then.
    /// </summary>
    public static Purchaser.PurchaseProduct[] purchaseProducts = new Purchaser.PurchaseProduct[0];
    public static bool isIAPSale;
    public static bool isIAPInitialize;
    public static bool isIAPInitializeFailed;

    /// <summary>
    /// Story tickets. The gauge refills by one every STORY_GAUGE_RECOVERY_MINUTES up to storyGaugeMax;
    /// gems can raise it above the maximum. Kept in PlayerPrefs "nbpt_story_gauge", with the time
    /// the refill counts from in "nbpt_last_date_time_*".
    /// </summary>
    public static int storyGauge;
    public static int storyGaugeMax = 5;
    const int STORY_GAUGE_RECOVERY_MINUTES = 60;

    /// <summary>
    /// Wait after a free reward video before the next one.
    /// </summary>
    const int WATCH_RECOVERY_HOURS_FREE = 3;

    /// <summary>
    /// Set by CheckLoginBonusTime: true when no login bonus was received yet today.
    /// </summary>
    public static bool isLoginBonus;

    static readonly string[] dateTimeKeys = { "year", "month", "day", "hour", "minute", "second", "millisecond" };

    public static void StoryGaugeInit()
    {
        StoryGaugeRecoverTimeCheck();
    }

    public static int StoryGaugeGet()
    {
        StoryGaugeRecoverTimeCheck();
        return storyGauge;
    }

    public static void StoryGaugeAdd(int num)
    {
        StoryGaugeRecoverTimeCheck();
        storyGauge += num;
        StoryGaugeSave();
    }

    public static void StoryGaugeDec(int num)
    {
        StoryGaugeRecoverTimeCheck();
        storyGauge = Math.Max(0, storyGauge - num);
        StoryGaugeSave();
    }

    /// <summary>
    /// Reloads the gauge and adds one ticket for every full recovery period since the stored time,
    /// up to the maximum. The leftover part of a period is kept; a full gauge restarts the count
    /// from now, so spending from full waits a whole period.
    /// </summary>
    public static void StoryGaugeRecoverTimeCheck()
    {
        DateTime now = DateTime.Now;
        DateTime last;
        storyGauge = PlayerPrefs.GetInt("nbpt_story_gauge", storyGaugeMax);
        if (storyGauge >= storyGaugeMax || !LoadDateTime("nbpt_last_date_time_", string.Empty, out last))
        {
            SaveDateTime("nbpt_last_date_time_", string.Empty, now);
        }
        else
        {
            // A clock set back gives a negative count and recovers nothing.
            int recovered = (int)((now - last).TotalMinutes / STORY_GAUGE_RECOVERY_MINUTES);
            if (recovered > 0)
            {
                storyGauge = Math.Min(storyGaugeMax, storyGauge + recovered);
                SaveDateTime("nbpt_last_date_time_", string.Empty, storyGauge >= storyGaugeMax ? now : last.AddMinutes(recovered * STORY_GAUGE_RECOVERY_MINUTES));
            }
        }
        StoryGaugeSave();
    }

    static void StoryGaugeSave()
    {
        PlayerPrefs.SetInt("nbpt_story_gauge", storyGauge);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When the next free reward video can be watched; DateTime.MinValue (already passed) if none
    /// was watched.
    /// </summary>
    public static DateTime GetWatchRecoveryTime_FREE()
    {
        DateTime time;
        LoadDateTime("nbpt_watch_ads_recovery_date_time_", string.Empty, out time);
        return time;
    }

    public static void UpdateWatchRecoveryTime_FREE()
    {
        SaveDateTime("nbpt_watch_ads_recovery_date_time_", string.Empty, DateTime.Now.AddHours(WATCH_RECOVERY_HOURS_FREE));
    }

    /// <summary>
    /// One login bonus a calendar day: sets isLoginBonus when none was saved on today's date.
    /// </summary>
    public static void CheckLoginBonusTime()
    {
        DateTime last;
        isLoginBonus = !LoadDateTime("nbpt_last_date_time_", "_loginbonus", out last) || last.Date < DateTime.Now.Date;
    }

    public static void SaveLoginBonusTime()
    {
        SaveDateTime("nbpt_last_date_time_", "_loginbonus", DateTime.Now);
    }

    /// <summary>
    /// A date is kept as seven ints, e.g. "nbpt_last_date_time_year_loginbonus".
    /// </summary>
    static void SaveDateTime(string head, string tail, DateTime time)
    {
        int[] values = { time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond };
        for (int i = 0; i < dateTimeKeys.Length; i++)
        {
            PlayerPrefs.SetInt(head + dateTimeKeys[i] + tail, values[i]);
        }
        PlayerPrefs.Save();
    }

    static bool LoadDateTime(string head, string tail, out DateTime time)
    {
        time = DateTime.MinValue;
        if (!PlayerPrefs.HasKey(head + "year" + tail))
        {
            return false;
        }
        int[] values = new int[dateTimeKeys.Length];
        for (int i = 0; i < dateTimeKeys.Length; i++)
        {
            values[i] = PlayerPrefs.GetInt(head + dateTimeKeys[i] + tail, 0);
        }
        time = new DateTime(values[0], values[1], values[2], values[3], values[4], values[5], values[6]);
        return true;
    }
}
