/*
 * Drives a screen for creating and later viewing a data transfer code guarded by a password. Awake
 * fills the fixed labels and shows either the Create or the Confirm button, depending on whether a
 * password is already stored under nbpt_transfer_password. The create path checks the two typed
 * passwords and posts the password to transfer/password/save; only on success does it store the
 * password and open the result canvas with the code and password. The confirm path checks the
 * typed password against the stored one locally and opens the same result canvas; hiding that
 * canvas re-runs the button check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// データ引き継ぎ管理くん
/// </summary>
public class DataTransferManager : MonoBehaviour
{


    /// <summary>
    /// Labels filled by SetText; the array needs at least eight elements, indices 0 to 7.
    /// </summary>
    public Text[] transferTexts;

    public Button CreateCodeButton;
    public Button ConfirmCodeButton;

    public GameObject ConfirmCodeCanvas;
    public InputField ConfirmCodeInputField;

    public GameObject CreateCodeCanvas;
    public InputField CreateCodeInputField;
    public InputField CreateCodeInputFieldRetype;

    public GameObject CreatedCodeCanvas;
    public Text CreatedCodeText;
    public Text CreatedCodePassWord;

    void Awake()
    {
        SetText();

        ChecktransferCode();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 各テキストをセットする
    /// </summary>
    void SetText()
    {
        // Index 1 joins three texts with line breaks, while indices 3 and 4 join two texts with no
        // separator.
        transferTexts[0].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.letsCreateTheNecessaryCodeForDateTakeover);
        transferTexts[1].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.ifYouTakeoverBetweenDifferentOSs);
        transferTexts[1].text += ("\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenTrasrferOfTheAbovePattern));
        transferTexts[1].text += ("\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.afterDownloadingTheGameOnTheDestinationTerminal));
        transferTexts[2].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.enterThePassword);
        transferTexts[3].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.passwordSetAtCodeCreation);
        transferTexts[3].text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingHalfWidthEnglishNumbersAndLetters);
        transferTexts[4].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputPassword);
        transferTexts[4].text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.afterInputTheCodeIsCreatedAutomatically);
        transferTexts[5].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.retypePassword);
        transferTexts[6].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingHalfWidthEnglishNumbersAndLetters);
        transferTexts[7].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseSaveCarefullyWithScreenshotsAndMemosEtc);

    }

    /// <summary>
    /// 汎用パスワードを作成するページを表示
    /// </summary>
    public void ShowCreateCodeCanvas()
    {
        // Both fields are cleared each time the page opens, so a previous attempt never carries
        // over into the match check.
        CreateCodeInputField.text = string.Empty;
        CreateCodeInputFieldRetype.text = string.Empty;

        CreateCodeCanvas.SetActive(true);
    }

    /// <summary>
    /// コード作成を決定する
    /// </summary>
    public void DecideCreateCode()
    {
        StartCoroutine(DecideCreateCodeCoroutine());
    }

    IEnumerator DecideCreateCodeCoroutine()
    {
        IEnumerator coroutine = null;
        // Input is blocked for the whole flow so the request cannot be sent twice; each of the
        // four exit paths below turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // The match check runs before the length check, so mismatched fields report a mismatch
        // even when both are too short; the comparison is exact and case-sensitive.
        if (CreateCodeInputField.text != CreateCodeInputFieldRetype.text)
        {
            // Input is restored before the dialog so its button can be pressed.
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseEnterTheSamePasswordInTheTwoFields));
            yield break;
        }
        // Accepts 8 to 12 characters inclusive: for example, 7 or 13 is rejected, while 8 and 12
        // pass.
        if (CreateCodeInputField.text.Length < 8 || CreateCodeInputField.text.Length > 12)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingMoreThan8CharactersButLessThan12));
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("password", CreateCodeInputField.text);
        // Sends the part of the language setting after the first underscore, so a setting 'aa_bb'
        // sends 'bb'; the setting must contain an underscore for index 1 to exist.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        coroutine = MyWebRequest.Post("transfer/password/save", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(coroutine);

        // The last value the request coroutine yielded is read as a success flag; on false the
        // flow stops with the password unsaved and the create canvas still open.
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The password is kept only after the server accepted it; Save writes PlayerPrefs out at
        // once rather than waiting for the application to quit.
        PlayerPrefs.SetString("nbpt_transfer_password", CreateCodeInputField.text);
        PlayerPrefs.Save();

        // The code shown is whatever is stored under nbpt_transfer_code, or empty if nothing is;
        // the password is read back from the value just stored.
        CreatedCodeText.text = PlayerPrefs.GetString("nbpt_transfer_code", string.Empty);
        CreatedCodePassWord.text = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);

        CreateCodeCanvas.SetActive(false);
        CreatedCodeCanvas.SetActive(true);

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// パスワード確認ページを表示
    /// </summary>
    public void ShowConfirmCodeCanvas()
    {
        ConfirmCodeInputField.text = string.Empty;

        ConfirmCodeCanvas.SetActive(true);
    }

    /// <summary>
    /// データパスワード確認を決定
    /// </summary>
    public void DecideConfirmCode()
    {
        StartCoroutine(DecideConfirmCodeCoroutine());
    }

    IEnumerator DecideConfirmCodeCoroutine()
    {
        // The confirm path compares against the locally stored password and makes no request.
        string password = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);

        // Same 8 to 12 character rule as creation, so a too-short entry is rejected before it is
        // compared.
        if (ConfirmCodeInputField.text.Length < 8 || ConfirmCodeInputField.text.Length > 12)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingMoreThan8CharactersButLessThan12));
            yield break;
        }

        if (ConfirmCodeInputField.text == password)
        {
            CreatedCodeText.text = PlayerPrefs.GetString("nbpt_transfer_code", string.Empty);
            CreatedCodePassWord.text = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
            ConfirmCodeCanvas.SetActive(false);
            CreatedCodeCanvas.SetActive(true);
        }
        else
        {
            // The confirm canvas is hidden while the error dialog is up and shown again
            // afterwards, with the typed text left in place for another try.
            ConfirmCodeCanvas.SetActive(false);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsADifferentPasswordPleaseEnterTheCorrectPassword));
            ConfirmCodeCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// 作成されたコードを隠す
    /// </summary>
    public void HideCreatedCode()
    {
        // Re-checking here swaps the Create button for the Confirm button once a password has just
        // been stored.
        ChecktransferCode();
        CreatedCodeCanvas.SetActive(false);
    }

    /// <summary>
    /// データコードをクリップボードにコピーするコルーチン
    /// </summary>
    public void CodeCopyClipboard()
    {
        StartCoroutine(CodeCopyClipboardCoroutine());
    }

    IEnumerator CodeCopyClipboardCoroutine()
    {
        // Copies the displayed code text, not the PlayerPrefs value; the result canvas is hidden
        // behind the dialog and restored after it closes.
        UniClipboard.SetText(CreatedCodeText.text);
        CreatedCodeCanvas.SetActive(false);
        yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.copyCompletedOnClipboard));
        CreatedCodeCanvas.SetActive(true);
    }
    /// <summary>
    /// オブジェクトの表示・非表示関数
    /// </summary>
    /// <returns></returns>
    bool ChecktransferCode()
    {
        // A stored empty string counts as no password; the return value tells which button was
        // left visible, with true meaning Confirm.
        bool hasPassword = false;
        string password = string.Empty;
        password = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
        if (password != string.Empty)
        {
            ConfirmCodeButton.gameObject.SetActive(true);
            CreateCodeButton.gameObject.SetActive(false);
            hasPassword = true;
            return hasPassword;
        }
        ConfirmCodeButton.gameObject.SetActive(false);
        CreateCodeButton.gameObject.SetActive(true);
        return hasPassword;
    }
}
