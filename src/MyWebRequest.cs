/*
 * Sends POST requests to the game's API, retries or reports failures through dialogs, and parses
 * each successful response into the static state held on NBPTMainSystem. Post is the coroutine
 * callers run. It builds and sends a UnityWebRequest, then passes it to
 * CheckRequestErrorAndSwitchAPIFunc. That method either dispatches by endpoint path to one of the
 * API_ methods or, on an HTTP error, fills NBPTMainSystem.apiError. The API_ methods deserialize
 * with LitJson, and several read state that an earlier call must have loaded, such as userStatus,
 * storeItemGet or loginBonusGet. Post yields a bool as its final value: false when the caller
 * should give up.
 */
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
public class MyWebRequest : MonoBehaviour
{
    /// <summary>
    /// Chooses how Post reacts to a failure. On an HTTP error, YESNO asks whether to retry, OK
    /// shows a message and fails, and OK_RETRY shows a message and retries. NOTIFY shows nothing
    /// and still reports success, NONE shows nothing and fails, and NONE_RETRY retries at once
    /// without a dialog. On a network error, every type except NONE shows an OK message and
    /// retries, while NONE retries silently.
    /// </summary>
    public enum ErrorDialogType
    {
        YESNO,
        OK,
        OK_RETRY,
        NOTIFY,
        NONE,
        NONE_RETRY
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// url is appended to NBPTMainSystem.apiURL and is also the key
    /// CheckRequestErrorAndSwitchAPIFunc dispatches on, so it must match one of its cases exactly
    /// for the response to be parsed. dialogText overrides the default message; once it is filled
    /// from system text it stays set for later retries. When eventSystemActiveChange is true, input
    /// is disabled for each send and re-enabled only before a dialog, so nothing here turns it back
    /// on after a success or a NOTIFY or NONE result.
    /// </summary>
    public static IEnumerator Post(string url, ErrorDialogType errorDialogType, WWWForm form = null, bool eventSystemActiveChange = true, string dialogText = null)
    {
        // Cleared so that apiError stays null after a success; only the HTTP error branch of the
        // check assigns it.
        NBPTMainSystem.apiError = null;
        bool ret = true;
        if (form != null)
        {
            Debug.Log("formあり");
        }
        else
        {
            Debug.Log("formなし");
            form = new WWWForm();
            // Only the default form gets a lang field. It holds the part after the first
            // underscore of the language setting, so "ja_JP" gives "JP", and a setting with no
            // underscore throws IndexOutOfRangeException. A caller-supplied form is sent as given,
            // without lang.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        }
        // Each pass builds a fresh request from the same form. continue resends, and the break at
        // the bottom ends the loop.
        while (true)
        {
            if (eventSystemActiveChange)
            {
                NBPTMainSystem.eventSystemObj.SetActive(false);
            }
            Debug.Log(NBPTMainSystem.apiURL + url);
            UnityWebRequest request = UnityWebRequest.Post(NBPTMainSystem.apiURL + url, form);
            // The token is read on every pass, so a token set by API_Register or API_TransferDo
            // applies to all later requests.
            request.SetRequestHeader("X-USER-TOKEN", NBPTMainSystem.userToken);
            yield return request.Send();
            // A network error means no HTTP response arrived, so the response check and the
            // parsers are skipped.
            if (request.isNetworkError)
            {
                if (errorDialogType == ErrorDialogType.NONE)
                {
                    // With NONE, a network error resends at once with no dialog and no delay while
                    // input stays disabled, so the loop repeats until some response arrives.
                    continue;
                }
                if (eventSystemActiveChange)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                }
                if (dialogText == null)
                {
                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                }
                // Yielding the dialog makes the retry wait until the player closes it.
                yield return FileManager.myDialog.ShowDialogOK(dialogText);
                continue;
            }
            if (CheckRequestErrorAndSwitchAPIFunc(request, url))
            {
                // When PlayerPrefs returns a stored token and the server reports "auth error",
                // this message is shown whatever errorDialogType is. Input is turned back on even
                // if eventSystemActiveChange is false. The loop then ends with ret still true.
                if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError.errors == "auth error")
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);
                    yield return FileManager.myDialog.ShowDialogOK(dialogText);
                }
                else
                {
                    // Inside this switch, continue restarts the while loop for another attempt,
                    // while break only leaves the switch and then reaches the break that ends the
                    // loop.
                    switch (errorDialogType)
                    {
                        case ErrorDialogType.YESNO:
                            {
                                if (eventSystemActiveChange)
                                {
                                    NBPTMainSystem.eventSystemObj.SetActive(true);
                                }
                                if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError.errors == "auth error")
                                {
                                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);
                                }
                                else if (dialogText == null)
                                {
                                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.couldNotConnectToTheNetworkDoYouWantToReconnect);
                                }
                                yield return FileManager.myDialog.ShowDialogYESNO(dialogText);
                                // Yes resends with the same form; No sets ret to false and ends
                                // the loop.
                                if (!FileManager.myDialog.GetReturnYESNO())
                                {
                                    ret = false;
                                    break;
                                }
                                continue;
                            }
                        case ErrorDialogType.OK:
                            {
                                if (eventSystemActiveChange)
                                {
                                    NBPTMainSystem.eventSystemObj.SetActive(true);
                                }
                                if (dialogText == null)
                                {
                                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                                }
                                // OK waits for the player to close the message, then gives up with
                                // ret false.
                                yield return FileManager.myDialog.ShowDialogOK(dialogText);
                                ret = false;
                                break;
                            }
                        case ErrorDialogType.OK_RETRY:
                            {
                                if (eventSystemActiveChange)
                                {
                                    NBPTMainSystem.eventSystemObj.SetActive(true);
                                }
                                if (dialogText == null)
                                {
                                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                                }
                                yield return FileManager.myDialog.ShowDialogOK(dialogText);
                                continue;
                            }
                        // NOTIFY leaves ret true, so the caller sees success and can only tell the
                        // error apart through apiError.
                        case ErrorDialogType.NOTIFY:
                            break;
                        case ErrorDialogType.NONE:
                            ret = false;
                            break;
                        // NONE_RETRY resends immediately, with no dialog and with input still
                        // disabled.
                        case ErrorDialogType.NONE_RETRY:
                            continue;
                    }
                }
            }
            break;
        }
        // Yielded last so that a caller iterating this coroutine reads the outcome as its final
        // Current value.
        yield return ret;
    }

    /// <summary>
    /// Returns true when Post should treat the response as a failed HTTP call. On success it logs
    /// the body and calls the parser matching url; a path with no case is accepted without parsing.
    /// On an HTTP error it fills apiError and logs. For transfer/do, an error carrying hour returns
    /// false, so Post reports success and the caller reads hour from apiError. An exception thrown
    /// by a parser propagates out of Post.
    /// </summary>
    public static bool CheckRequestErrorAndSwitchAPIFunc(UnityWebRequest request, string url)
    {
        if (!request.isHttpError)
        {
            // The bodies of these two are not logged; their responses carry the user token and
            // transfer code that the parsers store.
            if (url != "user/register" && url != "transfer/do")
            {
                Debug.Log(request.downloadHandler.text);
            }
            switch (url)
            {
                case "user/still/get":
                    API_StillGet(request);
                    break;
                case "user/scenario/start":
                    API_ScenarioStart(request);
                    break;
                case "user/scenario/finish":
                    API_ScenarioFinish(request);
                    break;
                case "user/story/get":
                    API_StoryGet(request);
                    break;
                case "user/stage/get":
                    API_StageGet(request);
                    break;
                case "user/status":
                    API_UserStatus(request);
                    break;
                case "user/name/save":
                    API_NameSave(request);
                    break;
                case "user/birthday/save":
                    API_BirthdaySave(request);
                    break;
                case "asset/get":
                    API_AssetGet(request);
                    break;
                case "user/register":
                    API_Register(request);
                    break;
                case "info/get":
                    API_InfoGet(request);
                    break;
                case "user/present/add":
                    API_PresentAdd(request);
                    break;
                case "user/present/get":
                    API_PresentGet(request);
                    break;
                case "user/present/use":
                    API_PresentUse(request);
                    break;
                case "transfer/password/save":
                    API_TransferPasswordSave(request);
                    break;
                case "transfer/do":
                    API_TransferDo(request);
                    break;
                case "app/version/get":
                    API_AppVersionGet(request);
                    break;
                case "user/storypoint/addStoryGauge":
                    API_AddStoryGauge(request);
                    break;
                case "time/get":
                    API_TimeGet(request);
                    break;
                case "user/storystatus/get":
                    API_StoryStatusGet(request);
                    break;
                case "character/get":
                    API_CharacterGet(request);
                    break;
                case "user/loginbonus/get":
                    API_LoginBonusGet(request);
                    break;
                case "user/loginbonus/add":
                    API_LoginBonusAdd(request);
                    break;
                case "user/storypoint/addStoryPoint":
                    API_AddStoryPoint(request);
                    break;
                case "storeitem/get":
                    API_StoreItemGet(request);
                    break;
                case "storeitem/log/add":
                    API_StoreItemLogAdd(request);
                    break;
            }
        }
        else
        {
            Debug.Log(url);
            Debug.Log(request.downloadHandler.text);
            // Fills apiError before returning, so the auth check in Post can read errors from it.
            // A body that is not JSON (or none) gives an error with no message.
            try
            {
                NBPTMainSystem.apiError = JsonMapper.ToObject<NBPTMainSystem.APIError>(request.downloadHandler.text) ?? new NBPTMainSystem.APIError();
            }
            catch (JsonException)
            {
                NBPTMainSystem.apiError = new NBPTMainSystem.APIError();
            }
            // Every case except transfer/do only breaks, so for those paths the result depends
            // only on isHttpError.
            switch (url)
            {
                case "user/still/get":
                    break;
                case "user/scenario/start":
                    break;
                case "user/scenario/finish":
                    break;
                case "user/story/get":
                    break;
                case "user/stage/get":
                    break;
                case "user/status":
                    break;
                case "user/name/save":
                    break;
                case "user/birthday/save":
                    break;
                case "asset/get":
                    break;
                case "user/register":
                    break;
                case "info/get":
                    break;
                case "user/present/add":
                    break;
                case "user/present/get":
                    break;
                case "user/present/use":
                    break;
                case "transfer/password/save":
                    break;
                case "transfer/do":
                    // Returning false skips the logging below and keeps Post from treating this
                    // response as an error; apiError keeps the hour value for the caller.
                    if (NBPTMainSystem.apiError.hour.HasValue)
                    {
                        Debug.Log(request.responseCode);
                        Debug.Log(request.downloadHandler.text);
                        Debug.Log("エラー");
                        return false;
                    }
                    break;
                case "app/version/get":
                    break;
                case "user/storypoint/addStoryGauge":
                    break;
                case "time/get":
                    break;
                case "user/storystatus/get":
                    break;
                case "character/get":
                    break;
                case "user/loginbonus/get":
                    break;
                case "user/loginbonus/add":
                    break;
                case "user/storypoint/addStoryPoint":
                    break;
                case "storeitem/log/add":
                    break;
            }
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            Debug.Log("エラー");
        }
        return request.isHttpError;
    }

    /// <summary>
    /// Requires storeItemGet already loaded by storeitem/get. It updates purchaseCount on the first
    /// item whose storeItemID matches and does nothing when none match.
    /// </summary>
    public static void API_StoreItemLogAdd(UnityWebRequest request)
    {
        NBPTMainSystem.StoreItemLog storeItemLog = JsonMapper.ToObject<NBPTMainSystem.StoreItemLog>(request.downloadHandler.text);
        for (int i = 0; i < NBPTMainSystem.storeItemGet.storeItems.Length; i++)
        {
            if (NBPTMainSystem.storeItemGet.storeItems[i].storeItemID == storeItemLog.storeItemID)
            {
                NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount = storeItemLog.purchaseCount;
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds purchaseProducts as a parallel array, where index i mirrors storeItems[i].
    /// isIAPSale ends true if any on-sale item has both a limit and a count with the limit above
    /// the count. A limit of 3 with a count of 1 sets it, a count of 3 does not, and an on-sale
    /// item with no limit never sets it.
    /// </summary>
    public static void API_StoreItemGet(UnityWebRequest request)
    {
        NBPTMainSystem.storeItemGet = JsonMapper.ToObject<NBPTMainSystem.StoreItemGet>(request.downloadHandler.text);
        NBPTMainSystem.purchaseProducts = new Purchaser.PurchaseProduct[NBPTMainSystem.storeItemGet.storeItems.Length];
        NBPTMainSystem.isIAPSale = false;
        for (int i = 0; i < NBPTMainSystem.storeItemGet.storeItems.Length; i++)
        {
            NBPTMainSystem.purchaseProducts[i] = new Purchaser.PurchaseProduct();
            NBPTMainSystem.purchaseProducts[i].UnityProductId = NBPTMainSystem.storeItemGet.storeItems[i].storeItemID;
            NBPTMainSystem.purchaseProducts[i].ItemId = NBPTMainSystem.storeItemGet.storeItems[i].presentID;
            NBPTMainSystem.purchaseProducts[i].ImageFile = NBPTMainSystem.storeItemGet.storeItems[i].imagePath;
            NBPTMainSystem.purchaseProducts[i].IsSale = NBPTMainSystem.storeItemGet.storeItems[i].isSale;
            if (NBPTMainSystem.purchaseProducts[i].IsSale)
            {
                int? num = NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit;
                if (num.HasValue)
                {
                    int? num2 = NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount;
                    if (num2.HasValue && num > num2)
                    {
                        NBPTMainSystem.isIAPSale = true;
                    }
                }
            }
            // A null limit or order leaves the PurchaseProduct field at its default.
            if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit.HasValue)
            {
                NBPTMainSystem.purchaseProducts[i].purchaseLimit = NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit.Value;
            }
            if (NBPTMainSystem.storeItemGet.storeItems[i].order.HasValue)
            {
                NBPTMainSystem.purchaseProducts[i].order = NBPTMainSystem.storeItemGet.storeItems[i].order.Value;
            }
        }
    }

    public static void API_TimeGet(UnityWebRequest request)
    {
        NBPTMainSystem.timeGet = JsonMapper.ToObject<NBPTMainSystem.TimeGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// Overwrites coin with point from the response, so userStatus must already be loaded.
    /// addGauge.Value throws when the response lacks addGauge.
    /// </summary>
    public static void API_AddStoryGauge(UnityWebRequest request)
    {
        NBPTMainSystem.addStoryGauge = JsonMapper.ToObject<NBPTMainSystem.AddStoryGauge>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryGauge.point;
        NBPTMainSystem.StoryGaugeAdd(NBPTMainSystem.addStoryGauge.addGauge.Value);
    }

    /// <summary>
    /// Writes currentStoryPoint into the scenarioStatus entry at selectCharaNumber, so the selected
    /// character must be set before this call.
    /// </summary>
    public static void API_AddStoryPoint(UnityWebRequest request)
    {
        NBPTMainSystem.addStoryPoint = JsonMapper.ToObject<NBPTMainSystem.AddStoryPoint>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryPoint.point;
        NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint = NBPTMainSystem.addStoryPoint.currentStoryPoint;
    }

    /// <summary>
    /// isUpdate ends true when an android entry's semicolon-separated version list lacks an exact
    /// "1.0.0": "1.0.0;1.0.1" gives false and "1.0.1" gives true. Each android entry resets the
    /// flag to true, so with several entries the last one decides. Other platforms are ignored.
    /// </summary>
    public static void API_AppVersionGet(UnityWebRequest request)
    {
        NBPTMainSystem.appVersions = JsonMapper.ToObject<NBPTMainSystem.AppVersions>(request.downloadHandler.text);
        NBPTMainSystem.isUpdate = false;
        for (int i = 0; i < NBPTMainSystem.appVersions.versions.Length; i++)
        {
            if (NBPTMainSystem.appVersions.versions[i].platform == "android")
            {
                NBPTMainSystem.isUpdate = true;
                string[] versions = NBPTMainSystem.appVersions.versions[i].version.Split(';');
                for (int j = 0; j < versions.Length; j++)
                {
                    if (versions[j] == "1.0.0")
                    {
                        NBPTMainSystem.isUpdate = false;
                    }
                }
            }
        }
    }

    public static void API_TransferPasswordSave(UnityWebRequest request)
    {
    }

    /// <summary>
    /// Switches the device to the account in the response. Token, user id and transfer code replace
    /// the old ones in memory and in PlayerPrefs, and the story gauge preference is set to
    /// storyGaugeMax. The stored transfer password and the last-time, login bonus, ad recovery and
    /// interstitial keys are deleted, and Save flushes the changes. userID.Value throws if the
    /// response has no userID.
    /// </summary>
    public static void API_TransferDo(UnityWebRequest request)
    {
        NBPTMainSystem.TransferDo transferDo = JsonMapper.ToObject<NBPTMainSystem.TransferDo>(request.downloadHandler.text);
        NBPTMainSystem.userToken = transferDo.userToken;
        NBPTMainSystem.userStatus.userID = transferDo.userID.Value;
        PlayerPrefs.SetString("nbpt_user_token", transferDo.userToken);
        PlayerPrefs.SetString("nbpt_transfer_code", transferDo.transferCode);
        PlayerPrefs.SetInt("nbpt_user_id", transferDo.userID.Value);
        PlayerPrefs.SetInt("nbpt_story_gauge", NBPTMainSystem.storyGaugeMax);
        PlayerPrefs.DeleteKey("nbpt_transfer_password");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_year");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_month");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_day");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_hour");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_minute");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_second");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_millisecond");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_year_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_month_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_day_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_hour_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_minute_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_second_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_last_date_time_millisecond_loginbonus");
        PlayerPrefs.DeleteKey("nbpt_loginbonus_ad_reward");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_year");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_month");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_day");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_hour");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_minute");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_second");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_recovery_date_time_millisecond");
        PlayerPrefs.DeleteKey("nbpt_watch_ads_limit_count");
        PlayerPrefs.DeleteKey("nbpt_story_interstitial_start");
        PlayerPrefs.DeleteKey("nbpt_show_story_interstitial_count");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores infoGet and logs each entry's fields. text is reset per entry, so each log line holds
    /// one entry.
    /// </summary>
    public static void API_InfoGet(UnityWebRequest request)
    {
        NBPTMainSystem.infoGet = JsonMapper.ToObject<NBPTMainSystem.InfoGet>(request.downloadHandler.text);
        string text = string.Empty;
        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
        {
            text = string.Empty;
            text = text + "infoID = " + NBPTMainSystem.infoGet.info[i].id + "\n";
            text = text + "infoTitle = " + NBPTMainSystem.infoGet.info[i].infoTitle + "\n";
            text = text + "infoOpenDate = " + NBPTMainSystem.infoGet.info[i].infoOpenDate + "\n";
            text = text + "infoCloseDate = " + NBPTMainSystem.infoGet.info[i].infoCloseDate + "\n";
            text = text + "infoData = " + NBPTMainSystem.infoGet.info[i].infoData + "\n";
            text = text + "scene = " + NBPTMainSystem.infoGet.info[i].scene + "\n";
            text = text + "enable = " + NBPTMainSystem.infoGet.info[i].enable + "\n";
            text = text + "forceView  = " + NBPTMainSystem.infoGet.info[i].forceView + "\n";
            text = text + "targetPlatform = " + NBPTMainSystem.infoGet.info[i].targetPlatform + "\n";
            text = text + "targetCountry = " + NBPTMainSystem.infoGet.info[i].targetCountry + "\n";
            Debug.Log(text);
        }
    }

    public static void API_StoryGet(UnityWebRequest request)
    {
        NBPTMainSystem.storyGet = JsonMapper.ToObject<NBPTMainSystem.StoryGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// Sizes mydata to the character count; its elements keep their default value.
    /// </summary>
    public static void API_CharacterGet(UnityWebRequest request)
    {
        NBPTMainSystem.characterGet = JsonMapper.ToObject<NBPTMainSystem.CharacterGet>(request.downloadHandler.text);
        NBPTMainSystem.mydata = new NBPTMainSystem.MyData[NBPTMainSystem.characterGet.characters.Length];
    }

    public static void API_StageGet(UnityWebRequest request)
    {
        NBPTMainSystem.stageGet = JsonMapper.ToObject<NBPTMainSystem.StageGet>(request.downloadHandler.text);
    }

    public static void API_AssetGet(UnityWebRequest request)
    {
        NBPTMainSystem.assetGet = JsonMapper.ToObject<NBPTMainSystem.AssetGet>(request.downloadHandler.text);
    }

    public static void API_PresentAdd(UnityWebRequest request)
    {
        NBPTMainSystem.presentAdd = JsonMapper.ToObject<NBPTMainSystem.PresentAdd>(request.downloadHandler.text);
    }

    public static void API_PresentGet(UnityWebRequest request)
    {
        NBPTMainSystem.presentGet = JsonMapper.ToObject<NBPTMainSystem.PresentGet>(request.downloadHandler.text);
    }

    public static void API_PresentUse(UnityWebRequest request)
    {
        NBPTMainSystem.presentUse = JsonMapper.ToObject<NBPTMainSystem.PresentUse>(request.downloadHandler.text);
    }

    public static void API_LoginBonusGet(UnityWebRequest request)
    {
        NBPTMainSystem.loginBonusGet = JsonMapper.ToObject<NBPTMainSystem.LoginBonusGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// Requires loginBonusGet loaded earlier, since the new currentDay is copied into it. The ad
    /// reward preference is then reset to 0 and saved.
    /// </summary>
    public static void API_LoginBonusAdd(UnityWebRequest request)
    {
        NBPTMainSystem.loginBonusAdd = JsonMapper.ToObject<NBPTMainSystem.LoginBonusAdd>(request.downloadHandler.text);
        NBPTMainSystem.loginBonusGet.currentDay = NBPTMainSystem.loginBonusAdd.currentDay;
        NBPTMainSystem.SaveLoginBonusTime();
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Persists the new identity: token, id and transfer code from the response, plus
    /// NBPTMainSystem.deviceID. The in-memory token is also set, so later requests in Post send it.
    /// </summary>
    public static void API_Register(UnityWebRequest request)
    {
        NBPTMainSystem.Register register = JsonMapper.ToObject<NBPTMainSystem.Register>(request.downloadHandler.text);
        PlayerPrefs.SetString("nbpt_user_token", register.userToken);
        NBPTMainSystem.userToken = register.userToken;
        PlayerPrefs.SetInt("nbpt_user_id", register.userID);
        PlayerPrefs.SetString("nbpt_transfer_code", register.transferCode);
        PlayerPrefs.SetString("nbpt_device_id", NBPTMainSystem.deviceID);
        PlayerPrefs.Save();
    }

    public static void API_BirthdaySave(UnityWebRequest request)
    {
    }

    /// <summary>
    /// Copies the saved names into both ADVManager and userStatus so the two stay in step.
    /// </summary>
    public static void API_NameSave(UnityWebRequest request)
    {
        NBPTMainSystem.nameSave = JsonMapper.ToObject<NBPTMainSystem.NameSave>(request.downloadHandler.text);
        ADVManager.playerlastnames = NBPTMainSystem.nameSave.lastName;
        ADVManager.playername = NBPTMainSystem.nameSave.firstName;
        NBPTMainSystem.userStatus.lastName = NBPTMainSystem.nameSave.lastName;
        NBPTMainSystem.userStatus.firstName = NBPTMainSystem.nameSave.firstName;
    }

    /// <summary>
    /// Replaces userStatus as a whole, so values other parsers wrote into it, such as coin, names
    /// and story points, are overwritten by the server's. The names are then mirrored into
    /// ADVManager.
    /// </summary>
    public static void API_UserStatus(UnityWebRequest request)
    {
        NBPTMainSystem.userStatus = JsonMapper.ToObject<NBPTMainSystem.UserStatus>(request.downloadHandler.text);
        ADVManager.playername = NBPTMainSystem.userStatus.firstName;
        ADVManager.playerlastnames = NBPTMainSystem.userStatus.lastName;
    }

    /// <summary>
    /// Stores stillGet and logs each still's fields.
    /// </summary>
    public static void API_StillGet(UnityWebRequest request)
    {
        NBPTMainSystem.stillGet = JsonMapper.ToObject<NBPTMainSystem.StillGet>(request.downloadHandler.text);
        for (int i = 0; i < NBPTMainSystem.stillGet.stills.Length; i++)
        {
            string text = "stillID : " + NBPTMainSystem.stillGet.stills[i].stillID + "\n";
            text += "title : " + NBPTMainSystem.stillGet.stills[i].title + "\n";
            text += "storyID : " + NBPTMainSystem.stillGet.stills[i].storyID + "\n";
            text += "conditionScenarioID : " + NBPTMainSystem.stillGet.stills[i].conditionScenarioID + "\n";
            text += "conditionRoute : " + NBPTMainSystem.stillGet.stills[i].conditionRoute + "\n";
            text += "imagePath : " + NBPTMainSystem.stillGet.stills[i].imagePath + "\n";
            text += "enable : " + NBPTMainSystem.stillGet.stills[i].enable + "\n";
            Debug.Log(text);
        }
    }

    public static void API_ScenarioStart(UnityWebRequest request)
    {
        NBPTMainSystem.scenarioStart = JsonMapper.ToObject<NBPTMainSystem.ScenarioStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// Must run while userStatus still holds the story point from before the finish, because
    /// beforeAffection is read from it. With no next scenarios, any positive new value counts from
    /// 0 and shows the popup, as in 0 to 5. Otherwise the popup shows only when the value changed:
    /// 3 to 5 shows it and 5 to 5 does not. isShowAffectionPOP is only ever set to true here.
    /// </summary>
    public static void API_ScenarioFinish(UnityWebRequest request)
    {
        NBPTMainSystem.scenarioFinish = JsonMapper.ToObject<NBPTMainSystem.ScenarioFinish>(request.downloadHandler.text);
        NBPTMainSystem.beforeAffection = NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint.Value;
        NBPTMainSystem.nowAffection = NBPTMainSystem.scenarioFinish.currentStoryPoint.Value;
        if (NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios == null || NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length == 0)
        {
            if (NBPTMainSystem.nowAffection > 0)
            {
                NBPTMainSystem.beforeAffection = 0;
                NBPTMainSystem.isShowAffectionPOP = true;
            }
        }
        else if (NBPTMainSystem.beforeAffection != NBPTMainSystem.nowAffection)
        {
            NBPTMainSystem.isShowAffectionPOP = true;
        }
    }

    public static void API_StoryStatusGet(UnityWebRequest request)
    {
        NBPTMainSystem.storyStatus = JsonMapper.ToObject<NBPTMainSystem.StoryStatus>(request.downloadHandler.text);
    }
}
