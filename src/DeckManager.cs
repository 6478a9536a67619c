/*
 * Runs a deck editing flow in three scenes, with each instance's role set by serialized flags. The
 * host instance additively loads deck selection, which shows four card slots per deck; card
 * selection lists the user's other cards. Picking a slot in deck selection stores its user card id
 * and deck index in static fields, unloads that scene and loads card selection. Picking a card
 * there swaps it into the deck, sends a Deck_Set request through WebTest.jrc, and returns to deck
 * selection once the reply and a user data call finish. Static fields carry the selection, sort
 * settings and the host's change-UI signal between these scene instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeckManager : MonoBehaviour
{

    /// <summary>
    /// Static so the card selection instance, living in another scene, can read the user card id of
    /// the slot picked in deck selection; this is the card that gets replaced.
    /// </summary>
    public static int selectedBaseCardID = 0;

    /// <summary>
    /// Raised by deck selection when leaving the editor; only the host instance's LateUpdate acts
    /// on it, and it clears it after acting once.
    /// </summary>
    public static bool forceChangeUIFlag = false;
    /// <summary>
    /// Gets the deck's four user card ids in slot order, with the base card swapped, just before
    /// DecideButton sends them.
    /// </summary>
    public List<int> selectedMaterialCardID;

    /// <summary>
    /// Role flags are tested in if/else chains, so only the first matching branch runs; each
    /// instance is meant to have one role.
    /// </summary>
    [SerializeField]
    bool isDeckOrganization = false;

    [SerializeField]
    bool isDeckOrganization_DeckSelect = false;

    [SerializeField]
    bool isDeckOrganization_CardSelect = false;

    [SerializeField]
    GameObject thisContentObj;

    [SerializeField]
    GameObject targetContentObj;

    [SerializeField]
    GameObject charaListLinePrefab;

    bool isProcessing = false;
    /// <summary>
    /// Committed sort settings are static, so a reloaded card selection scene reuses the last
    /// direction, order and show filter.
    /// </summary>
    private static int sort_updown = 0;
    private static int sort_type = 2;
    private static int show_type;

    /// <summary>
    /// Pending choice edited by SetSortType; it only takes effect when Sort commits it.
    /// </summary>
    private int sort_type_tmp = 0;
    [SerializeField]
    Button[] sort_type_interactable;

    private int show_type_tmp = 0;
    [SerializeField]
    Button[] show_type_interactable;

    [SerializeField]
    Text upDownText;

    [SerializeField]
    CommonUI commonUI_show;
    [SerializeField]
    CommonUI commonUI_hide;

    [SerializeField]
    Button dicideButton;

    [SerializeField]
    Image baseCardImage;
    [SerializeField]
    Text LvText;
    [SerializeField]
    Text EXPText;

    /// <summary>
    /// Four slot buttons of one deck, matched against card_id1 to card_id4 of the user_deck entry
    /// at the same index.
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
    /// CreateDeckList indexes this by deck index, so it needs an entry for every deck in user_deck.
    /// </summary>
    [SerializeField]
    DeckButton[] deckbutton = null;

    /// <summary>
    /// Sort hands these lists to CardSortManager, and CreateCardList3 appends to them, one entry
    /// per placed card.
    /// </summary>
    List<Button> buttonList = new List<Button>();
    List<Image> buttonImageList = new List<Image>();
    List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();
    /// <summary>
    /// Cleared and refilled by each CreateCardList3 call, then passed to ChangeUpDown.
    /// </summary>
    List<Button> btList = new List<Button>();

    /// <summary>
    /// The card list that Sort hands to CardSortManager and that CreateCardList3 walks by index;
    /// click handlers read it again when clicked.
    /// </summary>
    List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();
    /// <summary>
    /// Zero-based deck index shared across scenes. -1 means no deck is remembered, and deck
    /// selection then adopts the scroll's current position.
    /// </summary>
    public static int deckNo = -1;

    [SerializeField]
    MyScroll myScroll;

    List<GameObject> objList = new List<GameObject>();

    [SerializeField]
    CardPOPUPManager cardPOPUPManager;

    /// <summary>
    /// Makes LateUpdate react to CommonUI.changeUI_flag only once per instance.
    /// </summary>
    bool _changeUI_flag = false;
    /// <summary>
    /// Keeps the list build in Update to the first frame of each instance.
    /// </summary>
    bool createdCardList = false;

    /// <summary>
    /// Raised just before this instance's own scene is unloaded, so Update and LateUpdate stop
    /// acting in the frames before the unload completes.
    /// </summary>
    bool stopUpDate = false;

    private void Awake()
    {
        WebTest webTest = WebTest.Instance;
        if (isDeckOrganization)
        {
            // Loaded additively, so the host scene and this instance stay alive under the deck
            // selection scene.
            SceneManager.LoadScene("DeckOrganization_DeckSelect", LoadSceneMode.Additive);
        }
        else if (isDeckOrganization_CardSelect)
        {
            // Sets the ascending or descending label from the carried-over static direction. Any
            // other value leaves the label as authored in the scene.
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
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (stopUpDate)
        {
            return;
        }

        // On returning from card selection, deckNo is already set, so the scroll is moved back to
        // that deck before the slots are built.
        if (isDeckOrganization_DeckSelect && !createdCardList)
        {
            if (deckNo == -1)
            {
                deckNo = myScroll.GetNum();
            }
            else
            {
                myScroll.SetNum(deckNo);
            }

            CreateDeckList();
            createdCardList = true;

        }
        else if (isDeckOrganization_CardSelect && !createdCardList)
        {
            // PreSort first copies the committed settings into the pending ones, so this first
            // Sort reapplies the carried-over settings.
            PreSort();
            Sort();
            createdCardList = true;
        }


    }

    private void LateUpdate()
    {
        if (stopUpDate)
        {
            return;
        }

        // In either list scene, an outside request to change UI closes this scene once.
        // CommonUI.waitChangeUI stays true until WaitChangeUI has started the unload.
        if (isDeckOrganization_DeckSelect || isDeckOrganization_CardSelect)
        {
            if (CommonUI.changeUI_flag && !_changeUI_flag)
            {
                _changeUI_flag = true;
                CommonUI.waitChangeUI = true;
                StartCoroutine(WaitChangeUI());
            }
        }

        // Host role: deck selection has been left, so switch the UI and send it on to the "Chara"
        // scene.
        if (isDeckOrganization && forceChangeUIFlag)
        {
            forceChangeUIFlag = false;
            commonUI_show.ChangeUI(commonUI_hide.gameObject);
            commonUI_hide.SetNextScene("Chara");
        }
    }

    /// <summary>
    /// Gives the transition eleven frames before unloading whichever list scene holds this
    /// instance. UnloadSceneAsync only starts the unload, so the flag reset after it still runs.
    /// </summary>
    IEnumerator WaitChangeUI()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        if (isDeckOrganization_DeckSelect)
        {
            SceneManager.UnloadSceneAsync("DeckOrganization_DeckSelect");
        }
        else if (isDeckOrganization_CardSelect)
        {
            SceneManager.UnloadSceneAsync("DeckOrganization_CardSelect");
        }
        CommonUI.waitChangeUI = false;
       
    }

    /// <summary>
    /// For each deck, scans the owned cards for the deck's four user card ids. For each match it
    /// sets the slot thumbnail from the illustration JSON, keyed by the card's card_id rather than
    /// its user card id, hooks a click to PushFunc and adds an empty outlined label. A slot whose
    /// id matches no owned card keeps its scene sprite and gets no click handler.
    /// </summary>
    void CreateDeckList()
    {
        TextAsset tx = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string objData = tx.text;
        JsonData json = JsonMapper.ToObject(objData);
        Debug.Log(objData);

        for (int i = 0; i < UserDataController.userPlayData.user_deck.Length; i++)
        {
            bool filled1 = false;
            bool filled2 = false;
            bool filled3 = false;
            bool filled4 = false;
            for (int j = 0; j < UserDataController.userPlayData.user_card.Count; j++)
            {
                if (!filled1)
                {
                    if (UserDataController.userPlayData.user_deck[i].card_id1 == UserDataController.userPlayData.user_card[j].id)
                    {
                        filled1 = true;
                        // Copies i and the id because for-loop variables are shared across
                        // iterations; a lambda capturing i would see its final value when clicked.
                        int deckIndex = i;
                        int id = UserDataController.userPlayData.user_card[j].id;

                        // LitJson's indexer throws on a missing key, so a card_id absent from the
                        // JSON aborts the build at this point.
                        deckbutton[i].card_id1.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][UserDataController.userPlayData.user_card[j].card_id.ToString()]["popThumnail"].ToString());

                        deckbutton[i].card_id1.onClick.AddListener(() => PushFunc(deckbutton[deckIndex].card_id1, id));


                        // Each call adds a fresh label and listener, so calling CreateDeckList
                        // twice would stack two of each on the same slot.
                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 64;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(deckbutton[i].card_id1.transform, false);
                        text.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 400);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
                        text.GetComponent<Outline>().effectDistance = new Vector2(2f, -2f);
                    }
                }
                if (!filled2)
                {
                    if (UserDataController.userPlayData.user_deck[i].card_id2 == UserDataController.userPlayData.user_card[j].id)
                    {
                        filled2 = true;
                        int deckIndex = i;
                        int id = UserDataController.userPlayData.user_card[j].id;

                        deckbutton[i].card_id2.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][UserDataController.userPlayData.user_card[j].card_id.ToString()]["popThumnail"].ToString());

                        deckbutton[i].card_id2.onClick.AddListener(() => PushFunc(deckbutton[deckIndex].card_id2, id));

                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 64;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(deckbutton[i].card_id2.transform, false);
                        text.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 400);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
                        text.GetComponent<Outline>().effectDistance = new Vector2(2f, -2f);

                    }
                }
                if (!filled3)
                {
                    if (UserDataController.userPlayData.user_deck[i].card_id3 == UserDataController.userPlayData.user_card[j].id)
                    {
                        filled3 = true;
                        int deckIndex = i;
                        int id = UserDataController.userPlayData.user_card[j].id;

                        deckbutton[i].card_id3.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][UserDataController.userPlayData.user_card[j].card_id.ToString()]["popThumnail"].ToString());

                        deckbutton[i].card_id3.onClick.AddListener(() => PushFunc(deckbutton[deckIndex].card_id3, id));

                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 64;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(deckbutton[i].card_id3.transform, false);
                        text.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 400);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
                        text.GetComponent<Outline>().effectDistance = new Vector2(2f, -2f);

                    }
                }
                if (!filled4)
                {
                    if (UserDataController.userPlayData.user_deck[i].card_id4 == UserDataController.userPlayData.user_card[j].id)
                    {
                        filled4 = true;
                        int deckIndex = i;
                        int id = UserDataController.userPlayData.user_card[j].id;

                        deckbutton[i].card_id4.image.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][UserDataController.userPlayData.user_card[j].card_id.ToString()]["popThumnail"].ToString());

                        deckbutton[i].card_id4.onClick.AddListener(() => PushFunc(deckbutton[deckIndex].card_id4, id));

                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 64;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(deckbutton[i].card_id4.transform, false);
                        text.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 400);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
                        text.GetComponent<Outline>().effectDistance = new Vector2(2f, -2f);
                    }
                }
                // Ends the scan for this deck as soon as all four slots are matched; slots never
                // matched simply stay unfilled.
                if (filled1 && filled2 && filled3 && filled4)
                {
                    break;
                }

            }
        }

    }

    /// <summary>
    /// Lays out userCard in rows of six, instantiating each row twice. The copy under
    /// thisContentObj carries pointer forwarding and long-press events; the copy under
    /// targetContentObj carries the visible button and thumbnail. Slots start inactive and are
    /// switched on only when a card is placed. Only SHOW_ALL places cards; under any other
    /// show_type, only the first, empty row is created.
    /// </summary>
    private void CreateCardList3()
    {
        btList.Clear();
        // i walks userCard, while count counts placed cards: count / 6 is the row and count % 6
        // the slot. For example, the eighth placed card has count 7, which puts it in row 1, slot
        // 1.
        int i = 0;
        int count = 0;
        bool isNewLine = true;
        List<GameObject> childObj1 = new List<GameObject>();
        List<GameObject> childObj2 = new List<GameObject>();
        List<int> userCardIDList = new List<int>();

        TextAsset tx = Resources.Load("Json/CardillustrationDataBase") as TextAsset;

        string objData = tx.text;

        //Jsonデータを取得
        JsonData json = JsonMapper.ToObject(objData);

        Debug.Log(objData);

        while (i < userCard.Count)
        {
            if (isNewLine)
            {
                GameObject charaListLine1 = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                charaListLine1.name = "charaLine" + (count / 6);
                charaListLine1.transform.SetParent(thisContentObj.transform, false);
                objList.Add(charaListLine1);
                childObj1 = GetAllChildren.GetAll(charaListLine1);
                GameObject charaListLine2 = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                charaListLine2.name = "charaLine" + (count / 6);
                charaListLine2.transform.SetParent(targetContentObj.transform, false);
                charaListLine2.GetComponent<CanvasGroup>().alpha = 1f;
                objList.Add(charaListLine2);

                childObj2 = GetAllChildren.GetAll(charaListLine2);
                // Relies on both copies returning children in the same order and number, so slot z
                // in one copy pairs with slot z in the other.
                for (int z = 0; z < childObj1.Count; z++)
                {
                    childObj1[z].SetActive(false);
                    childObj2[z].SetActive(false);
                }

                isNewLine = false;
            }


            switch (show_type)
            {
                case (int)CardSortManager.SHOW_TYPE.SHOW_ALL:
                    // A slot without a Button leaves count unchanged, so the card is passed over
                    // and the next card tries the same slot.
                    if (childObj2[count % 6].GetComponent<Button>() != null)
                    {
                        int cardIndex = i;
                        // These skips use continue, which bypasses the i++ at the loop end, so
                        // they step i themselves. count is untouched, so skipped cards leave no
                        // gaps. A row that was just filled still gets its successor created before
                        // these checks run.
                        if (userCard[cardIndex].id == selectedBaseCardID)
                        {
                            i++;
                            continue;
                        }

                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[deckNo].card_id1
                            || userCard[cardIndex].id == UserDataController.userPlayData.user_deck[deckNo].card_id2
                            || userCard[cardIndex].id == UserDataController.userPlayData.user_deck[deckNo].card_id3
                            || userCard[cardIndex].id == UserDataController.userPlayData.user_deck[deckNo].card_id4)
                        {
                            i++;
                            continue;
                        }



                        // The front copy forwards pointer input to the back copy's button and
                        // carries the long-press handler, which gets the user card id and
                        // cardPOPUPManager.
                        childObj1[count % 6].AddComponent<BypassButtonEvent>().target = childObj2[count % 6].GetComponent<Button>();
                        childObj1[count % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;

                        childObj1[count % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                        childObj1[count % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);

                        childObj2[count % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());

                        Button bt = childObj2[count % 6].GetComponent<Button>();
                        btList.Add(bt);
                        userCardIDList.Add(userCard[cardIndex].id);

                        // The handler reads userCard[cardIndex] when it is clicked, so it relies on
                        // userCard not being reordered while this list is on screen.
                        childObj2[count % 6].GetComponent<Button>().onClick.AddListener(() => PushFunc(bt, userCard[cardIndex].id));

                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 22;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(childObj2[count % 6].transform, false);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
                        // All three lists are appended in the same order, so index k in each
                        // refers to the k-th placed card.
                        buttonList.Add(childObj2[count % 6].GetComponent<Button>());
                        buttonImageList.Add(childObj2[count % 6].GetComponent<Image>());
                        cllpeList.Add(childObj1[count % 6].GetComponent<CardListLongPressEvent>());

                        childObj1[count % 6].SetActive(true);
                        childObj2[count % 6].SetActive(true);
                        count++;

                        if (count % 6 == 0)
                        {
                            isNewLine = true;
                        }
                    }
                    break;
            }
            i++;
        }
    }

    /// <summary>
    /// Click entry for both list scenes. In deck selection, id is the clicked slot's user card id
    /// and is stored as the base card to replace.
    /// </summary>
    public void PushFunc(Button bt, int id)
    {
        if (isDeckOrganization_DeckSelect)
        {
            selectedBaseCardID = id;
            StartCoroutine(PushFuncIsDeckOrganization_DeckSelect());

        }
        else if (isDeckOrganization_CardSelect)
        {
            PushFuncIsDeckOrganization_CardSelect(bt, id);
        }
    }

    /// <summary>
    /// Records the deck on screen and plays the same transition as WaitChangeUI. It then swaps deck
    /// selection for card selection; the unload is asynchronous, so the LoadScene call still runs.
    /// </summary>
    public IEnumerator PushFuncIsDeckOrganization_DeckSelect()
    {
        deckNo = myScroll.GetNum();
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        SceneManager.UnloadSceneAsync("DeckOrganization_DeckSelect");
        SceneManager.LoadScene("DeckOrganization_CardSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Example: if the deck holds 10, 11, 12 and 13, the base card is 12 and the clicked id is 20,
    /// the list becomes 10, 11, 20, 13 and is sent immediately.
    /// </summary>
    public void PushFuncIsDeckOrganization_CardSelect(Button bt, int id)
    {
        selectedMaterialCardID.Clear();
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[deckNo].card_id1);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[deckNo].card_id2);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[deckNo].card_id3);
        selectedMaterialCardID.Add(UserDataController.userPlayData.user_deck[deckNo].card_id4);

        // Only the first slot equal to the base card is replaced; if none matches, the deck is
        // sent unchanged.
        for (int i = 0; i < selectedMaterialCardID.Count; i++)
        {
            if (selectedMaterialCardID[i] == selectedBaseCardID)
            {
                selectedMaterialCardID[i] = id;
                break;
            }
        }

        DecideButton();
    }

    public void ReturnButton()
    {
        StartCoroutine(ReturnButtonCoroutine());
    }

    /// <summary>
    /// From deck selection, this leaves the editor by raising forceChangeUIFlag for the host and
    /// clearing ReturnButtonScript.retScene. From card selection, it goes back to deck selection
    /// without sending anything.
    /// </summary>
    public IEnumerator ReturnButtonCoroutine()
    {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++)
        {
            yield return null;
        }
        if (isDeckOrganization_DeckSelect)
        {
            stopUpDate = true;
            forceChangeUIFlag = true;
            SceneManager.UnloadSceneAsync("DeckOrganization_DeckSelect");
            ReturnButtonScript.retScene = string.Empty;
        }
        else if (isDeckOrganization_CardSelect)
        {
            stopUpDate = true;
            SceneManager.UnloadSceneAsync("DeckOrganization_CardSelect");
            SceneManager.LoadScene("DeckOrganization_DeckSelect", LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Request body for Deck_Set, serialized by JsonUtility; any card id left unset goes out as 0.
    /// </summary>
    [System.Serializable]
    public class SendDeckSet
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int deck_id = 0;
        public int card_id1 = 0;
        public int card_id2 = 0;
        public int card_id3 = 0;
        public int card_id4 = 0;
    }
    [System.Serializable]
    public class GetDeckSet
    {
        public UserDataController.UserCard[] card;
    }
    /// <summary>
    /// Needs at least one entry in selectedMaterialCardID. Entries beyond its count leave the
    /// matching card ids at 0.
    /// </summary>
    public void DecideButton()
    {
        Debug.Log("Deck_Set");
        // Blocks a second Deck_Set request while one is still in flight; the flag is cleared once
        // the request has been handled, or has failed.
        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        SendDeckSet DeckSet = new SendDeckSet();
        DeckSet.version = TopController.client_version;
        DeckSet.user_id = UserDataController.getUserData.user_id;
        DeckSet.verification_data = UserDataController.getUserData.verification_data;
        // deckNo is zero-based and deck_id one-based, so deckNo 0 sends deck_id 1.
        DeckSet.deck_id = deckNo + 1;
        DeckSet.card_id1 = selectedMaterialCardID[0];
        if (selectedMaterialCardID.Count > 1)
        {
            DeckSet.card_id2 = selectedMaterialCardID[1];
        }
        if (selectedMaterialCardID.Count > 2)
        {
            DeckSet.card_id3 = selectedMaterialCardID[2];
        }
        if (selectedMaterialCardID.Count > 3)
        {
            DeckSet.card_id4 = selectedMaterialCardID[3];
        }

        string sendDeckSetJson = JsonUtility.ToJson(DeckSet) ?? string.Empty;

        WebTest.jrc.StartConnection("Deck_Set", sendDeckSetJson);

        StartCoroutine(DecideButtonCoroutine());
    }

    /// <summary>
    /// Polls the connection once per frame. With a received JSON, it waits on UserDataController,
    /// plays the transition and leaves the scene as ReturnButtonCoroutine does. With no JSON, it
    /// stays on screen and only releases isProcessing.
    /// </summary>
    public IEnumerator DecideButtonCoroutine()
    {
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        if (!WebTest.jrc.isConnecting())
        {
            if (WebTest.jrc.getRecievedJson() != null)
            {
                string messageText = WebTest.jrc.getRecievedJson();
                Debug.Log("text : " + messageText);

                // Waits while UserDataController.isProcessing is true, so the scene change follows
                // the end of that call.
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
                if (isDeckOrganization_DeckSelect)
                {
                    stopUpDate = true;
                    forceChangeUIFlag = true;
                    SceneManager.UnloadSceneAsync("DeckOrganization_DeckSelect");
                }
                else if (isDeckOrganization_CardSelect)
                {
                    stopUpDate = true;
                    SceneManager.UnloadSceneAsync("DeckOrganization_CardSelect");
                    SceneManager.LoadScene("DeckOrganization_DeckSelect", LoadSceneMode.Additive);
                }
            }
        }
        isProcessing = false;
        yield break;
    }

    /// <summary>
    /// Commits the pending choices into the statics, hands them with the shared lists and userCard
    /// to CardSortManager.SortInit, then builds the list from userCard.
    /// </summary>
    public void Sort()
    {
        sort_type = sort_type_tmp;

        show_type = show_type_tmp;

        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);

        CreateCardList3();
    }
    /// <summary>
    /// Passes the committed settings and userCard to CardSortManager.Sort without rebuilding any
    /// list objects.
    /// </summary>
    public void CardListInit()
    {
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }

    /// <summary>
    /// Reverts pending choices. Example: committed type 2 and pending type 0 re-enable button 0,
    /// reset pending to 2 and disable button 2 again.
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

    public void SetSortType(int type)
    {
        sort_type_tmp = type;
    }
    public void SetShowType(int type)
    {
        show_type_tmp = type;
    }

    /// <summary>
    /// Marks the committed choices by disabling their buttons and syncs the pending values to them;
    /// Update calls it before the first Sort.
    /// </summary>
    public void PreSort()
    {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;

        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }

    /// <summary>
    /// CardSortManager returns the new direction, and it is stored statically so later card
    /// selection scenes start with it.
    /// </summary>
    public void ChangeUpDown(bool init=false)
    {
        sort_updown = CardSortManager.ChangeUpDown(init, sort_updown, upDownText, buttonList, cllpeList, buttonImageList, btList);
    }
}
