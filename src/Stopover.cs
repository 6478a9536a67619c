/*
 * Runs the intermediate scene between screens, reading the target scene name from the static
 * nextScene. Depending on that name, it makes the server calls the target needs. For MyPage these
 * are info, banner and present fetches plus the login bonus flow; for the prologue and story paths
 * they finish and start scenarios. It may redirect nextScene to LoginBonus, MyPage or
 * StorySelectEnd. Input stays blocked through the shared event system until the status is
 * refreshed and the target has loaded with activation held back, while the gauge and percentage
 * text show load progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;


public class Stopover : MonoBehaviour
{
    /// <summary>
    /// StopOverFunc may replace this before it is loaded, so callers cannot rely on it afterwards.
    /// </summary>
    public static string nextScene = null;
    /// <summary>
    /// Shows the NowLoading object for one visit only: Start hides that object unless this is true,
    /// then clears it.
    /// </summary>
    public static bool nowloading;

    [SerializeField]
    GameObject NowLoading;

    private bool isProcessing;

    AsyncOperation loadsceneasync;
    public Text text;
    public GaugeMaskScript gaugeMaskScript;

    void Start()
    {
        text.text = "0%";
        if( !nowloading && NowLoading != null )
        {
            NowLoading.SetActive( false );
        }
        nowloading = false;
        GC.Collect();
        StartCoroutine( StopOverFunc() );
    }

    /// <summary>
    /// 停留シーンで実行する処理.
    /// 
    /// 前のシーンに戻ったり、これから行くシーンでの初期処理を施行したり。
    /// </summary>
    /// <returns></returns>
    private IEnumerator StopOverFunc()
    {
        IEnumerator coroutine = null;
        // The time check finishes before input is blocked and before any request is sent.
        yield return ApplicationManager.Instance.TimeCheckCoroutine();
        NBPTMainSystem.eventSystemObj.SetActive( false );

        WWWForm form = new WWWForm();
        // Names other than the three cases below go straight to the status refresh after the
        // switch.
        switch( nextScene )
        {
            case "MyPage":
                coroutine = MyWebRequest.Post( "info/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
                yield return StartCoroutine( coroutine );

                coroutine = MyWebRequest.Post( "banner/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
                yield return StartCoroutine( coroutine );

                coroutine = MyWebRequest.Post( "user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
                yield return StartCoroutine( coroutine );

                NBPTMainSystem.CheckLoginBonusTime();
                // When a bonus is due, it is fetched, claimed for the next day, its present used
                // and the user status refreshed, in that order. Any failure turns input back on
                // and ends here, staying in this scene. On success the visit goes to LoginBonus
                // first, with MyPage queued as the return scene.
                if( NBPTMainSystem.isLoginBonus )
                {
                    coroutine = MyWebRequest.Post( "user/loginbonus/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
                    yield return StartCoroutine( coroutine );

                    if( !( bool )coroutine.Current )
                    {
                        NBPTMainSystem.eventSystemObj.SetActive( true );
                        yield break;
                    }

                    form = new WWWForm();
                    // The day is currentDay + 1 on a nullable value, so 4 becomes 5. A null
                    // currentDay makes .Value throw InvalidOperationException.
                    form.AddField( "day", ( NBPTMainSystem.loginBonusGet.currentDay + 1 ).Value );
                    form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                    Debug.Log( "day : " + ( NBPTMainSystem.loginBonusGet.currentDay + 1 ).Value );
                    Debug.Log( "lang : " + Config.GetLanguage().Split( '_' )[ 1 ] );
                    coroutine = MyWebRequest.Post( "user/loginbonus/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                    yield return StartCoroutine( coroutine );

                    if( !( bool )coroutine.Current )
                    {
                        NBPTMainSystem.eventSystemObj.SetActive( true );
                        yield break;
                    }

                    form = new WWWForm();
                    form.AddField( "presentID", NBPTMainSystem.loginBonusAdd.presentID.Value.ToString() );
                    form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                    coroutine = MyWebRequest.Post( "user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                    yield return StartCoroutine( coroutine );

                    if( !( bool )coroutine.Current )
                    {
                        NBPTMainSystem.eventSystemObj.SetActive( true );
                        yield break;
                    }

                    coroutine = MyWebRequest.Post( "user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
                    yield return StartCoroutine( coroutine );

                    if( !( bool )coroutine.Current )
                    {
                        NBPTMainSystem.eventSystemObj.SetActive( true );
                        yield break;
                    }

                    nextScene = "LoginBonus";
                    ChangeSceneAsync.returnSceneName.Add( "MyPage" );
                }
                break;

            case "PrologueEnd":

                form = new WWWForm();
                form.AddField( "scenarioID", NBPTMainSystem.scenarioFinish_Post.scenarioID );
                Debug.Log( "scenarioID : " + NBPTMainSystem.scenarioFinish_Post.scenarioID );
                // The choice is sent only when set; route must hold a value or .Value throws.
                if( NBPTMainSystem.scenarioFinish_Post.choice != null )
                {
                    form.AddField( "choice", ( NBPTMainSystem.scenarioFinish_Post.choice ).Value );
                    Debug.Log( "choice : " + ( NBPTMainSystem.scenarioFinish_Post.choice ).Value );
                }

                form.AddField( "route", ( NBPTMainSystem.scenarioFinish_Post.route ).Value );
                Debug.Log( "route : " + ( NBPTMainSystem.scenarioFinish_Post.route ).Value );
                form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                Debug.Log( "lang : " + Config.GetLanguage().Split( '_' )[ 1 ] );
                coroutine = MyWebRequest.Post( "user/scenario/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                yield return StartCoroutine( coroutine );

                NBPTMainSystem.isPrologue = false;
                // Storing 1 here is what stops Loading from starting the prologue on later
                // launches.
                PlayerPrefs.SetInt( "nbpt_prologue", 1 );
                PlayerPrefs.Save();

                break;

            case "Story":

                form.AddField( "scenarioID", NBPTMainSystem.scenarioFinish_Post.scenarioID );
                if( NBPTMainSystem.scenarioFinish_Post.choice != null )
                {
                    form.AddField( "choice", ( NBPTMainSystem.scenarioFinish_Post.choice ).Value );
                    Debug.Log( "choice : " + ( NBPTMainSystem.scenarioFinish_Post.choice ).Value );
                }

                Debug.Log( "scenarioID : " + NBPTMainSystem.scenarioFinish_Post.scenarioID );
                form.AddField( "route", ( NBPTMainSystem.scenarioFinish_Post.route ).Value );
                Debug.Log( "route : " + ( NBPTMainSystem.scenarioFinish_Post.route ).Value );
                form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                Debug.Log( "lang : " + Config.GetLanguage().Split( '_' )[ 1 ] );
                coroutine = MyWebRequest.Post( "user/scenario/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                yield return StartCoroutine( coroutine );

                if( !( bool )coroutine.Current )
                {
                    NBPTMainSystem.eventSystemObj.SetActive( true );
                    yield break;
                }

                // The started scenario's ticket cost is deducted from the story gauge only after
                // the finish request succeeds.
                NBPTMainSystem.StoryGaugeDec( NBPTMainSystem.scenarioStart.requiredTicket.Value );

                // No following scenario means the story has ended, so the visit goes to MyPage
                // with the end popup flagged.
                if( NBPTMainSystem.scenarioFinish.nextScenarios == null ||
                    NBPTMainSystem.scenarioFinish.nextScenarios.Length == 0 )
                {
                    NBPTMainSystem.isEndPOPShow = true;
                    nextScene = "MyPage";
                }
                else
                {
                    // Once the start flag is 1, a stored counter adds one per finished story, and
                    // every second finish prepares an interstitial. For example, a stored 1
                    // becomes 2, the ad is loaded and awaited frame by frame, and 0 is stored.
                    if( PlayerPrefs.GetInt( "nbpt_story_interstitial_start", 0 ) == 1 )
                    {

                        int count = PlayerPrefs.GetInt( "nbpt_show_story_interstitial_count", 0 );
                        count++;
                        if( count == 2 )
                        {
                            count = 0;

                            ShowInterstitialScript showInterstitialScript = ShowInterstitialScript.Instance;
                            showInterstitialScript.LoadInterstitial();

                            while( !IronSource.Agent.isInterstitialReady() )
                                yield return null;

                            showInterstitialScript.isShowInterstitial = true;
                        }

                        PlayerPrefs.SetInt( "nbpt_show_story_interstitial_count", count );
                    }

                    if( NBPTMainSystem.scenarioFinish.nextScenarios != null &&
                        NBPTMainSystem.scenarioFinish.nextScenarios.Length > 0 )
                    {
                        // The first time the next scenario's stage is 2 or more, an interstitial
                        // is prepared at once and the start flag is set. That enables the counter
                        // above from the following finish onward.
                        if( NBPTMainSystem.scenarioFinish.nextScenarios[ 0 ].stage >= 2 )
                        {
                            if( PlayerPrefs.GetInt( "nbpt_story_interstitial_start", 0 ) == 0 )
                            {
                                ShowInterstitialScript showInterstitialScript = ShowInterstitialScript.Instance;
                                showInterstitialScript.LoadInterstitial();

                                while( !IronSource.Agent.isInterstitialReady() )
                                    yield return null;

                                showInterstitialScript.isShowInterstitial = true;
                            }

                            PlayerPrefs.SetInt( "nbpt_story_interstitial_start", 1 );
                            PlayerPrefs.Save();
                        }
                    }

                    form = new WWWForm();
                    if( NBPTMainSystem.scenarioFinish.nextScenarios != null &&
                        NBPTMainSystem.scenarioFinish.nextScenarios.Length > 0 )
                    {
                        // Several next scenarios send the player to StorySelectEnd, and this break
                        // leaves the switch without starting any of them. With exactly one, it is
                        // started here.
                        if( NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1 )
                        {
                            nextScene = "StorySelectEnd";    
                            break;
                        }

                        form.AddField( "scenarioID", NBPTMainSystem.scenarioFinish.nextScenarios[ 0 ].scenarioID );
                    }
                    else
                    {
                        form.AddField( "scenarioID", NBPTMainSystem.scenarioFinish.firstScenarioID );
                    }

                    form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                    coroutine = MyWebRequest.Post( "user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                    yield return StartCoroutine( coroutine );
                }

                break;
        }
        // The status is refreshed for every target; a failure ends the sequence here.
        coroutine = MyWebRequest.Post( "user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
        yield return StartCoroutine( coroutine );

        if( !( bool )coroutine.Current )
        {
            yield break;
        }


        NBPTMainSystem.StoryGaugeRecoverTimeCheck();


        loadsceneasync = SceneManager.LoadSceneAsync( nextScene );
        loadsceneasync.allowSceneActivation = false;

        int val = 0;

        // With activation held back, progress stops at 0.9, so this loop ends there. A progress of
        // 0.45 shows as 0.45 on the gauge and as "45%".
        while( loadsceneasync.progress < 0.9f )
        {
            gaugeMaskScript.value = loadsceneasync.progress;
            val = ( int )( loadsceneasync.progress * 100 );
            text.text = val.ToString() + "%";
            yield return null;
        }

        // The gauge jumps to full once loading reaches that 0.9 point.
        gaugeMaskScript.value = 1;
        text.text = "100%";

        yield return null;

        // After one more frame at 100%, activation and input are released together.
        loadsceneasync.allowSceneActivation = true;
        NBPTMainSystem.eventSystemObj.SetActive( true );

    }
}
