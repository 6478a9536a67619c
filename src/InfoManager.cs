/*
 * Lists news items from NBPTMainSystem.infoGet.info under an "update" or "bug" category and opens
 * one item at a time in a detail popup. Read state lives in PlayerPrefs keys built from the
 * category and the item id. SetPOPUPInfoText sets these keys when an item is shown, and the badge
 * checks read them back. The first Start in a run launches ShowForceInfo, which pops up each
 * enabled forced item not yet dismissed for good. It waits until ForceNewsViewClose clears isShow
 * before moving on. Every display coroutine turns off the shared event system object while it
 * builds and lays out the canvas.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// インフォメーション管理
/// </summary>
public class InfoManager : MonoBehaviour {
    /// <summary>
    /// 強制お知らせ表示処理開始済みかどうかのフラグ。
    /// </summary>
    public static bool forceViewChecked = false;

    public GameObject newsCanvas;
    public ScrollRect newsScrollRect;
    public GameObject newsContent;
    public GameObject banner_news_M_prefab;
    public GameObject banner_news_S_prefab;
    /// <summary>
    /// Turned on by CheckSurprisedmark when an item has neither its update-read nor its bug-read
    /// key set. The next two badges are per category and are set in ShowInfoCoroutine.
    /// </summary>
    public GameObject infoSurprisedmark;
    public GameObject upDateSurprisedmark;
    public GameObject bugSurprisedmark;

    //お知らせ詳細
    public GameObject newsViewCanvas;
    public ScrollRect newsViewScrollRect;
    public Text popUpTitleText;
    public Text popUpText;
    public GameObject popUpImageObj;

    /// <summary>
    /// Shown only in the forced popup. If it is on when the popup closes, the item's nbpt_info_id_
    /// key is written, and later forced passes skip that item.
    /// </summary>
    public Toggle dontDisplay;
    public Text dontDisplayText;

    // 新着お知らせ
    private bool isShow = false;
    /// <summary>
    /// Id of the forced item currently on screen, and -1 before any is shown.
    /// ForceNewsViewCloseCoroutine uses it to build the dismiss key.
    /// </summary>
    private int nowInfoID = -1;
    /// <summary>
    /// True while ShowForceInfo runs. It stops the close coroutine from hiding the detail canvas,
    /// because the loop reuses that canvas for the next item.
    /// </summary>
    private bool isforceViewing = false;

    /// <summary>
    /// Set when a detail view opens from the list. On close it makes ForceNewsViewCloseCoroutine
    /// rebuild and reshow the list.
    /// </summary>
    private bool isNewsCanvasOn = false;

    /// <summary>
    /// Last tab chosen by the category buttons. While it is empty, ShowInfoCoroutine opens the
    /// "update" list.
    /// </summary>
    private string prevCategory = string.Empty;


    private void Awake () {
        // Starts hidden. Only a list click or the forced pass makes the detail view visible.
        newsViewCanvas.SetActive(false);
    }

    void Start() {
        CheckSurprisedmark();

        // インフォメーション強制開封処理
        if (!forceViewChecked) {
            // The flag is static and is set before the coroutine starts. The forced pass therefore
            // runs once per app run, even when this scene loads again.
            forceViewChecked = true;

            StartCoroutine(ShowForceInfo());
        
        }
    }

    /// <summary>
    /// infoの案内チェック
    /// </summary>
    public void CheckSurprisedmark() {
        infoSurprisedmark.SetActive(false);
        // Stops at the first item with neither read key. For example, with ids 3 and 5 where only
        // 3 has been read as "update", the badge turns on at id 5.
        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++) {
            if (PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 1 || PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 1) {
                Debug.Log("NBPTMainSystem.infoGet.info[i].id : " + NBPTMainSystem.infoGet.info[i].id); //継続
            } else {
                Debug.Log("break");
                Debug.Log("NBPTMainSystem.infoGet.info[i].id : " + NBPTMainSystem.infoGet.info[i].id);
                infoSurprisedmark.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// インフォ表示
    /// </summary>
    public void ShowInfo() {
        StartCoroutine(ShowInfoCoroutine());
    }

    private IEnumerator ShowInfoCoroutine() {
        // Blocks input until the list is laid out, so no tap lands on a half-built canvas.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        upDateSurprisedmark.SetActive(false);
        bugSurprisedmark.SetActive(false);
        // Turns on a category badge when any item of that category lacks its read key. The enable
        // flag is not checked here, unlike in SetInfomation.
        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++) {
            if (NBPTMainSystem.infoGet.info[i].category == "update") {
                if (PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 0) {
                    upDateSurprisedmark.SetActive(true);
                }
            }
            if (NBPTMainSystem.infoGet.info[i].category == "bug") {
                if (PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 0) {
                    bugSurprisedmark.SetActive(true);
                }
            }
        }

        // カテゴリー情報一覧を表示
        if (prevCategory == null || prevCategory == string.Empty) {
            SetInfomation("update");
        } else {
            SetInfomation(prevCategory);
        }

        // Clamped scrolling and alpha 0 hide the first frame, while the new children have no
        // layout yet. After one frame the fitter is rerun, the view scrolls to the top (1 is the
        // top), and the canvas becomes visible with Elastic scrolling restored.
        newsScrollRect.movementType = ScrollRect.MovementType.Clamped;
        newsCanvas.SetActive(true);

        CanvasGroup canvasGroup = newsCanvas.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        yield return null;

        newsContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        newsScrollRect.verticalNormalizedPosition = 1;
        canvasGroup.alpha = 1;
        newsScrollRect.movementType = ScrollRect.MovementType.Elastic;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
    /// <summary>
    /// インフォメーションメニュー
    /// </summary>
    public void ChangeCategoryUpdate() {
        prevCategory = "update";
        SetInfomation("update");
    }
    public void ChangeCategoryBug() {
        prevCategory = "bug";
        SetInfomation("bug");
    }


    /// <summary>
    /// インフォメーション設定
    /// </summary>
    private void SetInfomation(string category) {
        // インフォ画面の中のアイテムを削除
        var gameObjList = GetAllChildren.GetAll(newsContent);
        // Destroy takes effect at the end of the frame, so the old rows are still children during
        // this call.
        foreach (GameObject gameObj in gameObjList) {
            Destroy(gameObj);
        }

        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++) {
            // Per-iteration copy for the click closure. The for-loop variable i is one shared
            // variable, so every listener that captured it would see its final value.
            int i_tmp = i;

            // Only enabled items of the requested category become rows.
            if (NBPTMainSystem.infoGet.info[i_tmp].enable == 1 && NBPTMainSystem.infoGet.info[i_tmp].category == category) {
                GameObject item = null;
                // An item with a banner URL gets the M prefab, which has a "banner" child. The
                // sprite is found by the URL's file name without extension, so
                // ".../img/news01.png" looks up "news01".
                if (NBPTMainSystem.infoGet.info[i_tmp].banner_image_url != null && NBPTMainSystem.infoGet.info[i_tmp].banner_image_url != string.Empty) {
                    item = Instantiate(banner_news_M_prefab, new Vector3(0, 0, 0), transform.rotation);
                } else {
                    item = Instantiate(banner_news_S_prefab, new Vector3(0, 0, 0), transform.rotation);
                }
                item.transform.SetParent(newsContent.transform, false);

                item.transform.Find("TitleText").GetComponent<Text>().text = NBPTMainSystem.infoGet.info[i_tmp].infoTitle;
                item.transform.Find("MainText").GetComponent<Text>().text = NBPTMainSystem.infoGet.info[i_tmp].infoOpenDate;
                if (item.transform.Find("banner") != null) {
                    item.transform.Find("banner").GetComponent<Image>().sprite = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(NBPTMainSystem.infoGet.info[i_tmp].banner_image_url));
                }
                // The row mark is on while that category's read key for the item is still 0.
                if (category == "bug") {
                    if (PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i_tmp].id, 0) == 0) {
                        item.transform.Find("icon_ surprisedmark").gameObject.SetActive(true);
                    } else {
                        item.transform.Find("icon_ surprisedmark").gameObject.SetActive(false);
                    }
                }
                if (category == "update") {
                    if (PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i_tmp].id, 0) == 0) {
                        item.transform.Find("icon_ surprisedmark").gameObject.SetActive(true);
                    } else {
                        item.transform.Find("icon_ surprisedmark").gameObject.SetActive(false);
                    }
                }
                Button button = item.GetComponent<Button>();
                // Rows are destroyed and recreated on every category change, so listeners never
                // pile up on one button.
                button.onClick.AddListener(delegate {
                    // インフォ表示
                    StartCoroutine(ShowInfoViewCoroutine(NBPTMainSystem.infoGet.info[i_tmp]));
                });
            }
        }
        // Category switches don't wait a frame, so the layout pass and the scroll to the top
        // happen right away.
        newsContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        newsScrollRect.verticalNormalizedPosition = 1;
    }
    private IEnumerator ShowInfoViewCoroutine(NBPTMainSystem.Info info) {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // インフォの内容表示
        SetPOPUPInfoText(info);
        isNewsCanvasOn = true;
        // The dismiss toggle is hidden for items opened from the list.
        dontDisplay.gameObject.SetActive(false);
        newsViewScrollRect.movementType = ScrollRect.MovementType.Clamped;
        newsViewCanvas.SetActive(true);

        CanvasGroup canvasGroup = newsViewCanvas.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        yield return null;

        newsViewScrollRect.transform.Find("Content").GetComponent<ContentSizeFitter>().SetLayoutVertical();
        newsViewScrollRect.verticalNormalizedPosition = 1;
        // The list canvas is turned off only after the detail view is laid out, so no frame shows
        // neither canvas.
        newsCanvas.SetActive(false);
        canvasGroup.alpha = 1;
        newsViewScrollRect.movementType = ScrollRect.MovementType.Elastic;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }



    /// <summary>
    /// 強制閲覧Info表示
    /// </summary>
    private IEnumerator ShowForceInfo() {
        // Walks the items in array order and shows at most one popup at a time.
        isforceViewing = true;
        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++) {
            // Input is disabled at the start of each iteration. It comes back at the end of the
            // iteration only when an item is shown; otherwise it returns after the loop.
            NBPTMainSystem.eventSystemObj.SetActive(false);

            if (NBPTMainSystem.infoGet.info[i].enable == 1 && NBPTMainSystem.infoGet.info[i].forceView == 1) {
                // 既読かチェック
                nowInfoID = NBPTMainSystem.infoGet.info[i].id;
                int check = 0;
                // Only the dismiss key suppresses a forced item. The per-category read keys that
                // SetPOPUPInfoText writes do not.
                check = PlayerPrefs.GetInt("nbpt_info_id_" + nowInfoID, 0);
                if (check == 1) {
                    // 既読だったので、このループの最初の処理に戻る。
                    continue;
                }

                // POPUP設定
                SetPOPUPInfoText(NBPTMainSystem.infoGet.info[i]);
                // The toggle is reset for every forced item, so one choice never carries over to
                // the next.
                dontDisplay.isOn = false;
                dontDisplayText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.dontDisplay);
                dontDisplay.gameObject.SetActive(true);
                newsViewScrollRect.movementType = ScrollRect.MovementType.Clamped;
                newsViewCanvas.SetActive(true);

                yield return null;

                newsViewScrollRect.transform.Find("Content").GetComponent<ContentSizeFitter>().SetLayoutVertical(); ;
                newsViewScrollRect.verticalNormalizedPosition = 1;
                newsViewScrollRect.movementType = ScrollRect.MovementType.Elastic;
                // Set only after the layout, and the wait loop below depends on it.
                isShow = true;

                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
            // Spins a frame at a time until ForceNewsViewCloseCoroutine sets isShow to false. For
            // skipped items it is already false, so the loop passes straight through.
            while (isShow) {
                // 既読したら、ここを抜ける。
                yield return null;
            }
        }
        yield return null;
        isforceViewing = false;
        // Hides the detail view once the last forced item has been handled.
        newsViewCanvas.SetActive(false);
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// 強制インフォ閉じる
    /// </summary>
    public void ForceNewsViewClose() {
        StartCoroutine(ForceNewsViewCloseCoroutine());
    }
    public IEnumerator ForceNewsViewCloseCoroutine() {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Setting isShow to false releases ShowForceInfo's wait loop.
        isShow = false;
        if (dontDisplay.isOn) {
            PlayerPrefs.SetInt("nbpt_info_id_" + nowInfoID, 1);
            PlayerPrefs.Save();
        }

        // The nested coroutine runs inside this one, so the list is rebuilt before the badge check
        // below.
        if (isNewsCanvasOn) {
            yield return ShowInfoCoroutine();
        }
        // Recomputes the overall badge, because SetPOPUPInfoText may have just marked an item
        // read.
        CheckSurprisedmark();
        NBPTMainSystem.eventSystemObj.SetActive(true);

        // During the forced pass the canvas stays active, and ShowForceInfo either fills it with
        // the next item or hides it.
        if (!isforceViewing) {
            newsViewCanvas.SetActive(false);
        }
    }

    /// <summary>
    /// POPUPのテキスト設定
    /// </summary>
    public void SetPOPUPInfoText(NBPTMainSystem.Info info) {
        // Only toggles the image object by whether a URL exists; no sprite is assigned here.
        if (info.banner_image_url != null && info.banner_image_url != string.Empty) {
            popUpImageObj.SetActive(true);
        } else {
            popUpImageObj.SetActive(false);
        }
        // Marking read happens when the item is displayed, not when it is closed.
        if (info.category == "update") {
            PlayerPrefs.SetInt("nbpt_readed_update_info_id_" + info.id, 1);
            PlayerPrefs.Save();
        }
        if (info.category == "bug") {
            PlayerPrefs.SetInt("nbpt_readed_bug_info_id_" + info.id, 1);
            PlayerPrefs.Save();
        }
        popUpTitleText.text = info.infoTitle;
        popUpText.text = info.infoData;
        // Sets the text height to its preferred height, so the scroll content fitter measures the
        // full body.
        popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
    }
}
