using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The card game's title start: loads the player's data (Home), then goes on to the card game's my-page.
/// </summary>
public class TitlePushStart2 : MonoBehaviour
{
    public void PushStart()
    {
        StartCoroutine(GoMypage());
    }

    IEnumerator GoMypage()
    {
        UserDataController.Instance.SendUserDataFunc();
        while (UserDataController.isProcessing)
        {
            yield return null;
        }
        SceneManager.LoadScene("Mypage");
    }
}
