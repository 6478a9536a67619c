/*
 * Builds a two-level album list: first the stages chosen by the two tabs, then the scenarios of
 * one stage fetched from the server. Picking a scenario starts it by loading the Main scene. The
 * static stage_static and the two static scroll positions outlive the scene change, so on coming
 * back Awake reopens that stage's scenario list at the saved position instead of the stage list.
 * Update watches both tab indices and rebuilds the stage list when either changes. Input is
 * blocked through NBPTMainSystem.eventSystemObj while lists are rebuilt or requests are pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioAlbunManager : MonoBehaviour
{
    //debug
    public bool debug;
    //TAB
    public TabManager TAB1;
    public TabManager TAB2;
    //ScrollRect
    public ScrollRect scenarioScrollRect;
    //prefab
    public GameObject scenarioContent;
    public GameObject scenario_frame_prefab;
    //back
    public Button returnStageButton;
    //ChangeSceneAsync
    public ChangeSceneAsync changeSceneAsync;
    //customScroll
    public static float verticalNormalizedPosition_stages = 1;
    public static float verticalNormalizedPosition_scenarios = 1;


    //route選択
    public GameObject POPUP_SelectRoute;
    public Button happyRouteButton;
    public Button normalRouteButton;

    //前回のTABを保存
    int tab1No = 0;
    int tab2No = 0;

    /// <summary>
    /// Set when a stage button is clicked, and copied into stage_static only when a scenario is
    /// actually started.
    /// </summary>
    NBPTMainSystem.Stage stage_selected; //ScenarioAlbum所属変数
    /// <summary>
    /// Non-null when returning from a scenario. SetStage clears it, so a freshly built stage list
    /// forgets the remembered stage.
    /// </summary>
    public static NBPTMainSystem.Stage stage_static;

    private void Awake()
    {
        // On return, the scenario list is rebuilt from the stageGet data already loaded, without a
        // new request.
        if (stage_static != null)
        {
            StartCoroutine(SetScenarioList(stage_static,true));
        }
        else
        {        //スクロール位置を初期化してリストを作成
            verticalNormalizedPosition_stages = 1;
            verticalNormalizedPosition_scenarios = 1;
            InitScenarioList();
        }

    }

    void Start()
    {
        // The indices are captured here so that the first Update compares against the tabs' real
        // starting state and does not rebuild a list Awake has just built.
        tab1No = TAB1.tabNo;
        tab2No = TAB2.tabNo;
    }

    // Update is called once per frame
    void Update()
    {
        if (TAB1.tabNo != tab1No || TAB2.tabNo != tab2No)//TABが切り替わったら
        {
            tab1No = TAB1.tabNo;
            tab2No = TAB2.tabNo;
            // The return button is usable only while a scenario list is shown, and a tab change
            // goes back to stages.
            returnStageButton.interactable = false;
            InitScenarioList();
        }
    }

    public void InitScenarioList()
    {

        NBPTMainSystem.eventSystemObj.SetActive(false);
        //リストを消去
        var AllScenario = GetAllChildren.GetAll(scenarioContent);
        foreach (GameObject item in AllScenario)
        {
            Destroy(item);
        }

        //TABにそってリストを作成(ストーリーから)
        if (TAB1.tabNo == (int)TabManager.ListType.LIST)
        {
            // Stages are listed only under the LIST tab; any other TAB1 value leaves the content
            // empty.
            for (int i = 0; i < NBPTMainSystem.storyGet.stories.Length; i++)
            {
                switch (TAB2.tabNo)
                {
                    // ALL adds every story's stages. NOW_CHARA keeps only stories matching fixed
                    // story or character IDs, with a different ID in debug mode.
                    case (int)TabManager.ListType.ALL:

                        SetStage(NBPTMainSystem.storyGet.stories[i].stages, NBPTMainSystem.storyGet.stories[i].storyID);

                        break;
                    case (int)TabManager.ListType.NOW_CHARA:
                        if (debug)
                        {
                            if (NBPTMainSystem.storyGet.stories[i].characterID == "chara_test_0")
                            {
                                SetStage(NBPTMainSystem.storyGet.stories[i].stages, NBPTMainSystem.storyGet.stories[i].storyID);
                            }
                        }
                        else
                        {
                            // Outside debug, the prologue story is kept alongside the character's
                            // own stories.
                            if (NBPTMainSystem.storyGet.stories[i].storyID == "prologue_story_1" || NBPTMainSystem.storyGet.stories[i].characterID == "chara_1")
                            {
                                SetStage(NBPTMainSystem.storyGet.stories[i].stages, NBPTMainSystem.storyGet.stories[i].storyID);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        returnStageButton.interactable = false;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Adds one button per stage of a single story. It is called once per story, so stages from
    /// several stories pile up in the same content.
    /// </summary>
    void SetStage(NBPTMainSystem.Stage[] stages, string storyID)
    {
        // Building the stage list means no stage is being returned to, so the remembered one is
        // dropped.
        stage_static = null;

        //プレハブを複数生成して、取得した分だけデータをいれる
        for (int i = 0; i < stages.Length; i++)
        {
            //ローカル変数を慎む
            int i_tmp = i;
            GameObject scenario_frame = null;
            scenario_frame = Instantiate(scenario_frame_prefab, new Vector3(0, 0, 0), transform.rotation);

            scenario_frame.transform.SetParent(scenarioContent.transform, false);

            //Textにステージタイトルを追加
            scenario_frame.transform.Find("Button/Text").GetComponent<Text>().text = stages[i].stageTitle;

            //buttonにopen:close達成状況を追加
            Button button = scenario_frame.transform.Find("Button").GetComponent<Button>();

            //一度も達成してないストーリーの場合はclearedを見るのを辞める
            button.interactable = true;

            // In debug every stage stays clickable. Otherwise a stage that is not cleared is
            // enabled only if at least one of its scenarios is marked read in storyStatus.
            if (debug == false)
            {
                if (stages[i].cleared == false)
                {
                    //ストーリーを読んだことがあれば飛べる
                    bool isRead = false;
                    // The search finds the story by storyID, then the stage by stageID, then any
                    // read scenario; each outer loop breaks as soon as isRead is set.
                    for (int s = 0; s < NBPTMainSystem.storyStatus.scenarioData.Length; s++)
                    {
                        if (storyID == NBPTMainSystem.storyStatus.scenarioData[s].storyID)
                        {
                            for (int ss = 0; ss < NBPTMainSystem.storyStatus.scenarioData[s].stages.Length; ss++)
                            {
                                if (NBPTMainSystem.storyStatus.scenarioData[s].stages[ss].stageID == stages[i].stageID)
                                {
                                    for (int sss = 0; sss < NBPTMainSystem.storyStatus.scenarioData[s].stages[ss].scenarios.Length; sss++)
                                    {
                                        if (NBPTMainSystem.storyStatus.scenarioData[s].stages[ss].scenarios[sss].read == true)
                                        {
                                            isRead = true;
                                            break;
                                        }
                                    }
                                }
                                if (isRead == true)
                                {
                                    break;
                                }
                            }
                        }
                        if (isRead == true)
                        {
                            break;
                        }
                    }


                    if (isRead == true)
                    {
                        button.interactable = true;
                    }
                    else
                    {
                        button.interactable = false;
                    }
                }
            }

            //ScenarioList描画
            button.onClick.AddListener(() => {
                // i_tmp is a fresh variable per pass, so each lambda keeps its own index. A
                // for-loop's i is shared, and every button would see its final value,
                // stages.Length.
                StartCoroutine(SetScenarioList(stages[i_tmp]));
            });
            button.onClick.AddListener(() => {
                AudioManager.Instance.PlaySysSEStart("sysse_change");
            });
            button.onClick.AddListener(() => {
                // Recorded so that ScenarioStart or SelectRouteDecide can store it in
                // stage_static.
                stage_selected = stages[i_tmp];
            });

            //プロローグで表示されるplus1を先頭に表示させる
            if (storyID == "prologue_story_1")
            {
                // Each prologue frame is moved to sibling index i, so the prologue stages take the
                // first positions in their own order.
                scenario_frame.transform.SetSiblingIndex(i);
            }

        }


        // The layout is forced now so that the restored scroll position applies to the new content
        // height.
        scenarioContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        scenarioScrollRect.verticalNormalizedPosition = verticalNormalizedPosition_stages;
    }
    /// <summary>
    /// Shows the scenarios of one stage. A fresh visit saves the stage scroll position and fetches
    /// the stage from the server, while a return skips the request. Both paths then rebuild the
    /// list from NBPTMainSystem.stageGet.
    /// </summary>
    IEnumerator SetScenarioList(NBPTMainSystem.Stage stage, bool isReturned = false)
    {
        System.Collections.IEnumerator coroutine = null;
        NBPTMainSystem.eventSystemObj.SetActive(false);

        //もどったらアクセスしない
        if (isReturned == false)
        {
            //戻って来たときのスクロール位置を取得
            verticalNormalizedPosition_stages = scenarioScrollRect.verticalNormalizedPosition;

            //stageIDを引数にstagesを取得
            WWWForm form = new WWWForm();
            form.AddField("stageID", stage.stageID);
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post("user/stage/get", MyWebRequest.ErrorDialogType.YESNO, form);
            yield return StartCoroutine(coroutine);
            // The success flag is the request's last yielded value; on failure the stage list is
            // left in place.
            if ((bool)coroutine.Current == false)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }
        else//戻ったら
        {
            scenarioContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            scenarioScrollRect.verticalNormalizedPosition = 1;
        }

        //リストを消去
        var AllScenario = GetAllChildren.GetAll(scenarioContent);
        foreach (GameObject item in AllScenario)
        {
            Destroy(item);
        }

        //プレハブを複数生成して、取得した分だけデータをいれる
        for (int i = 0; i < NBPTMainSystem.stageGet.scenarios.Length; i++)
        {
            int i_tmp = i;
            GameObject scenario_frame = null;
            scenario_frame = Instantiate(scenario_frame_prefab, new Vector3(0, 0, 0), transform.rotation);

            scenario_frame.transform.SetParent(scenarioContent.transform, false);

            //Textにシナリオタイトルを追加
            scenario_frame.transform.Find("Button/Text").GetComponent<Text>().text = NBPTMainSystem.stageGet.scenarios[i].title;

            //buttonにopen:close達成状況を追加
            Button button = scenario_frame.transform.Find("Button").GetComponent<Button>();

            if (debug == false)
            {
                // Outside debug, a scenario is enabled only if it was read on at least one of its
                // two routes.
                if (NBPTMainSystem.stageGet.scenarios[i].readRoute1 == false && NBPTMainSystem.stageGet.scenarios[i].readRoute2 == false)
                {
                    button.interactable = false;
                }
            }

            //onclick設定
            button.onClick.AddListener(() => {
                // stageGet is read when the button is clicked, not when it is built.
                StartCoroutine(ScenarioStart(NBPTMainSystem.stageGet.scenarios[i_tmp]));
            });
            button.onClick.AddListener(() => {
                AudioManager.Instance.PlaySysSEStart("sysse_ok");
            });
        }


        //ScenarioList描画
        scenarioContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        yield return null;
        // The saved position is applied once and then reset to 1, so only the first showing after
        // a return restores it.
        scenarioScrollRect.verticalNormalizedPosition = verticalNormalizedPosition_scenarios;
        verticalNormalizedPosition_scenarios = 1;

        returnStageButton.interactable = true;
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Asks the server to start the scenario. If a second route exists, it stops at the route
    /// popup; otherwise it saves the return state and loads Main.
    /// </summary>
    IEnumerator ScenarioStart(NBPTMainSystem.StageScenario scenario)
    {
        System.Collections.IEnumerator coroutine = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("scenarioID", scenario.scenarioID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);// "ja"
        coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(coroutine);

        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        //route設定時はポップアップを出してルートを選んでもらう
        if (NBPTMainSystem.scenarioStart.route2ScenarioData != null && NBPTMainSystem.scenarioStart.route2ScenarioData != string.Empty)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            ShowPOPUP_SelectRoute();
            yield break;
        }

        //ストーリーを開始するときはstageを保管
        if(stage_selected != null)
        {
            // stage_static is what makes Awake reopen this stage's scenario list on return.
            stage_static = stage_selected;
        }

        //読み込み時のスクロールの位置を格納
        verticalNormalizedPosition_scenarios = scenarioScrollRect.verticalNormalizedPosition;

        // Tells the ADV scene which scene to come back to.
        ADVManager.returnScene = "ScenarioAlbum";
        changeSceneAsync.LoadSceneAsync("Main");
    }
    void ShowPOPUP_SelectRoute()
    {
        //もしルートが開放されていなかったら、ボタンを押せなくする
        normalRouteButton.interactable = NBPTMainSystem.scenarioStart.readRoute1;
        happyRouteButton.interactable = NBPTMainSystem.scenarioStart.readRoute2;

        POPUP_SelectRoute.SetActive(true);
    }

    /// <summary>
    /// 選んだルートでシナリオを開始する
    /// </summary>
    public void SelectRouteDecide(int route)
    {
        // The chosen route number is stored in scenarioStart.routeChoice. The steps after it
        // repeat the save-and-load tail of ScenarioStart.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        NBPTMainSystem.scenarioStart.routeChoice = route;

        //ストーリーを開始するときはstageを保管
        if (stage_selected != null)
        {
            stage_static = stage_selected;
        }

        //読み込み時のスクロールの位置を格納
        verticalNormalizedPosition_scenarios = scenarioScrollRect.verticalNormalizedPosition;

        ADVManager.returnScene = "ScenarioAlbum";
        changeSceneAsync.LoadSceneAsync("Main");
    }
}
