/*
 * Lets the player edit a last and first name in two input fields and send them to a server. The
 * enter button becomes interactable only when both fields are filled and at least one differs from
 * the names stored in ADVManager. Decide then posts the names and, on success, shows a
 * confirmation and may return to the Main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NameInput_InputField : MonoBehaviour
{
    public InputField lastNameInputField;
    public InputField firstNameInputField;
    public Button enterButton;
    int count;

    void Awake()
    {
        // The button starts disabled until Update finds an edited, complete name.
        enterButton.interactable = false;
    }

    void Start()
    {
        if (lastNameInputField != null)
        {
            lastNameInputField.text = ADVManager.playerlastnames;
        }
        if (firstNameInputField != null)
        {

            firstNameInputField.text = ADVManager.playername;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The first frame is skipped, so checks start the frame after Start has filled the fields.
        if (count > 0)
        {
            //　名前が変わったとき
            if (lastNameInputField.text != string.Empty && firstNameInputField.text != string.Empty)
            {
                if (lastNameInputField.text != ADVManager.playerlastnames || firstNameInputField.text != ADVManager.playername)
                {
                    enterButton.interactable = true;
                }
                else
                {
                    enterButton.interactable = false;
                }
            }

            //　名前が未入力だったとき
            if (lastNameInputField.text == string.Empty || firstNameInputField.text == string.Empty)
            {
                enterButton.interactable = false;
            }
        }
        count++;
    }

    public void Decide()
    {
        StartCoroutine(DecideCoroutine());
    }

    IEnumerator DecideCoroutine()
    {
        IEnumerator coroutine = null;

        // Input is blocked through the shared event system object while the request runs; both
        // exit paths below turn it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        //　サーバー送信用フォームのインスタンス化
        WWWForm form = new WWWForm();

        // フォームに名前と言語のフィールドを作る
        form.AddField("firstName", firstNameInputField.text);
        form.AddField("lastName", lastNameInputField.text);
        // The language field is always sent as "ja".
        form.AddField("lang", "ja");

        Debug.Log("firstName　：　" + firstNameInputField.text);
        Debug.Log("lastName　：　" + lastNameInputField.text);

        // サーバー送信コルーチンを呼び出す
        coroutine = MyWebRequest.Post("user/name/save", MyWebRequest.ErrorDialogType.YESNO, form);
        // After the coroutine finishes, coroutine.Current holds the Post coroutine's last yielded
        // value, read here as a success flag.
        yield return StartCoroutine(coroutine);
        // 通信に失敗したらコルーチンを脱出
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
        // The dialog's OK must be pressed before the scene can change.
        yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.nameChangeCompleted));
        NBPTMainSystem.eventSystemObj.SetActive(true);
        // 戻る
        if (ADVManager.advReturn)
        {
            Stopover.nextScene = "Main";
            Stopover.nowloading = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
        }

        yield break;
    }
}
