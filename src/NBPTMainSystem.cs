using System;
using UnityEngine;

/// <summary>
/// Global state of the story game: server settings and session, the store, the story gauge and the
/// dates kept in PlayerPrefs (the free reward video's next time, the last login bonus).
/// </summary>
public static class NBPTMainSystem
{
    /// <summary>
    /// Prefix of every story API url.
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

    // Story flow flags and the selected character (an index into userStatus.scenarioStatus).
    public static int selectCharaNumber;
    public static bool isUpdate;
    public static bool isPrologue;
    public static bool isEndPOPShow;
    public static bool isDebugTopLoaded;
    // Affection before and after the last user/scenario/finish, and whether its pop-up is due.
    public static int beforeAffection;
    public static int nowAffection;
    public static bool isShowAffectionPOP;
    // Per character (sized by character/get): story, current scenario title and affection for MyData.
    public static MyData[] mydata;
    public static AssetBundleList assetBundleList;
    // What the story player hands to user/scenario/finish.
    public static ScenarioFinishPost scenarioFinish_Post;

    // The last error body of a story request, and the last reply of each url.
    public static APIError apiError;
    public static UserStatus userStatus;
    public static ScenarioStart scenarioStart;
    public static ScenarioFinish scenarioFinish;
    public static StoryGet storyGet;
    public static StageGet stageGet;
    public static StoryStatus storyStatus;
    public static CharacterGet characterGet;
    public static InfoGet infoGet;
    public static PresentGet presentGet;
    public static PresentAdd presentAdd;
    public static PresentUse presentUse;
    public static LoginBonusGet loginBonusGet;
    public static LoginBonusAdd loginBonusAdd;
    public static NameSave nameSave;
    public static StillGet stillGet;
    public static AddStoryGauge addStoryGauge;
    public static AddStoryPoint addStoryPoint;
    public static AppVersions appVersions;
    public static StoreItemGet storeItemGet;
    public static TimeGet timeGet;
    public static AssetGet assetGet;

    // Reply classes, filled by LitJson from the story API's JSON (MyWebRequest).
    public class APIError { public string errors; public int? hour; }

    public class UserStatus
    {
        public string firstName;
        public string lastName;
        public int? coin;
        public int coinFragments;
        public int? userID;
        public ScenarioStatus[] scenarioStatus;
    }

    public class ScenarioStatus
    {
        public string storyID;
        public int? currentStoryPoint;
        public string currentScenarioID;
        public NextScenario[] nextScenarios;
    }

    // stage 100 = the happy route's next chapter, 200 = the normal route's.
    public class NextScenario { public string scenarioID; public int stage; public int? route1RequiredStoryPoint; }

    public class ScenarioStart
    {
        public string title;
        public int? requiredTicket;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredStoryPoint;
        public string route2ScenarioData;
        public bool readRoute1;
        public bool readRoute2;
        public int routeChoice;
    }

    public class ScenarioFinish { public int? currentStoryPoint; public NextScenario[] nextScenarios; public string firstScenarioID; }

    public class StoryGet { public Story[] stories; }
    public class Story { public string storyID; public string characterID; public string firstScenarioID; public Stage[] stages; }
    public class Stage { public string stageID; public string stageTitle; public bool cleared; }

    public class StageGet { public StageScenario[] scenarios; }
    public class StageScenario { public string scenarioID; public string title; public bool readRoute1; public bool readRoute2; }

    public class StoryStatus { public StoryStatusScenarioData[] scenarioData; }
    public class StoryStatusScenarioData { public string storyID; public StoryStatusStage[] stages; }
    public class StoryStatusStage { public string stageID; public StoryStatusScenario[] scenarios; }
    public class StoryStatusScenario { public bool read; }

    public class CharacterGet { public Character[] characters; }
    public class Character { public string characterID; }

    public class InfoGet { public System.Collections.Generic.List<Info> info; }
    public class Info
    {
        public int id;
        public string category;
        public int enable;
        public int forceView;
        public string banner_image_url;
        public string infoTitle;
        public string infoOpenDate;
        public string infoCloseDate;
        public string infoData;
        public string scene;
        public string targetPlatform;
        public string targetCountry;
    }

    public class PresentGet { public PresentList[] presents; }
    // status 0 = not received, 1 = received; dates "yyyy-MM-dd HH:mm:ss".
    public class PresentList
    {
        public string presentID;
        public int? status;
        public string presentDate;
        public string receivedDate;
        public string presentDescription;
        public PresentItem[] items;
    }
    public class PresentItem { public string itemImagePath; public int? amount; }
    public class PresentAdd { public string presentID; public string presentDescription; public PresentItem[] items; }
    public class PresentUse { }

    public class LoginBonusGet { public int? currentDay; public LoginBonusDay[] loginBonus; public LoginBonusDay[] loginLoop; }
    public class LoginBonusDay { public string presentImagePath; public string presentDescription; public int? itemCount; }
    public class LoginBonusAdd { public int? currentDay; public int? presentID; }

    public class NameSave { public string firstName; public string lastName; }

    public class StillGet { public Still[] stills; }
    public class Still
    {
        public string stillID;
        public string title;
        public string storyID;
        public string conditionScenarioID;
        public int conditionRoute;
        public string imagePath;
        public int enable;
    }

    // point is the user's coins after spending.
    public class AddStoryGauge { public int? point; public int? addGauge; }
    public class AddStoryPoint { public int? point; public int? currentStoryPoint; public int? addStoryPoint; }

    public class Register { public string userToken; public int userID; public string transferCode; }
    public class TransferDo { public string userToken; public int? userID; public string transferCode; }

    public class AppVersions { public AppVersion[] versions; }
    // version: the accepted versions, separated by ';'.
    public class AppVersion { public string platform; public string version; }

    public class StoreItemGet { public StoreItem[] storeItems; }
    public class StoreItem
    {
        public string storeItemID;
        public string presentID;
        public string imagePath;
        public bool isSale;
        public int? purchaseLimit;
        public int? purchaseCount;
        public int? order;
    }
    public class StoreItemLog { public string storeItemID; public int? purchaseCount; }

    public class TimeGet { }
    public class AssetGet { }

    // Built by the client.
    public class MyData { public string charaID; public string storyID; public string scenario; public int? affection; }
    public class ScenarioFinishPost { public string scenarioID; public int? choice; public int? route; }
    public class AssetBundleList { public AssetBundleListItem[] list; }
    public class AssetBundleListItem { public string category; public string fileName; }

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
                StoryGaugeSave();
            }
        }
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
