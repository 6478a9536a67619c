/*
 * Shows today's login bonus and the bonuses for the following days, using the server's fixed bonus
 * list and then a repeating loop list. It also grants one extra reward after a rewarded ad. Awake
 * fills the popup and hides the extra-reward button once the reward has been stored as claimed.
 * The static addBonusItemStart flag is checked every frame. When it is set, AddBonusItem sends
 * three requests in a row, shows the granted item, and stores the claimed state in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginBonusManager : MonoBehaviour {

    /// <summary>
    /// Swapped in AddBonusItem: the ad prompt is hidden and the reward result is shown.
    /// </summary>
    public GameObject watchPOPObj;
    public GameObject watchedPOPObj;
    public ShowRewardedVideoScript showRewordedVideoScript;
    public Image todayLoginBonusImage;
    public Text loginBonusText;
    public Text loginBonusNumText;
    public Image[] sinceTomorrowLoginBonusImage;
    public Text[] sinceTomorrowLoginBonusNumText;
    public Image rewardItemImage;
    public Text rewardText;
    public Text rewardNumText;
    public Button getMore;
    /// <summary>
    /// Static so any code can ask for the reward grant; Update runs AddBonusItem once for each time
    /// it is set.
    /// </summary>
    public static bool addBonusItemStart;
    /// <summary>
    /// Raised just before the rewarded ad is requested.
    /// </summary>
    public static bool showRewordedVideoStart = false;

    private void Awake()
    {
        SetLoginBonusPOP();

        // A nonzero value means the ad reward was already claimed (AddBonusItem stores 1), so the
        // button stays hidden.
        if (PlayerPrefs.GetInt("nbpt_loginbonus_ad_reward", 0) != 0)
        {
            getMore.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update()
    {
        // Clears the flag right after starting the coroutine so a single request does not start it
        // again on the next frame.
        if (addBonusItemStart)
        {
            StartCoroutine(AddBonusItem());
            addBonusItemStart = false;
        }
    }

    /// <summary>
    /// Does nothing when no ad script is assigned; "LoginBonus" is the placement label passed to
    /// it.
    /// </summary>
    public void ShowAds()
    {
        if (showRewordedVideoScript != null)
        {
            showRewordedVideoStart = true;
            showRewordedVideoScript.ShowRewardedVideo("LoginBonus");
        }
    }

    /// <summary>
    /// currentDay is treated as 1-based; day N uses loginBonus[N-1] while N is within that list,
    /// and after that cycles through loginLoop.
    /// </summary>
    public void SetLoginBonusPOP()
    {
        int day = 0;
        string imageName = string.Empty;

        day = NBPTMainSystem.loginBonusGet.currentDay.Value;
        if (day <= NBPTMainSystem.loginBonusGet.loginBonus.Length)
        {
            imageName = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[day - 1].presentImagePath);

            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginBonus[day - 1].presentDescription;
            if (NBPTMainSystem.loginBonusGet.loginBonus[day - 1].itemCount != null)
            {
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[day - 1].itemCount.Value;
            }
            else
            {
                loginBonusNumText.text = string.Empty;
            }
        }
        else
        {
            // Days past the fixed list wrap around the loop list. With 7 fixed bonuses and a loop
            // of 3, day 8 gives 1 and uses loginLoop[0]; day 10 gives 0.
            int loopDay = (day - NBPTMainSystem.loginBonusGet.loginBonus.Length) % NBPTMainSystem.loginBonusGet.loginLoop.Length;
            // A remainder of 0 means the last loop entry, so day 10 in the example uses
            // loginLoop[2].
            if (loopDay == 0)
            {
                loopDay = NBPTMainSystem.loginBonusGet.loginLoop.Length;
            }
            imageName = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].presentImagePath);

            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].presentDescription;
            if (NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].itemCount != null)
            {
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].itemCount.Value;
            }
            else
            {
                loginBonusNumText.text = string.Empty;
            }
        }

        // Looks in the main atlas first and falls back to the initial-data atlas; if neither has
        // the sprite, the image is given null.
        Sprite sprite = null;
        if (SpriteAtlasManager.spriteAtlas != null)
        {
            sprite = SpriteAtlasManager.spriteAtlas.GetSprite(imageName);
        }
        if (sprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null)
        {
            sprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(imageName);
        }
        todayLoginBonusImage.sprite = sprite;

        // One slot per upcoming day; sinceTomorrowLoginBonusNumText must be at least as long as
        // the image array.
        for (int i = 0; i < sinceTomorrowLoginBonusImage.Length; i++)
        {
            // Slot 0 is tomorrow (day + 1), and it goes through the same fixed-then-loop choice as
            // today.
            int slotDay = day + i + 1;
            if (slotDay <= NBPTMainSystem.loginBonusGet.loginBonus.Length)
            {
                imageName = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[slotDay - 1].presentImagePath);

                if (NBPTMainSystem.loginBonusGet.loginBonus[slotDay - 1].itemCount != null)
                {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[slotDay - 1].itemCount.Value;
                }
                else
                {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }

            }
            else
            {
                int loopDay = (slotDay - NBPTMainSystem.loginBonusGet.loginBonus.Length) % NBPTMainSystem.loginBonusGet.loginLoop.Length;
                if (loopDay == 0)
                {
                    loopDay = NBPTMainSystem.loginBonusGet.loginLoop.Length;
                }
                imageName = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].presentImagePath);

                if (NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].itemCount != null)
                {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loopDay - 1].itemCount.Value;
                }
                else
                {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }

            }

            sprite = null;
            if (SpriteAtlasManager.spriteAtlas != null)
            {
                sprite = SpriteAtlasManager.spriteAtlas.GetSprite(imageName);
            }
            if (sprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null)
            {
                sprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(imageName);
            }
            sinceTomorrowLoginBonusImage[i].sprite = sprite;
        }
    }

    /// <summary>
    /// Grants the ad reward in three server steps, each retried through the OK/RETRY dialog. On any
    /// failure input is turned back on and nothing is stored, so the reward can be tried again.
    /// </summary>
    IEnumerator AddBonusItem()
    {
        IEnumerator task = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);
        
        WWWForm form = new WWWForm();
        form.AddField("presentID", "login_reward_item001");
        // Sends only the part of the language code after the first underscore.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        task = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(task);
        // The request coroutine's last yielded value is read as its success flag.
        if ((bool)task.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        form = new WWWForm();
        // Reads presentAdd after the add request has finished, and uses its presentID to use the
        // present.
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        task = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(task);
        if ((bool)task.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        // Refreshes the user status after the present has been used.
        task = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
        yield return StartCoroutine(task);
        if ((bool)task.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        Sprite sprite = null;
        // Only the first granted item is shown.
        string image = Path.GetFileNameWithoutExtension(NBPTMainSystem.presentAdd.items[0].itemImagePath);
        Debug.Log(image);
        if (SpriteAtlasManager.spriteAtlas != null)
        {
            sprite = SpriteAtlasManager.spriteAtlas.GetSprite(image);
        }
        if (sprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null)
        {
            sprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(image);
        }
        rewardItemImage.sprite = sprite;
        rewardText.text = NBPTMainSystem.presentAdd.presentDescription;
        // A null amount shows no count instead of "×".
        if (NBPTMainSystem.presentAdd.items[0].amount == null)
        {
            rewardNumText.text = string.Empty;
        }
        else
        {
            rewardNumText.text = "×" + NBPTMainSystem.presentAdd.items[0].amount.Value;
        }

        watchPOPObj.SetActive(false);
        watchedPOPObj.SetActive(true);
        // Stored only after all three requests succeed; Awake checks this key to hide the
        // extra-reward button.
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 1);
        PlayerPrefs.Save();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

}
