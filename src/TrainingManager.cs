/*
 * Runs every screen of the training flow from one MonoBehaviour, and serialized flags pick the
 * role each instance plays: home, stage select, deck select, card select or the running training.
 * The home instance sends a Training_Home request, stores the reply in static getTrainingHome, and
 * then additively loads Training_Select. Each later screen builds its buttons once in Update; on a
 * tap it unloads its own scene and loads the next one. Choices pass between these separate
 * instances through static fields such as trainingID, selectedBaseCardID, getTraining and
 * forceChangeUIFlag. Server calls follow one pattern: guard with isProcessing, serialize a request
 * class with JsonUtility, call WebTest.jrc.StartConnection, then poll isConnecting in a coroutine
 * and parse the reply. The training screen pages its result text four lines at a time, and on each
 * later tap it either releases the text or sends the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using LitJson;


public class TrainingManager : MonoBehaviour {
    /// <summary>
    /// Used only to play the confirm sound when a stage button is clicked.
    /// </summary>
    AudioManager audiomanager;

    /// <summary>
    /// Static, so it survives the scene swap: deck select stores the id of the tapped deck card
    /// here, and card select both leaves that card out of its list and replaces it in the deck.
    /// </summary>
    public static int selectedBaseCardID = 0;
    /// <summary>
    /// Raised by the deck select instance once its Training reply is parsed. The home instance's
    /// LateUpdate clears it and moves the UI on to Training_Main.
    /// </summary>
    public static bool forceChangeUIFlag = false;

    /* ID */
    public List<int> selectedMaterialCardID;

    // ホーム画面

    public static int trainingID = 0;

    /// <summary>
    /// Payload of the Training_Home request. JsonUtility writes each public field under its own
    /// name, so renaming a field changes the JSON key that is sent.
    /// </summary>
    [System.Serializable]
    public class SendTrainingHone
    {
        public string version;
        public string user_id;
        public string verification_data;
    }

    /// <summary>
    /// JsonUtility fills only the fields whose names match keys in the reply. live.normal_live
    /// feeds CreateStageList.
    /// </summary>
    [System.Serializable]
    public class GetTrainingHome
    {
        public LiveManager.Live live;
        public UserTraining user_training;

    }

    /// <summary>
    /// ProcessingSendTraining echoes training_id, deck_id and training_key from this record to
    /// continue a run. The result screen prints progress and compares it with 10 to end the run.
    /// </summary>
    [System.Serializable]
    public class UserTraining
    {
        public int training_id;
        public int deck_id;
        public string training_key;
        public int progress;
    }
    /// <summary>
    /// Role flags set in the inspector. Awake, Update, LateUpdate and PushFunc branch on them
    /// through else-if chains, so if more than one is set, the first matching branch wins in each
    /// chain.
    /// </summary>
    [SerializeField]
    bool isTraining;

    // 選択画面

    [SerializeField]
    bool isTraining_Select;
    /// <summary>
    /// Every list item is instantiated twice, once under thisContentObj and once under
    /// targetContentObj. The copy under thisContentObj gets a BypassButtonEvent aimed at its twin,
    /// and only the twin's Button carries the click listeners.
    /// </summary>
    [SerializeField]
    GameObject thisContentObj;
    [SerializeField]
    GameObject targetContentObj;
    [SerializeField]
    GameObject stageSelectButtonPrefab;

    // 送信項目
    [System.Serializable]
    public class SendTraining
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int deck_id;
        public int training_id;
        /// <summary>
        /// Left null when DecideButton starts a run. When ProcessingSendTraining continues a run,
        /// it holds the key taken from the previous reply.
        /// </summary>
        public string training_key;
    }
    // 取得項目
    [System.Serializable]
    public class GetTraining
    {
        /// <summary>
        /// Only element 0 is ever read, both for display and for building the next request.
        /// </summary>
        public UserTraining[] user_training;
        public UserDataController.UserData user_data;
        public UserDataController.UserCard[] user_card;
        /// <summary>
        /// Of these fields, only event_live is read here; a nonzero value starts the switch to the
        /// Live scene.
        /// </summary>
        public Result result;
    }

    [System.Serializable]
    public class Result
    {
        public int chara_id;
        public int event_live;
        public int group_boost;
        public int group_id;
    }

    /// <summary>
    /// Per instance. It is set just before a request starts and cleared once the polling coroutine
    /// sees the connection finish, whether or not JSON came back. It drops repeat taps while a call
    /// is in flight.
    /// </summary>
    bool isProcessing;

    // 選択デッキ情報
    public static GetTraining getTraining;
    /// <summary>
    /// The home instance writes this before it loads Training_Select, so the stage list built later
    /// in Update can read it.
    /// </summary>
    public static GetTrainingHome getTrainingHome;

    // デッキ編成画面
    [SerializeField]
    bool isTraining_DeckSelect;
    /// <summary>
    /// Prefab for one line of card slots; CreateCardList3 fills six slots per line.
    /// </summary>
    [SerializeField]
    GameObject charaListLinePrefab;

    // カード選択
    [SerializeField]
    bool isTraining_CardSelect;
    /// <summary>
    /// Static so the chosen sort outlives scene reloads. sort_type_tmp and show_type_tmp hold
    /// pending picks from the sort dialog until Sort commits them or SortCancel discards them.
    /// </summary>
    static int sort_type = 2;
    static int sort_updown;
    static int show_type;
    int sort_type_tmp;
    /// <summary>
    /// Indexed directly by sort type value. The entry for the committed type is made
    /// non-interactable to mark it, so the array needs an entry for every value sort_type can take.
    /// </summary>
    [SerializeField]
    Button[] sort_type_interactable;
    int show_type_tmp;
    [SerializeField]
    Button[] show_type_interactable;
    [SerializeField]
    Text upDownText;
    [SerializeField]
    private CommonUI commonUI_show;
    [SerializeField]
    private CommonUI commonUI_hide;
    [SerializeField]
    private Button dicideButton;
    [SerializeField]
    private Image baseCardImage;
    [SerializeField]
    private Text LvText;
    [SerializeField]
    private Text EXPText;

    /// <summary>
    /// The four card slots of one deck, in the same order as card_id1 to card_id4 in user_deck.
    /// </summary>
    [System.Serializable]
    public class DeckButton
    {
        public Button card_id1;
        public Button card_id2;
        public Button card_id3;
        public Button card_id4;
    }
    /// <summary>
    /// Indexed by deck position, so it needs at least as many entries as
    /// UserDataController.userPlayData.user_deck.
    /// </summary>
    [SerializeField]
    DeckButton[] deckbutton;
    [SerializeField]
    MyScroll myScroll;

    /// <summary>
    /// buttonList, buttonImageList and cllpeList are appended together for each placed card, so one
    /// index refers to the same card in all three. They are passed to CardSortManager as a set.
    /// </summary>
    List<Button> buttonList = new List<Button>();
    List<Image> buttonImageList = new List<Image>();
    List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();
    /// <summary>
    /// Holds the visible button of every placed card. CreateCardList3 clears it on each rebuild,
    /// and ChangeUpDown passes it on.
    /// </summary>
    List<Button> btList = new List<Button>();
    /// <summary>
    /// Passed to CardSortManager.SortInit and Sort. CreateCardList3 then lays out cards in this
    /// list's order.
    /// </summary>
    List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();
    List<GameObject> objList = new List<GameObject>();

    // トレーニング中
    [SerializeField]
    bool isTraining_Main;
    [SerializeField]
    Text trainingMainText;
    /// <summary>
    /// One-shot guard, so Update builds a screen's list only once per instance.
    /// </summary>
    bool createdCardList;
    /// <summary>
    /// Set once a scene change is under way. It stops Update and LateUpdate from building lists or
    /// starting more transitions on a screen that is being unloaded.
    /// </summary>
    bool stopUpDate;
    /// <summary>
    /// textWait is true while result text is being paged, so NextCall turns a tap into
    /// showNextText, which TextWaitFunc waits on, instead of sending a new request.
    /// </summary>
    bool textWait;
    bool showNextText;

    [SerializeField]
    private CardPOPUPManager cardPOPUPManager;


    /// <summary>
    /// Set once and never cleared in this class, so each instance starts WaitChangeUI at most once.
    /// </summary>
    private bool _changeUI_flag = false; //LateUpdate内で使用

    // 第何回目トレーニングなのか
    public static int trainingIndex;

    // Use this for initialization
    void Awake () {
        // Only one branch runs, in the order home, card select, training. Stage select and deck
        // select do their setup in Update instead.
        audiomanager = AudioManager.Instance;

        var webTest = WebTest.Instance;

        // ホーム画面

        if (isTraining)
        {
            // Starts the Training_Home request. Its coroutine loads Training_Select once the reply
            // is parsed.
            ProcessingSendTrainingHome();
        }
        // カード選択

        else if(isTraining_CardSelect)
        {
            // sort_updown is static, so this label shows the direction kept from an earlier visit.
            // Any value other than SORT_UP or SORT_DOWN leaves the label as it is.
            switch (sort_updown)
            {
                case (int)CardSortManager.SORT_UPDOWN.SORT_UP:
                    upDownText.text = "昇順";
                    break;
                case (int)CardSortManager.SORT_UPDOWN.SORT_DOWN:
                    upDownText.text = "降順";
                    break;
                default:
                    break;
            }
        }
        // トレーニング中
        else if (isTraining_Main)
        {
            // No request is sent here. The coroutine waits until isConnecting is false and then
            // parses whatever getRecievedJson returns at that moment.
            StartCoroutine(ProcessingSendTrainingCoroutine());
        }

    }

    void Start()
    {

    }

    /// <summary>
    /// Builds the current screen's list on the first frame it runs rather than in Awake, and
    /// createdCardList keeps that from happening again.
    /// </summary>
    void Update()
    {
        if (stopUpDate)
        {
            return;
        }

        if (isTraining_DeckSelect && createdCardList == false)
        {
            // A deckNo of -1 means no deck has been picked yet, so the scroll's current position
            // is adopted. Otherwise the scroll is moved back to the deck chosen earlier.
            if (DeckManager.deckNo == -1)
            {
                DeckManager.deckNo = myScroll.GetNum();
            }
            else
            {
                myScroll.SetNum(DeckManager.deckNo);
            }
            CreateDeckList();
            createdCardList = true;
        }
        else if (isTraining_CardSelect && !createdCardList)
        {
            // PreSort must run first, because Sort copies sort_type_tmp and show_type_tmp into the
            // committed values, and PreSort is what sets them to the current choice.
            PreSort();
            Sort();
            createdCardList = true;
        }
        else if (isTraining_Select && !createdCardList)
        {
            CreateStageList();
            createdCardList = true;
        }

    }

    /// <summary>
    /// Only list screens react to a pending UI change from CommonUI. The home screen reacts only to
    /// forceChangeUIFlag.
    /// </summary>
    private void LateUpdate()
    {
        if (stopUpDate)
        {
            return;
        }

        if (isTraining_Select || isTraining_DeckSelect || isTraining_CardSelect)
        {
            // The UI is moving to a scene other than Training, so this additive screen hides
            // itself and unloads. waitChangeUI is held true until WaitChangeUI finishes.
            if (CommonUI.staticNextScene != "Training" && CommonUI.changeUI_flag && !_changeUI_flag)
            {
                _changeUI_flag = true;
                CommonUI.waitChangeUI = true;
                StartCoroutine(WaitChangeUI());
            }

            else if (CommonUI.staticNextScene == "Training" && CommonUI.changeUI_flag && !_changeUI_flag)
            {
                // When the target is Training itself, the pending scene change is cancelled
                // instead of unloading this screen.
                CommonUI.forceCancelNextScene = true;
            }
        }
        // The deck select instance raises forceChangeUIFlag after its Training reply. The home
        // instance consumes it here and sends the UI on to Training_Main.
        if (isTraining && forceChangeUIFlag)
        {
            forceChangeUIFlag = false;
            commonUI_show.ChangeUI(commonUI_hide.gameObject);
            commonUI_hide.SetNextScene("Training_Main");
        }
    }

    /// <summary>
    /// Starts the hide transition, waits eleven frames, then unloads whichever list scene this
    /// instance belongs to. waitChangeUI is cleared last so other code sees the unload request
    /// first.
    /// </summary>
    IEnumerator WaitChangeUI()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        // The same eleven-frame wait precedes every scene swap in this class.
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        if (isTraining_Select)
        {
            SceneManager.UnloadSceneAsync("Training_Select");
        }else if (isTraining_DeckSelect)
        {
            SceneManager.UnloadSceneAsync("Training_DeckSelect");

        }else if (isTraining_CardSelect)
        {
            SceneManager.UnloadSceneAsync("Training_CardSelect");
        }
        CommonUI.waitChangeUI = false;
    }

    /// <summary>
    /// Creates one button pair per unlocked normal live and registers only the visible twin with
    /// myScroll. A stage whose unlock_rank is above the player's rank is skipped. For example, with
    /// five stages and two locked, three buttons are made and SetMax receives 2.
    /// </summary>
    void CreateStageList()
    {
        int idCounter = 0;
        int buttonCounter = 1;
        myScroll.buttons.Clear();
        for (int i = 0;i < getTrainingHome.live.normal_live.Count;i++)
        {
            // A locked stage still advances buttonCounter but gets no button, so idCounter counts
            // only the stages shown.
            if(getTrainingHome.live.normal_live[i].unlock_rank > UserDataController.userPlayData.user_data.rank)
            {
                buttonCounter += 1;
                continue;
            }
            // The copy under thisContentObj exists only to receive input and pass it on through
            // BypassButtonEvent.
            GameObject thisObj = Instantiate(stageSelectButtonPrefab, new Vector3(0, 0, 0), transform.rotation);
            thisObj.name = "LiveStageSelectObj" + i;
            thisObj.transform.SetParent(thisContentObj.transform, false);
            thisObj.transform.SetSiblingIndex(i + 1);

            GameObject targetObj = Instantiate(stageSelectButtonPrefab, new Vector3(0, 0, 0), transform.rotation);
            targetObj.name = "LiveStageSelectObj" + i;
            targetObj.transform.SetParent(targetContentObj.transform, false);
            targetObj.GetComponent<CanvasGroup>().alpha = 1.0f;
            targetObj.transform.SetSiblingIndex(i + 1);

            targetObj.transform.Find("Button/Text").GetComponent<Text>().text = getTrainingHome.live.normal_live[i].name;

            Button thisBT = thisObj.transform.Find("Button").GetComponent<Button>();
            // Pointer events on the input copy are forwarded to the visible button, whose onClick
            // holds the handlers added below.
            thisBT.gameObject.AddComponent<BypassButtonEvent>().target = targetObj.transform.Find("Button").gameObject.GetComponent<Button>();
            thisBT.gameObject.GetComponent<BypassButtonEvent>().onPointerEnter = true;
            Button targetBT = targetObj.transform.Find("Button").GetComponent<Button>();
            targetBT.onClick.AddListener(() => {
                audiomanager.PlaySysSEStart("sysse_ok");
            });
            // Copied into a local declared inside the loop so each listener keeps its own stage
            // index instead of the loop variable's final value.
            int stageIndex = i;
            int pos = buttonCounter;
            targetBT.onClick.AddListener(() => {
                // 第何回トレーニングなのか指定
                trainingIndex = stageIndex;
            return; });
            // Listeners run in the order added: confirm sound, store trainingIndex, then PushFunc.
            // The id passed is the constant 1, so PushFunc sets trainingID to 1 for every stage,
            // and the chosen stage is recorded only in trainingIndex.
            targetBT.onClick.AddListener(() => PushFunc(targetBT, 1));
            var targetBTColor = targetBT.colors;
            targetBTColor.fadeDuration = 0.0f;
            targetBT.colors = targetBTColor;
            myScroll.buttons.Add(targetBT);
            idCounter += 1;
            buttonCounter += 1;

        }
        myScroll.ButtonInit();
        // SetMax takes the last valid index, so if every stage is locked it receives -1.
        myScroll.SetMax(idCounter - 1);

    }

    /// <summary>
    /// For each deck, fills its four slot buttons with the matching card's thumbnail, a click
    /// handler and an overlay of the card id. Cards are matched by looking up user_card entries
    /// whose id equals the deck slot value.
    /// </summary>
    void CreateDeckList()
    {
        List<GameObject> SrcObj = new List<GameObject>();
        List<GameObject> DstObj = new List<GameObject>();

        // The illustration database is read from Resources and parsed on every call. Thumbnails
        // are looked up as data["CardillustrationDataBase"][card_id as string]["popThumnail"].
        TextAsset json = (TextAsset)Resources.Load("Json/CardillustrationDataBase");
        string JsonStr = json.text;
        JsonData data = JsonMapper.ToObject(JsonStr);
        Debug.Log(JsonStr);
        
        
        // For each deck, the card list is scanned once, and each slot flag stops that slot from
        // being filled a second time. A slot whose id matches no card keeps its existing sprite
        // and gets no listener.
        for(int i =0;i < UserDataController.userPlayData.user_deck.Length;i++)
        {
            bool card_id1_flag = false;
            bool card_id2_flag = false;
            bool card_id3_flag = false;
            bool card_id4_flag = false;

            // 処理軽減のため、ループで回して見つかり次第処理
            for (int j = 0;j < UserDataController.userPlayData.user_card.Count;j++)
            {
                if (!card_id1_flag && UserDataController.userPlayData.user_deck[i].card_id1 == UserDataController.userPlayData.user_card[j].id)
                {
                    card_id1_flag = true;
                    // Locals declared inside the block, so the click closure keeps this deck and
                    // card and not values changed by later iterations.
                    int tmp_i = i;
                    int tmp_id = UserDataController.userPlayData.user_card[j].id;
                    int tmp_cardId = UserDataController.userPlayData.user_card[j].card_id;
                    deckbutton[i].card_id1.image.sprite = Resources.Load<Sprite>(data["CardillustrationDataBase"][tmp_cardId.ToString()]["popThumnail"].ToString());
                    deckbutton[i].card_id1.onClick.AddListener(() => {
                        PushFunc(deckbutton[tmp_i].card_id1, tmp_id);
                        return;
                    });

                    // 装飾
                    GameObject cardIdText = new GameObject();
                    cardIdText.name = "Text";
                    cardIdText.AddComponent<Text>();
                    // Shows card_id as its first three and next three digits on two lines; for
                    // example, 123456 becomes "123" over "456". Substring(3, 3) needs card_id to
                    // have at least six digits.
                    cardIdText.GetComponent<Text>().text = tmp_cardId.ToString().Substring(0, 3) + "\n" + tmp_cardId.ToString().Substring(3, 3);
                    cardIdText.GetComponent<Text>().font = (Font)Resources.Load("font/FOT-RodinPro-DB", typeof(Font));
                    cardIdText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    cardIdText.GetComponent<Text>().fontSize = 64;
                    cardIdText.GetComponent<Text>().color = Color.white;
                    cardIdText.transform.SetParent(deckbutton[i].card_id1.transform, false);
                    cardIdText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    cardIdText.AddComponent<Outline>();
                    cardIdText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    cardIdText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }
                if(!card_id2_flag && UserDataController.userPlayData.user_deck[i].card_id2 == UserDataController.userPlayData.user_card[j].id)
                {
                    card_id2_flag = true;
                    int tmp_i = i;
                    int tmp_id = UserDataController.userPlayData.user_card[j].id;
                    int tmp_cardId = UserDataController.userPlayData.user_card[j].card_id;
                    deckbutton[i].card_id2.image.sprite = Resources.Load<Sprite>(data["CardillustrationDataBase"][tmp_cardId.ToString()]["popThumnail"].ToString());
                    deckbutton[i].card_id2.onClick.AddListener(() => {
                        PushFunc(deckbutton[tmp_i].card_id2, tmp_id);
                        return;
                    });

                    // 装飾
                    GameObject cardIdText = new GameObject();
                    cardIdText.name = "Text";
                    cardIdText.AddComponent<Text>();
                    cardIdText.GetComponent<Text>().text = tmp_cardId.ToString().Substring(0, 3) + "\n" + tmp_cardId.ToString().Substring(3, 3);
                    cardIdText.GetComponent<Text>().font = (Font)Resources.Load("font/FOT-RodinPro-DB", typeof(Font));
                    cardIdText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    cardIdText.GetComponent<Text>().fontSize = 64;
                    cardIdText.GetComponent<Text>().color = Color.white;
                    cardIdText.transform.SetParent(deckbutton[i].card_id2.transform, false);
                    cardIdText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    cardIdText.AddComponent<Outline>();
                    cardIdText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    cardIdText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }
                if(!card_id3_flag && UserDataController.userPlayData.user_deck[i].card_id3 == UserDataController.userPlayData.user_card[j].id)
                {
                    card_id3_flag = true;
                    int tmp_i = i;
                    int tmp_id = UserDataController.userPlayData.user_card[j].id;
                    int tmp_cardId = UserDataController.userPlayData.user_card[j].card_id;
                    deckbutton[i].card_id3.image.sprite = Resources.Load<Sprite>(data["CardillustrationDataBase"][tmp_cardId.ToString()]["popThumnail"].ToString());
                    deckbutton[i].card_id3.onClick.AddListener(() => {
                        PushFunc(deckbutton[tmp_i].card_id3, tmp_id);
                        return;
                    });

                    // 装飾
                    GameObject cardIdText = new GameObject();
                    cardIdText.name = "Text";
                    cardIdText.AddComponent<Text>();
                    cardIdText.GetComponent<Text>().text = tmp_cardId.ToString().Substring(0, 3) + "\n" + tmp_cardId.ToString().Substring(3, 3);
                    cardIdText.GetComponent<Text>().font = (Font)Resources.Load("font/FOT-RodinPro-DB", typeof(Font));
                    cardIdText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    cardIdText.GetComponent<Text>().fontSize = 64;
                    cardIdText.GetComponent<Text>().color = Color.white;
                    cardIdText.transform.SetParent(deckbutton[i].card_id3.transform, false);
                    cardIdText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    cardIdText.AddComponent<Outline>();
                    cardIdText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    cardIdText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }
                if(!card_id4_flag && UserDataController.userPlayData.user_deck[i].card_id4 == UserDataController.userPlayData.user_card[j].id)
                {
                    card_id4_flag = true;
                    int tmp_i = i;
                    int tmp_id = UserDataController.userPlayData.user_card[j].id;
                    int tmp_cardId = UserDataController.userPlayData.user_card[j].card_id;
                    deckbutton[i].card_id4.image.sprite = Resources.Load<Sprite>(data["CardillustrationDataBase"][tmp_cardId.ToString()]["popThumnail"].ToString());
                    deckbutton[i].card_id4.onClick.AddListener(() => {
                        PushFunc(deckbutton[tmp_i].card_id4, tmp_id);
                        return;
                    });

                    // 装飾
                    GameObject cardIdText = new GameObject();
                    cardIdText.name = "Text";
                    cardIdText.AddComponent<Text>();
                    cardIdText.GetComponent<Text>().text = tmp_cardId.ToString().Substring(0, 3) + "\n" + tmp_cardId.ToString().Substring(3, 3);
                    cardIdText.GetComponent<Text>().font = (Font)Resources.Load("font/FOT-RodinPro-DB", typeof(Font));
                    cardIdText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    cardIdText.GetComponent<Text>().fontSize = 64;
                    cardIdText.GetComponent<Text>().color = Color.white;
                    cardIdText.transform.SetParent(deckbutton[i].card_id4.transform, false);
                    cardIdText.GetComponent<RectTransform>().sizeDelta = new Vector2(200.0f, 400.0f);
                    cardIdText.AddComponent<Outline>();
                    cardIdText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                    cardIdText.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
                }
                // Once all four slots of this deck are filled, the rest of the card list is
                // skipped.
                if(card_id1_flag && card_id2_flag && card_id3_flag && card_id4_flag)
                {
                    break;
                }
            }

        }


    }

    // Sortなし
    void CreateCardList3()
    {
        // Lays out userCard in rows of six, creating a pair of line objects (input and visible)
        // whenever a new row is needed. It leaves out the base card and every card in the current
        // deck. Only the SHOW_ALL branch places cards.
        btList.Clear();
        int i = 0;
        int placedCount = 0;
        bool isNewLine = true;

        List<GameObject> SrcObj = new List<GameObject>();
        List<GameObject> DstObj = new List<GameObject>();
        List<int> SkipId = new List<int>();
        TextAsset json = (TextAsset)Resources.Load("Json/CardillustrationDataBase");
        string JsonStr = json.text;
        JsonData data = JsonMapper.ToObject(JsonStr);
        Debug.Log(JsonStr);

        

        while (i < userCard.Count)
        {
            // isNewLine starts a new pair of lines. It is set again after every sixth placed card, so
            // placedCount counts only the cards actually placed.
            if (isNewLine)
            {
                GameObject charaLine = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                // placedCount / 6 is the line number; for example, the 7th placed card (placedCount = 6)
                // goes into "charaLine1".
                charaLine.name = "charaLine" + placedCount / 6;
                charaLine.transform.SetParent(thisContentObj.transform, false);
                objList.Add(charaLine);
                SrcObj = GetAllChildren.GetAll(charaLine);

                charaLine = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                charaLine.name = "charaLine" + placedCount / 6;
                charaLine.transform.SetParent(targetContentObj.transform, false);
                charaLine.GetComponent<CanvasGroup>().alpha = 1.0f;
                objList.Add(charaLine);
                DstObj = GetAllChildren.GetAll(charaLine);

                // Every slot of a new line starts hidden and is shown only when a card is placed
                // in it, so a partly filled last line shows no empty slots.
                for (int k = 0; k < SrcObj.Count; k++)
                {
                    SrcObj[k].SetActive(false);
                    DstObj[k].SetActive(false);
                }
                isNewLine = false;
            }

            switch (show_type)
            {
                case (int)CardSortManager.SHOW_TYPE.SHOW_ALL:
                    // placedCount % 6 picks the slot within the current line; for example, the 8th
                    // placed card (placedCount 7) uses slot 1. If that slot has no Button, the
                    // card is skipped without using the slot.
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {
                        // Declared inside the loop body, so the click closure below keeps this
                        // card's index even though i keeps changing.
                        int cardIndex = i;

                        // The card being replaced is not offered as its own replacement. continue
                        // skips the i += 1 at the end of the loop, so the index is advanced here.
                        if (userCard[cardIndex].id == selectedBaseCardID)
                        {
                            i += 1;
                            continue;
                        }
                        // Cards already in the selected deck are left out. DeckManager.deckNo must
                        // be a valid index into user_deck at this point.
                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id1 ||
                            userCard[cardIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id2 ||
                            userCard[cardIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id3 ||
                            userCard[cardIndex].id == UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id4)
                        {
                            i += 1;
                            continue;
                        }
                        // The input copy forwards pointer events to the visible button and also
                        // carries the long-press handler, which is given this card's id.
                        SrcObj[placedCount % 6].AddComponent<BypassButtonEvent>().target = DstObj[placedCount % 6].GetComponent<Button>();
                        SrcObj[placedCount % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;
                        SrcObj[placedCount % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                        SrcObj[placedCount % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);
                        // The list view uses the listThumnail entry of the same illustration
                        // database that CreateDeckList reads.
                        DstObj[placedCount % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(data["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                        Button bt = DstObj[placedCount % 6].GetComponent<Button>();
                        btList.Add(bt);
                        SkipId.Add(userCard[cardIndex].id);
                        // Clicking the visible button sends this card's id to PushFunc, which in
                        // card select replaces the base card in the deck.
                        DstObj[placedCount % 6].GetComponent<Button>().onClick.AddListener(() => {
                            PushFunc(bt, userCard[cardIndex].id);
                            return;
                        });

                        // 装飾
                        GameObject obj = new GameObject();
                        obj.name = "Text";
                        obj.AddComponent<Text>();
                        // Same six-digit split as on the deck screen, drawn at a smaller size to
                        // fit a list slot.
                        obj.GetComponent<Text>().text = userCard[cardIndex].card_id.ToString().Substring(0, 3) + "\n" + userCard[cardIndex].card_id.ToString().Substring(3, 3);
                        obj.GetComponent<Text>().font = (Font)Resources.Load("font/FOT-RodinPro-DB", typeof(Font));
                        obj.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        obj.GetComponent<Text>().fontSize = 22;
                        obj.GetComponent<Text>().color = Color.white;
                        obj.transform.SetParent(DstObj[placedCount % 6].transform, false);
                        obj.AddComponent<Outline>();
                        obj.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);


                        // Appended together so one index refers to the same card in all three
                        // lists.
                        buttonList.Add(DstObj[placedCount % 6].GetComponent<Button>());
                        buttonImageList.Add(DstObj[placedCount % 6].GetComponent<Image>());
                        cllpeList.Add(SrcObj[placedCount % 6].GetComponent<CardListLongPressEvent>());
                        SrcObj[placedCount % 6].SetActive(true);
                        DstObj[placedCount % 6].SetActive(true);
                        // A slot is used only after a card is placed, so skipped cards leave no
                        // gaps. Every sixth placement sets isNewLine, and the next placed card
                        // creates a new line.
                        placedCount++;
                        if (placedCount % 6 == 0)
                        {
                            isNewLine = true;
                        }
                    }
                    break;
                // キャラクター指定
                case 1:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // 属性指定
                case 2:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // お気に入りのみ
                case 3:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // レベルMAX以下
                case 4:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // 未強化
                case 5:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // 編成中
                case 6:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // セットしていないカードを「強化」のみ
                case 7:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
                // セットしているカード×「強化」のみ
                case 8:
                    if (DstObj[placedCount % 6].GetComponent<Button>() != null)
                    {

                    }
                    break;
            }
            // Reached for every card that did not hit a continue, whether or not it was placed.
            i += 1;
        }
    }

    /// <summary>
    /// Shared click handler whose effect depends on the screen role. Stage select stores id as
    /// trainingID, deck select stores it as the base card, and card select uses it as the
    /// replacement card.
    /// </summary>
    public void PushFunc(Button bt,int id)
    {
        if (isTraining_Select)
        {
            trainingID = id;
            StartCoroutine(PushFuncIsTraining_Select());
        }
        else if (isTraining_DeckSelect)
        {
            selectedBaseCardID = id;
            StartCoroutine(PushFuncIsTraining_DeckSelect());
        }else if (isTraining_CardSelect)
        {
            PushFuncIsTraining_CardSelect(bt, id);
        }
    }

    /// <summary>
    /// Hides the stage screen, waits the usual eleven frames, then swaps Training_Select for
    /// Training_DeckSelect. stopUpDate keeps this instance from reacting while it is being
    /// unloaded.
    /// </summary>
    public IEnumerator PushFuncIsTraining_Select()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        stopUpDate = true;
        SceneManager.UnloadSceneAsync("Training_Select");
        SceneManager.LoadScene("Training_DeckSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Records the scroll's deck before the transition so the card select screen reads the deck
    /// being edited.
    /// </summary>
    public IEnumerator PushFuncIsTraining_DeckSelect()
    {
        DeckManager.deckNo = myScroll.GetNum();
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        SceneManager.UnloadSceneAsync("Training_DeckSelect");
        SceneManager.LoadScene("Training_CardSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Rebuilds the deck's four ids and swaps the first one equal to selectedBaseCardID for id. For
    /// example, deck [11, 12, 13, 14] with base 13 and chosen card 20 becomes [11, 12, 20, 14]. If
    /// the base card is not found, the deck is sent unchanged.
    /// </summary>
    public void PushFuncIsTraining_CardSelect(Button bt,int id)
    {
        selectedMaterialCardID.Clear();
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id1);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id2);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id3);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[DeckManager.deckNo].card_id4);
        for (int i = 0; i < selectedMaterialCardID.Count; i++)
        {
            if (selectedMaterialCardID[i] == selectedBaseCardID)
            {
                selectedMaterialCardID[i] = id;
                break;
            }
        }
        // The Deck_Set request goes out right away; there is no confirm step.
        DecideButton_Deck_Set();
    }

    public void ReturnButton()
    {
        StartCoroutine(ReturnButtonCoroutine());
    }

    /// <summary>
    /// Back navigation: deck select goes back to stage select, and card select goes back to deck
    /// select. Any other role only runs the hide transition.
    /// </summary>
    public IEnumerator ReturnButtonCoroutine()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }

        if (isTraining_DeckSelect)
        {
            stopUpDate = true;
            SceneManager.UnloadSceneAsync("Training_DeckSelect");
            SceneManager.LoadScene("Training_Select", LoadSceneMode.Additive);
        }else if (isTraining_CardSelect)
        {
            stopUpDate = true;
            SceneManager.UnloadSceneAsync("Training_CardSelect");
            SceneManager.LoadScene("Training_DeckSelect", LoadSceneMode.Additive);
        }

        
    }

    /// <summary>
    /// Starts a new training run for the deck showing in the scroll. deckNo is read before the
    /// isProcessing check, so it updates even when a call is already in flight.
    /// </summary>
    public void DecideButton()
    {
        DeckManager.deckNo = myScroll.GetNum();
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendTraining sendTraining = new SendTraining();
        sendTraining.version = TopController.client_version;
        sendTraining.user_id = UserDataController.getUserData.user_id;
        sendTraining.verification_data = UserDataController.getUserData.verification_data;
        // deckNo is a zero-based index into user_deck, and the request carries a one-based
        // deck_id; for example, deckNo 0 is sent as deck_id 1.
        sendTraining.deck_id = DeckManager.deckNo + 1;
        sendTraining.training_id = trainingID;
        // A null key with the trainingID from stage select marks the start of a run, unlike the
        // follow-up requests in ProcessingSendTraining.
        sendTraining.training_key = null;
        string jsonString = JsonUtility.ToJson(sendTraining) ?? string.Empty;
        WebTest.jrc.StartConnection("Training", jsonString);
        StartCoroutine(DecideButtonCoroutine());
    }


    /// <summary>
    /// Sends the edited deck from selectedMaterialCardID as a Deck_Set request. It shares
    /// DecideButtonCoroutine with DecideButton, which branches on the screen role.
    /// </summary>
    public void DecideButton_Deck_Set()
    {
        Debug.Log("Deck_Set");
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
        // After PushFuncIsTraining_CardSelect the list holds four ids, so every Count check
        // passes. Index 0 is read unconditionally, so an empty list throws.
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

        string jsonString = JsonUtility.ToJson(sendDeckSet) ?? string.Empty;
        WebTest.jrc.StartConnection("Deck_Set", jsonString);
        StartCoroutine(DecideButtonCoroutine());
    }

    /// <summary>
    /// Polls until the connection ends and then handles the reply by role. Card select refreshes
    /// user data, and deck select stores the reply in static getTraining. A null reply only clears
    /// isProcessing and leaves the screen in place.
    /// </summary>
    public IEnumerator DecideButtonCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
        {
            string jsonString = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + jsonString);
            isProcessing = false;
            // 選択したデータを格納する為の処理
            if (isTraining_CardSelect)
            {
                // Starts a user data refresh. The wait loop below holds the transition until
                // UserDataController.isProcessing clears.
                UserDataController.Instance.SendUserDataFunc();

            }
            else if (isTraining_DeckSelect)
            {
                // Stored statically because the training screen, in another scene, reads it in
                // ProcessingSendTrainingCoroutine.
                getTraining = JsonUtility.FromJson<GetTraining>(jsonString);
            }

            // UserDataの反映を待たないと、処理がプチバグったりする
            while (UserDataController.isProcessing)
            {
                yield return null;
            }

            commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
            for (int i = 0; i < 11; i++)
            {
                yield return null;
            }

            if (isTraining_DeckSelect)
            {
                stopUpDate = true;
                // This instance does not load Training_Main itself. It raises forceChangeUIFlag,
                // and the home instance acts on it in LateUpdate.
                forceChangeUIFlag = true;
                SceneManager.UnloadSceneAsync("Training_DeckSelect");

            }else if (isTraining_CardSelect)
            {
                // After a Deck_Set the flow goes back to deck select, where the changed deck can
                // be started.
                stopUpDate = true;
                SceneManager.UnloadSceneAsync("Training_CardSelect");
                SceneManager.LoadScene("Training_DeckSelect", LoadSceneMode.Additive);
            }
        }
        else
        {
            isProcessing = false;
        }

    }

    /// <summary>
    /// Tap handler for the training screen. While text is paging, a tap releases TextWaitFunc;
    /// otherwise it sends the next training step. Taps are ignored while a request is in flight.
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
                ProcessingSendTraining();
            }
        }
    }


    // ホーム画面
    public void ProcessingSendTrainingHome()
    {
        // Runs from Awake on the home screen. The repeat guard matters because the request, once
        // sent, ends in an additive scene load.
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendTrainingHone sendTrainingHome = new SendTrainingHone();
        sendTrainingHome.version = TopController.client_version;
        sendTrainingHome.user_id = UserDataController.getUserData.user_id;
        sendTrainingHome.verification_data = UserDataController.getUserData.verification_data;
        string jsonString = JsonUtility.ToJson(sendTrainingHome) ?? string.Empty;
        WebTest.jrc.StartConnection("Training_Home", jsonString);
        StartCoroutine(ProcessingSendTrainingHomeCoroutine());
    }

    /// <summary>
    /// On a non-null reply it parses GetTrainingHome before loading Training_Select, so the stage
    /// list has data when it builds. On a null reply nothing is loaded and the home screen stays as
    /// it is.
    /// </summary>
    public IEnumerator ProcessingSendTrainingHomeCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
        {
            string jsonString = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + jsonString);
            getTrainingHome = JsonUtility.FromJson<GetTrainingHome>(jsonString);
            isProcessing = false;
            
            SceneManager.LoadScene("Training_Select", LoadSceneMode.Additive);
        }
        else
        {
            isProcessing = false;
        }
    }

    // 選択完了後　トレーニング実行
    public void ProcessingSendTraining()
    {
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendTraining sendTraining = new SendTraining();
        sendTraining.version = TopController.client_version;
        sendTraining.user_id = UserDataController.getUserData.user_id;
        sendTraining.verification_data = UserDataController.getUserData.verification_data;
        // Continues the run described by the last reply by sending back element 0's deck, training
        // id and key. getTraining must already hold a reply with at least one user_training entry.
        sendTraining.deck_id = getTraining.user_training[0].deck_id;
        sendTraining.training_id = getTraining.user_training[0].training_id;
        sendTraining.training_key = getTraining.user_training[0].training_key;
        string jsonString = JsonUtility.ToJson(sendTraining) ?? string.Empty;
        WebTest.jrc.StartConnection("Training", jsonString);
        StartCoroutine(ProcessingSendTrainingCoroutine());
    }

    /// <summary>
    /// Prints the step's results as lines of text. After every fourth counted line it waits for a
    /// tap through TextWaitFunc. It ends by switching scene for an event live or, at progress 10,
    /// back to Training.
    /// </summary>
    public IEnumerator ProcessingSendTrainingCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
        {
            string jsonString = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + jsonString);
            // Overwrites the shared getTraining, so the next ProcessingSendTraining uses this
            // reply's key.
            getTraining = JsonUtility.FromJson<GetTraining>(jsonString);
            isProcessing = false;
            // From here until the end of the presentation, NextCall turns taps into page advances
            // instead of new requests.
            textWait = true;
            trainingMainText.text = "";
            // Counts the result lines on the current page; at 4 the text waits for a tap and the
            // count resets.
            int textcount = 0;
            // The header line is not counted, so a page can show it plus four counted lines.
            trainingMainText.text += "練習 " + getTraining.user_training[0].progress.ToString() + " 回目、開始\n";

            // Each result line is added only when its change is nonzero, and the textcount check
            // after it pages when four lines are shown.
            if (getTraining.user_data.modified_param.exp != 0)
            {
                trainingMainText.text += "EXPを " + getTraining.user_data.modified_param.exp.ToString() + " 獲得\n";
                textcount++;
            }

            if(textcount == 4)
            {
                yield return TextWaitFunc();
                textcount = 0;
            }

            // The condition uses the change in modified_param.rank, but the line shows the
            // resulting rank from user_data.rank.
            if (getTraining.user_data.modified_param.rank != 0) {
                trainingMainText.text += "ランクが " + getTraining.user_data.rank.ToString() + " に上がった\n";
                textcount++;
            }
            if (textcount == 4)
            {
                yield return TextWaitFunc();
                textcount = 0;
            }

            // Adds one trust line per card whose trust changed, naming the card by chara_id, and
            // checks for paging after each card.
            for (int i = 0; i < getTraining.user_card.Length; i++)
            {
                if (getTraining.user_card[i].modified_params.trust != 0)
                {
                    trainingMainText.text += getTraining.user_card[i].chara_id.ToString() + " の信頼度が " + getTraining.user_card[i].modified_params.trust.ToString() + " 上がった\n";
                    textcount++;
                }
                if (textcount == 4)
                {
                    yield return TextWaitFunc();
                    textcount = 0;
                }
            }

            // A tension change of 0 or -100 prints no line.
            if (getTraining.user_data.modified_param.tension != 0 && getTraining.user_data.modified_param.tension != -100)
            {
                trainingMainText.text += "テンションが " + getTraining.user_data.modified_param.tension.ToString() + " 上がった\n";
                textcount++;
            }
            if (textcount == 4)
            {
                yield return TextWaitFunc();
                textcount = 0;
            }

            if (getTraining.user_data.modified_param.tension_bonus != 0)
            {
                trainingMainText.text += "テンションボーナスが発生\n";
                textcount++;
            }
            if (textcount == 4)
            {
                yield return TextWaitFunc();
                textcount = 0;
            }

            // Waits for a tap, shows the event message on a fresh page, waits again, then starts
            // the change to the Live scene. stopUpDate is set first so this instance's Update and
            // LateUpdate stay idle.
            if (getTraining.result.event_live != 0)
            {
                stopUpDate = true;
                yield return TextWaitFunc();
                trainingMainText.text += "イベントライブが発生！\n";
                yield return TextWaitFunc();
                commonUI_show.ChangeUI(commonUI_hide.gameObject);
                commonUI_hide.SetNextScene("Live");
            }
            if (textcount == 4)
            {
                yield return TextWaitFunc();
                textcount = 0;
            }

            // A progress of 10 marks the final step. Text is replaced rather than appended here
            // because TextWaitFunc has just cleared it, and after another tap the UI goes back to
            // the Training scene.
            if (getTraining.user_training[0].progress == 10)
            {
                stopUpDate = true;
                yield return TextWaitFunc();
                trainingMainText.text = "練習終了\n";
                yield return TextWaitFunc();
                commonUI_show.ChangeUI(commonUI_hide.gameObject);
                commonUI_hide.SetNextScene("Training");
            }
            // Handing taps back to NextCall means the next tap sends the following training step.
            textWait = false;
        }
        else
        {
            isProcessing = false;
        }
    }

    /// <summary>
    /// Clears showNextText first, so a tap made before this wait does not skip it. It resumes on
    /// the next NextCall and clears the text so the next page starts empty.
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

    // ソートを記録（確定）
    public void Sort()
    {
        // Commits the pending choices, passes the lists to CardSortManager.SortInit, then lays out
        // the cards again with CreateCardList3.
        sort_type = sort_type_tmp;
        show_type = show_type_tmp;
        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);
        CreateCardList3();
    }
    /// <summary>
    /// Applies the committed sort type, filter and direction to userCard through
    /// CardSortManager.Sort; it does not rebuild the layout.
    /// </summary>
    public void CardListInit()
    {
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }

    /// <summary>
    /// Re-enables the buttons of the discarded pending choice, resets the pending values to the
    /// committed ones, and disables the committed buttons again to mark them.
    /// </summary>
    public void SortCancel()
    {
        sort_type_interactable[sort_type_tmp].interactable = true;
        show_type_interactable[show_type_tmp].interactable = true;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
    }

    /// <summary>
    /// Only records the pick; nothing changes until Sort commits it.
    /// </summary>
    public void SetSortType(int type)
    {
        sort_type_tmp = type;
    }

    public void SetShowType(int type)
    {
        show_type_tmp = type;
    }

    /// <summary>
    /// Marks the committed sort and filter buttons as selected and starts the pending values from
    /// them, so a Sort with no new pick keeps the current settings.
    /// </summary>
    public void PreSort()
    {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }
    

    /// <summary>
    /// CardSortManager returns the new direction, and it is stored in the static field so it
    /// persists across reloads of this screen.
    /// </summary>
    public void ChangeUpDown(bool init = false)
    {
        sort_updown = CardSortManager.ChangeUpDown(init, sort_updown, upDownText, buttonList, cllpeList, buttonImageList, btList);
    }
}
