/*
 * Updates the header's page title area for each loaded scene and keeps its description text
 * scrolling. On a scene load, MyPage hides the whole title UI; any other scene shows it and
 * activates only the title object matching that scene, setting a description where one applies.
 * Update drives a looping auto-scroll of the description. SetPageDescription resizes the text,
 * refreshes the layout and restarts that loop from the top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HeaderPagenameManager : MonoBehaviour
{
    public GameObject pageNameUI;
    public Text pageDescription;
    public ScrollRect scrollRect;
    public ContentSizeFitter contentSizeFitter;

    string sceneName;

    /// <summary>
    /// Title objects, one per page; a scene load activates at most one of them, and Story's object
    /// also covers StorySelectRoute.
    /// </summary>
    public GameObject changename;                  //プロフィール変更して
    public GameObject characterintro;              //キャラクター紹介
    public GameObject chat;                        //Chat
    public GameObject datetransfer;                //Datetransfer
    public GameObject _event;                      //EVENT
    public GameObject free;                        //FREE
    public GameObject gacha;                       //GACHA
    public GameObject help;                        //Help
    public GameObject imagealbum;                  //ImageAlbum
    public GameObject menu;                        //Menu
    public GameObject mydate;                      //MyDate
    public GameObject recommended;                 //Recommended
    public GameObject scenarioalbum;               //ScenarioAlbum
    public GameObject selectchara;                 //SelectCharacter
    public GameObject shop;                        //Shop
    public GameObject story;                       //Story
    public GameObject storyselectend;              //StorySelectEnd
    public GameObject languageselect;              //LanguageSelect

    void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        sceneName = SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Scroll timer, lowered by 0.01 each frame; values between 0 and 1 are used directly as the
    /// vertical scroll position.
    /// </summary>
    float countf = 0f;

    // Update is called once per frame
    void Update()
    {
        // The step is per frame, not per second, so the loop's speed follows the frame rate.
        countf -= 0.01f;

        // From 2 down to 1 nothing moves, holding the top; from 1 to 0 the view scrolls from top
        // to bottom in about 100 frames; from 0 to -1 it holds at the bottom.
        if (countf >= 0 && countf <= 1)
        {
            scrollRect.verticalNormalizedPosition = countf;
        }

        // Past -1 the timer jumps to 2 and the view snaps to the top, so one loop is about 300
        // frames; starting from 0, about 100 frames pass before the first reset.
        if (countf < -1)
        {
            countf = 2f;
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        // The description and title objects are updated only when the title UI is shown, so
        // loading MyPage leaves them as they were.
        if(CheckPageNameUIShow(scene.name))
        {
            CheckPageNameShow(scene.name);
        }
    }

    bool CheckPageNameUIShow(string targetName)
    {
        // Only MyPage hides the title UI; every other scene name, including unknown ones, shows
        // it.
        switch (targetName)
        {
            case "MyPage":
                pageNameUI.SetActive(false);
                return false;
            default:
                pageNameUI.SetActive(true);
                return true;
        }
    }

    /// <summary>
    /// 各シーンのオブジェクトテキストを取得したり、表示、非表示をする。
    /// </summary>
    /// <param name="targetName"></param>
    void CheckPageNameShow(string targetName)
    {
        //プロフィール変えて
        if (targetName == "ChangeName")
        {
            // Scenes without a description pass an empty string so the previous scene's text is
            // cleared; a scene matching none of these names keeps the old text and turns every
            // title object off.
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseChooseTheNameYouWantToCallInTheStory));
            changename.SetActive(true);
        }
        else
        {
            changename.SetActive(false);
        }
        //キャラクター紹介
        if (targetName == "CharacterIntroduction")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAnExplanationOfCharactersThatAppear));
            characterintro.SetActive(true);
        }
        else
        {
            characterintro.SetActive(false);
        }
        //チャット
        if (targetName == "CHAT")
        {
            SetPageDescription(string.Empty);
            chat.SetActive(true);
        }
        else
        {
            chat.SetActive(false);
        }
        //データ引継ぎ
        if (targetName == "DateTransfer")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanTakeOverGameDataToANewTerminal));
            datetransfer.SetActive(true);
        }
        else
        {
            datetransfer.SetActive(false);
        }
        //イベント
        if (targetName == "EVENT")
        {
            SetPageDescription(string.Empty);
            _event.SetActive(true);
        }
        else
        {
            _event.SetActive(false);
        }
        //Freeルート
        if (targetName == "FREE")
        {
            SetPageDescription(string.Empty);
            free.SetActive(true);
        }
        else
        {
            free.SetActive(false);
        }
        //フラグを使用
        if (targetName == "GACHA")
        {
            SetPageDescription(string.Empty);
            gacha.SetActive(true);
        }
        else
        {
            gacha.SetActive(false);
        }
        //Help
        if (targetName == "Help")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.tapToReadTheDetailedDescriptionOfEachFunction));
            help.SetActive(true);
        }
        else
        {
            help.SetActive(false);
        }
        //画像アルバム
        if (targetName == "ImageAlbum")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime));
            imagealbum.SetActive(true);
        }
        else
        {
            imagealbum.SetActive(false);
        }
        //メニュー
        if (targetName == "Menu")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAMenuListTapToPage));
            menu.SetActive(true);
        }
        else
        {
            menu.SetActive(false);
        }
        //マイデート
        if (targetName == "MyDate")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsProgressOfTheCurrentGame));
            mydate.SetActive(true);
        }
        else
        {
            mydate.SetActive(false);
        }
        //Recommended
        if (targetName == "Recommended")
        {
            SetPageDescription(string.Empty);
            recommended.SetActive(true);
        }
        else
        {
            recommended.SetActive(false);
        }
        //シナリオアルバム
        if (targetName == "ScenarioAlbum")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike));
            scenarioalbum.SetActive(true);
        }
        else
        {
            scenarioalbum.SetActive(false);
        }
        //選択キャラクター
        if (targetName == "SelectCharacter")
        {
            SetPageDescription(string.Empty);
            selectchara.SetActive(true);
        }
        else
        {
            selectchara.SetActive(false);
        }
        //ショップ
        if (targetName == "Shop")
        {
            SetPageDescription(string.Empty);
            shop.SetActive(true);
        }
        else
        {
            shop.SetActive(false);
        }
        //ストーリー
        if (targetName == "Story" || targetName== "StorySelectRoute")
        {
            // Story and StorySelectRoute share one title object; StorySelectEnd has its own object
            // but the same description text.
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
            story.SetActive(true);
        }
        else
        {
            story.SetActive(false);
        }
        //ストーリー選択
        if (targetName == "StorySelectEnd")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
            storyselectend.SetActive(true);
        }
        else
        {
            storyselectend.SetActive(false);
        }
        //言語選択
        if (targetName == "LanguageSelect")
        {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained));
            languageselect.SetActive(true);
        }
        else
        {
            languageselect.SetActive(false);
        }
    }

    /// <summary>
    /// 各シーンで補足文章を入れる時にこの関数を使用してください
    /// </summary>
    /// <param name="text"></param>
    public void SetPageDescription(string text)
    {
        pageDescription.text = text;

        // The text's height is set to its preferred height for the new string, so the layout sees
        // the full text height before it is recomputed.
        pageDescription.rectTransform.sizeDelta = new Vector2(pageDescription.rectTransform.sizeDelta.x,pageDescription.preferredHeight);

        // The fitter recomputes the vertical layout immediately instead of waiting for the next
        // layout pass.
        contentSizeFitter.SetLayoutVertical();

        // Scrolling to the top and setting the timer to 2 restarts the auto-scroll loop with its
        // pause at the top.
        scrollRect.verticalNormalizedPosition = 1;
        countf = 2f;
    }
}
