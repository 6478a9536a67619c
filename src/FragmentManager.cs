/*
 * Shows the player's coin-fragment progress and runs the free rewarded-video reward. A static
 * addFragmentStart flag, consumed once in Update, starts a chain of server calls: add a present,
 * use it, then refresh user status. Afterwards the fragment images are redrawn, the recovery time
 * is advanced and re-cached, and a popup is shown. Until that recovery time passes, Update swaps
 * the watch button for a countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フラグメント専用のフレームだよ
/// 表示地や追加するフラグメント情報とかを一つのスクリプトで完結可能
/// </summary>
public class FragmentManager : MonoBehaviour
{
    public Button watchButton;
    public GameObject timeFrame;
    public Text timeFrameText;

    public GameObject[] FragmentObjects;
    public GameObject[] POPUPFragmentObjects;

    //フラグメントデータを追加する時のオブジェクト
    public GameObject popUpObject_SS;
    public GameObject popUpObject_L;
    public Text LeftText;
    public Text RightText;

    public ShowRewardedVideoScript showRewordedVideoScript;

    public static bool showRewordedVideoStart = false;

    /// <summary>
    /// Static request flag: any code can set it, and the next Update of this component starts
    /// AddFragment once and clears the flag.
    /// </summary>
    public static bool addFragmentStart = false;
    public static int fragmentCount;

    /// <summary>
    /// Cached free-video recovery time, read in Awake and refreshed only after a successful reward
    /// chain.
    /// </summary>
    private DateTime recoveryTime;

    private int prevFragmentCount = -1;

    void Awake()
    {
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();
        CheckFragment();
    }

    void Update()
    {
        if(addFragmentStart)
        {
            AddFragment();
            addFragmentStart = false;
        }

        //フリー動画視聴を有効にする
        TimeSpan remainingTime = recoveryTime - System.DateTime.Now;
        // Negative remaining time means the recovery moment has passed, so the watch button
        // appears; otherwise the countdown shows, and 1 h 5 m left reads '01 h 05 m'.
        if (remainingTime.TotalMinutes < 0)
        {
            watchButton.gameObject.SetActive(true);
            timeFrame.SetActive(false);
        }
        else
        {
            watchButton.gameObject.SetActive(false);
            timeFrame.SetActive(true);
            timeFrameText.text = remainingTime.Hours.ToString("00") + " h " + remainingTime.Minutes.ToString("00") + " m";
        }
    }

    public void ShowAds()
    {
        if (showRewordedVideoScript != null)
        {
            showRewordedVideoStart = true;
            showRewordedVideoScript.ShowRewardedVideo("FREE");
        }
    }

    public void AddFragment()
    {
        StartCoroutine(AddFragmentCoroutine());
    }

    public IEnumerator AddFragmentCoroutine()
    {
        IEnumerator coroutine = null;
        // Input stays blocked across both coroutines; each failure path and the final success
        // re-enable it.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        form.AddField("presentID", "free_reward_item001");
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        // The first call adds a fixed present id; a false success flag from the request coroutine
        // stops the chain here.
        coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The second stage runs as its own coroutine, so this coroutine finishes without waiting
        // for it.
        StartCoroutine(AddFragmentCoroutine2());
    }

    IEnumerator AddFragmentCoroutine2()
    {
        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();
        // Uses the present id held in NBPTMainSystem.presentAdd, not the fixed id sent in the add
        // call.
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The redraw and the popup run only after this status request succeeds.
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        CheckFragment();
        NBPTMainSystem.UpdateWatchRecoveryTime_FREE();
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();

        // A fragment count of 0 selects the large popup showing the coin count before and after
        // (coin 5 shows 4 and 5); any other count selects the small popup.
        if (NBPTMainSystem.userStatus.coinFragments == 0)
        {
            LeftText.text = (NBPTMainSystem.userStatus.coin-1).ToString();
            RightText.text = NBPTMainSystem.userStatus.coin.ToString();
            popUpObject_L.SetActive(true);
        }
        else
        {
            popUpObject_SS.SetActive(true);
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// フラグフラグメントの追加が行われたら呼ぶ。
    /// </summary>
    public void CheckFragment()
    {
        // In each array, only the element whose index equals coinFragments is active: 2 fragments
        // activates element 2 and hides the rest, and a count at or beyond the array length hides
        // all. POPUPFragmentObjects must be at least as long as FragmentObjects.
        for (int i = 0; i < FragmentObjects.Length; i++)
        {
            if (i == NBPTMainSystem.userStatus.coinFragments)
            {
                FragmentObjects[i].SetActive(true);
                POPUPFragmentObjects[i].SetActive(true);
            }
            else
            {
                FragmentObjects[i].SetActive(false);
                POPUPFragmentObjects[i].SetActive(false);
            }
        }
    }
}
