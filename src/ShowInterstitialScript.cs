using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pauses game audio while an interstitial ad is on screen and shows queued ads only in story
/// scenes.
/// </summary>
public class ShowInterstitialScript : MonoBehaviour
{
    /// <summary>
    /// インスタンス
    /// </summary>
    private static ShowInterstitialScript mInstance;

    /// <summary>
    /// Set by callers to ask for an ad; it is shown on a frame where a story scene is active and
    /// the ad is ready, then cleared.
    /// </summary>
    public bool isShowInterstitial;

    /// <summary>
    /// インスタンスの取得
    /// </summary>
    public static ShowInterstitialScript Instance
    {
        get
        {
            // First access creates the object and keeps it across scene loads; later accesses
            // reuse it.
            if (mInstance == null)
            {
                GameObject Obj = new GameObject();
                Obj.name = "ShowInterstitialScript";
                mInstance = Obj.AddComponent<ShowInterstitialScript>();
                DontDestroyOnLoad(Obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable ()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    // Update is called once per frame
    void Update()
    {
        if (SceneManager.GetActiveScene().name == "Story" || SceneManager.GetActiveScene().name == "StorySelectEnd")
        {
            if (isShowInterstitial)
            {
                if (IronSource.Agent.isInterstitialReady())
                {
                    // Cleared before showing, so one request shows at most one ad.
                    isShowInterstitial = false;
                    showInterstitial();
                }
            }
        }
    }

    /// <summary>
    /// インタースティシャルの表示リクエストを受け付けます。
    /// 複数の広告ネットワークからインタースティシャルのアセットを取得し、その準備を行います。
    /// </summary>
    public void LoadInterstitial()
    {
        // isInterstitialReady turns true only after a load, so this has to run before a queued
        // request can be shown.
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// インタースティシャルの表示メソッド。
    /// </summary>
    public void showInterstitial()
    {
        IronSource.Agent.showInterstitial();
    }

    // Invoked when the Interstitial Ad failed to load.
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
    }

    // Invoked when the Interstitial Ad Unit has opened.
    void InterstitialAdShowSucceededEvent()
    {
        // Audio paused here is resumed in InterstitialAdClosedEvent; the two must stay paired.
        AudioManager.Instance.PauseAllAudio();
    }

    // Invoked when the ad failed to show.
    // @param description - string - contains information about the failure.
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
    }

    // Invoked when end user clicked on the interstitial ad
    void InterstitialAdClickedEvent()
    {
    }

    // Invoked when the ad is closed and the user is about to return to the application.
    void InterstitialAdClosedEvent()
    {
        AudioManager.Instance.UnPauseAllAudio();
    }

    // Invoked when the Interstitial is Ready to shown after load function is called
    void InterstitialAdReadyEvent()
    {
    }

    // Invoked when the Interstitial Ad Unit is opened.
    void InterstitialAdOpenedEvent()
    {
    }
}
