/*
 * Drives the multi-scene flow for picking and playing a live. One component class sits in several
 * additively loaded scenes, and serialized flags tell each instance which scene it serves. The
 * root instance requests the live home data, resets flagged event lives and loads the stage list.
 * The stage list loads deck preparation, which either opens a card picker that saves a changed
 * deck and returns, or sends the live request and hands off to the main screen. Static fields
 * carry server replies, the chosen stage, boost, base card and sort settings between instances,
 * because each scene has its own copy. Each request goes through WebTest.jrc, is guarded by
 * isProcessing, and is polled from a coroutine until the connection ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene-mode flags below are checked in if/else chains in Awake, Update, PushFunc and the
/// coroutines, so if more than one were set, the earliest flag in each chain would win; each
/// scene's instance sets the one flag for its scene.
/// </summary>
public class LiveManager : MonoBehaviour
{
    AudioManager audiomanager;

    //シーン移動用
    [SerializeField]
    bool isLive = false;
    [SerializeField]
    bool isLive_Select = false;
    [SerializeField]
    bool isLive_GettingReady = false;
    [SerializeField]
    bool isLive_CardSelect = false;
    [SerializeField]
    bool isLive_Main = false;
    [SerializeField]
    bool isLive_Result = false;
    /// <summary>
    /// Parent for the input-layer copies of stage buttons and card rows. targetContentObj receives
    /// the matching visible copies, and each input copy forwards its presses to its twin through
    /// BypassButtonEvent.
    /// </summary>
    [SerializeField]
    GameObject thisContentObj = null;
    [SerializeField]
    GameObject targetContentObj = null;
    [SerializeField]
    GameObject charaListLinePrefab = null;
    [SerializeField]
    GameObject stageSelectButtonPrefab = null;

    /// <summary>
    /// Set when a request is sent and cleared when its coroutine ends or gets no reply. While it is
    /// set, the send methods and NextCall return at once, so a repeated press cannot start a second
    /// request.
    /// </summary>
    bool isProcessing = false;

    /// <summary>
    /// Static, so the multiplier chosen in deck preparation is still there when DecideButton sends
    /// it and when the points preview multiplies by it. It is set back to 1 whenever preparation is
    /// left backward or through an outside UI change.
    /// </summary>
    public static int boost = 1;

    //ライブID
    public static int liveID = 0;
    //ライブIndex(リスナー用)
    public static int liveIndex = 0;

    ////////////////////ここから
    //GET取得用
    public static GetLive getLive;
    /// <summary>
    /// Both replies are static because the instance that receives them is unloaded with its scene.
    /// getLiveHome is filled in the root scene and read in the stage list and preparation scenes;
    /// getLive is filled in preparation and read by the main and result screens.
    /// </summary>
    public static GetLiveHome getLiveHome;

    //これ参照
    [System.Serializable]
    public class GetLiveHome
    {
        /// <summary>
        /// Only normal_live becomes stage buttons. event_live is walked only to send reset requests
        /// for entries whose event_flg is nonzero.
        /// </summary>
        public Live live;
        public List<LiveUserDeck> user_deck;
    }

    [System.Serializable]
    public class Live
    {
        public List<LiveData> normal_live;
        public List<LiveData> event_live;
    }

    [System.Serializable]
    public class LiveData
    {
        /// <summary>
        /// JsonUtility fills these public fields by matching their names to JSON keys, so each name
        /// has to stay spelled exactly as the reply spells it, or that field stays at its default.
        /// </summary>
        public int live_id;
        public int song_id;
        public int group_id;
        public int attribute;
        public string name;
        public int difficulty;
        public int lv_max;
        public int livelv_id;
        public string start_time;
        public string end_time;
        public int event_flg;
        public int goal_music_pt;
        /// <summary>
        /// A stage is listed only when this value is at most the user's rank; a stage whose value
        /// equals the rank is shown.
        /// </summary>
        public int unlock_rank;
        //これ参照
        public LiveMyData my_data;
    }

    [System.Serializable]
    public class LiveMyData
    {
        public int live_id;
        /// <summary>
        /// lv, score_goal and score_total are what the preparation screen shows for the chosen
        /// stage, and ShowResult reads the same fields from the live reply.
        /// </summary>
        public int lv;
        public int score_total;
        public int score_goal;
        public int status;
        public string end_time;
        public int get_music_pt;
        public int get_money;
    }

    [System.Serializable]
    public class LiveUserDeck
    {
        public int id;
        public int user_id;
        public int set_id;
        public int deck_id;
        public int card_id1;
        public int card_id2;
        public int card_id3;
        public int card_id4;
        public int del_flg;
        public string created;
        public string modified;
    }
    /////////////////////ここまで

    public static int selectedBaseCardID;

    //// Sort関連
    static int sort_updown = (int)CardSortManager.SORT_UPDOWN.SORT_UP;

    /// <summary>
    /// sort_type and show_type are static, so the last committed sort survives the card picker
    /// being unloaded and loaded again. Each also indexes its Button array, so those arrays need an
    /// entry for every value used.
    /// </summary>
    static int sort_type = 2;
    /// <summary>
    /// Pending choice set by SetSortType. Sort commits it, and SortCancel reverts it to the
    /// committed value.
    /// </summary>
    int sort_type_tmp;
    [SerializeField]
    Button[] sort_type_interactable;
    static int show_type = (int)CardSortManager.SHOW_TYPE.SHOW_ALL;
    int show_type_tmp;
    [SerializeField]
    Button[] show_type_interactable;
    ////

    [SerializeField]
    Text upDownText;

    //これ参照
    [SerializeField]
    CommonUI commonUI_show;
    [SerializeField]
    CommonUI commonUI_hide;

    [SerializeField]
    Button dicideButton;

    //これ参照
    [SerializeField]
    Image baseCardImage;
    [SerializeField]
    Text LvText;
    [SerializeField]
    Text EXPText;
    /// <summary>
    /// One entry per user deck, in deck order. CreateDeckList indexes it with the deck index, so it
    /// needs at least as many entries as user_deck has.
    /// </summary>
    [SerializeField]
    DeckButton[] deckbutton;
    [System.Serializable]
    public class DeckButton
    {
        public Button card_id1;
        public Button card_id2;
        public Button card_id3;
        public Button card_id4;
    }

    //SelectButtonの動き保持
    List<Button> buttonList = new List<Button>();
    /// <summary>
    /// buttonList, buttonImageList and cllpeList grow in step, one entry per placed card. They are
    /// handed to CardSortManager for sorting and for direction changes.
    /// </summary>
    List<Image> buttonImageList = new List<Image>();
    List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();

    // Status押した際の元に戻る用
    List<Button> btList = new List<Button>();
    //カードListに格納したオブジェクトを削除する
    List<GameObject> objList = new List<GameObject>();

    /// <summary>
    /// Handed to CardSortManager together with the lists above; CreateCardList3 then lays it out in
    /// its current order.
    /// </summary>
    List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();  // カード情報用

    /// <summary>
    /// Its current number is the deck index in preparation, and its buttons list holds the stage
    /// buttons in the stage list.
    /// </summary>
    [SerializeField]
    MyScroll myScroll;

    //Scriptを通して進めるものは↓

    //研鑽
    [SerializeField]
    Text trainingMainText;
    //ブースト
    [SerializeField]
    Text boostText;

    //クリアライン
    [SerializeField]
    Text ClearLineText;
    //合計スコア
    [SerializeField]
    Text SumResultText;
    //達成・失敗
    [SerializeField]
    Text ResultText;

    [SerializeField]
    Text music_ptText;
    [SerializeField]
    Text money_ptText;

    [SerializeField]
    Image item01Image;
    [SerializeField]
    Image item02Image;
    [SerializeField]
    Image item03Image;
    [SerializeField]
    Image item04Image;

    [SerializeField]
    GameObject EndButton = null;

    [SerializeField]
    Image Card01;
    [SerializeField]
    Image Card02;
    [SerializeField]
    Image Card03;
    [SerializeField]
    Image Card04;

    [SerializeField]
    GameObject TextObj = null;
    //Scriptを通して進めるものは↑

    //LiveStartボタン押したときに必要なキャラ情報格納用
    public List<int> selectedMaterialCardID;

    [SerializeField]
    CardPOPUPManager cardPOPUPManager = null;

    /// <summary>
    /// One-shot guard, so LateUpdate starts WaitChangeUI at most once per scene instance.
    /// </summary>
    bool _changeUI_flag = false;

    // CommonScriptの方でWaitの関係で動いていない
    public static bool forceChangeUIFlag = false;

    /// <summary>
    /// Makes the build step of each mode in Update run only on the first frame it applies.
    /// </summary>
    bool createdCardList = false;
    /// <summary>
    /// Set just before this scene is unloaded, so Update and LateUpdate stop reacting during the
    /// frames the asynchronous unload takes.
    /// </summary>
    bool stopUpDate = false;

    /// <summary>
    /// Keeps the count-up in ShowResult from being started again on later frames while TextObj
    /// stays active.
    /// </summary>
    bool showTextObject = false;

    /// <summary>
    /// Only the root scene starts a request here. The stage list and preparation scenes build their
    /// content in Update instead, and the main and result scenes fill their texts and images here.
    /// </summary>
    void Awake ()
    {
        audiomanager = AudioManager.Instance;
        WebTest webTest = WebTest.Instance;

        if (isLive)
        {
            ProcessingSendLiveHome();
        }
        else if (isLive_CardSelect)
        {
            // Labels the direction toggle from the static sort_updown kept from the previous
            // visit; any other value leaves the label as the scene has it.
            switch (sort_updown)
            {
                //昇順(指定したものが上)
                case (int)CardSortManager.SORT_UPDOWN.SORT_UP:
                    upDownText.text = "昇順";
                    break;
                //降順(指定したものが下)
                case (int)CardSortManager.SORT_UPDOWN.SORT_DOWN:
                    upDownText.text = "降順";
                    break;
            }
        }
        else if (isLive_Main)
        {
            // Blanks the result texts and hides EndButton so that ShowResult can reveal them one
            // by one later.
            ClearLineText.text = "";
            SumResultText.text = "";
            ResultText.text = "";
            EndButton.SetActive(false);
            SetCardImage();
        }
        else if (isLive_Result)
        {
            StartCoroutine(ShowResult2());
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (stopUpDate)
        {
            return;
        }

        // A deckNo of -1 means no deck has been remembered yet, so the scroll's current position
        // is taken. Otherwise the scroll is moved back to the deck used last time.
        if (isLive_GettingReady && !createdCardList)
        {
            if(DeckManager.deckNo == -1)
            {
                DeckManager.deckNo = myScroll.GetNum();
            }
            else
            {
                myScroll.SetNum(DeckManager.deckNo);
            }
            CreateDeckList();
            SetBoost(LiveManager.boost);
            // liveIndex is the stage's position in normal_live, saved when its button was pressed;
            // it is not the server live id.
            LvText.text = getLiveHome.live.normal_live[LiveManager.liveIndex].my_data.lv.ToString();

            ClearLineText.text = getLiveHome.live.normal_live[LiveManager.liveIndex].my_data.score_goal.ToString();
            SumResultText.text = getLiveHome.live.normal_live[LiveManager.liveIndex].my_data.score_total.ToString();
            ShowGetPointInit();

            createdCardList = true;
        }
        else if(isLive_CardSelect && !createdCardList)
        {
            // PreSort copies the committed choices into the pending ones, so Sort commits the same
            // settings and then builds the card list.
            PreSort();
            Sort();
            createdCardList = true;
        }
        else if (isLive_Select && !createdCardList)
        {
            CreateStageList();
            createdCardList = true;
        }
        else if(isLive_Main && TextObj.activeSelf && !showTextObject)
        {
            // Waits until something else activates TextObj, then starts the count-up once.
            StartCoroutine(ShowResult());
            showTextObject = true;
        }

        // On every later frame, moving the deck scroll updates deckNo and recomputes the expected
        // points for the deck now shown.
        if(isLive_GettingReady && myScroll.GetNum() != DeckManager.deckNo)
        {
            DeckManager.deckNo = myScroll.GetNum();
            ShowGetPointInit();
        }
    }

    void LateUpdate()
    {
        if (stopUpDate)
        {
            return;
        }

        if (isLive_Select || isLive_GettingReady || isLive_CardSelect)
        {
            // A UI change aimed at any scene other than the root "Live" scene closes this
            // sub-scene. A change aimed at "Live" itself is cancelled through
            // CommonUI.forceCancelNextScene instead.
            if (CommonUI.staticNextScene != "Live" && CommonUI.changeUI_flag && !_changeUI_flag)
            {
                _changeUI_flag = true;
                // Holds CommonUI until WaitChangeUI clears this after the unload has been
                // requested.
                CommonUI.waitChangeUI = true;

                StartCoroutine(WaitChangeUI());
            }
            else if (CommonUI.staticNextScene == "Live" && CommonUI.changeUI_flag && !_changeUI_flag)
            {
                CommonUI.forceCancelNextScene = true;
            }
        }

        // Acts only in the root instance. The preparation instance sets this static flag after a
        // live reply arrives, and the root switches its UI and names Live_Main as the next scene.
        // Clearing the flag first makes the switch happen once.
        if (isLive && forceChangeUIFlag)
        {
            forceChangeUIFlag = false;
            commonUI_show.ChangeUI(commonUI_hide.gameObject);
            commonUI_hide.SetNextScene("Live_Main");
        }
    }

    /// <summary>
    /// Starts the transition, lets 11 frames pass, then unloads the sub-scene this instance serves
    /// and releases the wait on CommonUI.
    /// </summary>
    IEnumerator WaitChangeUI()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);

        //鑑賞前
        for (int i = 0; i < 11; i++) { yield return null; }
        //後

        if (isLive_Select)
        {
            SceneManager.UnloadSceneAsync("Live_Select");
        }
        else if (isLive_GettingReady)
        {
            // Leaving preparation this way drops any chosen boost, so the next visit starts at 1.
            LiveManager.boost = 1;
            SceneManager.UnloadSceneAsync("Live_GettingReady");
        }
        else if (isLive_CardSelect)
        {
            SceneManager.UnloadSceneAsync("Live_CardSelect");
        }

        CommonUI.waitChangeUI = false;
    }

    /// <summary>
    /// Expected points are the sum of the four stats of each card in the current deck, times the
    /// boost.
    /// </summary>
    void ShowGetPointInit()
    {
        // 表示するポイントの初期化
        int userGetMaxPoint = 0;

        DeckManager.deckNo = myScroll.GetNum();

        int getCardCount = 0;

        // Scans the owned cards once and adds the stats of each card whose id matches one of the
        // four slots of the current deck. A card that matches two slots is counted twice.
        for(int i = 0; i < UserDataController.userPlayData.user_card.Count; i++)
        {
            if (UserDataController.userPlayData.user_card[i].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id1)
            {
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].gt;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].vo;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].ba;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].dr;
                getCardCount++;
            }
            if (UserDataController.userPlayData.user_card[i].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id2)
            {
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].gt;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].vo;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].ba;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].dr;
                getCardCount++;
            }
            if (UserDataController.userPlayData.user_card[i].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id3)
            {
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].gt;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].vo;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].ba;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].dr;
                getCardCount++;
            }
            if (UserDataController.userPlayData.user_card[i].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id4)
            {
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].gt;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].vo;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].ba;
                userGetMaxPoint += UserDataController.userPlayData.user_card[i].dr;
                getCardCount++;
            }
            // Stops scanning once four matches have been counted, so cards after the last deck
            // card are not checked.
            if(getCardCount >= 4)
            {
                break;
            }
        }
        // Example: four deck cards whose stats total 100 each give 400, and with boost 3 the text
        // shows 1200.
        ResultText.text = "想定獲得pt : " + userGetMaxPoint * LiveManager.boost;
    }

    /// <summary>
    /// Needs getLive.user_card to hold at least four entries. Each entry's card_id is used as a
    /// string key in the illustration table, and its popThumnail value is loaded as a sprite path
    /// under Resources.
    /// </summary>
    void SetCardImage()
    {
        // JsonデータからIDを読み込む ToB
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        var txtData = textAsset.text;
        var json = JsonMapper.ToObject(txtData);

        Card01.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.user_card[0].card_id.ToString()]["popThumnail"].ToString());
        Card02.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.user_card[1].card_id.ToString()]["popThumnail"].ToString());
        Card03.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.user_card[2].card_id.ToString()]["popThumnail"].ToString());
        Card04.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.user_card[3].card_id.ToString()]["popThumnail"].ToString());
    }

    /// <summary>
    /// Counts the total up from the score before this live, then shows the clear line and the
    /// result, and finally shows EndButton.
    /// </summary>
    IEnumerator ShowResult()
    {
        //時間をかけて変化(かっこ悪い...)
        int userPoint = getLive.live.my_data.score_total - getLive.result.score;
        // Clamped so the count never starts below zero when this live's score is larger than the
        // total.
        if(userPoint < 0)
        {
            userPoint = 0;
        }
        // Counts up over 60 frames in steps of score/60 using integer division. With score_total
        // 1000 and score 300, the count starts at 700 and adds 5 per frame, reaching 995, and then
        // the exact total is written.
        for(int i = 0; i < 60; i++)
        {
            SumResultText.text = "合計獲得ポイント：" + (userPoint + getLive.result.score / 60 * i).ToString();
            yield return null;
        }

        SumResultText.text = "合計獲得ポイント：" + getLive.live.my_data.score_total.ToString();
        yield return null;
        ClearLineText.text = "クリアライン：" + getLive.live.my_data.score_goal.ToString();
        yield return null;
        string result = getLive.result.result;
        // Any result other than the exact string "fail" is shown as achieved.
        if (result != "fail")
        {
            ResultText.text = "達成";
            ResultText.color = Color.white;
        }
        else
        {
            ResultText.text = "未達成";
            ResultText.color = Color.red;
        }
        EndButton.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Shows the rewards and up to four drop thumbnails. A drop after the fourth has no case in the
    /// switch and is not shown, and item images without a drop keep the state the scene gives them.
    /// </summary>
    IEnumerator ShowResult2()
    {
        //数値入力の場所
        music_ptText.text = "+ " + getLive.result.get_music_pt + " pt";
        money_ptText.text = "+ " + getLive.result.get_money + " money";

        // JsonデータからIDを読み込む ToB
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        var txtData = textAsset.text;
        var json = JsonMapper.ToObject(txtData);

        for (int i = 0;i< getLive.result.drop.Count;i++)
        {
            switch (i)
            {
                case 0:
                    item01Image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.result.drop[i].card_id.ToString()]["listThumnail"].ToString());
                    //ゲーム画面に表示される大きさになるように変更
                    item01Image.SetNativeSize();
                    item01Image.gameObject.SetActive(true);
                    break;
                case 1:
                    item02Image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.result.drop[i].card_id.ToString()]["listThumnail"].ToString());
                    //ゲーム画面に表示される大きさになるように変更
                    item02Image.SetNativeSize();
                    item02Image.gameObject.SetActive(true);
                    break;
                case 2:
                    item03Image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.result.drop[i].card_id.ToString()]["listThumnail"].ToString());
                    //ゲーム画面に表示される大きさになるように変更
                    item03Image.SetNativeSize();
                    item03Image.gameObject.SetActive(true);
                    break;
                case 3:
                    item04Image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][getLive.result.drop[i].card_id.ToString()]["listThumnail"].ToString());
                    //ゲーム画面に表示される大きさになるように変更
                    item04Image.SetNativeSize();
                    item04Image.gameObject.SetActive(true);
                    break;
            }
        }

        yield return null;
    }

    // LIVEが出来る場所一覧
    void CreateStageList()
    {
        // Builds one stage button per normal live that the user's rank has unlocked. Each button
        // is a pair: an input copy under thisContentObj and a visible, labelled copy under
        // targetContentObj that carries the listeners. The visible copies are registered with
        // myScroll in list order.
        int buttonCount = 0;
        // リストに入っている物削除
        myScroll.buttons.Clear();

        for (int i = 0; i < getLiveHome.live.normal_live.Count; i++)
        {
            // A locked stage is skipped before anything is created, so it takes no slot in
            // myScroll.
            if(getLiveHome.live.normal_live[i].unlock_rank > UserDataController.userPlayData.user_data.rank)
            {
                continue;
            }

            // 親オブジェクト
            GameObject obj = Instantiate(
            stageSelectButtonPrefab,					// クローン元オブジェクト
            new Vector3(0.0f, 0.0f, 0.0f), 				// 位置 : 0
            transform.rotation);							// 回転率 : クローン元と同じ
            // Names and sibling indexes use the normal_live index i, so stages skipped as locked
            // leave gaps in the numbering.
            obj.name = "LiveStageSelectObj" + i;

            obj.transform.SetParent(thisContentObj.transform, false);
            obj.transform.SetSiblingIndex(i + 1);

            // 親オブジェクト
            GameObject tObj = Instantiate(
            stageSelectButtonPrefab,					// クローン元オブジェクト
            new Vector3(0.0f, 0.0f, 0.0f), 				// 位置 : 0
            transform.rotation);							// 回転率 : クローン元と同じ
            tObj.name = "LiveStageSelectObj" + i;

            tObj.transform.SetParent(targetContentObj.transform, false);
            // Only the visible copy is forced opaque; the copy under thisContentObj keeps the
            // prefab's alpha and acts as the input layer.
            tObj.GetComponent<CanvasGroup>().alpha = 1.0f;
            tObj.transform.SetSiblingIndex(i + 1);

            tObj.transform.Find("Button/Text").GetComponent<Text>().text = getLiveHome.live.normal_live[i].name;

            var thisBT = obj.transform.Find("Button").GetComponent<Button>();
            var targetBT = tObj.transform.Find("Button").GetComponent<Button>();

            // ボタンEventをつける
            thisBT.gameObject.AddComponent<BypassButtonEvent>().target = targetBT.gameObject.GetComponent<Button>();
            // phoneのみ
            thisBT.gameObject.GetComponent<BypassButtonEvent>().onPointerEnter = true;

            // The loop variable i is shared by all iterations of a for loop, so each lambda
            // captures this per-iteration copy; capturing i directly would give every button the
            // value i has after the loop.
            int liveIndex = i;

            targetBT.onClick.AddListener(() => audiomanager.PlaySysSEStart("sysse_ok"));
            // Listeners run in the order added: sound, then the stage index is saved, then
            // PushFunc stores the live id and moves on to preparation.
            targetBT.onClick.AddListener(() => LiveManager.liveIndex = liveIndex);
            targetBT.onClick.AddListener(() => PushFunc(targetBT, getLiveHome.live.normal_live[liveIndex].live_id));

            var color = targetBT.colors;
            // A zero fade makes colour changes on the button instant.
            color.fadeDuration = 0f;
            targetBT.colors = color;

            myScroll.buttons.Add(targetBT);

            buttonCount++;
        }

        //汎用化
        myScroll.ButtonInit();
        // SetMax receives the last valid index, so with three unlocked stages it gets 2, and with
        // none it gets -1.
        myScroll.SetMax(buttonCount - 1);

    }

    /// <summary>
    /// For each user deck j, finds the owned card for each of the four slots, gives the slot button
    /// that card's thumbnail and a click that passes the owned card's id to PushFunc, and adds a
    /// text child showing the card_id.
    /// </summary>
    void CreateDeckList()
    {
        List<GameObject> allChildlenObjects = new List<GameObject>();
        List<GameObject> tAllChildlenObjects2 = new List<GameObject>();

        // ToB
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        var txtData = textAsset.text;
        var json = JsonMapper.ToObject(txtData);
        Debug.Log(txtData);

        for (int j = 0; j < UserDataController.userPlayData.user_deck.Length; j++)
        {
            // These per-slot flags make each slot be set up by the first matching owned card only,
            // so a repeated id in user_card cannot add a second listener or label to the same
            // button.
            bool firstCard_id = false;
            bool secondCard_id = false;
            bool thirdCard_id = false;
            bool forthCard_id = false;

            for (int i = 0; i < UserDataController.userPlayData.user_card.Count; i++)
            {
                if (!firstCard_id && UserDataController.userPlayData.user_deck[j].card_id1 == UserDataController.userPlayData.user_card[i].id)
                {
                    firstCard_id = true;

                    int tempj = j;
                    int tempId = UserDataController.userPlayData.user_card[i].id;
                    // id identifies the owned card and is what the deck slots hold; card_id
                    // selects the illustration and the label.
                    int tempCardId = UserDataController.userPlayData.user_card[i].card_id;

                    deckbutton[j].card_id1.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][tempCardId.ToString()]["popThumnail"].ToString());
                    // tempj and tempId are per-match copies, so each listener keeps the deck and
                    // card it was made for.
                    deckbutton[j].card_id1.onClick.AddListener(() => PushFunc(deckbutton[tempj].card_id1, tempId));

                    GameObject card_idText = new GameObject();
                    card_idText.name = "Text";
                    card_idText.AddComponent<Text>();

                    // The card_id is shown as two lines of three digits, e.g. 123456 becomes "123"
                    // over "456". A card_id with fewer than six digits makes Substring throw, and
                    // digits after the sixth are not shown.
                    card_idText.GetComponent<Text>().text = tempCardId.ToString().Substring(0, 3) + "\n" + tempCardId.ToString().Substring(3, 3);
                    card_idText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                    card_idText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    card_idText.GetComponent<Text>().fontSize = 64;
                    card_idText.GetComponent<Text>().color = Color.white;

                    // Passing false keeps the text's local layout relative to the button, and
                    // sizeDelta is set after parenting so it applies in the button's space.
                    card_idText.transform.SetParent(deckbutton[j].card_id1.transform, false);

                    card_idText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    //影
                    card_idText.AddComponent<Outline>();
                    card_idText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    card_idText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }

                if (!secondCard_id && UserDataController.userPlayData.user_deck[j].card_id2 == UserDataController.userPlayData.user_card[i].id)
                {
                    secondCard_id = true;

                    int tempj = j;
                    int tempId = UserDataController.userPlayData.user_card[i].id;
                    int tempCardId = UserDataController.userPlayData.user_card[i].card_id;

                    deckbutton[j].card_id2.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][tempCardId.ToString()]["popThumnail"].ToString());
                    deckbutton[j].card_id2.onClick.AddListener(() => PushFunc(deckbutton[tempj].card_id2, tempId));
                    
                    GameObject card_idText = new GameObject();
                    card_idText.name = "Text";
                    card_idText.AddComponent<Text>();

                    card_idText.GetComponent<Text>().text = tempCardId.ToString().Substring(0, 3) + "\n" + tempCardId.ToString().Substring(3, 3);
                    card_idText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                    card_idText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    card_idText.GetComponent<Text>().fontSize = 64;
                    card_idText.GetComponent<Text>().color = Color.white;

                    card_idText.transform.SetParent(deckbutton[j].card_id2.transform, false);

                    card_idText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    //影
                    card_idText.AddComponent<Outline>();
                    card_idText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    card_idText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }

                if (!thirdCard_id && UserDataController.userPlayData.user_deck[j].card_id3 == UserDataController.userPlayData.user_card[i].id)
                {
                    thirdCard_id = true;

                    int tempj = j;
                    int tempId = UserDataController.userPlayData.user_card[i].id;
                    int tempCardId = UserDataController.userPlayData.user_card[i].card_id;

                    deckbutton[j].card_id3.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][tempCardId.ToString()]["popThumnail"].ToString());
                    deckbutton[j].card_id3.onClick.AddListener(() => PushFunc(deckbutton[tempj].card_id3, tempId));

                    GameObject card_idText = new GameObject();
                    card_idText.name = "Text";
                    card_idText.AddComponent<Text>();

                    card_idText.GetComponent<Text>().text = tempCardId.ToString().Substring(0, 3) + "\n" + tempCardId.ToString().Substring(3, 3);
                    card_idText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                    card_idText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    card_idText.GetComponent<Text>().fontSize = 64;
                    card_idText.GetComponent<Text>().color = Color.white;

                    card_idText.transform.SetParent(deckbutton[j].card_id3.transform, false);

                    card_idText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    //影
                    card_idText.AddComponent<Outline>();
                    card_idText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    card_idText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }

                if (!forthCard_id && UserDataController.userPlayData.user_deck[j].card_id4 == UserDataController.userPlayData.user_card[i].id)
                {
                    forthCard_id = true;

                    int tempj = j;
                    int tempId = UserDataController.userPlayData.user_card[i].id;
                    int tempCardId = UserDataController.userPlayData.user_card[i].card_id;

                    deckbutton[j].card_id4.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][tempCardId.ToString()]["popThumnail"].ToString());
                    deckbutton[j].card_id4.onClick.AddListener(() => PushFunc(deckbutton[tempj].card_id4, tempId));

                    GameObject card_idText = new GameObject();
                    card_idText.name = "Text";
                    card_idText.AddComponent<Text>();

                    card_idText.GetComponent<Text>().text = tempCardId.ToString().Substring(0, 3) + "\n" + tempCardId.ToString().Substring(3, 3);
                    card_idText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                    card_idText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    card_idText.GetComponent<Text>().fontSize = 64;
                    card_idText.GetComponent<Text>().color = Color.white;

                    card_idText.transform.SetParent(deckbutton[j].card_id4.transform, false);

                    card_idText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    //影
                    card_idText.AddComponent<Outline>();
                    card_idText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    card_idText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }

                // Stops scanning owned cards once all four slots of this deck are filled.
                if (firstCard_id && secondCard_id && thirdCard_id && forthCard_id)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lays out the owned cards six per row for the card picker. Each row is a pair of prefab
    /// copies: inputs under thisContentObj and visible buttons under targetContentObj. matIndex
    /// counts placed cards and picks the slot with matIndex % 6, while index walks userCard.
    /// </summary>
    void CreateCardList3()
    {
        // リストに追加しているボタンを削除
        btList.Clear();

        int index = 0;//ユーザカードのためのinit
        int matIndex = 0;//マテリアルカードのためのinit
        bool isNewLine = true;
        List<GameObject> allChildlenObjects = new List<GameObject>();
        List<GameObject> tAllChildlenObjects2 = new List<GameObject>();

        List<int> contains_id = new List<int>();

        // ToB
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        var txtData = textAsset.text;
        var json = JsonMapper.ToObject(txtData);
        Debug.Log(txtData);

        // index moves past every card, placed or skipped, while matIndex moves only when a card is
        // placed, so skipped cards leave no empty slot.
        while (index < userCard.Count)
        {
            if (isNewLine)
            {
                GameObject obj = Instantiate(
                charaListLinePrefab,					// クローン元オブジェクト
                new Vector3(0.0f, 0.0f, 0.0f), 				// 位置 : 0
                transform.rotation);							// 回転率 : クローン元と同じ
                // Row names use matIndex / 6, so the slots for cards 0 to 5 are in charaLine0 and
                // those for cards 6 to 11 are in charaLine1.
                obj.name = "charaLine" + matIndex / 6;

                obj.transform.SetParent(thisContentObj.transform, false);

                objList.Add(obj);

                // Both copies come from the same prefab, so their child lists line up index for
                // index; the hiding loop and the slot lookups depend on this.
                allChildlenObjects = GetAllChildren.GetAll(obj);

                GameObject tObj = Instantiate(
                charaListLinePrefab,					// クローン元オブジェクト
                new Vector3(0.0f, 0.0f, 0.0f), 				// 位置 : 0
                transform.rotation);							// 回転率 : クローン元と同じ
                tObj.name = "charaLine" + matIndex / 6;

                tObj.transform.SetParent(targetContentObj.transform, false);
                tObj.GetComponent<CanvasGroup>().alpha = 1.0f;

                objList.Add(tObj);

                tAllChildlenObjects2 = GetAllChildren.GetAll(tObj);
                //前の二列分の名残が残らないように初期化
                for (int t = 0; t < allChildlenObjects.Count; t++)
                {
                    allChildlenObjects[t].gameObject.SetActive(false);
                    tAllChildlenObjects2[t].gameObject.SetActive(false);
                }

                isNewLine = false;
            }

            switch (show_type)
            {
                //全てのキャラ
                case (int)CardSortManager.SHOW_TYPE.SHOW_ALL:

                    //引っかかる場合同じボタンみたい
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                        // Copied so the click listener below keeps this card's index after index
                        // moves on.
                        int tempIndex = index;
                        //選択したキャラが混ざるのを回避
                        if (userCard[tempIndex].id == selectedBaseCardID)
                        {
                            index++;
                            continue;
                        }
                        else if (userCard[tempIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id1
                            || userCard[tempIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id2
                            || userCard[tempIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id3
                            || userCard[tempIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id4)
                        {
                            index++;
                            continue;
                        }

                        // ボタンEventをつける
                        allChildlenObjects[matIndex % 6].AddComponent<BypassButtonEvent>().target = tAllChildlenObjects2[matIndex % 6].GetComponent<Button>();
                        // phoneのみ
                        allChildlenObjects[matIndex % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;
                        // A long press on the input copy opens the popup for this owned card's id.
                        allChildlenObjects[matIndex % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                        allChildlenObjects[matIndex % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[tempIndex].id);

                        // The list uses the listThumnail path, unlike the deck buttons, which use
                        // popThumnail.
                        tAllChildlenObjects2[matIndex % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[tempIndex].card_id.ToString()]["listThumnail"].ToString());

                        // ここで保存したいものは保存
                        Button bt = tAllChildlenObjects2[matIndex % 6].GetComponent<Button>();
                        btList.Add(bt);

                        contains_id.Add(userCard[tempIndex].id);

                        // ボタンにリスナー追加
                        tAllChildlenObjects2[matIndex % 6].GetComponent<Button>().onClick.AddListener(() => PushFunc(bt, userCard[tempIndex].id));

                        // Same two-line card_id label as on the deck buttons, but at a smaller
                        // size to fit the list slot, so it also needs at least six digits.
                        GameObject card_idText = new GameObject();
                        card_idText.name = "Text";

                        card_idText.AddComponent<Text>();

                        card_idText.GetComponent<Text>().text = userCard[tempIndex].card_id.ToString().Substring(0, 3) + "\n" + userCard[tempIndex].card_id.ToString().Substring(3, 3);
                        card_idText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        card_idText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        card_idText.GetComponent<Text>().fontSize = 22;
                        card_idText.GetComponent<Text>().color = Color.white;

                        card_idText.transform.SetParent(tAllChildlenObjects2[matIndex % 6].transform, false);

                        //影
                        card_idText.AddComponent<Outline>();
                        card_idText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);

                        // Adding to all three lists at the same point keeps them aligned for
                        // CardSortManager.
                        buttonList.Add(tAllChildlenObjects2[matIndex % 6].GetComponent<Button>());
                        buttonImageList.Add(tAllChildlenObjects2[matIndex % 6].GetComponent<Image>());
                        cllpeList.Add(allChildlenObjects[matIndex % 6].GetComponent<CardListLongPressEvent>());

                        allChildlenObjects[matIndex % 6].SetActive(true);
                        tAllChildlenObjects2[matIndex % 6].SetActive(true);
                        //次の生成
                        matIndex++;
                        // After every sixth placed card, the next pass creates a new row.
                        if (matIndex % 6 == 0)
                        {
                            isNewLine = true;
                        }
                    }
                    break;
                //色々なレア度
                case 1:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //攻守
                case 2:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //時間
                case 3:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //役職
                case 4:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //曲中
                case 5:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //Lv順(Lv高い順)
                case 6:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //総合力順(総合力高い順)
                case 7:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
                //素材
                case 8:
                    if (tAllChildlenObjects2[matIndex % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
            }

            // Reached only when no continue above ran; the skip branches advance index themselves.
            index++;
        }
    }

    /// <summary>
    /// A single click handler shared by the three selection scenes. In the stage list id is a live
    /// id; in preparation and in the card picker it is an owned card id.
    /// </summary>
    public void PushFunc(Button bt, int id)
    {
        if (isLive_Select)
        {
            LiveManager.liveID = id;
            StartCoroutine(PushFuncIsLive_Select());
        }
        else if (isLive_GettingReady)
        {
            selectedBaseCardID = id;
            StartCoroutine(PushFuncIsLive_GettingReady());
        }
        else if (isLive_CardSelect)
        {
            PushFuncIsLive_CardSelect(bt, id);
        }
    }

    /// <summary>
    /// After the transition frames, stops this instance's updates, unloads the stage list and adds
    /// preparation, so the root scene stays loaded beneath it.
    /// </summary>
    public IEnumerator PushFuncIsLive_Select()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);

        //鑑賞前
        for (int i = 0; i < 11; i++) { yield return null; }
        //後

        stopUpDate = true;
        SceneManager.UnloadSceneAsync("Live_Select");
        SceneManager.LoadScene("Live_GettingReady", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Saves the scroll position as the deck to edit, because the picker reads the deck at
    /// DeckManager.deckNo both to exclude its cards and to build the replacement list.
    /// </summary>
    public IEnumerator PushFuncIsLive_GettingReady()
    {
        //カードのセッティングのためにデッキを保存しておく
        DeckManager.deckNo = myScroll.GetNum();

        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);

        //鑑賞前
        for (int i = 0; i < 11; i++) { yield return null; }
        //後


        SceneManager.UnloadSceneAsync("Live_GettingReady");
        SceneManager.LoadScene("Live_CardSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Rebuilds the current deck's four ids and puts the chosen card in the base card's slot, then
    /// saves it. Example: deck [11, 12, 13, 14], base 13, chosen 20 gives [11, 12, 20, 14]. If the
    /// base is not in the deck, the deck is sent unchanged.
    /// </summary>
    public void PushFuncIsLive_CardSelect(Button bt, int id)
    {
        //前の状態保持
        selectedMaterialCardID.Clear();
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id1);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id2);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id3);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id4);

        for(int i = 0; i < selectedMaterialCardID.Count; i++)
        {
            if(selectedMaterialCardID[i] == selectedBaseCardID)
            {
                selectedMaterialCardID[i] = id;
                break;
            }
        }

        DecideButton_Deck_Set();
    }

    /// <summary>
    /// Back-button entry point; the move itself waits for the transition in ReturnButtonCoroutine.
    /// </summary>
    public void ReturnButton()
    {
        StartCoroutine(ReturnButtonCoroutine());
    }

    /// <summary>
    /// From preparation this goes back to the stage list with the boost reset; from the picker it
    /// goes back to preparation. In the stage list only the transition runs and nothing is
    /// unloaded.
    /// </summary>
    public IEnumerator ReturnButtonCoroutine()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);

        //鑑賞前
        for (int i = 0; i < 11; i++) { yield return null; }
        //後

        if (isLive_GettingReady)
        {
            stopUpDate = true;
            LiveManager.boost = 1;
            SceneManager.UnloadSceneAsync("Live_GettingReady");
            SceneManager.LoadScene("Live_Select", LoadSceneMode.Additive);
        }
        else if (isLive_CardSelect)
        {
            stopUpDate = true;
            //前の状態へ
            SceneManager.UnloadSceneAsync("Live_CardSelect");
            SceneManager.LoadScene("Live_GettingReady", LoadSceneMode.Additive);
        }
    }

    ////最終決定の際の動作
    public void DecideButton()
    {
        //カードのセッティングのためにデッキを保存しておく
        DeckManager.deckNo = myScroll.GetNum();

        //やり直し防止(重要　ボタン連打させると、全く同じ画像が大量生産される)
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        // Sends the chosen deck, live id and boost as a Live request; DecideButtonCoroutine parses
        // the reply as a GetLive.
        SendLive sendLive = new SendLive();
        sendLive.version = TopController.client_version;
        sendLive.user_id = UserDataController.getUserData.user_id;
        sendLive.verification_data = UserDataController.getUserData.verification_data;
        // deckNo is zero-based and deck_id is sent one higher, so the first deck goes as 1.
        sendLive.deck_id = DeckManager.deckNo + 1;
        sendLive.live_id = liveID;
        sendLive.boost = boost;

        // Json型に変換
        string jsonLive = JsonUtility.ToJson(sendLive) ?? string.Empty;

        WebTest.jrc.StartConnection("Live", jsonLive);

        StartCoroutine(DecideButtonCoroutine());
    }

    /// <summary>
    /// Sends the edited deck as a Deck_Set request, then goes back to preparation through
    /// DecideButtonCoroutine.
    /// </summary>
    public void DecideButton_Deck_Set()
    {
        Debug.Log("Deck_Set");

        //やり直し防止(重要　ボタン連打させると、全く同じ画像が大量生産される)
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        DeckManager.SendDeckSet sendDeckSet = new DeckManager.SendDeckSet();
        sendDeckSet.version = TopController.client_version;
        sendDeckSet.user_id = UserDataController.getUserData.user_id;
        sendDeckSet.verification_data = UserDataController.getUserData.verification_data;
        sendDeckSet.deck_id = DeckManager.deckNo + 1;
        // Slots beyond the list's length keep their default value. When called from the card
        // picker, the list holds exactly four entries.
        sendDeckSet.card_id1 = selectedMaterialCardID[0];
        if (selectedMaterialCardID.Count > 1)
        {
            sendDeckSet.card_id2 = selectedMaterialCardID[1];
        }
        if (selectedMaterialCardID.Count > 2)
        {
            sendDeckSet.card_id3 = selectedMaterialCardID[2];
        }
        if (selectedMaterialCardID.Count > 3)
        {
            sendDeckSet.card_id4 = selectedMaterialCardID[3];
        }

        // Json型に変換
        string jsonSetDeck = JsonUtility.ToJson(sendDeckSet) ?? string.Empty;

        WebTest.jrc.StartConnection("Deck_Set", jsonSetDeck);

        StartCoroutine(DecideButtonCoroutine());

    }

    /// <summary>
    /// Waits for the connection to end. A non-null reply clears isProcessing, handles the reply for
    /// the current scene, waits for any user data refresh, plays the transition and leaves the
    /// scene. A null reply only clears isProcessing, so the user stays on the same screen.
    /// </summary>
    public IEnumerator DecideButtonCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
        {
            string gotJson = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + gotJson);

            isProcessing = false;

            // After a deck change, user data is fetched again so the decks read by the next
            // preparation screen include the swap.
            if (isLive_CardSelect)
            {
                UserDataController.Instance.SendUserDataFunc();
            }
            else if (isLive_GettingReady)
            {
                getLive = JsonUtility.FromJson<GetLive>(gotJson);
            }

            // Holds the transition until UserDataController reports that its own request has
            // finished.
            while (UserDataController.isProcessing)
            {
                yield return null;
            }

            commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);

            for (int i = 0; i < 11; i++) { yield return null; }

            // Preparation does not load the next scene itself; it raises forceChangeUIFlag, and
            // the root instance moves to Live_Main in LateUpdate.
            if (isLive_GettingReady)
            {
                stopUpDate = true;
                forceChangeUIFlag = true;
                SceneManager.UnloadSceneAsync("Live_GettingReady");
            }
            else if (isLive_CardSelect)
            {
                stopUpDate = true;
                SceneManager.UnloadSceneAsync("Live_CardSelect");
                SceneManager.LoadScene("Live_GettingReady", LoadSceneMode.Additive);
            }
        }
        else
        {
            isProcessing = false;
        }

    }

    /// <summary>
    /// Request body for Live_Home. JsonUtility writes its public fields, using their names as keys.
    /// </summary>
    [System.Serializable]
    public class SendLiveHone
    {
        public string version;
        public string user_id;
        public string verification_data;
    }

    [System.Serializable]
    public class SendLiveReset
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int live_id;
    }

    /// <summary>
    /// Request body for Live. deck_id, live_id and boost are filled only by DecideButton.
    /// </summary>
    [System.Serializable]
    public class SendLive
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int deck_id;
        public int live_id;
        public int boost;
    }

    /// <summary>
    /// Live reply. user_card supplies the main screen's four card images, and result supplies the
    /// score, outcome and drops.
    /// </summary>
    [System.Serializable]
    public class GetLive
    {
        public LiveData live;
        public Result result;
        public List<UserDataController.UserCard> user_card;
        public UserDataController.UserData user_data;
    }

    /// <summary>
    /// result holds the outcome string that ShowResult compares against "fail"; drop lists the
    /// items whose thumbnails ShowResult2 shows.
    /// </summary>
    [System.Serializable]
    public class Result
    {
        public int lv;
        public int score;
        public string result;
        public int encore;
        public int get_music_pt;
        public int get_money;
        public List<Drop> drop;
    }

    [System.Serializable]
    public class Drop
    {
        public string type;
        public int item_id;
        public int card_id;
        public int num;
    }

    /// <summary>
    /// showNextText is raised by NextCall while textWait is set, and TextWaitFunc waits for it.
    /// </summary>
    bool showNextText = false;
    bool textWait = false;

    /// <summary>
    /// Ignored while a request is in flight. While text is waiting, it advances the text; otherwise
    /// it sends a Live request.
    /// </summary>
    public void NextCall()
    {
        if (!isProcessing)
        {
            if (textWait)
            {
                showNextText = true;
            }
            else
            {
                ProcessingSendLive();
            }
        }
    }

    /// <summary>
    /// Root-scene entry: sends credentials for Live_Home, and the coroutine below resets event
    /// lives and loads the stage list.
    /// </summary>
    public void ProcessingSendLiveHome()
    {
        //やり直し防止(重要　ボタン連打させると、全く同じ画像が大量生産される)
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendLiveHone sendLiveHome = new SendLiveHone();
        sendLiveHome.version = TopController.client_version;
        sendLiveHome.user_id = UserDataController.getUserData.user_id;
        sendLiveHome.verification_data = UserDataController.getUserData.verification_data;

        // Json型に変換
        string jsonLiveHome = JsonUtility.ToJson(sendLiveHome) ?? string.Empty;

        WebTest.jrc.StartConnection("Live_Home", jsonLiveHome);

        StartCoroutine(ProcessingSendLiveHomeCoroutine());
    }

    /// <summary>
    /// Once the home reply is stored, each event live with a nonzero event_flg gets its own
    /// Live_Reset request, sent one after another, before the stage list is loaded.
    /// </summary>
    public IEnumerator ProcessingSendLiveHomeCoroutine()
    {
        //送信終わるまで参照はしない
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
        {
            string gotJson = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + gotJson);

            //Json形式に変換
            getLiveHome = JsonUtility.FromJson<GetLiveHome>(gotJson);

            //Reset(日跨ぎ対応)
            for (int i = 0; i < getLiveHome.live.event_live.Count; i++)
            {
                if (getLiveHome.live.event_live[i].event_flg != 0)
                {
                    // Kept set while a reset is in flight, so NextCall and the send methods stay
                    // blocked.
                    isProcessing = true;
                    //送信データのセット
                    SendLiveReset sendLiveReset = new SendLiveReset();

                    sendLiveReset.version = TopController.client_version;
                    sendLiveReset.user_id = UserDataController.getUserData.user_id;
                    sendLiveReset.verification_data = UserDataController.getUserData.verification_data;
                    sendLiveReset.live_id = getLiveHome.live.event_live[i].live_id;

                    // Json型に変換
                    string json = JsonUtility.ToJson(sendLiveReset) ?? string.Empty;

                    //リセット
                    WebTest.jrc.StartConnection("Live_Reset", json);

                    // After starting the reset, waits one frame and then polls until the
                    // connection ends; the reset reply's content is not read.
                    yield return null;

                    while (WebTest.jrc.isConnecting())
                    {
                        yield return null;
                    }

                    if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
                    {
                        //何もしない
                    }

                    isProcessing = false;
                }
            }

            isProcessing = false;

            // Loaded additively, so the root instance stays alive to catch forceChangeUIFlag
            // later.
            SceneManager.LoadScene("Live_Select", LoadSceneMode.Additive);
        }
        else
        {
            // Without a reply, the stage list is not loaded and the root scene stays as it is.
            isProcessing = false;
        }
    }

    /// <summary>
    /// Sends a Live request filled only with version, user id and verification data; the reply is
    /// parsed into getLive by the coroutine below.
    /// </summary>
    public void ProcessingSendLive()
    {
        //やり直し防止(重要　ボタン連打させると、全く同じ画像が大量生産される)
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendLive sendLive = new SendLive();
        sendLive.version = TopController.client_version;
        sendLive.user_id = UserDataController.getUserData.user_id;
        sendLive.verification_data = UserDataController.getUserData.verification_data;

        // Json型に変換
        string jsonLive = JsonUtility.ToJson(sendLive) ?? string.Empty;
        
        WebTest.jrc.StartConnection("Live", jsonLive);

        StartCoroutine(ProcessingSendLiveCoroutine());
    }

    /// <summary>
    /// Stores the reply in getLive and clears the training text; isProcessing is cleared, so the
    /// next NextCall can send again.
    /// </summary>
    public IEnumerator ProcessingSendLiveCoroutine()
    {
        //送信終わるまで参照はしない
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
        {
            string gotJson = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + gotJson);

            //Json形式に変換
            getLive = JsonUtility.FromJson<GetLive>(gotJson);
            isProcessing = false;
            textWait = true;
            trainingMainText.text = "";
            textWait = false;

        }
        else
        {
            isProcessing = false;
        }
    }

    /// <summary>
    /// Clears showNextText first so an earlier press does not count, then waits for NextCall to
    /// raise it before clearing the training text.
    /// </summary>
    IEnumerator TextWaitFunc()
    {
        showNextText = false;

        while (!showNextText)
        {
            yield return null;
        }
        trainingMainText.text = "";
    }

    //ブースト
    public void SetBoost(int value)
    {
        // Stores the multiplier in the static boost, labels it, and recomputes the expected
        // points. Values 1, 3, 5, 8 and 10 map to LP-1 through LP-5; any other value changes boost
        // but leaves the label as it was.
        boost = value;

        switch (boost)
        {
            case 1:
                boostText.text = "LP-1";
                break;
            case 3:
                boostText.text = "LP-2";
                break;
            case 5:
                boostText.text = "LP-3";
                break;
            case 8:
                boostText.text = "LP-4";
                break;
            case 10:
                boostText.text = "LP-5";
                break;
        }

        // The preview changes with the boost, e.g. a deck totalling 400 shows 2000 at boost 5.
        ShowGetPointInit();
    }

    /////////////////////////////////////ソート関数
    #region ソート関数
    public void Sort()//Button用関数
    {
        // Commits the pending choices, lets CardSortManager prepare with the current lists, then
        // builds the card rows again.
        sort_type = sort_type_tmp;
        show_type = show_type_tmp;
        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);
        CreateCardList3();
    }
    //増減の変化とdecidebtしないときのやつ
    public void CardListInit()
    {
        // Orders userCard with the committed settings without building any rows.
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }
    /// <summary>
    /// Re-enables the buttons of the pending choice, reverts the pending values to the committed
    /// ones, and disables the committed buttons again, so the committed choice shows as selected.
    /// </summary>
    public void SortCancel()
    {
        sort_type_interactable[sort_type_tmp].interactable = true;
        show_type_interactable[show_type_tmp].interactable = true;
        sort_type_tmp = sort_type; show_type_tmp = show_type;
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
    }
    public void SetSortType(int type) { sort_type_tmp = type; }
    public void SetShowType(int type) { show_type_tmp = type; }
    /// <summary>
    /// Disables the buttons of the committed choice so it shows as selected, and starts the pending
    /// values from it.
    /// </summary>
    public void PreSort()
    {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }

    public void ChangeUpDown(bool init = false)
    {
        // CardSortManager flips or initializes the direction and updates the label and lists; the
        // returned value is kept in the static sort_updown for later visits.
        sort_updown = CardSortManager.ChangeUpDown(init, sort_updown, upDownText, buttonList, cllpeList, buttonImageList, btList);
    }
    #endregion
}
