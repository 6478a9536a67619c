/*
 * Drives a card limit-break flow spread over scenes loaded additively, with each LimitBreakManager
 * acting by whichever of its three inspector flags is set. The host instance loads the card-select
 * scene in Awake. That scene builds a grid of cards whose card_id is owned more than once, and a
 * tap stores the chosen base card in static fields and swaps in the material-select scene. The
 * material-select scene shows the base card, lists eligible copies, lets one be picked and posts
 * the pair to the server, then refreshes user data and reloads itself. Static fields carry the
 * selection, the sort settings and the forced-return signal across these scene loads and unloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using LitJson;

/// <summary>
/// Behavior branches on which of the three role flags is set. Most branches test them in if/else-if
/// order, so if several were set, isLimitBreak and then isLimitBreak_CardSelect would take
/// precedence.
/// </summary>
public class LimitBreakManager : MonoBehaviour
{
    //-------------------------
    [System.Serializable]   // [Serializable]属性は、シリアル化可能な クラスであることを示します。この属性が指定されていないと、クラスのシリアル化は試行されません。
    public class SendLimitBreak
    {
        /// <summary>
        /// Request body serialized with JsonUtility in DecideButton: the client version and user
        /// credentials, then the two card ids.
        /// </summary>
        public   string version;
        public   string user_id;
        public   string verification_data;

        /// <summary>
        /// base_card_id is the user-card id chosen in the card-select scene. card_id is the
        /// user-card id of the single material, not a card_id from the illustration database.
        /// </summary>
        public int base_card_id;
        public int card_id;
    }
    
    /// <summary>
    /// Response shape parsed from the server reply. Only its card array is read, and only to log lv
    /// and exp.
    /// </summary>
    [System.Serializable]
    public class GetLimitBreak
    {
        public UserDataController.UserCard[] card;
    }
    //--------------------------

    public static int selectedBaseCardID = 0;       //------------遷移前のシーンで設定してくださいまし
    /// <summary>
    /// selectedBaseCardID holds the base card's user-card id and selectedCardID holds its card_id.
    /// Both are written by PushFunc in the card-select scene and read by CreateCardList3 in the
    /// material-select scene, so they must be static to outlive the scene swap.
    /// </summary>
    public static int selectedCardID = 0;           //------------遷移前のシーンで設定してくださいまし
    /// <summary>
    /// Ids of the chosen material cards. PushFuncIsLimitBreak_MaterialSelect keeps it to at most
    /// one entry, and DecideButton sends its first element.
    /// </summary>
    public List<int> selectedMaterialCardID;        //------------遷移前のシーンで設定してくださいまし
    /// <summary>
    /// Raised by ReturnButtonCoroutine in the card-select scene and consumed once by the host
    /// instance's LateUpdate, which then switches the UI and sets the next scene.
    /// </summary>
    public static bool forceChangeUIFlag = false;   //------------遷移前のシーンで設定してくださいまし
    //--------------------------
    [SerializeField] bool isLimitBreak;  //------------ドラッグアンドドロップで設定してくださいまし
    /// <summary>
    /// The role flags: isLimitBreak marks the host that loads the card-select scene, and the other
    /// two mark the card-select and material-select scenes.
    /// </summary>
    [SerializeField] bool isLimitBreak_CardSelect;  //------------ドラッグアンドドロップで設定してくださいまし
    [SerializeField] bool isLimitBreak_MaterialSelect;  //------------ドラッグアンドドロップで設定してくださいまし
    /// <summary>
    /// thisContentObj receives the row copies whose children carry the bypass and long-press
    /// handlers. targetContentObj receives the visible copies whose Button and Image show each
    /// card.
    /// </summary>
    [SerializeField] GameObject thisContentObj; //------------ドラッグアンドドロップで設定してくださいまし
    [SerializeField] GameObject targetContentObj; //------------ドラッグアンドドロップで設定してくださいまし
    /// <summary>
    /// The prefab is used as six slots per row. Both content objects instantiate the same prefab,
    /// so the child lists of the two copies line up index by index.
    /// </summary>
    [SerializeField] GameObject charaListLinePrefab; //------------ドラッグアンドドロップで設定してくださいまし
    //--------------------------
    
    bool isProcessing = false;
    //--------------------------
    List<Button> buttonList = new List<Button>();
    /// <summary>
    /// These lists collect per-card buttons, images and long-press handlers and are handed to
    /// CardSortManager for sorting and for switching the sort direction. btList is cleared at the
    /// start of each list build.
    /// </summary>
    List<Image> buttonImageList = new List<Image>();
    List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();
    List<Button> btList = new List<Button>();
    //--------------------------
    static int sort_type = 2;
    /// <summary>
    /// The sort settings are static so the chosen order, direction and show type persist when the
    /// selection scenes are unloaded and loaded again.
    /// </summary>
    static int sort_updown = (int)CardSortManager.SORT_UPDOWN.SORT_UP;
    static int show_type = (int)CardSortManager.CARD_SHOW_TYPE.showType_character;
    /// <summary>
    /// sort_type_tmp and show_type_tmp hold a pending choice from SetSortType and SetShowType. Sort
    /// commits them and SortCancel reverts them.
    /// </summary>
    int sort_type_tmp;
    /// <summary>
    /// These arrays are indexed directly by sort type and show type value, so each needs an entry
    /// for every value those can take.
    /// </summary>
    [SerializeField] Button[] sort_type_interactable;
    int show_type_tmp;
    [SerializeField] Button[] show_type_interactable;
    [SerializeField] Text upDownText;
    [SerializeField] CommonUI commonUI_show;
    [SerializeField] CommonUI commonUI_hide;
    [SerializeField] Button decideButton;

    /// <summary>
    /// Shows the base card in the material-select scene, with its limit-break count in
    /// LimitBreakText.
    /// </summary>
    [SerializeField] Image baseCardImage;
    [SerializeField] Text LimitBreakText;
    [SerializeField] CardPOPUPManager cardPOPUPManager;
    //--------------------------
    List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();
    /// <summary>
    /// Every instantiated row from both content objects is recorded here and passed to
    /// CardSortManager.SortInit.
    /// </summary>
    List<GameObject> objList = new List<GameObject>();
    //--------------------------
	private void Awake () 
	{
        // In the host, this starts the flow by loading the card-select scene additively. In a
        // select scene, it labels upDownText from the static direction (ascending or descending),
        // so the label matches the order kept from earlier visits.
        WebTest webTest = WebTest.Instance;
        if (isLimitBreak)
        {
            SceneManager.LoadScene("LimitBreak_CardSelect", LoadSceneMode.Additive);
        }
        else if (isLimitBreak_CardSelect || isLimitBreak_MaterialSelect)
        {
            switch (sort_updown)
            {
                case (int)CardSortManager.SORT_UPDOWN.SORT_UP:
                    upDownText.text = "昇順";
                    break;
                case (int)CardSortManager.SORT_UPDOWN.SORT_DOWN:
                    upDownText.text = "降順";
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps WaitChangeUI from starting more than once per instance while CommonUI.changeUI_flag
    /// stays raised.
    /// </summary>
    bool _changeUI_flag = false;
	/// <summary>
	/// Runs after Update each frame. Select scenes react to a UI change raised elsewhere by
	/// leaving, and the host reacts to forceChangeUIFlag by switching its UI and choosing the next
	/// scene. stopUpDate, set by the leaving coroutines, halts both.
	/// </summary>
	void LateUpdate ()
    {
        if (stopUpDate)
        {
            return;
        }
        if (isLimitBreak_CardSelect || isLimitBreak_MaterialSelect)
        {
            if (CommonUI.changeUI_flag)
            {
                if (_changeUI_flag == false)
                {
                    _changeUI_flag = true;
                    // CommonUI.waitChangeUI stays true until WaitChangeUI has unloaded this scene.
                    CommonUI.waitChangeUI = true;
                    StartCoroutine(WaitChangeUI());
                }
            }
        }
        
        if (isLimitBreak)
        {
            if (forceChangeUIFlag)
            {
                // Cleared before acting, so the switch happens on one frame only.
                forceChangeUIFlag = false;
                commonUI_show.ChangeUI(commonUI_hide.gameObject);
                commonUI_hide.SetNextScene("Chara");
            }
        }
    }

    /// <summary>
    /// Starts the forced UI change, lets 11 frames pass, then unloads whichever select scene this
    /// instance belongs to before lowering CommonUI.waitChangeUI.
    /// </summary>
    IEnumerator WaitChangeUI()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        if (isLimitBreak_CardSelect)
        {
            SceneManager.UnloadSceneAsync("LimitBreak_CardSelect");
        }
        else if (isLimitBreak_MaterialSelect)
        {
            SceneManager.UnloadSceneAsync("LimitBreak_MaterialSelect");
        }
        
        CommonUI.waitChangeUI = false;
    }

    /// <summary>
    /// createdCardList makes Update build the card list only once. stopUpDate halts both Update and
    /// LateUpdate once a coroutine has begun leaving the scene.
    /// </summary>
    bool createdCardList = false;
    bool stopUpDate = false;
    /// <summary>
    /// Builds the list on the first frame. PreSort must run before Sort, because Sort commits the
    /// tmp sort values that PreSort copies from the static ones.
    /// </summary>
    void Update()
    {
        if (stopUpDate)
        {
            return;
        }
        if (isLimitBreak_CardSelect)
        {
            if (!createdCardList)
            {
                PreSort();
                Sort();
                createdCardList = true;
            }
        }
        else if (isLimitBreak_MaterialSelect)
        {
            if (!createdCardList)
            {
                PreSort();
                Sort();
                createdCardList = true;
            }
        }
    }

    // Use this for initialization

    void Start()
    {

    }



    /// <summary>
    /// Builds the card-select grid. It walks userCard in order and, in character show mode, places
    /// each card whose card_id appears on at least one other user card, six per row, wiring a tap
    /// to PushFunc with the card's id and card_id. Other show modes place nothing, so every card is
    /// passed over.
    /// </summary>
    void CreateCardList2()
    {
        btList.Clear();
        int i = 0;
        int j = 0;
        bool isNext = true;
        List<GameObject> listObj = new List<GameObject>();
        List<GameObject> targetObj = new List<GameObject>();
        List<int> ids = new List<int>();


        // Loads the illustration database once per build. It maps a card_id string to an entry
        // whose listThumnail value is used as the sprite resource path.
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string jsonstr = textAsset.text;
        JsonData cdb = JsonMapper.ToObject(jsonstr);
        Debug.Log(jsonstr);

        // i indexes userCard and moves on every pass. j counts placed cards, so j % 6 is the slot
        // in the current row and j / 6 is the row number. A pass that places nothing leaves j, and
        // thus the slot, unchanged.
        while (i < userCard.Count)
        {
            //オブジェクト生成
            if (isNext)
            {
                // A new row means two copies of the prefab: one under thisContentObj for input and
                // one under targetContentObj for display, both named by row number.
                GameObject line;
                line = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                line.name = "charaLine" + j / 6;
                line.transform.SetParent(thisContentObj.transform, false);
                objList.Add(line);
                listObj = GetAllChildren.GetAll(line);

                line = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                line.name = "charaLine" + j / 6;
                line.transform.SetParent(targetContentObj.transform, false);
				line.GetComponent<CanvasGroup>().alpha = 1.0f;
                objList.Add(line);
                targetObj = GetAllChildren.GetAll(line);

                // All slots of a fresh row start hidden, so a partly filled row shows only its
                // used slots. For example, 8 listed cards fill row 0 and slots 0 to 1 of row 1,
                // leaving slots 2 to 5 hidden.
                for (int k = 0; k < listObj.Count; k++)
                {
                    listObj[k].SetActive(false);
                    targetObj[k].SetActive(false);
                }
                isNext = false;
            }
            //表示方式に従い内容を設定
            switch (show_type)
            {
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_character:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {
                                // cardIndex is declared inside the loop body, so each click
                                // delegate below captures its own copy rather than the changing i.
                                int cardIndex = i;
                                bool hasDuplicate = false;
                                // Lists a card only if another entry has the same card_id. With
                                // card_ids 5, 5 and 7, both 5s are shown and the 7 is skipped. The
                                // check costs O(n²) in userCard.Count.
                                for (int k = 0; k < userCard.Count; k++)
                                {
                                    if (k == cardIndex) continue;
                                    if (userCard[cardIndex].card_id == userCard[k].card_id)
                                    {
                                        hasDuplicate = true;
                                        break;
                                    }

                                }
                                if (!hasDuplicate)
                                {
                                    // The continue skips the i++ at the end of the loop, so i
                                    // still advances only once per pass.
                                    i++;
                                    continue;
                                }

                                // The input-side child forwards pointer events to the matching
                                // display Button and opens the card popup on long press for this
                                // user-card id.
                                listObj[j % 6].AddComponent<BypassButtonEvent>().target = targetObj[j % 6].GetComponent<Button>();
                                listObj[j % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;
                                listObj[j % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                                listObj[j % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);

                                targetObj[j % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(cdb["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                                Button bt = targetObj[j % 6].GetComponent<Button>();
                                btList.Add(bt);
                                ids.Add(userCard[cardIndex].id);
                                // Passes card_id as well, which PushFunc stores as selectedCardID
                                // for the next scene's same-card filter.
                                targetObj[j % 6].GetComponent<Button>().onClick.AddListener(delegate { PushFunc(bt, userCard[cardIndex].id, userCard[cardIndex].card_id); });
                                // Adds an empty, outlined text label as a child of the slot. It is
                                // left blank here.
                                GameObject _txt = new GameObject();
                                _txt.name = "Text";
                                _txt.AddComponent<Text>();
                                _txt.GetComponent<Text>().text = string.Empty;
                                _txt.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                                _txt.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                                _txt.GetComponent<Text>().fontSize = 22;
                                                                        //outline
                                _txt.GetComponent<Text>().color = Color.white;
                                _txt.transform.SetParent(targetObj[j % 6].transform, false);
                                _txt.AddComponent<Outline>();
                                _txt.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                                //--------

                                buttonList.Add(targetObj[j % 6].GetComponent<Button>());
                                // The three lists gain one entry per placed card, so the same
                                // index refers to the same card in each.
                                buttonImageList.Add(targetObj[j % 6].GetComponent<Image>());
                                cllpeList.Add(listObj[j % 6].GetComponent<CardListLongPressEvent>());
                                listObj[j % 6].SetActive(true);
                                targetObj[j % 6].SetActive(true);
                                j++;
                                // After the sixth card in a row (j = 6, 12, …), the next placement
                                // opens a new row.
                                if (j % 6 == 0)
                                {
                                    isNext = true;
                                }
                            }
                            
                    }
                    break;
                // The remaining show modes only test the slot and place nothing; i then advances
                // at the bottom of the loop.
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_rarity:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_expansion:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_item:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_jyogo:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_cost:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_color:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_lP:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_attackCount:
                    {
                            //オブジェクト確認（画像を持ってるかどうか）
                            if (targetObj[j % 6].GetComponent<Button>() != null)
                            {

                            }
                    }
                    break;
            }
            i++;
        }
    }

    /// <summary>
    /// Builds the material-select grid. The card whose id equals selectedBaseCardID is drawn into
    /// baseCardImage instead of the grid. The grid then takes only unlocked cards whose card_id
    /// equals selectedCardID and which sit in no deck, and each taps through PushFunc with its id
    /// alone.
    /// </summary>
    void CreateCardList3()
    {
        btList.Clear();
        int i = 0;
        int j = 0;
        bool isNext = true;
        List<GameObject> listObj = new List<GameObject>();
        List<GameObject> targetObj = new List<GameObject>();
        List<int> ids = new List<int>();


        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string jsonstr = textAsset.text;
        JsonData cdb = JsonMapper.ToObject(jsonstr);
        Debug.Log(jsonstr);

        while (i < userCard.Count)
        {
            //オブジェクト生成
            if (isNext)
            {
                GameObject line;
                line = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                line.name = "charaLine" + j / 6;
                line.transform.SetParent(thisContentObj.transform, false);
                objList.Add(line);
                listObj = GetAllChildren.GetAll(line);

                line = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                line.name = "charaLine" + j / 6;
                line.transform.SetParent(targetContentObj.transform, false);
				line.GetComponent<CanvasGroup>().alpha = 1.0f;
                objList.Add(line);
                targetObj = GetAllChildren.GetAll(line);
                for (int k = 0; k < listObj.Count; k++)
                {
                    listObj[k].SetActive(false);
                    targetObj[k].SetActive(false);
                }
                isNext = false;
            }
            //表示方式に従い内容を設定
            switch (show_type)
            {
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_character:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {
                            int cardIndex = i;
                            if (userCard[cardIndex].id == selectedBaseCardID)
                            {

                                baseCardImage.sprite = Resources.Load<Sprite>(cdb["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                                // SetNativeSize resizes the image to the loaded sprite's pixel
                                // size.
                                baseCardImage.SetNativeSize();
                                LimitBreakText.text = "限界突破 : " + userCard[cardIndex].limitbreak.ToString();
                                GameObject _txt = new GameObject();
                                _txt.name = "Text";
                                _txt.AddComponent<Text>();
                                _txt.GetComponent<Text>().text = string.Empty;
                                _txt.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                                _txt.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                                _txt.GetComponent<Text>().fontSize = 22;
                                //outline
                                _txt.GetComponent<Text>().color = Color.white;
                                _txt.transform.SetParent(baseCardImage.transform, false);
                                _txt.AddComponent<Outline>();
                                _txt.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                                //--------
                                i++;
                                continue;
                            }
                            //ロックされてるものは弾く
                            if (userCard[cardIndex].lock_flg == (int)CardLockFlg.lock_)
                            {
                                i++;
                                continue;
                            }
                            //同キャラ以外弾く
                            if (userCard[cardIndex].card_id != selectedCardID)
                            {
                                i++;
                                continue;
                            }
                            //--------
                            //デッキ編成中の切り替えは弾く
                            bool isUseDeck = false;
                            // Scans every deck's four card slots. A match on any of card_id1 to
                            // card_id4 in any deck excludes the card from the grid.
                            for (int k = 0; k < UserDataController.userPlayData.user_deck.Length; k++)
                            {
                                if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[k].card_id1)
                                {
                                    isUseDeck = true;
                                    break;
                                }
                                else if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[k].card_id2)
                                {
                                    isUseDeck = true;
                                    break;
                                }
                                else if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[k].card_id3)
                                {
                                    isUseDeck = true;
                                    break;
                                }
                                else if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[k].card_id4)
                                {
                                    isUseDeck = true;
                                    break;
                                }
                            }
                            if (isUseDeck)
                            {
                                i++;
                                continue;
                            }
                            //----------
                            listObj[j % 6].AddComponent<BypassButtonEvent>().target = targetObj[j % 6].GetComponent<Button>();
                            listObj[j % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;
                            listObj[j % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                            listObj[j % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);
                            targetObj[j % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(cdb["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                            Button bt = targetObj[j % 6].GetComponent<Button>();
                            btList.Add(bt);
                            ids.Add(userCard[cardIndex].id);
                            // card_id is left at its default of 0, which PushFunc does not use in
                            // this scene.
                            targetObj[j % 6].GetComponent<Button>().onClick.AddListener(delegate { PushFunc(bt, userCard[cardIndex].id); });

                            {
                            GameObject _txt = new GameObject();
                            _txt.name = "Text";
                            _txt.AddComponent<Text>();
                            _txt.GetComponent<Text>().text = string.Empty;
                            _txt.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                            _txt.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                            _txt.GetComponent<Text>().fontSize = 22;
                                                                    //outline
                            _txt.GetComponent<Text>().color = Color.white;
                            _txt.transform.SetParent(targetObj[j % 6].transform, false);
                            _txt.AddComponent<Outline>();
                            _txt.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);
                            }
                            //--------
                            buttonList.Add(targetObj[j % 6].GetComponent<Button>());
                            buttonImageList.Add(targetObj[j % 6].GetComponent<Image>());
                            cllpeList.Add(listObj[j % 6].GetComponent<CardListLongPressEvent>());
                            listObj[j % 6].SetActive(true);
                            targetObj[j % 6].SetActive(true);
                            j++;
                            if (j % 6 == 0)
                            {
                                isNext = true;
                            }
                        }

                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_rarity:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_expansion:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_item:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_jyogo:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_cost:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_color:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_lP:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_attackCount:
                    {
                        //オブジェクト確認（画像を持ってるかどうか）
                        if (targetObj[j % 6].GetComponent<Button>() != null)
                        {

                        }
                    }
                    break;
            }
            i++;
        }
    }

    /// <summary>
    /// Entry point for every card tap. In card-select, it records the tapped card as the base and
    /// swaps scenes. In material-select, it toggles the card as material. card_id matters only in
    /// card-select.
    /// </summary>
    public void PushFunc(Button bt, int id, int card_id = 0)
    {
        if (isLimitBreak_CardSelect)
        {
            selectedBaseCardID = id;
            selectedCardID = card_id;
            StartCoroutine(PushFuncIsLimitBreak_CardSelect());
        }
        else if (isLimitBreak_MaterialSelect)
        {
            PushFuncIsLimitBreak_MaterialSelect(bt, id);
        }
    }

    /// <summary>
    /// Starts the forced UI change, waits 11 frames, then replaces the card-select scene with the
    /// material-select scene, which reads the static selection in its own build.
    /// </summary>
    public IEnumerator PushFuncIsLimitBreak_CardSelect()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for(int i = 0; i < 11; i++)
        {
            yield return null;
        }
        SceneManager.UnloadSceneAsync("LimitBreak_CardSelect");
        SceneManager.LoadScene("LimitBreak_MaterialSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Toggles a material. Tapping a selected card removes it, restores white and disables
    /// decideButton when none remain. Tapping another card is ignored while one is already chosen;
    /// otherwise the card is added, tinted gray and decideButton enabled. So at most one material
    /// is selected through this path.
    /// </summary>
    public void PushFuncIsLimitBreak_MaterialSelect(Button bt, int id)
    {
        for (int i = 0; i < selectedMaterialCardID.Count; i++)
        {
            if (selectedMaterialCardID[i] == id)
            {
                selectedMaterialCardID.RemoveAt(i);
                bt.GetComponent<Button>().image.color = Color.white;
                if (selectedMaterialCardID.Count == 0)
                {
                    decideButton.interactable = false;
                }
                return;
            }
        }
        if (selectedMaterialCardID.Count == 1)
        {
            return;
        }
        selectedMaterialCardID.Add(id);
        if (decideButton.interactable == false)
        {
            decideButton.interactable = true;
        }
        bt.GetComponent<Button>().image.color = Color.gray;
    }

    public void ReturnButton()
    {
        StartCoroutine(ReturnButtonCoroutine());
    }

    /// <summary>
    /// From card-select, it signals the host through forceChangeUIFlag, unloads the scene and
    /// clears ReturnButtonScript.retScene. From material-select, it unloads that scene and reloads
    /// card-select. stopUpDate stops this instance's frame updates after the wait.
    /// </summary>
    public IEnumerator ReturnButtonCoroutine()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        if (isLimitBreak_CardSelect)
        {
            stopUpDate = true;
            forceChangeUIFlag = true;
            SceneManager.UnloadSceneAsync("LimitBreak_CardSelect");
            ReturnButtonScript.retScene = string.Empty;
        }
        else if (isLimitBreak_MaterialSelect)
        {
            stopUpDate = true;
            SceneManager.UnloadSceneAsync("LimitBreak_MaterialSelect");
            SceneManager.LoadScene("LimitBreak_CardSelect", LoadSceneMode.Additive);

        }
    }

    /// <summary>
    /// Posts the limit-break request once per press; isProcessing blocks repeats until
    /// DecideButtonCoroutine finishes. It needs at least one selected material, since card_id is
    /// taken from index 0.
    /// </summary>
    public void DecideButton()
    {
        if (isProcessing) return;
        isProcessing = true;
        SendLimitBreak sendJson = new SendLimitBreak();
        sendJson.version = TopController.client_version;
        sendJson.user_id = UserDataController.getUserData.user_id;
        sendJson.verification_data = UserDataController.getUserData.verification_data;

        sendJson.base_card_id = selectedBaseCardID;
        sendJson.card_id = 0;

        sendJson.card_id = selectedMaterialCardID[0];
        string json = JsonUtility.ToJson(sendJson) ?? string.Empty;

        WebTest.jrc.StartConnection("Card_LimitBreak", json);
        StartCoroutine(DecideButtonCoroutine());
    }

    /// <summary>
    /// Polls the connection each frame until it ends. A reply that parses leads to a user-data
    /// refresh, the forced UI change and a reload of the material-select scene. A null parse result
    /// loads the Error scene instead, and no reply skips straight to clearing isProcessing.
    /// </summary>
    public IEnumerator DecideButtonCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        string recieveJson;
        if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
        {
            recieveJson = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + recieveJson);

            GetLimitBreak ret = JsonUtility.FromJson<GetLimitBreak>(recieveJson);
            if (ret == null)
            {
                SceneManager.LoadScene("Error");
                yield break;
            }
            for (int i = 0; i < ret.card.Length; i++)
            {
                Debug.Log("Lv = " + ret.card[i].lv);
                Debug.Log("EXP = " + ret.card[i].exp);
            }

            // Waits for UserDataController.isProcessing to drop before changing UI, so the scene
            // reload comes after the refresh request finishes.
            UserDataController.Instance.SendUserDataFunc();
            while (UserDataController.isProcessing)
            {
                yield return null;
            }
            commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
            for (int i = 0; i < 11; i++)
            {
                yield return null;
            }

            if (isLimitBreak_CardSelect)
            {
                stopUpDate = true;
                forceChangeUIFlag = true;
                SceneManager.UnloadSceneAsync("LimitBreak_CardSelect");
            }
            else if (isLimitBreak_MaterialSelect)
            {
                stopUpDate = true;
                SceneManager.UnloadSceneAsync("LimitBreak_MaterialSelect");
                SceneManager.LoadScene("LimitBreak_MaterialSelect", LoadSceneMode.Additive);

            }
        }
        isProcessing = false;
    }

    /// <summary>
    /// Commits the pending sort and show type, hands all tracked lists to CardSortManager.SortInit,
    /// then builds the grid for this scene's role.
    /// </summary>
    public void Sort()
    {
        sort_type = sort_type_tmp;
        show_type = show_type_tmp;

        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);
        if (isLimitBreak_CardSelect)
        {
            CreateCardList2();
        }
        else if (isLimitBreak_MaterialSelect)
        {
            CreateCardList3();
        }
    }

    /// <summary>
    /// Sorts userCard by the committed settings without rebuilding the grid.
    /// </summary>
    public void CardListInit()
    {
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }

    /// <summary>
    /// Undoes a pending choice. It re-enables the pending buttons, copies the committed values back
    /// into tmp and disables the committed buttons, so a disabled button marks the active setting.
    /// For example, with committed sort 2 and pending 0, button 0 is re-enabled, tmp returns to 2
    /// and button 2 is disabled.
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
    /// Records a pending choice only; nothing changes until Sort or SortCancel.
    /// </summary>
    public void SetSortType(int type)
    {
        sort_type_tmp = type;
    }
    /// <summary>
    /// Records a pending choice only, like SetSortType.
    /// </summary>
    public void SetShowType(int type)
    {
        show_type_tmp = type;
    }

    /// <summary>
    /// Disables the buttons of the committed sort and show type and syncs the tmp values to them.
    /// It must run once before the first Sort.
    /// </summary>
    public void PreSort()
    {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }

    /// <summary>
    /// Flips or initializes the direction through CardSortManager, which also receives the label
    /// and card lists, and stores the result in the static sort_updown so later scene loads start
    /// with it.
    /// </summary>
    public void ChangeUpDown(bool init = false)
    {
        sort_updown = CardSortManager.ChangeUpDown(init, sort_updown, upDownText, buttonList, cllpeList, buttonImageList, btList);
    }
}
