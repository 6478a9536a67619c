/*
 * Switches scenes by loading the target additively, making it active and unloading the old one,
 * after first running the MyWebRequest.Post calls whose data the target needs. The static
 * isProcessing flag blocks overlapping loads across all instances; NBPTMainSystem.eventSystemObj
 * is disabled during the transition and re-enabled together with clearing the flag when a request
 * fails, when loading ends, or in OnDisable. The static returnSceneName list is a stack of scenes
 * to go back to: SetReturnScene pushes the current scene and LoadReturnSceneAsync pops and loads
 * it. Some targets are redirected, Top to Main and Story to StorySelectEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ChangeSceneAsync : MonoBehaviour
{
    /// <summary>
    /// Scene last passed to LoadSceneAsync on this instance, stored even when that call is then
    /// ignored; SetReturnScene compares against it.
    /// </summary>
    private string nextscene = string.Empty;

    /// <summary>
    /// Static, so one load in progress makes LoadSceneAsync and LoadReturnSceneAsync return early
    /// on every instance until it is cleared.
    /// </summary>
    public static bool isProcessing = false;
	
    /// <summary>
    /// Used as a stack with the last element as its top; being static, it persists across scene
    /// changes.
    /// </summary>
    public static List<string> returnSceneName = new List<string>();
	
	void Start()
    {
        
    }

    /// <summary>
    /// Deactivating the object stops its coroutines, so a load cut off midway would leave the flag
    /// set and input disabled; this clears both and unloads whichever scene is active at that
    /// moment, which is the old or the new one depending on whether SetActiveScene has already run.
    /// </summary>
    public void OnDisable()
    {
        // 非同期ロード中にオブジェクトが非アクティブになった時の対応
        if (isProcessing == true)
        {
            isProcessing = false;
            NBPTMainSystem.eventSystemObj.SetActive(true);
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
        }
    }

    //非同期シーン読み込み
    public void LoadSceneAsync(string scene)
    {
        nextscene = scene;
        if (isProcessing == true)
        {
            return;
        }
        // Asking for the scene already active loads nothing, and if the top of the return stack is
        // that scene it is popped. Example: stack [Top, MyPage] with MyPage active and a request
        // for MyPage leaves [Top].
        if (scene == SceneManager.GetActiveScene().name)
        {
            if (returnSceneName.Count > 0 && returnSceneName[returnSceneName.Count - 1] == scene)
            {
                returnSceneName.RemoveAt(returnSceneName.Count - 1);
            }
            return;
        }
        // Set before the coroutine starts, so a second call in the same frame is rejected by the
        // check above.
        isProcessing = true;

        
        StartCoroutine(LoadSceneAsyncCoroutine(scene));
    }

    /// <summary>
    /// Each MyWebRequest.Post coroutine is run to its end and its last yielded value is cast to
    /// bool as success; on false the load is abandoned, the flag cleared and input re-enabled
    /// without changing scene. A case may also replace scene to redirect the load.
    /// </summary>
    public IEnumerator LoadSceneAsyncCoroutine(string scene)
    {
        IEnumerator e;
        NBPTMainSystem.eventSystemObj.SetActive(false);
        // The Story case adds its scenarioID to this initial form before the lang field is added
        // after its branch.
        WWWForm form = new WWWForm();

        switch (scene)
        {
            case "Main":
                e = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                break;
            case "Top":
                // A missing nbpt_prologue preference reads as 0. In that case the status for
                // prologue_story_1 is looked up, and if it lists a next scenario the first one is
                // started and the load is redirected to Main.
                if (PlayerPrefs.GetInt("nbpt_prologue", 0) == 0)
                {
                    for (int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus.Length; i++)
                    {
                        if (NBPTMainSystem.userStatus.scenarioStatus[i].storyID == "prologue_story_1")
                        {
                            if (NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios.Length > 0)
                            {
                                NBPTMainSystem.eventSystemObj.SetActive(false);
                                form = new WWWForm();
                                form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios[0].scenarioID);
                                // Config.GetLanguage() must contain an underscore; the part
                                // between the first and second underscore is sent, so for a value
                                // shaped like aa_bb the field is bb.
                                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                                e = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                                yield return StartCoroutine(e);
                                if (!(bool)e.Current)
                                {
                                    isProcessing = false;
                                    NBPTMainSystem.eventSystemObj.SetActive(true);
                                    yield break;
                                }
                                NBPTMainSystem.scenarioStart.routeChoice = 1;
                                NBPTMainSystem.isPrologue = true;
                                scene = "Main";
                                // This break leaves only the for loop; the break after the loops
                                // then ends the Top case.
                                break;
                            }
                        }
                    }
                }
                break;
            case "MyPage":
                // MyPage needs four requests in this order, and any failure aborts the load before
                // the later ones run.
                e = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("info/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("banner/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                break;
            case "LoginBonus":
                e = MyWebRequest.Post("user/loginbonus/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                NBPTMainSystem.CheckLoginBonusTime();

                // The bonus is claimed only when NBPTMainSystem.isLoginBonus is true after
                // CheckLoginBonusTime; otherwise LoginBonus loads with only the fetched data.
                if (NBPTMainSystem.isLoginBonus == true)
                {
                    form = new WWWForm();
                    // The day sent is one past currentDay; for example, currentDay 2 sends day 3.
                    form.AddField("day", (NBPTMainSystem.loginBonusGet.currentDay.Value + 1));
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    Debug.Log("day : " + (NBPTMainSystem.loginBonusGet.currentDay.Value + 1));
                    Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                    e = MyWebRequest.Post("user/loginbonus/add", MyWebRequest.ErrorDialogType.YESNO, form);
                    yield return StartCoroutine(e);
                    if (!(bool)e.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }
                    form = new WWWForm();
                    // presentID is read from NBPTMainSystem.loginBonusAdd after the add request
                    // has run.
                    form.AddField("presentID", NBPTMainSystem.loginBonusAdd.presentID.Value.ToString());
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    e = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(e);
                    if (!(bool)e.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }
                    e = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(e);
                    if (!(bool)e.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }
                }
                break;
            case "ImageAlbum":
                e = MyWebRequest.Post("user/still/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                break;
            case "ScenarioAlbum":
                e = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                break;
            case "MyDate":
                e = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                e = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                // Builds one NBPTMainSystem.mydata entry per character, so mydata needs at least
                // as many slots as there are characters. A character with no matching story keeps
                // an entry with only charaID set.
                for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
                {
                    NBPTMainSystem.MyData data = new NBPTMainSystem.MyData();
                    data.charaID = NBPTMainSystem.characterGet.characters[i].characterID;
                    for (int j = 0; j < NBPTMainSystem.storyGet.stories.Length; j++)
                    {
                        if (NBPTMainSystem.storyGet.stories[j].characterID == NBPTMainSystem.characterGet.characters[i].characterID)
                        {
                            data.storyID = NBPTMainSystem.storyGet.stories[j].storyID;
                            // affection comes from the matching scenario status. When that status
                            // has a current scenario, it is started to read its title into
                            // data.scenario, so each such character costs one more request.
                            for (int k = 0; k < NBPTMainSystem.userStatus.scenarioStatus.Length; k++)
                            {
                                if (NBPTMainSystem.userStatus.scenarioStatus[k].storyID == data.storyID)
                                {
                                    data.affection = NBPTMainSystem.userStatus.scenarioStatus[k].currentStoryPoint;
                                    if (NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != null &&
                                        NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != string.Empty)
                                    {
                                        form = new WWWForm();
                                        form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID);
                                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                                        e = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
                                        yield return StartCoroutine(e);
                                        if (!(bool)e.Current)
                                        {
                                            isProcessing = false;
                                            NBPTMainSystem.eventSystemObj.SetActive(true);
                                            yield break;
                                        }
                                        data.scenario = NBPTMainSystem.scenarioStart.title;
                                    }
                                }
                            }
                            // Only the first story whose characterID matches is used.
                            break;
                        }
                    }
                    NBPTMainSystem.mydata[i] = data;
                }
                break;
            case "Story":
                // selectCharaNumber indexes scenarioStatus directly. With several next scenarios
                // the load is redirected to StorySelectEnd and no request is made. With exactly
                // one, that scenario is started. With none, the stories are fetched and the
                // matching story's firstScenarioID is started.
                if (NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios != null &&
                    NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length > 0)
                {
                    if (NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios.Length > 1)
                    {
                        scene = "StorySelectEnd";
                        break;
                    }
                    form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].nextScenarios[0].scenarioID);
                }
                else
                {
                    e = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
                    yield return StartCoroutine(e);
                    if (!(bool)e.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }
                    for (int i = 0; i < NBPTMainSystem.storyGet.stories.Length; i++)
                    {
                        if (NBPTMainSystem.storyGet.stories[i].storyID == NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].storyID)
                        {
                            form.AddField("scenarioID", NBPTMainSystem.storyGet.stories[i].firstScenarioID);
                        }
                    }
                }
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                e = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
                yield return StartCoroutine(e);
                if (!(bool)e.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                break;
            default:
                break;
        }

        // Additive loading keeps the old scene alive until the new one has been made active, so it
        // can be unloaded afterward.
        yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);

        // The outgoing scene is captured before SetActiveScene changes what GetActiveScene
        // returns.
        Scene unloadScene =  SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        yield return null;

        //wait for language selction
        while (ChangeImageLanguageType.isProcessing)
        {
            yield return null;
        }

        // Cleanup runs only after the wait above, so input stays disabled and the old scene stays
        // loaded while ChangeImageLanguageType.isProcessing is set.
        isProcessing = false;
        NBPTMainSystem.eventSystemObj.SetActive(true);
        SceneManager.UnloadSceneAsync(unloadScene);
    }

    /// <summary>
    /// Pops and loads the top of the return stack. The stack is left untouched when it is empty,
    /// when a load is in progress, or when the top is already the active scene.
    /// </summary>
    public void LoadReturnSceneAsync()
    {
        if (returnSceneName.Count == 0)
        {
            return;
        }

        if (isProcessing == true)
        {
            return;
        }
        if (returnSceneName[returnSceneName.Count - 1] == SceneManager.GetActiveScene().name)
        {
            return;
        }
        isProcessing = true;
        string returnScene = returnSceneName[returnSceneName.Count - 1];
        returnSceneName.RemoveAt(returnSceneName.Count - 1);

        StartCoroutine(LoadSceneAsyncCoroutine(returnScene));
    }

    /// <summary>
    /// Pushes the active scene unless it equals nextscene, which only LoadSceneAsync on this
    /// instance sets, so the check reflects the last request made through it. The same scene can be
    /// pushed twice in a row, since the top is not checked.
    /// </summary>
    public void SetReturnScene()
    {
        if (nextscene != SceneManager.GetActiveScene().name)
        {
            returnSceneName.Add(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Empties the shared stack for all instances.
    /// </summary>
    public void ResetReturnScene()
    {
        returnSceneName.Clear();
    }
}
