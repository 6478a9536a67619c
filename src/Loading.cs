/*
 * Drives the loading scene. It posts the store item request, sets up purchasing, clears asset and
 * atlas caches, and applies default audio and text playback settings. It then indexes scenario
 * text, records asset bundle names by category and loads each bundle manifest in turn. While
 * bundle and sprite-atlas work runs in parallel coroutines, the pending counts of
 * MyAssetBundleManager and SpriteAtlasManager drive the progress gauge and percentage text. After
 * refreshing the user status, it picks the next scene from PlayerPrefs flags and server state and
 * loads it with activation held back. The scene is released only once purchasing is initialized
 * and pending purchases are confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;


public class Loading : MonoBehaviour
{
    private FileManager FileManager;
    AsyncOperation loadsceneasync;
    private bool check;
    public Text text;
    public GaugeMaskScript gaugeMaskScript;

    void Awake()
    {
        // Keeps the FileManager singleton so its dialog can report purchasing setup that keeps
        // failing near the end of StartLoad.
        FileManager = FileManager.Instance;
        SpriteAtlasManager.SpriteAtlasCache_InitialData();
    }

    void Start()
    {
        // The whole sequence runs as one coroutine so each step can wait across frames on network
        // and asset work.
        StartCoroutine( StartLoad() );
    }

    void Update()
    {
    }

    /// <summary>
    /// Loadシーン内で実行する処理.
    /// 
    /// 各Managerの初期操作などを行う。
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartLoad()
    {
        IEnumerator coroutine = null;
        coroutine = MyWebRequest.Post( "storeitem/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, false, null );
        yield return StartCoroutine( coroutine );

        // The request coroutine's last yielded value is read as a success flag. False turns input
        // back on and ends the sequence, so the player stays in this scene.
        if( !( bool )coroutine.Current )
        {
            NBPTMainSystem.eventSystemObj.SetActive( true );
            yield break;
        }

        // The product list is handed to the purchaser before Initialize. Initialization may finish
        // later, and the wait loop near the end calls Initialize again if it has not.
        NBPTMainSystem.purchaser.ConsumableProducts = NBPTMainSystem.purchaseProducts;
        NBPTMainSystem.purchaser.Initialize();

        // Caches are cleared before the bundle list is read and the atlases are cached again
        // further down.
        MyAssetBundleManager.CacheClear();
        SpriteAtlasManager.CacheClear();
        MyAssetBundleManager.LoadedDataCacheClear();

        // Volume is turned into mixer decibels with 20·log10(v). With a maximum of 1, the default
        // 0.8 gives about -1.94 dB. The lower clamp of 0.0001 keeps log10 away from zero and maps
        // to exactly -80 dB, the floor of the outer clamp.
        float volume = Mathf.Clamp( 0.8f * AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol );
        float volumeDB = 20f * Mathf.Log10( volume );
        AudioManager.Mixer.SetFloat( "BGMVolume", Mathf.Clamp( volumeDB, -80, 0 ) );

        // Same conversion for sound effects, but the linear value is capped at 1 rather than at
        // the maximum.
        volume = Mathf.Clamp( 0.8f * AudioManager.seMaxVol, 0.0001f, 1f );
        volumeDB = 20f * Mathf.Log10( volume );
        AudioManager.Mixer.SetFloat( "SEVolume", Mathf.Clamp( volumeDB, -80, 0 ) );

        // Voice uses a fixed 0.8, so it always lands near -1.94 dB.
        volume = Mathf.Clamp( 0.8f, 0.0001f, 1f );
        volumeDB = 20f * Mathf.Log10( volume );
        AudioManager.Mixer.SetFloat( "VOICEVolume", Mathf.Clamp( volumeDB, -80, 0 ) );

        // 0 dB leaves this group at unity gain.
        AudioManager.Mixer.SetFloat( "ETCVolume", 0f );

        AudioManager.sysvoiceCharaNo = 0;

        // Text playback and face display are reset to fixed defaults on every pass through this
        // scene.
        ADVManager.messageSpeed = 0.8f;
        ADVManager.messageTransparent = 1.0f;
        ADVManager.autoSpeed = 1f;
        ADVManager.skipSpeed = 1f;
        ADVManager.forceskip = false;
        PlayerFaceConfig.faceON = true;


        // Gives up one frame before the synchronous Resources.LoadAll below.
        yield return null;

        // scenarioの文字列配列を取得.
        TextAsset[] scenariotext = Resources.LoadAll<TextAsset>( "scenario/" );

        // テキストデータを辞書に格納.
        for( int i = 0; i < scenariotext.Length; i++ )
        {
            // Each scenario asset name maps to its position in the LoadAll result. A repeated name
            // keeps the later index, because the indexer overwrites instead of throwing.
            ADVManager.ScenarioID[ scenariotext[ i ].name ] = i;
        }

        QualitySettings.vSyncCount = 1;

        MyAppStart.Init();

        // The bundle list is fetched only if nothing has loaded it yet.
        if( NBPTMainSystem.assetBundleList == null )
        {
            yield return MyAssetBundleManager.AssetBundleListLoadAsync();
        }

        if( NBPTMainSystem.assetBundleList.list != null )
        {
            for( int i = 0; i < NBPTMainSystem.assetBundleList.list.Length; i++ )
            {
                // Categories cg, bg, banner, adv_bt and ui are only recorded by name. Categories
                // bgm, se, sysse and voice are recorded and also loaded now. Any other category
                // keeps isExceptCache true, so it is loaded now without being added to any name
                // list.
                bool isExceptCache = true;
                switch( NBPTMainSystem.assetBundleList.list[ i ].category )
                {
                    case "cg":
                        isExceptCache = false;
                        MyAssetBundleManager.bundleName_CG.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "bg":
                        isExceptCache = false;
                        MyAssetBundleManager.bundleName_BG.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "bgm":
                        MyAssetBundleManager.bundleName_BGM.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "se":
                        MyAssetBundleManager.bundleName_SE.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "sysse":
                        MyAssetBundleManager.bundleName_SYSSE.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "voice":
                        MyAssetBundleManager.bundleName_VOICE.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "banner":
                        isExceptCache = false;
                        MyAssetBundleManager.bundleName_BANNER.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "adv_bt":
                        isExceptCache = false;
                        MyAssetBundleManager.bundleName_ADVBT.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                    case "ui":
                        isExceptCache = false;
                        MyAssetBundleManager.bundleName_UI.Add( NBPTMainSystem.assetBundleList.list[ i ].fileName );
                        break;
                }

                if( isExceptCache )
                {
                    // Each load runs as its own coroutine and is not awaited here. Completion is
                    // tracked through MyAssetBundleManager.count and isDone in the progress loop.
                    StartCoroutine( MyAssetBundleManager.Load( NBPTMainSystem.assetBundleList.list[ i ].fileName, NBPTMainSystem.assetBundleList.list[ i ].category ) );
                }
            }
        }

        // Each manifest is requested once, then again until its dictionary is set, in the fixed
        // order BG, BGM, CG, BANNER, UI, ADVBT. A manifest that never loads keeps the sequence in
        // its loop.
        yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_BG == null )
        {
            yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_BGM == null )
        {
            yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_CG == null )
        {
            yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_BANNER == null )
        {
            yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_UI == null )
        {
            yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();

        while( MyAssetBundleManager.assetBundleManifestDic_ADVBT == null )
        {
            yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();
        }

        // Atlas caching also runs unawaited, alongside the bundle loads started above.
        StartCoroutine( SpriteAtlasManager.SpriteAtlasCache() );
        StartCoroutine( SpriteAtlasManager.ADVBTSpriteAtlasCache() );
        // One frame lets the started coroutines register their work before sumCount captures the
        // total still pending.
        yield return null;
        int sumCount = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;

        while( !( MyAssetBundleManager.isDone && SpriteAtlasManager.isDone ) )
        {
            Debug.Log( "MyAssetBundleManager.count = " + MyAssetBundleManager.count );
            Debug.Log( "SpriteAtlasManager.processingCount = " + SpriteAtlasManager.processingCount );

            float sum = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;

            // Progress is the share of the starting total already finished. With sumCount 40 and
            // 10 still pending, 100 - 25 gives 75, so the gauge reads 0.75 and the text "75%". A
            // starting total of 0 skips the update, avoiding a division by zero.
            if( sumCount != 0 )
            {
                float val = 100 - ( int )( ( sum / sumCount ) * 100 );
                gaugeMaskScript.value = val / 100;
                text.text = ( int )val + "%";
            }

            yield return null;
        }
        // The gauge is forced to full once both managers report done, whatever the last computed
        // value was.
        gaugeMaskScript.value = 1;
        text.text = 100 + "%";

        coroutine = MyWebRequest.Post( "user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null );
        yield return StartCoroutine( coroutine );

        // A failed status request ends the sequence the same way as the store request did.
        if( !( bool )coroutine.Current )
        {
            NBPTMainSystem.eventSystemObj.SetActive( true );
            yield break;
        }

        yield return null;

        NBPTMainSystem.isDebugTopLoaded = true;

        if( !NBPTMainSystem.isDebugTopLoaded )
        {
            NBPTMainSystem.isDebugTopLoaded = true;
            loadsceneasync = SceneManager.LoadSceneAsync( "ScriptWorkTitle" );
        }
        else
        {
            int privacyPolicy = 0;
            // The privacy policy scene is shown once. Its flag is stored and saved before that
            // scene loads, so later runs go straight to the prologue check.
            privacyPolicy = PlayerPrefs.GetInt( "nbpt_first_privacy_policy", 0 );

            if( privacyPolicy == 0 )
            {
                PlayerPrefs.SetInt( "nbpt_first_privacy_policy", 1 );
                PlayerPrefs.Save();
                loadsceneasync = SceneManager.LoadSceneAsync( "PrivacyPolicy" );
            }
            else
            {
                // nbpt_prologue stays 0 until Stopover's prologue-finish path stores 1. Until
                // then, the first next scenario of the prologue_story_1 status entry is started on
                // the server and Main loads in prologue mode. The break ends the search at the
                // first matching entry.
                if( PlayerPrefs.GetInt( "nbpt_prologue", 0 ) == 0 )
                {
                    for( int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus.Length; i++ )
                    {
                        if( NBPTMainSystem.userStatus.scenarioStatus[ i ].storyID == "prologue_story_1" &&
                            NBPTMainSystem.userStatus.scenarioStatus[ i ].nextScenarios.Length > 0 )
                        {
                            // Input is blocked while the start request runs.
                            NBPTMainSystem.eventSystemObj.SetActive( false );

                            WWWForm form = new WWWForm();
                            form.AddField( "scenarioID", NBPTMainSystem.userStatus.scenarioStatus[ i ].nextScenarios[ 0 ].scenarioID );
                            // The language sent is the second underscore-separated part of
                            // Config.GetLanguage(). A value without an underscore throws
                            // IndexOutOfRangeException.
                            form.AddField( "lang", Config.GetLanguage().Split( '_' )[ 1 ] );
                            coroutine = MyWebRequest.Post( "user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null );
                            yield return StartCoroutine( coroutine );

                            if( !( bool )coroutine.Current )
                            {
                                NBPTMainSystem.eventSystemObj.SetActive( true );
                                yield break;
                            }

                            NBPTMainSystem.scenarioStart.routeChoice = 1;
                            NBPTMainSystem.isPrologue = true;
                            loadsceneasync = SceneManager.LoadSceneAsync( "Main" );
                            break;
                        }
                    }
                }

                // loadsceneasync is assigned only in this method, so null here means no prologue
                // scene was chosen and Top is the fallback.
                if( loadsceneasync == null )
                {
                    loadsceneasync = SceneManager.LoadSceneAsync( "Top" );
                }
            }
        }

        // The chosen scene keeps loading in the background but does not activate until purchasing
        // is ready.
        loadsceneasync.allowSceneActivation = false;
        yield return null;

        int count = 0;
        // Waits frame by frame for the purchaser. Initialize runs whenever count is 0, so on the
        // first pass and again after each dialog. After more than 300 waiting frames, a dialog is
        // shown and awaited, then count resets and the cycle repeats. The event system is enabled
        // so that dialog can be tapped.
        while( !NBPTMainSystem.purchaser.IsInitialized() )
        {
            if( count == 0 )
            {
                NBPTMainSystem.purchaser.Initialize();
            }
            NBPTMainSystem.eventSystemObj.SetActive( true );
            if( count > 300 )
            {
                yield return FileManager.myDialog.ShowDialogOK( SystemTextManager.GetSystemTextAutoLanguageSelect(
                                                                SystemTextManager.systemTextJson.etc.couldNotInitializeStoreInformation ) );
                count = 0;
            }
            else
            {
                count++;
                yield return null;
            }
        }

        // Pending purchases are confirmed in array order, each retried every frame until
        // ConfirmPendingPurchase returns true. A null or empty array skips this step.
        Product[] pendingProducts = NBPTMainSystem.purchaser.GetPendingProducts();

        if( pendingProducts != null )
        {
            if( pendingProducts.Length > 0 )
            {
                for( int i = 0; i < pendingProducts.Length; i++ )
                {
                    Debug.Log( "pendingProduct = " + pendingProducts[ i ].definition.id );
                    while( !NBPTMainSystem.purchaser.ConfirmPendingPurchase( pendingProducts[ i ] ) )
                    {
                        yield return null;
                    }
                }
            }
        }

        yield return null;

        // Only now does the loaded scene activate, and input is turned back on for it.
        loadsceneasync.allowSceneActivation = true;
        NBPTMainSystem.eventSystemObj.SetActive( true );
    }

    private static Dictionary<string, int> defaultValue;
}
