/*
 * Shows a card's detail popup and toggles the card's lock state. Start parses the card
 * illustration JSON once into json, and PushFunc reads it to pick the popup sprite, so PushFunc
 * must not run before Start. PushFunc copies the card's stats into the text fields, rebinds the
 * lock button to CardLock for that card and activates every popup object. CardLock asks
 * UserDataController to change the lock on the server and waits for it to finish. It then has each
 * assigned list manager re-sort its cards and recolours the button from the refreshed user data.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardPOPUPManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] popUpObj;
    [SerializeField]
    private Image popUpImage;
    [SerializeField]
    private Text popNameText;
    [SerializeField]
    private Text popLvText;
    [SerializeField]
    private Text popEXPText;
    [SerializeField]
    private Text popVOText;
    [SerializeField]
    private Text popGTText;
    [SerializeField]
    private Text popBAText;
    [SerializeField]
    private Text popDRText;
    [SerializeField]
    private Text popTrustText;
    [SerializeField]
    private Text popLimitBreakText;

    [SerializeField]
    Button Lock;

    [SerializeField]
    private CardSoldManager cardSoldManager;
    [SerializeField]
    private MixManager mixManager;
    [SerializeField]
    private DeckManager deckManager;
    [SerializeField]
    private LimitBreakManager limitBreakManager;
    [SerializeField]
    private CharaListScrollViewManager charaListScrollViewManager;
    [SerializeField]
    private TrainingManager trainingManager;
    [SerializeField]
    private LiveManager liveManager;

    private JsonData json;

    void Awake()
    {
        WebTest webTest = WebTest.Instance;
    }
    void Start()
    {
        TextAsset textAsset = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string jsonStr = textAsset.text;
        json = JsonMapper.ToObject(jsonStr);
    }
    public void PushFunc(UserDataController.UserCard carddata)
    {
        // The sprite path comes from the entry under CardillustrationDataBase keyed by card_id as
        // a string; the name field shows that same card_id number.
        popUpImage.sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][carddata.card_id.ToString()]["popThumnail"].ToString());
        popNameText.text =
            carddata.card_id.ToString();
        popLvText.text = carddata.lv.ToString();
        popEXPText.text = carddata.exp.ToString();
        popVOText.text = carddata.vo.ToString();
        popGTText.text = carddata.gt.ToString();
        popBAText.text = carddata.ba.ToString();
        popDRText.text = carddata.dr.ToString();
        popTrustText.text = carddata.trust.ToString();
        popLimitBreakText.text = carddata.limitbreak.ToString();

        // The popup is reused for every card, so old listeners are cleared first; otherwise the
        // lock handlers of earlier cards would fire alongside the current one.
        Lock.onClick.RemoveAllListeners();
        Lock.onClick.AddListener(() => StartCoroutine(CardLock(carddata)));
        // Any nonzero lock_flg counts as locked and shows yellow; zero shows white.
        if (carddata.lock_flg != 0){
            Lock.image.color = Color.yellow;
        }
        else{
            Lock.image.color = Color.white;
            //ロックボタンの色をnomalに
        }

        for (int i = 0; i < popUpObj.Length; i++)
        {
            popUpObj[i].SetActive(true);
        }
    }

/// <summary>
/// カードのロック機能
/// </summary>
/// <param name="carddata">Card data.</param>
    public IEnumerator CardLock(UserDataController.UserCard carddata) {
        yield return UserDataController.Instance.SendCardLockFunc(carddata.id);
        // Polling the static isProcessing flag holds the list refresh until UserDataController
        // reports that the request has finished.
        while (UserDataController.isProcessing)
            yield return null;
        // Managers not assigned in the inspector are skipped.
        if (cardSoldManager != null)
        {
            cardSoldManager.CardListInit();
        }
        if (mixManager != null)
        {
            mixManager.CardListInit();
        }
        if (deckManager != null)
        {
            deckManager.CardListInit();
        }
        if (limitBreakManager != null)
        {
            limitBreakManager.CardListInit();
        }
        if (charaListScrollViewManager != null)
        {
            charaListScrollViewManager.CardListInit();
        }
        if (trainingManager != null)
        {
            trainingManager.CardListInit();
        }
        if (liveManager != null)
        {
            liveManager.CardListInit();
        }
        // The colour comes from the refreshed user_card entry with the same id rather than from
        // the carddata argument. The search stops at the first match, and if no entry matches, the
        // colour is left as it was.
        for (int i = 0; i < UserDataController.userPlayData.user_card.Count; i++) {
            if (UserDataController.userPlayData.user_card[i].id == carddata.id) {
                if (UserDataController.userPlayData.user_card[i].lock_flg == 0) {
                    Lock.image.color = Color.white;
                } else {
                    Lock.image.color = Color.yellow;
                }
                yield break;
            }
        }

    }
}
