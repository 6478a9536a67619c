using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen transition of a UI group: ChangeUI fades this group out and the given one in, and a group shown with a next
/// scene set then loads it. While a ChangeUI runs, changeUI_flag tells the card screens' additive select scenes to
/// close: they hold waitChangeUI up until they have unloaded, or raise forceCancelNextScene when the next scene is the
/// one they are already inside. Cross goes back to cancelUI[0] (disabled components take no input).
/// </summary>
public class CommonUI : MonoBehaviour
{
    public static bool changeUI_flag;
    public static bool waitChangeUI;
    public static bool forceCancelNextScene;
    public static string staticNextScene = string.Empty;

    public string nextscene = string.Empty;
    public GameObject[] cancelUI = new GameObject[0];

    /// <summary>
    /// Frames of a fade; the select scenes wait 11 frames for their own change before they unload.
    /// </summary>
    const int FADE_FRAMES = 10;

    void Update()
    {
        // Config asks before leaving with unsaved changes and then changes the UI itself.
        if (cancelUI.Length > 0 && !Config.changeParam && (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B)))
        {
            ChangeUI(cancelUI[0]);
        }
    }

    public void ChangeUI(GameObject nextUI)
    {
        CommonUI next = nextUI.GetComponent<CommonUI>();
        changeUI_flag = true;
        forceCancelNextScene = false;
        staticNextScene = next != null ? next.nextscene : string.Empty;
        StartCoroutine(Change(nextUI, true));
    }

    /// <summary>
    /// The same change without raising changeUI_flag or waiting for the select scenes (they use it to close themselves).
    /// </summary>
    public void ChangeUIForceNoWaiting(GameObject nextUI)
    {
        StartCoroutine(Change(nextUI, false));
    }

    public void SetNextScene(string scene)
    {
        nextscene = scene;
        staticNextScene = scene;
    }

    public void PlaySysSE(string filename)
    {
        AudioManager.Instance.PlaySysSEStart(filename);
    }

    /// <summary>
    /// Showing this group then goes to the "Movie" scene, which plays that movie file.
    /// </summary>
    public void PlayMovie(string filename)
    {
        Movie.moviefile = filename;
        SetNextScene("Movie");
    }

    public void SetMovieReturnScene(string scene)
    {
        Movie.nextscene = scene;
    }

    IEnumerator Change(GameObject nextUI, bool wait)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        for (int i = 1; i <= FADE_FRAMES; i++)
        {
            if (group != null)
            {
                group.alpha = 1f - (float)i / FADE_FRAMES;
            }
            yield return null;
        }
        nextUI.SetActive(true);
        CommonUI next = nextUI.GetComponent<CommonUI>();
        if (next != null)
        {
            next.StartCoroutine(next.Show(gameObject, wait));
        }
        else if (wait)
        {
            changeUI_flag = false;
        }
        // Last, since hiding this group ends this coroutine.
        gameObject.SetActive(false);
        if (group != null)
        {
            group.alpha = 1f;
        }
    }

    IEnumerator Show(GameObject previousUI, bool wait)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        for (int i = 1; i <= FADE_FRAMES; i++)
        {
            if (group != null)
            {
                group.alpha = (float)i / FADE_FRAMES;
            }
            yield return null;
        }
        if (wait)
        {
            while (waitChangeUI)
            {
                yield return null;
            }
            changeUI_flag = false;
            // A select scene of the requested scene cancels the change: the previous group comes back.
            if (forceCancelNextScene)
            {
                forceCancelNextScene = false;
                previousUI.SetActive(true);
                gameObject.SetActive(false);
                yield break;
            }
        }
        if (!string.IsNullOrEmpty(nextscene))
        {
            SceneManager.LoadScene(nextscene);
        }
    }
}
