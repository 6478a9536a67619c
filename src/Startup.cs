/*
 * Runs once at application start, before the first scene loads. It registers JSON type
 * conversions, loads the config, touches the shared managers, and initializes system text and
 * purchasing. It builds persistent header, footer, frame, event system and other prefab objects
 * that survive scene changes. Finally it reads the stored first-startup flag and user token and
 * loads either the language selection scene or the asset download scene.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using LitJson;


public class Startup
{
    public static GameObject outFrameObj = null;

    /// <summary>
    /// ゲーム実行時に一度だけ実行する内容.
    /// 
    /// 各マネージャー類の呼び出しをここで行う。
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void RuntimeInit()
    {
        // Floats are written as doubles, and the importers let JSON numbers and strings fill
        // float, long, int, bool and string members. A string that does not parse, such as "abc"
        // for an int, makes Convert throw a FormatException.
        JsonMapper.RegisterExporter<float>( ( obj, writer ) =>
        {
            writer.Write( Convert.ToDouble( obj ) );
        } );

        JsonMapper.RegisterImporter<double, float>( Convert.ToSingle );
        JsonMapper.RegisterImporter<int, long>( Convert.ToInt64 );
        JsonMapper.RegisterImporter<string, int>( Convert.ToInt32 );
        JsonMapper.RegisterImporter<string, bool>( Convert.ToBoolean );
        JsonMapper.RegisterImporter<int, string>( Convert.ToString );

        QualitySettings.vSyncCount = 1;

        // -- コンフィグデータ.

        // コンフィグファイルを読み込む.
        Config.LoadConfig();

        // -- 汎用マネージャー類.
        // 各シーン、ゲームオブジェクトから参照する
        // FrameManager.Instance.○○や
        // AudioManager.Instance.○○などでアクセス可能となることが狙い。
        FrameManager frameInst = FrameManager.Instance;
        // These locals are never read again; only the Instance accesses matter.
        AudioManager audioInst = AudioManager.Instance;
        FileManager fileInst = FileManager.Instance;
        WebPreViewScript.LoadConfigFile();
        ApplicationManager appsInst = ApplicationManager.Instance;
        UserDataController contInst = UserDataController.Instance;

        ADVManager.BoolDic[ "isNormalPlay()" ] = true;

        SystemTextManager.InitSystemText();

        NBPTMainSystem.unityIAP = UnityIAP.Instance;
        // The product list is set before Initialize; Loading repeats both steps and then waits for
        // initialization.
        NBPTMainSystem.purchaser = Purchaser.Instance;
        GameObject myIronSourceEventsPrefab = Resources.Load<GameObject>( "Prefab/MyIronSourceEventsPrefab" );
        myIronSourceEventsPrefab = GameObject.Instantiate( myIronSourceEventsPrefab, new Vector3( 0, 0, 0 ), myIronSourceEventsPrefab.transform.rotation );
        ShowInterstitialScript showInterstitialScript = ShowInterstitialScript.Instance;
        NBPTMainSystem.purchaser.ConsumableProducts = NBPTMainSystem.purchaseProducts;
        NBPTMainSystem.purchaser.Initialize();

        SpriteAtlasManager.SpriteAtlasCache_InitialData();

        GameObject headerObj = Resources.Load<GameObject>( "Prefab/Canvas/Header_Simple" );
        // Each persistent object is instantiated at the origin with its prefab's rotation, renamed
        // to drop the "(Clone)" suffix, and marked DontDestroyOnLoad so it outlives scene loads.
        HeaderManager.headerObj = GameObject.Instantiate( headerObj, new Vector3( 0, 0, 0 ), headerObj.transform.rotation );
        HeaderManager.headerObj.name = "Header";

        GameObject.DontDestroyOnLoad( HeaderManager.headerObj );

        GameObject footerObj = Resources.Load<GameObject>( "Prefab/Canvas/Footer_Simple" );
        FooterManager.footerObj = GameObject.Instantiate( footerObj, new Vector3( 0, 0, 0 ), footerObj.transform.rotation );
        FooterManager.footerObj.name = "Footer";

        GameObject.DontDestroyOnLoad( FooterManager.footerObj );

        GameObject outFrameObjPrefab = Resources.Load<GameObject>( "Prefab/OutFrameCanvas" );
        outFrameObj = GameObject.Instantiate( outFrameObjPrefab, new Vector3( 0, 0, 0 ), outFrameObjPrefab.transform.rotation );
        outFrameObj.name = "OutFrameCanvas";

        GameObject.DontDestroyOnLoad( outFrameObj );

        NBPTMainSystem.eventSystemObj = Resources.Load<GameObject>( "Prefab/EventSystem" );
        // The field first holds the prefab and is then replaced by its instance. That instance is
        // what Loading and Stopover deactivate to block input during requests.
        NBPTMainSystem.eventSystemObj = GameObject.Instantiate( NBPTMainSystem.eventSystemObj, new Vector3( 0, 0, 0 ), NBPTMainSystem.eventSystemObj.transform.rotation );
        NBPTMainSystem.eventSystemObj.name = "EventSystem";

        GameObject.DontDestroyOnLoad( NBPTMainSystem.eventSystemObj );
        ADVManager.BoolDic[ "StoryManager" ] = false;

        GameObject tapjoyPrefab = Resources.Load<GameObject>( "Prefab/TapjoyUnity" );
        GameObject tapjoyObj = GameObject.Instantiate( tapjoyPrefab, new Vector3( 0, 0, 0 ), tapjoyPrefab.transform.rotation );
        tapjoyObj.name = "TapjoyUnity";

        GameObject.DontDestroyOnLoad( tapjoyObj );
        NBPTMainSystem.StoryGaugeInit();
        int firstStatus = 0;
        // Both values fall back to defaults when nothing is stored: 0 for the flag, which sends
        // the player to LanguageSelect, and an empty string for the token.
        firstStatus = PlayerPrefs.GetInt( "nbpt_first_startup", 0 );
        NBPTMainSystem.userToken = PlayerPrefs.GetString( "nbpt_user_token", string.Empty );
        if( firstStatus == 0 )
        {
            SceneManager.LoadSceneAsync( "LanguageSelect" );
        }
        else
        {
            SceneManager.LoadSceneAsync( "DownloadAssets" );
        }
    }
}
