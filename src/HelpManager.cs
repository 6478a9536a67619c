/*
 * Fills the help screen's item titles with localized strings from SystemTextManager, and shows a
 * popup with the title and body of one help item. On Awake each title Text is filled and the popup
 * is hidden. SetPOPUPHelpText fills the popup. Long bodies are split across two Text components,
 * and the terms of service and privacy policy items get a button that switches between the two.
 * ShowHelpCanvas opens the popup while input is off, hides it for one frame so its layout can be
 * rebuilt, and scrolls it to the top before showing it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class HelpManager : MonoBehaviour {

    /// <summary>
    /// Plays the OK sound effect when the terms/privacy switch button is clicked.
    /// </summary>
    public CommonPlayAudio commonPlayAudio;
    
    /// <summary>
    /// Each of these ten Text fields gets its item's title in Awake; a field left unassigned is
    /// skipped.
    /// </summary>
    public Text story;
    public Text storyGauge;
    public Text affection;
    public Text gem;
    public Text useOfMaterials;
    public Text dataTransfer;
    public Text compatibleTerminal;
    public Text inquire;
    public Text privacyPolicy;
    public Text termsOfService;
    public Text popUpTitleText;
    public Text popUpText;
    /// <summary>
    /// Holds the rest of a body too long for popUpText; it is active only when the body was split.
    /// </summary>
    public Text popUpText2;
    /// <summary>
    /// Container for the switch button; active only while the terms of service or privacy policy
    /// item is shown.
    /// </summary>
    public GameObject bt_pop_layer;
    public Button bt_pop;
    public Text bt_pop_text;
    public GameObject popUpObj;
    public ScrollRect helpCanvasScrollRect;
    public GameObject helpCanvasContent;

    static Dictionary<string, int> qq;
    static Dictionary<string, int> qr;

    /// <summary>
    /// Fills the titles before any Start runs and hides the popup so the screen opens with it
    /// closed.
    /// </summary>
    private void Awake()
    {
        SetHelpTitle("story", story);
        SetHelpTitle("storyGauge", storyGauge);
        SetHelpTitle("affection", affection);
        SetHelpTitle("gem", gem);
        SetHelpTitle("useOfMaterials", useOfMaterials);
        SetHelpTitle("dataTransfer", dataTransfer);
        SetHelpTitle("compatibleTerminal", compatibleTerminal);
        SetHelpTitle("inquire", inquire);
        SetHelpTitle("privacyPolicy", privacyPolicy);
        SetHelpTitle("termsOfService", termsOfService);
        popUpObj.SetActive(false);
    }

    // Use this for initialization
    void Start () {
    }

    void SetHelpTitle(string item, Text text)
    {
        // Lets a scene leave out any of the title Texts without an error.
        if (text != null)
        {
            text.text = GetHelpTitle(item);
        }
    }

    /// <summary>
    /// Takes an item key such as "termsOfService" and writes its tab-stripped title and body into
    /// the popup. It does not open the popup itself. An unknown key gives an empty title and body,
    /// because both lookups fall back to string.Empty.
    /// </summary>
    public void SetPOPUPHelpText(string item)
    {               
        //  タイトル用
        popUpTitleText.text = GetHelpTitle(item).Replace("\t", string.Empty);

        //  現在ポリシーテキストのトップに表示している改行サイズで2文章目に分割処理出来るかチェック
        string tmpDefaultText = GetHelpText(item).Replace("\t", string.Empty);
        string tmpDefaultText2 = string.Empty;
        Debug.Log(tmpDefaultText.Length);

        // Bodies of 14000 or more characters are cut at the last newline within the first 14000.
        // For example, with 20000 characters and the last newline before the limit at 13950,
        // popUpText gets characters 0 to 13949 and popUpText2 gets the other 6050.
        if (tmpDefaultText.Length >= 14000)         //  14000を現在は設定してる
        {
            //  現在ポリシーテキストのトップに表示している改行サイズで2文章目に分割処理
            int index = tmpDefaultText.Substring(0, 14000).LastIndexOf("\n");
            Debug.Log("index = " + index);
            // The second part starts with the newline itself, since Substring begins at index.
            tmpDefaultText2 = tmpDefaultText.Substring(index,tmpDefaultText.Length-index);               
            tmpDefaultText = tmpDefaultText.Substring(0, index);
            popUpText2.gameObject.SetActive(true);                 
        }
        else
        {
            //  2文章目は使用しない
            popUpText2.gameObject.SetActive(false);
        }
  
        popUpText.text = tmpDefaultText;
        // Sets each Text's height to its preferred height so the scroll content grows to the full
        // text; this is done for the second Text even when it is empty and hidden.
        popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);

        popUpText2.text = tmpDefaultText2;
        popUpText2.rectTransform.sizeDelta = new Vector2(popUpText2.rectTransform.sizeDelta.x, popUpText2.preferredHeight);

        if (item == "termsOfService")
        {
            // Clears the old listeners first. Each click calls this method again and rewires the
            // button, so without this the handlers would pile up with every switch.
            bt_pop.onClick.RemoveAllListeners();
            bt_pop.onClick.AddListener(() => SetPOPUPHelpText("privacyPolicy"));
            bt_pop.onClick.AddListener(() => commonPlayAudio.PlaySysSE_OK());

            // Labels the button with the link to the other document.
            bt_pop_text.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.clickHereForPrivacyPolicy);

            bt_pop_layer.SetActive(true);

            //  ポップアップの中の文章を生成し直し、更にスクロールを一番上へ
            helpCanvasContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            // 1 is the top of a ScrollRect, so the newly shown document starts at its beginning.
            helpCanvasScrollRect.verticalNormalizedPosition = 1;
        }
        else if (item == "privacyPolicy")
        {
            bt_pop.onClick.RemoveAllListeners();
            bt_pop.onClick.AddListener(() => SetPOPUPHelpText("termsOfService"));
            bt_pop.onClick.AddListener(() => commonPlayAudio.PlaySysSE_OK());

            bt_pop_text.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.clickHereForTermsOfService);

            bt_pop_layer.SetActive(true);

            //  ポップアップの中の文章を生成し直し、更にスクロールを一番上へ
            helpCanvasContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            helpCanvasScrollRect.verticalNormalizedPosition = 1;
        }
        else {
            // Other help items have no companion document, so the switch button is hidden.
            bt_pop_layer.SetActive(false);
        }
    }

    public void ShowHelpCanvas()
    {
        // Runs as a coroutine because the layout reset has to wait one frame after the popup is
        // activated.
        StartCoroutine(ShowHelpCanvasCoroutine());
    }

    IEnumerator ShowHelpCanvasCoroutine()
    {
        // Blocks all input until the popup has been laid out and scrolled to the top.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        
        // Clamped while the scroll position is forced, so elastic movement does not animate the
        // jump; Elastic is restored afterwards.
        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Clamped;
        popUpObj.SetActive(true);

        //  ポップアップの中の文章を生成し直し、更にスクロールを一番上へ
        CanvasGroup canvasGroup = popUpObj.GetComponent<CanvasGroup>();
        // Keeps the popup invisible for the frame in which its layout is still being built.
        canvasGroup.alpha = 0;
        // Waits one frame so the activated popup and its Text sizes exist before the content is
        // resized.
        yield return null;
        helpCanvasContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        helpCanvasScrollRect.verticalNormalizedPosition = 1;
        canvasGroup.alpha = 1;

        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Maps an item key to the localized title of that help entry; unknown keys give string.Empty.
    /// </summary>
    string GetHelpTitle(string item)
    {
        switch (item)
        {
            case "story":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.story);
            case "storyGauge":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.storyGauge);
            case "affection":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.affection);
            case "gem":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem);
            case "useOfMaterials":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.useOfMaterials);
            case "dataTransfer":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.dataTransfer);
            case "compatibleTerminal":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.compatibleTerminal);
            case "inquire":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.inquire);
            case "privacyPolicy":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.privacyPolicy);
            case "termsOfService":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.termsOfService);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same keys as GetHelpTitle, but returns the entry's body text through the text selector
    /// instead of the title selector.
    /// </summary>
    string GetHelpText(string item)
    {
        switch (item)
        {
            case "story":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.story);
            case "storyGauge":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.storyGauge);
            case "affection":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.affection);
            case "gem":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem);
            case "useOfMaterials":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.useOfMaterials);
            case "dataTransfer":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.dataTransfer);
            case "compatibleTerminal":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.compatibleTerminal);
            case "inquire":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.inquire);
            case "privacyPolicy":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.privacyPolicy);
            case "termsOfService":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.termsOfService);
            default:
                return string.Empty;
        }
    }

}
