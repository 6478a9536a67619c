/*
 * Drives card selling through two instances. The one with isSold set loads the Sold_CardSelect
 * scene additively; the one with isSold_CardSelect set lives inside that scene, builds the grid of
 * sellable cards and handles selection. The two share static fields: the sort, order and show
 * settings persist across scene reloads, and forceChangeUIFlag lets the selection instance ask the
 * main one to switch UI. On its first Update the selection instance syncs the sort controls, sorts
 * the cards and builds rows of six buttons. DecideButton sends the ids in selectedSoldCardID to
 * the server, refreshes user data and reloads the selection scene.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardSoldManager : MonoBehaviour
{
    public static int selectedBaseCardID;
    /// <summary>
    /// Holds UserCard ids (not card_id) chosen for sale, in pick order.
    /// PushFuncIsTraining_CardSelect caps the list at 10, matching the ten slots of
    /// SendCardDispose.
    /// </summary>
    public List<int> selectedSoldCardID;
    /// <summary>
    /// Mode flags: isSold marks the instance that opens the selection scene, and isSold_CardSelect
    /// marks the one inside it. Awake checks isSold first.
    /// </summary>
    [SerializeField]
    private bool isSold;
    [SerializeField]
    private bool isSold_CardSelect;
    [SerializeField]
    private GameObject thisContentObj;
    [SerializeField]
    private GameObject targetContentObj;
    [SerializeField]
    private GameObject charaListLinePrefab;
    private bool isProcessing;
    /// <summary>
    /// Static, so the chosen sort survives the unload and reload of the selection scene; it
    /// defaults to 2.
    /// </summary>
    private static int sort_type = 2;// ソートのタイプ
    private static int sort_updown;//ソートの昇順,降順　0=昇順　1=降順
    private static int show_type = 0;// 表示する対象のタイプ
    /// <summary>
    /// Tentative choices from the sort panel; they only take effect when Sort copies them into the
    /// static fields.
    /// </summary>
    private int sort_type_tmp;
    [SerializeField]
    private Button[] sort_type_interactable;
    private int show_type_tmp;
    [SerializeField]
    private Button[] show_type_interactable;
    [SerializeField]
    private Text upDownText;
    /// <summary>
    /// Set by the selection instance when returning, then read and cleared by the main instance's
    /// LateUpdate on a later frame.
    /// </summary>
    public static bool forceChangeUIFlag;//sold
    [SerializeField]
    private CommonUI commonUI_show;
    [SerializeField]
    private CommonUI commonUI_hide;
    /// <summary>
    /// Makes a raised CommonUI.changeUI_flag start WaitChangeUI only once for this instance.
    /// </summary>
    private bool _changeUI_flag = false;//sold_cardselect
    [SerializeField]
    private Button dicideButton;//sold
    [SerializeField]
    private Text MoneyText;//sold_card
    [SerializeField]
    private CardPOPUPManager cardPOPUPManager;
    /// <summary>
    /// Makes Update build the list only on the first frame it runs.
    /// </summary>
    private bool createdCardList;
    private List<Button> buttonList = new List<Button>();
    private List<Image> buttonImageList = new List<Image>();
    private List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();
    /// <summary>
    /// Holds the buttons of the cards shown, in placement order; a card's k value equals its index
    /// here, which PushFunc relies on.
    /// </summary>
    private List<Button> btList = new List<Button>();
    private List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();
    private List<GameObject> objList = new List<GameObject>();

    /// <summary>
    /// Set just before the selection scene is unloaded, so Update and LateUpdate stop acting during
    /// the frames the async unload takes.
    /// </summary>
    private bool stopUpDate;
    void Awake()
    {
        WebTest webTest = WebTest.Instance;
        // Loading additively keeps this scene loaded underneath the selection scene.
        if (isSold) {
            SceneManager.LoadScene("Sold_CardSelect",LoadSceneMode.Additive);
        }else if (isSold_CardSelect) {
            // Shows the stored order on the toggle label; any value other than the two enum cases
            // leaves the label unchanged.
            switch (sort_updown) {
                case (int)CardSortManager.SORT_UPDOWN.SORT_UP:
                    upDownText.text = "昇順";
                    break;
                case (int)CardSortManager.SORT_UPDOWN.SORT_DOWN:
                    upDownText.text = "降順";
                    break;
            }
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        if (stopUpDate) {
            return;
        }
        if (isSold_CardSelect) {
            // PreSort must come first: it copies the stored sort and show types into the tentative
            // fields, otherwise Sort would commit their default 0 over the stored values.
            if (!createdCardList) {
                PreSort();
                Sort();
                createdCardList = true;
            }
        }
    }
    /// <summary>
    /// LateUpdate is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void LateUpdate()
    {
        if (stopUpDate) {
            return;
        }
        if (isSold_CardSelect) {
            // When another UI signals a change, this instance sets CommonUI.waitChangeUI and runs
            // WaitChangeUI, which starts the transition, waits 11 frames, unloads the scene and
            // clears the flag again.
            if (CommonUI.changeUI_flag) {
                if (!_changeUI_flag) {
                    _changeUI_flag = true;
                    CommonUI.waitChangeUI = true;
                    StartCoroutine(WaitChangeUI());
                }
            }
        }
        if (isSold) {
            // Consumes the request from ReturnButtonCoroutine: clearing the flag makes it run
            // once, then the UI switches and the next scene is set to Chara.
            if (forceChangeUIFlag) {
                forceChangeUIFlag = false;
                commonUI_show.ChangeUI(commonUI_hide.gameObject);
                commonUI_hide.SetNextScene("Chara");
            }
        }
    }
    IEnumerator WaitChangeUI() {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++) {
            yield return null;
        }
        if (isSold_CardSelect) {
            SceneManager.UnloadSceneAsync("Sold_CardSelect");
        }
        CommonUI.waitChangeUI = false;

    }
    /// <summary>
    /// Builds the grid from userCard after CardSortManager has sorted it. j walks userCard, while k
    /// counts only the cards placed, so k % 6 is the slot in the current row and k / 6 is the row.
    /// Each time k reaches 6, 12 and so on, a new pair of rows is made. The JSON is parsed again
    /// here, separately from the popup's copy.
    /// </summary>
    private void CreateCardList3()
    {
        btList.Clear();

        MoneyText.text = "Money : " + UserDataController.userPlayData.user_data.money;
        int j = 0;
        int k = 0;
        bool isNewLine = true;
        List<GameObject> listObj = new List<GameObject>();
        List<GameObject> targetObj = new List<GameObject>();
        List<int> ids = new List<int>();
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string jsonStr = textAsset.text;
        JsonData json = JsonMapper.ToObject(jsonStr);
        Debug.Log(jsonStr);
        while (j < userCard.Count)
        {
            if (isNewLine)
            {
                // 横行の生成
                GameObject _charaLine = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                _charaLine.name = "charaLine" + k / 6;
                _charaLine.transform.SetParent(thisContentObj.transform, false);
                objList.Add(_charaLine);
                listObj = GetAllChildren.GetAll(_charaLine);

                _charaLine = Instantiate(charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation);
                _charaLine.name = "charaLine" + k / 6;
                _charaLine.transform.SetParent(targetContentObj.transform, false);
                _charaLine.GetComponent<CanvasGroup>().alpha = 1;
                objList.Add(_charaLine);
                targetObj = GetAllChildren.GetAll(_charaLine);
                // All six slots start hidden, so a final partial row shows only the slots that
                // receive a card.
                for (int i = 0; i < listObj.Count; i++)
                {
                    listObj[i].SetActive(false);
                    targetObj[i].SetActive(false);

                }
                isNewLine = false;
            }

            // 行の中で表示する６個の枠を作る
            switch (show_type)
            {
                //全部
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_character:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                        int cardIndex = j;

                        //ロックがかかっているか
                        if (userCard[cardIndex].lock_flg == (int)CardLockFlg.lock_)
                        {
                            // j is advanced before continue because continue jumps to the next
                            // pass of the while loop and would bypass the j++ at its end; slot k
                            // stays free for the next card.
                            j++;
                            continue;
                        }
                        // A card whose id matches card_id1 to card_id4 of any deck in user_deck is
                        // excluded from sale; the inner loop stops at the first match.
                        bool isContinue = false;
                        for(int i = 0; i < UserDataController.userPlayData.user_deck.Length; i++) {
                            if(userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id1) {
                                isContinue = true;
                                break;
                            }
                            if(userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id2) {
                                isContinue = true;
                                break;
                            }
                            if(userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id3) {
                                isContinue = true;
                                break;
                            }
                            if(userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id4) {
                                isContinue = true;
                                break;
                            }
                        }
                        if (isContinue) {
                            j++;
                            continue;
                        }
                        // カードでぃテール表示カード（選択系以外）
                        listObj[k % 6].AddComponent<BypassButtonEvent>().target = targetObj[k % 6].GetComponent<Button>();
                        // The event-side slot gets a BypassButtonEvent targeting the display
                        // button, plus a CardListLongPressEvent holding the popup manager and this
                        // card's id.
                        listObj[k % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;
                        listObj[k % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                        listObj[k % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);
                        // The list sprite path comes from the listThumnail entry keyed by the
                        // card's card_id.
                        targetObj[k % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                        Button bt = targetObj[k % 6].GetComponent<Button>();
                        btList.Add(bt);
                        ids.Add(userCard[cardIndex].id);
                        // count and cardIndex are fresh locals on each pass, so each listener
                        // keeps its own values; capturing k or j directly would give every button
                        // their final values. count equals this button's index in btList: the
                        // third card placed has k = 2 and is btList[2].
                        var count = k;
                        targetObj[k % 6].GetComponent<Button>().onClick.AddListener(() => PushFunc(count, userCard[cardIndex].id));

                        // Adds an empty, centred, outlined white label to the slot.
                        GameObject text = new GameObject();
                        text.name = "Text";
                        text.AddComponent<Text>();
                        text.GetComponent<Text>().text = string.Empty;
                        text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        text.GetComponent<Text>().fontSize = 22;
                        text.GetComponent<Text>().color = Color.white;
                        text.transform.SetParent(targetObj[k % 6].transform, false);
                        text.AddComponent<Outline>();
                        text.GetComponent<Outline>().effectColor = new Color(0f, 0f, 0f, 1);

                        buttonList.Add(targetObj[k % 6].GetComponent<Button>());
                        buttonImageList.Add(targetObj[k % 6].GetComponent<Image>());
                        cllpeList.Add(listObj[k % 6].GetComponent<CardListLongPressEvent>());
                        listObj[k % 6].SetActive(true);
                        targetObj[k % 6].SetActive(true);

                        // k advances only when a card is placed; reaching a multiple of six
                        // requests a new row on the next pass.
                        k++;
                        if (k % 6 == 0)
                        {
                            isNewLine = true;
                        }
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_rarity:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_expansion:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_item:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_jyogo:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_cost:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_color:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_lP:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;

                case (int)CardSortManager.CARD_SHOW_TYPE.showType_attackCount:
                    if (targetObj[k % 6].GetComponent<Button>() != null)
                    {
                    }
                    break;
            }
            j++;
        }


        // Greys out cards that are still selected.
        for (int i = 0; i < ids.Count; i++) {
            // ids and btList were filled together, so index i names the same card in both.
            for (int j2 = 0; j2 < selectedSoldCardID.Count; j2++) {
                if (selectedSoldCardID[j2] == ids[i]) {
                    btList[i].image.color = Color.gray;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clicks act only in the selection instance.
    /// </summary>
    public void PushFunc(int count,int id) {
        if (isSold_CardSelect) {
            PushFuncIsTraining_CardSelect(count,id);
        }
    }
    /// <summary>
    /// Toggles the card. A second click removes it, turns the button white and disables the decide
    /// button once nothing is left. Otherwise the card is added and greyed, unless 10 are already
    /// chosen, in which case the click is ignored. With 10 chosen, clicking a chosen card frees a
    /// place, while clicking a new one does nothing.
    /// </summary>
    public void PushFuncIsTraining_CardSelect(int count,int id) {
        for(int i = 0; i < selectedSoldCardID.Count; i++) {
            if (selectedSoldCardID[i] == id) {
                selectedSoldCardID.RemoveAt(i);
                btList[count].image.color = Color.white;
                if (selectedSoldCardID.Count == 0) {
                    dicideButton.interactable = false;
                }
                return;
            }
        }
        if(selectedSoldCardID.Count == 10) {
            return;
        }
        selectedSoldCardID.Add(id);
        if (!dicideButton.interactable) {
            dicideButton.interactable = true;
        }
        btList[count].image.color = Color.gray;
    }

    public void ReturnButton() {
        StartCoroutine(ReturnButtonCoroutine());
    }

    /// <summary>
    /// Starts the transition and waits 11 frames. In the selection instance it then stops updates,
    /// raises forceChangeUIFlag for the main instance, unloads the scene and clears retScene.
    /// </summary>
    public IEnumerator ReturnButtonCoroutine() {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++) {
            yield return null;
        }
        if (isSold_CardSelect) {
            stopUpDate = true;
            forceChangeUIFlag = true;
            SceneManager.UnloadSceneAsync("Sold_CardSelect");
            ReturnButtonScript.retScene = string.Empty;
        }
    }

    public void DecideButton() {
        Debug.Log("Card_Dispose");
        // Blocks repeat taps until DecideButtonCoroutine ends.
        if (isProcessing) {
            return;
        }
        isProcessing = true;
        SendCardDispose sendDispose = new SendCardDispose();
        sendDispose.version = TopController.client_version;
        sendDispose.user_id = UserDataController.getUserData.user_id;
        sendDispose.verification_data = UserDataController.getUserData.verification_data;
        // Unused slots stay 0, and the selection fills the rest in pick order: [5, 9, 14] gives
        // card_id1 = 5, card_id2 = 9, card_id3 = 14 and 0 for the rest.
        sendDispose.card_id1 = 0;
        sendDispose.card_id2 = 0;
        sendDispose.card_id3 = 0;
        sendDispose.card_id4 = 0;
        sendDispose.card_id5 = 0;
        sendDispose.card_id6 = 0;
        sendDispose.card_id7 = 0;
        sendDispose.card_id8 = 0;
        sendDispose.card_id9 = 0;
        sendDispose.card_id10 = 0;
        // The first id is read without a check, so at least one card must be selected;
        // PushFuncIsTraining_CardSelect disables the decide button when the selection empties.
        sendDispose.card_id1 = selectedSoldCardID[0];
        if (selectedSoldCardID.Count > 1) {
            sendDispose.card_id2 = selectedSoldCardID[1];
        }
        if (selectedSoldCardID.Count > 2) {
            sendDispose.card_id3 = selectedSoldCardID[2];
        }
        if (selectedSoldCardID.Count > 3) {
            sendDispose.card_id4 = selectedSoldCardID[3];
        }
        if (selectedSoldCardID.Count > 4) {
            sendDispose.card_id5 = selectedSoldCardID[4];
        }
        if (selectedSoldCardID.Count > 5) {
            sendDispose.card_id6 = selectedSoldCardID[5];
        }
        if (selectedSoldCardID.Count > 6) {
            sendDispose.card_id7 = selectedSoldCardID[6];
        }
        if (selectedSoldCardID.Count > 7) {
            sendDispose.card_id8 = selectedSoldCardID[7];
        }
        if (selectedSoldCardID.Count > 8) {
            sendDispose.card_id9 = selectedSoldCardID[8];
        }
        if (selectedSoldCardID.Count > 9) {
            sendDispose.card_id10 = selectedSoldCardID[9];
        }

        string jsonText = JsonUtility.ToJson(sendDispose) ?? string.Empty;
        // Sends the request under the Card_Dispose name; the coroutine started next polls for the
        // answer.
        WebTest.jrc.StartConnection("Card_Dispose", jsonText);
        StartCoroutine(DecideButtonCoroutine());
    }

    public IEnumerator DecideButtonCoroutine() {
        while (WebTest.jrc.isConnecting()) {
            yield return null;
        }
        // Only a non-null reply refreshes user data and reloads the selection scene; in either
        // case isProcessing is cleared at the end.
        if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null) {
            string retStr = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + retStr);
            UserDataController.Instance.SendUserDataFunc();
            while (UserDataController.isProcessing) {
                yield return null;
            }
            commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
            for (int i = 0; i < 11; i++) {
                yield return null;
            }
            // Unloading and then loading Sold_CardSelect again rebuilds the grid from the
            // refreshed user data; stopUpDate halts this instance first.
            if (isSold_CardSelect) {
                stopUpDate = true;
                SceneManager.UnloadSceneAsync("Sold_CardSelect");
                SceneManager.LoadScene("Sold_CardSelect",LoadSceneMode.Additive);
            }
        }
        isProcessing = false;
    }

    /// <summary>
    /// Commits the tentative sort and show types to the static fields and hands userCard and the
    /// cached slot lists to CardSortManager.SortInit. It then builds the grid.
    /// </summary>
    public void Sort() {
        sort_type = sort_type_tmp;
        show_type = show_type_tmp;

        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);
        CreateCardList3();
    }
    /// <summary>
    /// Only re-sorts userCard with the stored settings and builds no buttons; CardPOPUPManager
    /// calls it after a lock change.
    /// </summary>
    public void CardListInit()
    {
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }
    /// <summary>
    /// Discards a tentative pick: it re-enables the tentative buttons, then disables the buttons of
    /// the stored choice, because a non-interactable button marks the current setting.
    /// </summary>
    public void SortCancel() {

        sort_type_interactable[sort_type_tmp].interactable = true;
        show_type_interactable[show_type_tmp].interactable = true;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
    }
    public void SetSortType(int type) {
        sort_type_tmp = type;
    }
    public void SetShowType(int type) {
        show_type_tmp = type;
    }
    /// <summary>
    /// Disables the buttons of the stored sort and show types and copies those types into the
    /// tentative fields.
    /// </summary>
    public void PreSort() {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }
    /// <summary>
    /// CardSortManager toggles the order and updates the label and cached slots; the returned value
    /// is kept in the static field, so it persists across reloads.
    /// </summary>
    public void ChangeUpDown(bool init = false) {
         sort_updown = CardSortManager.ChangeUpDown(init,sort_updown, upDownText,buttonList,cllpeList,buttonImageList,btList);
    }

    [System.Serializable]
    public class SendCardDispose {
        public string version;
        public string user_id;
        public string verification_data;
        public int card_id1;
        public int card_id2;
        public int card_id3;
        public int card_id4;
        public int card_id5;
        public int card_id6;
        public int card_id7;
        public int card_id8;
        public int card_id9;
        public int card_id10;
    }
    [System.Serializable]
    public class GetCardDispose {
        public UserDataController.UserCard[] card;
    }
}
