using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;

/// <summary>
/// メニュー管理
/// </summary>
public class MenuScript : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// お問い合わせ
    /// </summary>
    public void Inquire () {
        MailerRequest.OpenMailer();
    }

    /// <summary>
    /// キャッシュクリア
    /// </summary>
    public void ClearCache () {
        StartCoroutine(ClearCacheCoroutine());
    }

    private IEnumerator ClearCacheCoroutine () {
        // Wait for the dialog to close before reading its answer.
        yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.deletingTheCachedData));
        if (FileManager.myDialog.GetReturnYESNO()) {
            // Recursive delete of the whole Cache folder, if there is one. The per-language
            // timestamps are cleared with it.
            if (Directory.Exists(Application.persistentDataPath + "/Cache")) {
                Directory.Delete(Application.persistentDataPath + "/Cache", true);
            }
            PlayerPrefs.DeleteKey("nbpt_timestamp_ja");
            PlayerPrefs.DeleteKey("nbpt_timestamp_en");
            PlayerPrefs.DeleteKey("nbpt_timestamp_de");
            PlayerPrefs.DeleteKey("nbpt_timestamp_fr");
            // Wait one frame before switching to the download scene.
            yield return null;
            SceneManager.LoadScene("DownloadAssets");
        }
    }
}
