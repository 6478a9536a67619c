/*
 * Runs a card-mixing flow across additively loaded scenes, with one instance of this component per
 * scene and its role chosen by the serialized flags. The host instance loads the card-select
 * scene. There, a tap stores the base card in a static field and swaps to the material-select
 * scene, where up to ten materials are toggled and sent to the server as a Card_Mix request. Each
 * select instance builds its card grid once from Update, after PreSort and Sort commit the sort
 * and filter choices kept in static fields that survive scene loads. Leaving a select scene starts
 * a UI change, waits eleven frames, then unloads that scene; the host reacts through the static
 * forceChangeUIFlag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class MixManager : MonoBehaviour {
	/// <summary>
	/// Role flags for this instance: host scene, base-card selection or material selection. Most
	/// methods test them in an if/else chain, so if more than one is set, the earlier test wins.
	/// </summary>
	[SerializeField]
	private bool isCardMix;
	[SerializeField]
	private bool isCardMix_CardSelect;
	[SerializeField]
	private bool isCardMix_MaterialSelect;
	[SerializeField]
	GameObject thisContentObj;
	[SerializeField]
	GameObject targetContentObj;
	[SerializeField]
	GameObject charaListLinePrefab;
	/// <summary>
	/// Guards DecideButton against overlapping sends.
	/// </summary>
	private bool isProcessing;
    /// <summary>
    /// Static so the base card chosen by the card-select instance is still readable by the
    /// material-select instance after the scene swap.
    /// </summary>
    public static int selectedBaseCardID;
    /// <summary>
    /// Ids of the chosen material cards, in tap order. It holds at most ten entries, because
    /// DecideButton has ten slots to fill.
    /// </summary>
    public List<int> selectedMaterialCardID;

    /// <summary>
    /// These three lists grow with every card added by CreateCardList2 or CreateCardList3 and are
    /// passed to CardSortManager; nothing in this class clears them.
    /// </summary>
    private List<Button> buttonList = new List<Button>();
	private List<Image> buttonImageList = new List<Image>();
	private List<CardListLongPressEvent> cllpeList = new List<CardListLongPressEvent>();
    /// <summary>
    /// Buttons of the current build only; each list builder clears it before filling it.
    /// ChangeUpDown passes it on.
    /// </summary>
    private List<Button> btList = new List<Button>();

    /// <summary>
    /// The committed sort, filter and direction are static, so they survive scene loads and stay
    /// shared by every instance; sort_type starts at 2.
    /// </summary>
    private static int sort_type = 2;
    private static int sort_updown = 0;
	private static int show_type = 0;
	/// <summary>
	/// Pending choices from SetSortType and SetShowType; Sort copies them into the static fields,
	/// and SortCancel discards them.
	/// </summary>
	private int sort_type_tmp;
	[SerializeField]
	private Button[] sort_type_interactable;
	private int show_type_tmp;
	[SerializeField]
	private Button[] show_type_interactable;
	[SerializeField]
	private Text upDownText;
	[SerializeField]
	CommonUI commonUI_show;
    [SerializeField]
    CommonUI commonUI_hide;
	/// <summary>
	/// Makes LateUpdate start WaitChangeUI only once per instance, while the static
	/// CommonUI.changeUI_flag may stay set across frames.
	/// </summary>
	private bool _changeUI_flag;
    [SerializeField]
    Button dicideButton;
    [SerializeField]
    Image baseCardImage;
    [SerializeField]
    Text LvText;
    [SerializeField]
    Text EXPText;
    /// <summary>
    /// Set by a card-select instance that is leaving; the host instance reads it in LateUpdate and
    /// clears it, so the signal is used once.
    /// </summary>
    public static bool forceChangeUIFlag;
    /// <summary>
    /// Makes Update build the grid only on its first frame.
    /// </summary>
    private bool createdCardList;
    /// <summary>
    /// Set once a select instance starts unloading its scene, so Update and LateUpdate do nothing
    /// during the frames before the object is gone.
    /// </summary>
    private bool stopUpDate;
    [SerializeField]
    CardPOPUPManager cardPOPUPManager;

    /// <summary>
    /// Cards to list; CardSortManager.SortInit and Sort receive this list and the builders read it
    /// afterwards.
    /// </summary>
    private List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();
	/// <summary>
	/// Every line object created by the builders, two per grid row, handed to
	/// CardSortManager.SortInit.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();

	/// <summary>
	/// Request body for Card_Mix, turned into JSON by JsonUtility, so the field names are the JSON
	/// keys.
	/// </summary>
	[Serializable]
	public class SendCardMix{
        public string version;
		public string user_id;
		public string verification_data;
        /// <summary>
        /// Material slots beyond the number of selected cards are sent as 0.
        /// </summary>
        public int base_card_id;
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

    /// <summary>
    /// Reply to Card_Mix; DecideButtonCoroutine only logs the level and EXP of each returned card.
    /// </summary>
    [Serializable]
    public class GetCardMix{
        public UserDataController.UserCard[] card;
    }

    /// <summary>
    /// The host loads the card-select scene additively, so both scenes are open at once. A select
    /// instance sets the direction label from the static sort_updown; values other than up and down
    /// leave the label unchanged.
    /// </summary>
    void Awake(){
        WebTest webtest = WebTest.Instance;

		if(isCardMix){
			SceneManager.LoadScene ("CardMix_CardSelect", LoadSceneMode.Additive);
		}
		else if (isCardMix_CardSelect || isCardMix_MaterialSelect) {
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

	void Start () {
	}
	
	/// <summary>
	/// Runs after Awake and Start, so serialized references are set by the time the grid is built.
	/// </summary>
	void Update () {
        if (stopUpDate) {
            return;
        }

        // Both branches call the same steps; Sort itself picks CreateCardList2 or CreateCardList3
        // from the role flags. PreSort must run first, or Sort would commit the default 0 held in
        // the pending fields.
        if ( isCardMix_CardSelect && !createdCardList ) {
			PreSort();
			Sort();
            createdCardList = true;
        }
		else if ( isCardMix_MaterialSelect && !createdCardList ) {
			PreSort();
			Sort();
            createdCardList = true;
        }
	}

	/// <summary>
	/// Handles two signals: a global UI change request seen by a select instance, and the host's
	/// forceChangeUIFlag.
	/// </summary>
	void LateUpdate () {
        if (stopUpDate) {
            return;
        }

        if (isCardMix_CardSelect || isCardMix_MaterialSelect) {
			// CommonUI.waitChangeUI stays true until WaitChangeUI has unloaded this scene.
			if (CommonUI.changeUI_flag && !_changeUI_flag) {
				_changeUI_flag = true;
				CommonUI.waitChangeUI = true;
				StartCoroutine (WaitChangeUI ());
			}
		}

        // Only the host acts on this flag: it runs the UI change and names "Chara" as the next
        // scene.
        if (isCardMix && forceChangeUIFlag) {
            forceChangeUIFlag = false;
            commonUI_show.ChangeUI(commonUI_hide.gameObject);
            commonUI_hide.SetNextScene("Chara");
        }
	}

    /// <summary>
    /// Gives the forced UI change eleven frames to play, then unloads whichever select scene holds
    /// this instance, and finally releases CommonUI.waitChangeUI.
    /// </summary>
    IEnumerator WaitChangeUI () {
        commonUI_show.ChangeUIForceNoWaiting (commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++) { yield return null; }
		if(isCardMix_CardSelect){
			SceneManager.UnloadSceneAsync ("CardMix_CardSelect");
		}
		else if(isCardMix_MaterialSelect){
			SceneManager.UnloadSceneAsync ("CardMix_MaterialSelect");
		}
		CommonUI.waitChangeUI = false;
	}

	/// <summary>
	/// Builds the base-card grid. Every card in userCard takes the next slot, in userCard order,
	/// when the show type is showType_character; the other show types place nothing, so the grid
	/// stays empty for them.
	/// </summary>
	private void CreateCardList2(){
		btList.Clear ();
		int cardAllNum = 0;
		int createNum = 0;
		bool isNewLine = true;
		List<GameObject> thisGetChildrens = new List<GameObject> ();
		List<GameObject> targetGetChildrens = new List<GameObject> ();


        /* 画像アセットを使う用--------------------------------------------------------------------------*/
        // アセットファイルの参照
        TextAsset jsonAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        // jsonの内容を代入
        string data = jsonAsset.text;
        // jsonの解析
        JsonData json = JsonMapper.ToObject(data);
        // デバッグログ
        Debug.Log(data);
        /*---------------------------------------------------------------------------------------------*/

        for ( ; cardAllNum < userCard.Count; cardAllNum++) {
			// Rows are made lazily: after the sixth card of a row, isNewLine is set, and the next
			// card's pass creates the next pair of lines. For example, 14 cards give rows
			// charaLine0, charaLine1 and charaLine2, with slots 2 to 5 of the last row left
			// inactive, while 12 cards give exactly two rows.
			if (isNewLine) {
				GameObject line = GameObject.Instantiate( charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation );
				line.name = "charaLine" + (createNum / 6).ToString();
				line.transform.SetParent (thisContentObj.transform, false);
				objList.Add (line);
				thisGetChildrens = GetAllChildren.GetAll (line);

				// A second copy of the same row goes under targetContentObj. The copy under
				// thisContentObj gets the pointer handlers, and the target copy holds the visible
				// image and the Button.
				line = GameObject.Instantiate( charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation );
				line.name = "charaLine" + (createNum / 6).ToString();
				line.transform.SetParent(targetContentObj.transform, false);
				line.GetComponent<CanvasGroup> ().alpha = 1.0f;
				objList.Add (line);
				targetGetChildrens = GetAllChildren.GetAll (line);

				// All slots start hidden and are shown only when a card fills them. Indexing both
				// lists with createNum % 6 needs GetAllChildren.GetAll to return at least six
				// children, in the same order, for both copies.
				for (int allchildrenI = 0; allchildrenI < thisGetChildrens.Count; allchildrenI++) {
					thisGetChildrens [allchildrenI].SetActive (false);
					targetGetChildrens [allchildrenI].SetActive (false);
				}

				isNewLine = false;
			}

            //フィルターによる表示処理
            switch (show_type)
            {
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_character:

                    // A slot without a Button is neither filled nor counted, so in CreateCardList2
                    // that card is passed over and the slot is tried again with the next card.
                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {
                        // A local copy taken inside the loop body, so the click lambda captures
                        // this card's index instead of the loop counter. The lambda reads userCard
                        // at click time, not at build time.
                        int cardIndex = cardAllNum;
                        // Links the input copy of the slot to the Button in the same slot of the
                        // target copy, and gives it a long-press handler that knows the card's id.
                        thisGetChildrens[createNum % 6].AddComponent<BypassButtonEvent>().target = targetGetChildrens[createNum % 6].GetComponent<Button>();
                        thisGetChildrens[createNum % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;

                        thisGetChildrens[createNum % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                        thisGetChildrens[createNum % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);

                        // The sprite path comes from the illustration JSON, keyed by card_id as a
                        // string. For example, card_id 105 looks up the "105" entry and its
                        // listThumnail value.
                        targetGetChildrens[createNum % 6].GetComponent<Image>().sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
						Button bt = targetGetChildrens [createNum % 6].GetComponent<Button> ();
						btList.Add (bt);
						targetGetChildrens [createNum % 6].GetComponent<Button> ().onClick.AddListener (() => {
							PushFunc (bt, userCard[cardIndex].id);
						});

						GameObject text;
						// An empty, outlined label is added on the card button for later text.
						text = new GameObject("Text");
						text.AddComponent<Text>();
						text.GetComponent<Text>().text = String.Empty;

						//フォント設定
						text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
						text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
						text.GetComponent<Text>().fontSize = 22;
						text.GetComponent<Text>().color = Color.white;
						text.transform.SetParent(targetGetChildrens[createNum % 6].transform, false);
						text.AddComponent<Outline>();
						text.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);

						// Registers the slot in the lists that CardSortManager and ChangeUpDown
						// work on.
						buttonList.Add (targetGetChildrens [createNum % 6].GetComponent<Button>());
						buttonImageList.Add (targetGetChildrens [createNum % 6].GetComponent<Image>());
						cllpeList.Add (thisGetChildrens [createNum % 6].GetComponent<CardListLongPressEvent>());

						thisGetChildrens [createNum % 6].SetActive (true);
						targetGetChildrens [createNum % 6].SetActive (true);

						// createNum counts placed cards, not cards read, so the slot and row
						// numbers ignore any card that was passed over.
						createNum++;
						if (createNum % 6 == 0) {
							isNewLine = true;
						}
					}

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_rarity:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_expansion:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_item:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_jyogo:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_cost:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_color:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_lP:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
                case (int)CardSortManager.CARD_SHOW_TYPE.showType_attackCount:

                    if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null)
                    {

                    }

                    break;
            }
		}
	}

	/// <summary>
	/// Builds the material grid, using the same row and slot scheme as CreateCardList2, but with
	/// filters. The selected base card is shown in the base panel with its level and EXP instead of
	/// taking a slot. Locked cards, and cards used as card_id1 to card_id4 of any deck in
	/// user_deck, are left out.
	/// </summary>
	private void CreateCardList3(){
		btList.Clear ();
		int cardAllNum = 0;
		int createNum = 0;
		bool isNewLine = true;
		List<GameObject> thisGetChildrens = new List<GameObject> ();
		List<GameObject> targetGetChildrens = new List<GameObject> ();


        /* 画像アセットを使う用--------------------------------------------------------------------------*/
        // アセットファイルの参照
        TextAsset jsonAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        // jsonの内容を代入
        string data = jsonAsset.text;
        // jsonの解析
        JsonData json = JsonMapper.ToObject(data);
        // デバッグログ
        Debug.Log(data);
        /*---------------------------------------------------------------------------------------------*/

        while (cardAllNum < userCard.Count) {
			// A row is made before the card is checked, so if every card after a full row is
			// filtered out, that last row stays with all slots inactive.
			if (isNewLine) {
				GameObject line = GameObject.Instantiate( charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation );
				line.name = "charaLine" + (createNum / 6).ToString();
				line.transform.SetParent (thisContentObj.transform, false);
				objList.Add (line);
				thisGetChildrens = GetAllChildren.GetAll (line);

				line = GameObject.Instantiate( charaListLinePrefab, new Vector3(0, 0, 0), transform.rotation );
				line.name = "charaLine" + (createNum / 6).ToString();
				line.transform.SetParent(targetContentObj.transform, false);
				line.GetComponent<CanvasGroup> ().alpha = 1.0f;
				objList.Add (line);
				targetGetChildrens = GetAllChildren.GetAll (line);

				for (int allchildrenI = 0; allchildrenI < thisGetChildrens.Count; allchildrenI++) {
					thisGetChildrens [allchildrenI].SetActive (false);
					targetGetChildrens [allchildrenI].SetActive (false);
				}

				isNewLine = false;
			}

			//フィルターによる表示処理
			switch (show_type) {
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_character:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                    int cardIndex = cardAllNum;
                    // The base check comes first, so the base card appears in the panel even if it
                    // is locked or in a deck. The panel gets a new empty label each time this
                    // branch runs.
                    if (userCard[cardIndex].id == selectedBaseCardID) {
                        baseCardImage.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[cardIndex].card_id.ToString()]["listThumnail"].ToString());
                        baseCardImage.SetNativeSize();
                        LvText.text = "Lv : " + userCard[cardIndex].lv;
                        EXPText.text = "EXP : " + userCard[cardIndex].exp;

                        GameObject baseText;
                        baseText = new GameObject("Text");
                        baseText.AddComponent<Text>();
                        baseText.GetComponent<Text>().text = String.Empty;

                        //フォント設定
                        baseText.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
                        baseText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                        baseText.GetComponent<Text>().fontSize = 22;
                        baseText.GetComponent<Text>().color = Color.white;
                        baseText.transform.SetParent(baseCardImage.transform, false);
                        baseText.AddComponent<Outline>();
                        baseText.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);

                        // Skipped cards advance cardAllNum here and continue, because the
                        // increment at the bottom of the loop is not reached.
                        cardAllNum += 1;
                        continue;
                    }
                    if (userCard[cardIndex].lock_flg == (int)CardLockFlg.lock_)
                    {
                        cardAllNum += 1;
                        continue;
                    }
                    // Stops at the first deck slot that matches. Only the four card_id fields of
                    // each deck are compared.
                    bool isInDeck = false;
                    for (int i = 0; i < UserDataController.userPlayData.user_deck.Length; i++)
                    {
                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id1) { isInDeck = true; break; }
                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id2) { isInDeck = true; break; }
                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id3) { isInDeck = true; break; }
                        if (userCard[cardIndex].id == UserDataController.userPlayData.user_deck[i].card_id4) { isInDeck = true; break; }
                    }
                    if (isInDeck)
                    {
                        cardAllNum += 1;
                        continue;
                    }

                    thisGetChildrens[createNum % 6].AddComponent<BypassButtonEvent>().target = targetGetChildrens[createNum % 6].GetComponent<Button>();
                    thisGetChildrens[createNum % 6].GetComponent<BypassButtonEvent>().onPointerEnter = true;

                    thisGetChildrens[createNum % 6].AddComponent<CardListLongPressEvent>().SetCardPOPUPManager(cardPOPUPManager);
                    thisGetChildrens[createNum % 6].GetComponent<CardListLongPressEvent>().SetId(userCard[cardIndex].id);

                    targetGetChildrens [createNum % 6].GetComponent<Image> ().sprite = Resources.Load<Sprite> (json ["CardillustrationDataBase"] [userCard [cardIndex].card_id.ToString ()] ["listThumnail"].ToString ());
					Button bt = targetGetChildrens [createNum % 6].GetComponent<Button> ();
					btList.Add (bt);
					targetGetChildrens [createNum % 6].GetComponent<Button> ().onClick.AddListener (() => {
						PushFunc (bt, userCard[cardIndex].id);
					});
						
					GameObject text;
					text = new GameObject("Text");
					text.AddComponent<Text>();
					text.GetComponent<Text>().text = String.Empty;

					//フォント設定
					text.GetComponent<Text>().font = Resources.Load<Font>("font/FOT-RodinPro-DB");
					text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
					text.GetComponent<Text>().fontSize = 22;
					text.GetComponent<Text>().color = Color.white;
					text.transform.SetParent(targetGetChildrens[createNum % 6].transform, false);
					text.AddComponent<Outline>();
					text.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 1);

					buttonList.Add (targetGetChildrens [createNum % 6].GetComponent<Button>());
					buttonImageList.Add (targetGetChildrens [createNum % 6].GetComponent<Image>());
					cllpeList.Add (thisGetChildrens [createNum % 6].GetComponent<CardListLongPressEvent>());

					thisGetChildrens [createNum % 6].SetActive (true);
					targetGetChildrens [createNum % 6].SetActive (true);

					createNum++;
					if (createNum % 6 == 0) {
						isNewLine = true;
					}
				}

				break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_rarity:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
                break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_expansion:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
                break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_item:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
                break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_jyogo:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
                break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_cost:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
				break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_color:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
				break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_lP:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
				break;
			case (int)CardSortManager.CARD_SHOW_TYPE.showType_attackCount:
                if (targetGetChildrens[createNum % 6].GetComponent<Button>() != null) {
                }
                break;
			}

			// Reached for placed cards and for every non-character show type. Without it the while
			// loop would never end.
			cardAllNum += 1;
		}
	}

    /// <summary>
    /// Click handler built for every grid button; what it does depends on the role of this
    /// instance.
    /// </summary>
    public void PushFunc(Button bt,int id) {
        if (isCardMix_CardSelect) {
            selectedBaseCardID = id;
            StartCoroutine(PushFuncIsCardMix_CardSelect());
        }
        else if (isCardMix_MaterialSelect) {
            PushFuncIsCardMix_MaterialSelect(bt, id);
        }
    }

    /// <summary>
    /// Records the base card through PushFunc before this scene is unloaded. The material-select
    /// scene is then loaded additively, and its own instance reads selectedBaseCardID.
    /// </summary>
    public IEnumerator PushFuncIsCardMix_CardSelect() {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        // Eleven frames pass so the forced UI change can run before this scene goes away.
        for (int i = 0; i < 11; i++) { yield return null; }
        SceneManager.UnloadSceneAsync("CardMix_CardSelect");
        SceneManager.LoadScene("CardMix_MaterialSelect", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Toggles a material. For example, with [7, 9] chosen, tapping 9 removes it and turns its
    /// button white again. Tapping a new card when ten are already chosen does nothing. Otherwise
    /// the id is added and its button turns grey.
    /// </summary>
    public void PushFuncIsCardMix_MaterialSelect(Button bt,int id) {
        for (int i = 0; i < selectedMaterialCardID.Count; i++) {
            if (selectedMaterialCardID[i] == id) {
                selectedMaterialCardID.RemoveAt(i);
                bt.image.color = Color.white;
                // The decide button is disabled when the list becomes empty, which keeps
                // DecideButton from reading an empty list.
                if (selectedMaterialCardID.Count == 0) {
                    dicideButton.interactable = false;
                }
                return;
            }
        }
        if(selectedMaterialCardID.Count == 10) {
            return;
        }
        selectedMaterialCardID.Add(id);
        if(dicideButton.interactable == false) {
            dicideButton.interactable = true;
        }
        bt.image.color = Color.gray;
    }

	/// <summary>
	/// Back navigation. Material selection returns to card selection, and card selection hands
	/// control back to the host through forceChangeUIFlag.
	/// </summary>
	public void ReturnButton() {
        StartCoroutine(ReturnButtonCoroutine());
	}

    public IEnumerator ReturnButtonCoroutine() {
        commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
        for (int i = 0; i < 11; i++) { yield return null; }

        if (isCardMix_CardSelect) {
            stopUpDate = true;
            forceChangeUIFlag = true;
            SceneManager.UnloadSceneAsync("CardMix_CardSelect");
            // Clears the stored return target, since the flow is leaving the mix screens.
            ReturnButtonScript.retScene = String.Empty;
        }
        else if (isCardMix_MaterialSelect) {
            // Reloads the card-select scene, where a new instance rebuilds its grid from the
            // static sort settings.
            stopUpDate = true;
            SceneManager.UnloadSceneAsync("CardMix_MaterialSelect");
            SceneManager.LoadScene("CardMix_CardSelect", LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Needs at least one chosen material, since selectedMaterialCardID[0] is read without a check;
    /// the decide button is interactive only while the list has entries.
    /// </summary>
    public void DecideButton() {
        Debug.Log("Card_Mix");
        // isProcessing blocks a second send while a request is in flight. It is cleared once the
        // request has been handled, or has failed.
        if (isProcessing) {
            return;
        }
        isProcessing = true;
        SendCardMix sendCardMix = new SendCardMix();
        sendCardMix.version = TopController.client_version;
        sendCardMix.user_id = UserDataController.getUserData.user_id;
        sendCardMix.verification_data = UserDataController.getUserData.verification_data;
        sendCardMix.base_card_id = selectedBaseCardID;
        // All ten slots are set to zero first, so unused ones are sent as 0. For example, with
        // three materials, card_id1 to card_id3 carry ids and card_id4 to card_id10 stay 0.
        sendCardMix.card_id1 = 0;
        sendCardMix.card_id2 = 0;
        sendCardMix.card_id3 = 0;
        sendCardMix.card_id4 = 0;
        sendCardMix.card_id5 = 0;
        sendCardMix.card_id6 = 0;
        sendCardMix.card_id7 = 0;
        sendCardMix.card_id8 = 0;
        sendCardMix.card_id9 = 0;
        sendCardMix.card_id10 = 0;
        sendCardMix.card_id1 = selectedMaterialCardID[0];
        if(selectedMaterialCardID.Count > 1) {
            sendCardMix.card_id2 = selectedMaterialCardID[1];
        }
        if (selectedMaterialCardID.Count > 2) {
            sendCardMix.card_id3 = selectedMaterialCardID[2];
        }
        if (selectedMaterialCardID.Count > 3) {
            sendCardMix.card_id4 = selectedMaterialCardID[3];
        }
        if (selectedMaterialCardID.Count > 4) {
            sendCardMix.card_id5 = selectedMaterialCardID[4];
        }
        if (selectedMaterialCardID.Count > 5) {
            sendCardMix.card_id6 = selectedMaterialCardID[5];
        }
        if (selectedMaterialCardID.Count > 6) {
            sendCardMix.card_id7 = selectedMaterialCardID[6];
        }
        if (selectedMaterialCardID.Count > 7) {
            sendCardMix.card_id8 = selectedMaterialCardID[7];
        }
        if (selectedMaterialCardID.Count > 8) {
            sendCardMix.card_id9 = selectedMaterialCardID[8];
        }
        if (selectedMaterialCardID.Count > 9) {
            sendCardMix.card_id10 = selectedMaterialCardID[9];
        }
        // Sends the request through the shared WebTest connection; DecideButtonCoroutine polls it
        // for the reply.
        string json = JsonUtility.ToJson(sendCardMix);
		WebTest.jrc.StartConnection("Card_Mix", json);
		StartCoroutine(DecideButtonCoroutine());
    }

    /// <summary>
    /// Polls the connection once a frame until it is idle, then handles the reply. If no reply text
    /// was received, it only clears isProcessing.
    /// </summary>
    public IEnumerator DecideButtonCoroutine() {
        while (WebTest.jrc.isConnecting()) {
            yield return null;
        }
        if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null) {
            string json = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + json);
            GetCardMix ret = JsonUtility.FromJson<GetCardMix>(json);
            if (ret == null) {
                SceneManager.LoadScene("Error");
                yield break;
            }
            for (int i = 0; ret.card != null && i < ret.card.Length; i++) {
                Debug.Log("Lv = " + ret.card[i].lv);
                Debug.Log("EXP = " + ret.card[i].exp);
            }

            // Waits for the user data request to finish before leaving, by polling the static
            // UserDataController.isProcessing.
            UserDataController.Instance.SendUserDataFunc();
            while (UserDataController.isProcessing) {
                yield return null;
            }

            commonUI_show.ChangeUIForceNoWaiting(commonUI_hide.gameObject);
            for (int i = 0; i < 11; i++) { yield return null; }

            // A select-card instance hands off to the host through forceChangeUIFlag.
            if (isCardMix_CardSelect) {
                stopUpDate = true;
                forceChangeUIFlag = true;
                SceneManager.UnloadSceneAsync("CardMix_CardSelect");
            }
            else if (isCardMix_MaterialSelect) {
                // The material scene is unloaded and loaded again, so a new instance rebuilds the
                // list for the same base card, which is still in the static field.
                stopUpDate = true;
                SceneManager.UnloadSceneAsync("CardMix_MaterialSelect");
                SceneManager.LoadScene("CardMix_MaterialSelect", LoadSceneMode.Additive);
            }
        }
        isProcessing = false;
    }
    /// <summary>
    /// Commits the pending sort and show choices into the static fields, lets CardSortManager set
    /// up the card and list data, then builds the grid for this role. Every call adds new line
    /// objects; it doesn't remove the existing ones.
    /// </summary>
    public void Sort()
    {
        sort_type = sort_type_tmp;
        show_type = show_type_tmp;
        CardSortManager.SortInit(sort_type, show_type, sort_updown, objList, buttonList, buttonImageList, cllpeList, userCard);
        if (isCardMix_CardSelect) {
            CreateCardList2();
        }
        else if (isCardMix_MaterialSelect) {
            CreateCardList3();
        }
    }

    /// <summary>
    /// Reorders userCard with the committed settings without rebuilding the grid.
    /// </summary>
    public void CardListInit()
    {
        CardSortManager.Sort(sort_type, show_type, sort_updown, userCard);
    }

    /// <summary>
    /// Reverts the pending choices. For example, with 2 committed and 4 pending, button 4 becomes
    /// interactive again, the pending value goes back to 2, and button 2 is disabled. The values
    /// must be valid indexes into both button arrays.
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
    /// Only stores the choice; nothing changes until Sort or SortCancel runs.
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
    /// Copies the committed choices into the pending fields and disables their buttons, so the
    /// chosen option can't be picked again.
    /// </summary>
    public void PreSort()
    {
        sort_type_interactable[sort_type].interactable = false;
        show_type_interactable[show_type].interactable = false;
        sort_type_tmp = sort_type;
        show_type_tmp = show_type;
    }

    /// <summary>
    /// CardSortManager works out the new direction, and the result is stored in the static
    /// sort_updown so it carries over to later scenes.
    /// </summary>
    public void ChangeUpDown(bool init = false)
    {
        sort_updown = CardSortManager.ChangeUpDown(init, sort_updown, upDownText, buttonList, cllpeList, buttonImageList,btList);
    }
}
