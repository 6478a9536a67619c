/*
 * Builds a support email. The subject and the caution and app-name lines follow the language code:
 * en, fr and de, with Japanese for any other code. Fixed lines then add the user id, device, OS,
 * version and system language. Both strings are URL-escaped and opened as a mailto link.
 */
using UnityEngine;

/// <summary>
/// メーラー起動
/// </summary>
public class MailerRequest : MonoBehaviour {

    private const string MAIL_ADRESS = "support@app-support.example";
    private const string NEW_LINE_STRING = "\n";

    /// <summary>
    /// Instance wrapper, since UI button events in the inspector call methods on a component
    /// instance.
    /// </summary>
    public void OpenMailerFunc () {
        OpenMailer();
    }

    /// <summary>
    /// メーラー起動
    /// </summary>
    public static void OpenMailer () {
        // 件名
        string subject = string.Empty;
        // Codes carry a leading underscore, such as "_en".
        switch (Config.GetLanguage()) {
            case "_en":
                subject = SystemTextManager.systemTextJson.etc.mailerRequestTitle.en.text;
                break;
            case "_fr":
                subject = SystemTextManager.systemTextJson.etc.mailerRequestTitle.fr.text;
                break;
            case "_de":
                subject = SystemTextManager.systemTextJson.etc.mailerRequestTitle.de.text;
                break;
            default:
                subject = SystemTextManager.systemTextJson.etc.mailerRequestTitle.ja.text;
                break;
        }

        // 本文
        string model = string.Empty;
        model = SystemInfo.deviceModel;
        string body = string.Empty;
        switch (Config.GetLanguage()) {
            case "_en":
                // Starts with two blank lines, so the user's own text goes above the device block.
                body += NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.en.text + NEW_LINE_STRING;
                body += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.en.text + NEW_LINE_STRING;
                break;
            case "_fr":
                body += NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.fr.text + NEW_LINE_STRING;
                body += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.fr.text + NEW_LINE_STRING;
                break;
            case "_de":
                body += NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.de.text + NEW_LINE_STRING;
                body += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.de.text + NEW_LINE_STRING;
                break;
            default:
                body += NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.ja.text + NEW_LINE_STRING;
                body += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.ja.text + NEW_LINE_STRING;
                break;
        }
        // -1 means no stored id, and the UserID field is then left blank.
        int userID = PlayerPrefs.GetInt("nbpt_user_id", -1);
        if (userID == -1) {
            body += "UserID   : " + NEW_LINE_STRING;
        } else {
            body += "UserID   : " + userID + NEW_LINE_STRING;
        }
        body += "Device   : " + model + NEW_LINE_STRING;
        body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
        body += "Ver      : 1.0.0" + NEW_LINE_STRING;
        body += "Language : " + Application.systemLanguage + NEW_LINE_STRING;
        // EscapeDataString turns newlines into %0A and spaces into %20, so the body survives
        // inside the query string.
        body = System.Uri.EscapeDataString(body);
        subject = System.Uri.EscapeDataString(subject);

        // メーラー起動
        Application.OpenURL("mailto:" + MAIL_ADRESS + "?subject=" + subject + "&body=" + body);
    }

}
