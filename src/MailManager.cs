/*
 * Lists gift mails from NBPTMainSystem.presentGet.presents filtered by status. Status 1 is
 * unreceived and each row has a receive button; status 0 is history and shows the received date.
 * Claims are server requests made through MyWebRequest.Post as nested coroutines whose final
 * Current value is read as a bool success. On failure the caller re-enables input and stops. A
 * successful claim is followed by user status and present list requests before the rows and badges
 * update. Each operation turns off the shared event system object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// メール管理クラス
/// </summary>
public class MailManager : MonoBehaviour {
    // メール画面用
    public GameObject mailCanvas;
    public ScrollRect mailScrollRect;
    public GameObject mailContent;
    public GameObject mail_item_S_prefab;
    /// <summary>
    /// Both badges are turned on together by ChackSurprisedMark when any present has status 1.
    /// </summary>
    public GameObject surprisedmark;
    public GameObject popupSurprisedmark;
    /// <summary>
    /// Shown only in the status 1 list, and interactable only when that list had a row to claim.
    /// </summary>
    public Button receiveAll;
    /// <summary>
    /// Shown only in the status 0 history list.
    /// </summary>
    public Text historyText;
    public Text noUnreceivedText;

    private int listStatus;

    private void Awake() {
        // Both texts are fetched in the current language at Awake.
        historyText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.displayHistoryFor14Days);
        noUnreceivedText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.thereAreNoUnreceivedItems);
        mailCanvas.SetActive(false);
    }

    void Start () {
        ChackSurprisedMark();
    }

    void Update () {

    }

    /// <summary>
    /// 未開封のドキドキメールチェック
    /// </summary>
    private void ChackSurprisedMark () {
        // Defaults to the nothing-to-receive state. The first present with status 1 flips the
        // state and ends the loop, so an empty array leaves the "no unreceived" text showing.
        surprisedmark.SetActive(false);
        popupSurprisedmark.SetActive(false);
        noUnreceivedText.gameObject.SetActive(true);
        for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++) {
            if (NBPTMainSystem.presentGet.presents[i].status == 1) {
                surprisedmark.SetActive(true);
                popupSurprisedmark.SetActive(true);
                noUnreceivedText.gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// メール表示
    /// </summary>
    public void ShowMail () {
        // ShowMail always opens the unreceived (status 1) list.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(ShowMailCoroutine(1));
    }

    private IEnumerator ShowMailCoroutine(int status) {
        IEnumerator coroutine = null;
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Fetches the present list before any rows are built.
        coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
        yield return StartCoroutine(coroutine);
        // After the nested coroutine ends, Current holds its last yielded value. A false result
        // leaves the canvas closed.
        if (!((bool)coroutine.Current)) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        SetMail(status);
        mailCanvas.SetActive(true);

        // Unlike InfoManager, the layout is forced in the same frame without hiding the canvas
        // first.
        CanvasGroup canvasGroup = mailCanvas.GetComponent<CanvasGroup>();
        mailContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        mailScrollRect.verticalNormalizedPosition = 1;
        canvasGroup.alpha = 1;
        mailScrollRect.movementType = ScrollRect.MovementType.Elastic;

        NBPTMainSystem.eventSystemObj.SetActive(true);

        yield return null;
    }

    private void SetMail (int status) {
        // メール画面の中のアイテムを削除
        List<GameObject> gameObjList = GetAllChildren.GetAll(mailContent);
        foreach (GameObject gameObj in gameObjList) {
            Destroy(gameObj);
        }
        bool existsCollectibleMail = false;
        // Walks backward, so the last array entry is created first and sits at the top. For
        // example, presents A, B, C list as C, B, A.
        for (int i = NBPTMainSystem.presentGet.presents.Length - 1; i >= 0; i--) {
            // Per-iteration copy, so each button's closure keeps its own present.
            int i_tmp = i;
            if (NBPTMainSystem.presentGet.presents[i].status.Value != status) {
                continue;
            }
            GameObject item = null;
            item = Instantiate(mail_item_S_prefab, new Vector3(0, 0, 0), transform.rotation);
            item.transform.SetParent(mailContent.transform, false);
            // Splits the date on the space, then on '-' and ':'. Seconds are parsed as an
            // invariant float and cast, so a seconds field of "07.25" becomes 7.
            if (status == 0) {
                // 受信状態のときは、受信日を表示
                System.DateTime dateTime = new System.DateTime(int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[0]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[1]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[2]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[0]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[1]),
                                                              (int)(float.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture)));
                // With Kind set to Utc, the implicit DateTimeOffset conversion uses a zero offset
                // instead of the device offset, and ToLocalTime then shifts the value to local
                // time.
                dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Utc);
                System.DateTimeOffset dateTimeOffset = dateTime;
                item.transform.Find("TitleText").GetComponent<Text>().text = dateTimeOffset.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            } else {
                // 未受信状態のときは、配布日を表示
                System.DateTime dateTime = new System.DateTime(int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[0]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[1]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[2]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[0]),
                                                              int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[1]),
                                                              (int)(float.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture)));
                dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Utc);
                System.DateTimeOffset dateTimeOffset = dateTime;
                Debug.Log(dateTimeOffset.ToLocalTime().LocalDateTime);
                item.transform.Find("TitleText").GetComponent<Text>().text = dateTimeOffset.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            }
            item.transform.Find("DescriptionText").GetComponent<Text>().text = NBPTMainSystem.presentGet.presents[i].presentDescription;
            SpriteAtlasManager spriteAtlasManager = item.transform.Find("Item_Icon").GetComponent<SpriteAtlasManager>();
            // Only the first item's image names the icon, by file name without extension.
            spriteAtlasManager.filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.presentGet.presents[i].items[0].itemImagePath);
            spriteAtlasManager.gameObject.SetActive(true);
            // Received rows have no claim button.
            if (status == 0) {
                // 受信状態のとき、受取り不可
                item.transform.Find("button_sub_SS").gameObject.SetActive(false);
            } else {
                // 未受信状態のとき、受取り可
                existsCollectibleMail = true;
                // The row object is passed along, so a successful claim can remove just that row.
                Button button = item.transform.Find("button_sub_SS").GetComponent<Button>();
                button.onClick.AddListener(delegate {
                    // 受け取る
                    StartCoroutine(ReceiveCoroutine(item, NBPTMainSystem.presentGet.presents[i_tmp]));
                });
            }
        }
        // Sets the footer for the shown status: the receive-all button and its empty text for
        // status 1, the history note for status 0.
        if (status == 1) {
            receiveAll.gameObject.SetActive(true);
            historyText.gameObject.SetActive(false);
            if (existsCollectibleMail) {
                noUnreceivedText.gameObject.SetActive(false);
                receiveAll.interactable = true;
            } else {
                noUnreceivedText.gameObject.SetActive(true);
                receiveAll.interactable = false;
            }
        } else {
            receiveAll.gameObject.SetActive(false);
            historyText.gameObject.SetActive(true);
            noUnreceivedText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// メール受取り
    /// </summary>
    private IEnumerator ReceiveCoroutine(GameObject item, NBPTMainSystem.PresentList present) {
        IEnumerator coroutine = null;
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Config.GetLanguage returns codes like "_en", so Split('_')[1] sends "en".
        WWWForm form = new WWWForm();
        form.AddField("presentID", present.presentID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        // The claim uses a YES/NO error dialog. The refresh requests that follow use OK/RETRY.
        coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.YESNO, form, true, null);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current)) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // User status is refetched after the claim, followed by the present list.
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current)) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current)) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Only this row is removed. The other rows keep their buttons and listeners.
        Destroy(item);
        ChackSurprisedMark();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// メール一覧の表示状態を切り替える
    /// </summary>
    public void ChangeStatus (int status) {
        // Rebuilds from the present data already loaded, without a new request.
        SetMail(status);
    }

    /// <summary>
    /// ドキドキメール全受取り
    /// </summary>
    public void ReceiveAll () {
        StartCoroutine(ReceiveAllCoroutine());
    }

    public IEnumerator ReceiveAllCoroutine () {
        IEnumerator coroutine = null;
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        bool isPresentGet = false;
        // Sends one claim per present whose status is not 0, in array order. A failure stops the
        // loop, and earlier claims in the loop have already been sent.
        for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++) {
            if (NBPTMainSystem.presentGet.presents[i].status == 0) {
                continue;
            }
            isPresentGet = true;

            form = new WWWForm();
            form.AddField("presentID", NBPTMainSystem.presentGet.presents[i].presentID);
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null);
            yield return StartCoroutine(coroutine);
            if (!((bool)coroutine.Current)) {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }
        // The status and list are refreshed only when at least one claim was sent.
        if (isPresentGet) {
            coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null);
            yield return StartCoroutine(coroutine);
            if (!((bool)coroutine.Current)) {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null);
            yield return StartCoroutine(coroutine);
            if (!((bool)coroutine.Current)) {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        // All rows are cleared instead of being rebuilt from the refreshed data.
        List<GameObject> gameObjList = GetAllChildren.GetAll(mailContent);
        foreach (GameObject gameObj in gameObjList) {
            Destroy(gameObj);
        }
        ChackSurprisedMark();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
