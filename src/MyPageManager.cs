using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// マイページ制御クラス
/// </summary>
public class MyPageManager : MonoBehaviour {
    // Use this for initialization
    void Start () {
        if (NBPTMainSystem.isEndPOPShow) {
            // The flag is cleared before the dialog so the ending message appears only once.
            NBPTMainSystem.isEndPOPShow = false;
            StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theStoryGreetedTheEnding)));
        }
    }

    // Update is called once per frame
    void Update () {

    }
}
