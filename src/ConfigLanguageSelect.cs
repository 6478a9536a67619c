/*
 * Runs the language choice screen. The button labels name each language in the current UI
 * language, and picking one asks for confirmation in the chosen language itself. On yes it saves
 * the choice through Config, registers the device with the server if no user token is stored,
 * marks first startup as done and loads the DownloadAssets scene. The shared event system object
 * is switched off during registration, which blocks input, and switched back on when loading
 * finishes or registration fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfigLanguageSelect : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;
    public Text buttonText_de;
    public Text buttonText_fr;
    public Text buttonText_en;
    public GameObject initialActivationHeaderObj;

    private void Awake()
    {

        // The header is shown only until the first startup flag has been stored as 1.
        if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0)
        {
            initialActivationHeaderObj.SetActive(true);
        }
        else
        {
            initialActivationHeaderObj.SetActive(false);
        }
        buttonText_de.text = GetLangageText(0);
        buttonText_fr.text = GetLangageText(1);
        buttonText_en.text = GetLangageText(2);
    }
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Public entry point that starts the confirmation flow. The 0, 1, 2 mapping matches
    /// Config.GetLanguage.
    /// </summary>
    public void SetLanguageType(int type)
    {
        StartCoroutine(SetLanguageTypeCoroutine(type));
    }
    IEnumerator SetLanguageTypeCoroutine(int type)
    {
        IEnumerator coroutine = null;
        string lang = string.Empty;
        switch (type)
        {
            case 0:
                lang = "_de";
                break;
            case 1:
                lang = "_fr";
                break;
            case 2:
                lang = "_en";
                break;
            default:
                lang = string.Empty;
                break;
        }
        string languageText = string.Empty;
        // Names the chosen language in that language itself for the [language] placeholder; for
        // example, type 1 with "_fr" gives "Français".
        languageText = GetLangageText(type, lang);

        // システムテキストの取得
        string dialogText = SystemTextManager.GetSystemTextLanguageSelect(SystemTextManager.systemTextJson.etc.startLanguageSelect, lang);

        dialogText = SystemTextManager.TextReplace(dialogText, "[language]", new string[] { languageText });

        // Read before the dialog, so it reflects whether this was the first startup when the flow
        // began.
        int firstStartUp = PlayerPrefs.GetInt("nbpt_first_startup", 0);

        yield return FileManager.myDialog.ShowDialogYESNO(dialogText);
        if (FileManager.myDialog.GetReturnYESNO() == true)
        {
            // The language is stored before registration, so it stays saved even if registration
            // fails and the flow stops.
            Config.SetLanguageType(type);
            // Registration runs only when no user token is stored yet.
            if (PlayerPrefs.GetString("nbpt_user_token", string.Empty) == string.Empty)
            {
                NBPTMainSystem.eventSystemObj.SetActive(false);

                WWWForm form = new WWWForm();
                // A GUID in format "N" is 32 hex digits with no hyphens. The first 16 form the
                // device ID, which is sent to the server and also kept in NBPTMainSystem.
                string deviceID = System.Guid.NewGuid().ToString("N").Substring(0, 16);
                NBPTMainSystem.deviceID = deviceID;

                string platform = "android";
                {
                    string language;
                    switch (type)
                    {
                        case 0:
                            language = "de";
                            break;
                        case 1:
                            language = "fr";
                            break;
                        case 2:
                            language = "en";
                            break;
                        default:
                            language = string.Empty;
                            break;

                    }
                    form.AddField("deviceID", deviceID);
                    form.AddField("platform", platform);
                    form.AddField("lang", language);
                    coroutine = MyWebRequest.Post("user/register", MyWebRequest.ErrorDialogType.OK_RETRY, form, true, null);
                    yield return StartCoroutine(coroutine);
                }

                // The last value the request coroutine yielded is read as a bool. False re-enables
                // input and ends the flow without changing scene.
                if ((bool)coroutine.Current == false)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
            }
            if (firstStartUp == 0)
            {
                firstStartUp = 1;
                PlayerPrefs.SetInt("nbpt_first_startup", 1);
                PlayerPrefs.Save();
            }
            // Runs after registration either succeeds or is skipped, and before the scene load.
            SpriteAtlasManager.SpriteAtlasCache_InitialData();
            yield return changeSceneAsync.LoadSceneAsyncCoroutine("DownloadAssets");
            // Input is turned back on only after the load coroutine finishes.
            NBPTMainSystem.eventSystemObj.SetActive(true);
        }
    }

    //言語取得    
    string GetLangageText(int type)
    {
        // Labels a language type in the UI language currently saved in Config. A suffix outside
        // the three known ones falls back to Japanese names, and a type outside 0 to 2 returns an
        // empty string.
        string returnText = string.Empty;

        switch (type)
        {
            //　ドイツ(Deutsch)
            case 0:

                switch (Config.GetLanguage())
                {
                    case "_en":
                        returnText = "German";
                        break;
                    case "_fr":
                        returnText = "Allemand";
                        break;
                    case "_de":
                        returnText = "Deutsch";
                        break;
                    default:
                        returnText = "ドイツ語";
                        break;
                }
                break;
            // フランス(French)
            case 1:
                switch (Config.GetLanguage())
                {
                    case "_en":
                        returnText = "French";
                        break;
                    case "_fr":
                        returnText = "Français";
                        break;
                    case "_de":
                        returnText = "Französisch";
                        break;
                    default:
                        returnText = "フランス語";
                        break;
                }
                break;
            // 英語(English)
            case 2:
                switch (Config.GetLanguage())
                {
                    case "_en":
                        returnText = "English";
                        break;
                    case "_fr":
                        returnText = "Anglais";
                        break;
                    case "_de":
                        returnText = "Englisch";
                        break;
                    default:
                        returnText = "英語";
                        break;
                }
                break;

        }
        return returnText;
    }
    string GetLangageText(int type, string lang)
    {
        // Uses the same table as the one-argument overload, but keyed on the suffix passed in
        // rather than on Config's current language, so the dialog can name a language before it is
        // saved.
        string returnText = string.Empty;

        switch (type)
        {
            //　ドイツ(Deutsch)
            case 0:

                switch (lang)
                {
                    case "_en":
                        returnText = "German";
                        break;
                    case "_fr":
                        returnText = "Allemand";
                        break;
                    case "_de":
                        returnText = "Deutsch";
                        break;
                    default:
                        returnText = "ドイツ語";
                        break;
                }
                break;
            // フランス(French)
            case 1:
                switch (lang)
                {
                    case "_en":
                        returnText = "French";
                        break;
                    case "_fr":
                        returnText = "Français";
                        break;
                    case "_de":
                        returnText = "Französisch";
                        break;
                    default:
                        returnText = "フランス語";
                        break;
                }
                break;
            // 英語(English)
            case 2:
                switch (lang)
                {
                    case "_en":
                        returnText = "English";
                        break;
                    case "_fr":
                        returnText = "Anglais";
                        break;
                    case "_de":
                        returnText = "Englisch";
                        break;
                    default:
                        returnText = "英語";
                        break;
                }
                break;

        }
        return returnText;
    }
}
