/*
 * Runs a card draw across two scenes. DoGacha sends a Gacha_Draw request through WebTest.jrc with
 * the user's id, verification data, gacha_id and playnum. Accessing waits for the reply and looks
 * up each returned object_id in CardDataManager.mstCard to get a rarity tier and a display string.
 * It stores them in the static parallel lists result, resultcard and ResultCardIllust and then
 * switches to the Gacha_Show scene. Because those lists are static, the Gacha_Show instance's
 * Start can read them and run Animation, which reveals the cards one by one. Taps skip the
 * animation of low-tier cards, and ForceSkip cuts the whole sequence short.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using static GachaManager;
using UnityEngine.SceneManagement;
using LitJson;

public class GachaManager : MonoBehaviour
{
    public class Person
    {
        public string name;
        public int age;
        public double weight;
        public bool married;
        public System.DateTime birthday;
        public List<Person> friends;
    }
    
    public class SendData
    {
        public int gacha_id;
        public int times;
    }

    /// <summary>
    /// Request body for "Gacha_Draw", serialized with JsonUtility.ToJson; count carries playnum.
    /// </summary>
    [System.Serializable]
    public class SendGacha_Draw
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int gacha_id;
        public int count;
    }

    /// <summary>
    /// One entry of the draw reply; of its fields, only object_id is read here.
    /// </summary>
    [System.Serializable]
    public class GachaData
    {
        public int object_id;
        public int num;
        public string type;
    }

    /// <summary>
    /// Shape JsonUtility.FromJson expects for the reply: a top-level "result" array of GachaData.
    /// </summary>
    [System.Serializable]
    public class GachaResult
    {
        [SerializeField]
        public GachaData[] result;
    }

    // カード枚数
    int cardMax;
    // コンポーネント
    [SerializeField] GameObject CardObj;
    [SerializeField] Image CardImage;
    [SerializeField] CanvasGroup CardCanvasGroup;
    [SerializeField] GameObject ButtonObj;
    [SerializeField] Text text;
    [SerializeField] CommonUI show_CommonUI;
    [SerializeField] CommonUI hide_CommonUI;
    [SerializeField] Text ResultText;
    
    public Image CardImage2;
    [SerializeField] CanvasGroup CardCanvasGroup2;

    // SSRリスト
    List<string> SSRList = new List<string>();
    // SSR+リスト
    List<string> SSRPList = new List<string>();
    // SRリスト
    List<string> SRList = new List<string>();
    // SR+リスト
    List<string> SRPList = new List<string>();
    // Rリスト
    List<string> RList = new List<string>();
    // R+リスト
    List<string> RPList = new List<string>();

    // SSR確率
    float SSRrate = 3f;
    // SSR+確率
    float SSRPrate = 1.5f;
    // SR確率
    float SRrate = 10f;
    // SR+確率
    float SRPrate = 5f;
    // R確率
    float Rrate = 87f;
    // R+確率
    float RPrate = 15f;

    float SRrate2 = 97f;
    float SRPrate2 = 48.5f;

    /// <summary>
    /// Tier code per drawn card, set by Accessing or Update: 0 for rarity 1 or 2, 2 for rarity 3,
    /// and 4 for any other rarity; Animation uses it to pick the reveal effect.
    /// </summary>
    public static List<int> result = new List<int>();
    /// <summary>
    /// Display string per card at the same index as result, wrapped in a Unity rich-text color tag
    /// for tiers 2 and 4.
    /// </summary>
    public static List<string> resultcard = new List<string>();
    /// <summary>
    /// Plain card id text per card at the same index, used by Animation as the key into the
    /// illustration JSON.
    /// </summary>
    public static List<string> ResultCardIllust = new List<string>();
    public static string resultTextStr;

    //ガチャID
    public static int gacha_id;
    /// <summary>
    /// Static, so the count chosen in one scene is still there when DoGacha sends it.
    /// </summary>
    public static int playnum = 1;
    /// <summary>
    /// Set by any tap or click in Update and not reset in this class, so once set it applies to
    /// every later low-tier card in Animation.
    /// </summary>
    bool skip;
    bool forceskip;

    /// <summary>
    /// Blocks a second DoGacha while a request is outstanding; Update in Gacha_Show parses a reply
    /// only while this is true.
    /// </summary>
    bool isProcessing = false;

    [SerializeField]
    Script_SpriteStudio_Root sss_root;

    private void Awake()
    {
        // Runs before this instance starts any request.
        WebTest.jrc.deleteRecieveData();

        if (sss_root != null)
        {
            // The reveal animation stays hidden until Animation shows it for a card.
            sss_root.FlagHideForce = true;
        }
    }

    private void Start()
    {
        // Only the Gacha_Show scene plays the reveal; the results arrive through the static fields
        // filled in the draw scene.
        if (SceneManager.GetActiveScene().name == "Gacha_Show")
        {
            ResultText.text = resultTextStr;
            StartCoroutine(Animation());
        }
    }

    // 更新
    void Update()
    {
        // Outside Gacha_Show the draw flow is handled by DoGacha and Accessing, so Update does
        // nothing there.
        if (SceneManager.GetActiveScene().name != "Gacha_Show")
        {
            return;
        }

        //スキップ判定
        if (Input.touchCount >= 1 || Input.GetMouseButtonDown(0))
        {
            skip = true;
        }

        if (isProcessing == false)
        {
            return;
        }

        // Same reply handling as in Accessing, but it fills only result and resultcard, not
        // ResultCardIllust.
        if (WebTest.jrc.isConnecting() == false)
        {
            if (WebTest.jrc.getRecievedJson() != null)
            {
                string json = WebTest.jrc.getRecievedJson();
                Debug.Log("text : " + json);
                GachaManager.GachaResult ret = JsonUtility.FromJson<GachaManager.GachaResult>(json);
                ResultText.text = string.Empty;
                StringBuilder sb = new StringBuilder();
                if (ret == null)
                {
                    //接続数を超えている
                    SceneManager.LoadScene("Error");
                    return;
                }
                else
                {
                    foreach (GachaData gachaData in ret.result)
                    {
                        Debug.Log("card : " + gachaData.object_id);
                        int rarity = 1;
                        string name = string.Empty;
                        // Linear scan of the master card table; if several entries share the id
                        // the last one wins, and if none match, rarity stays 1 and name stays
                        // empty.
                        for (int i = 0; i < CardDataManager.mstCard.mst_card.Length; i++)
                        {
                            if (CardDataManager.mstCard.mst_card[i].card_id == gachaData.object_id)
                            {
                                rarity = CardDataManager.mstCard.mst_card[i].rarity;
                                name = CardDataManager.mstCard.mst_card[i].name;
                                name = CardDataManager.mstCard.mst_card[i].card_id.ToString();
                            }
                        }
                        if (rarity == 1 || rarity == 2)
                        {
                            result.Add(0);
                            resultcard.Add(name);
                            sb.Append(name + " ");
                        }
                        else if(rarity == 3)
                        {
                            result.Add(2);
                            resultcard.Add("<color=yellow>" + name + "</color>");
                            sb.Append("<color=yellow>" + name + "</color> ");
                        }
                        else
                        {
                            result.Add(4);
                            resultcard.Add("<color=red>" + name + "</color>");
                            sb.Append("<color=red>" + name + "</color> ");
                        }
                    }
                }
                foreach(string word in sb.ToString().Split(' '))
                {
                    ResultText.text = word;
                }
                // Cleared before the animation starts so Update does not parse the same reply
                // again.
                isProcessing = false;
                StartCoroutine(Animation());
            }
        }
    }


    public void SetPlayNum(int num)
    {
        playnum = num;
    }

    public void ReturnScene()
    {
        // Goes back to the draw scene; the static lists keep this draw's cards until the next
        // Accessing clears them.
        SceneManager.LoadScene("Gacha");
    }

    /// <summary>
    /// カードを表示するアニメーション
    /// </summary>
    IEnumerator Animation()
    {
       
        // Illustration table from Resources/Json, parsed with LitJson; it is indexed below by the
        // root key "CardillustrationDataBase", then by card id text, then by "popThumnail", whose
        // value is a Resources path to the card's sprite.
        TextAsset txtData = Resources.Load("Json/CardillustrationDataBase") as TextAsset;
        string textJson = txtData.text;

        JsonData json = JsonMapper.ToObject(textJson);

        // One pass per drawn card, in draw order; result, resultcard and ResultCardIllust must
        // hold the same number of entries.
        for (int i = 0; i < resultcard.Count; i++)
        {
            // Hides the previous card's illustration until this card's fade-in.
            CardCanvasGroup2.alpha = 0;

            sss_root.FlagHideForce = true;
            // Stays true only when this card's text still needs to be added after the reveal; the
            // skip paths add the text themselves and set it false.
            bool textadd = true;

            int random = 0;

            Debug.Log(ResultCardIllust[i]);
            Sprite sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][ResultCardIllust[i]]["popThumnail"].ToString());

            Debug.Log("ResultCardIllust = " + ResultCardIllust[i]);

            // If ForceSkip was called before this card started, the card is only listed as text
            // and nothing is animated. Inside the else branch forceskip can still turn true
            // mid-card, which the checks below handle.
            if (forceskip)
            {
                ResultText.text += resultcard[i] + "\n";
                Debug.Log(resultcard[i]);
                textadd = false;
            }
            else
            {
                // Rolls the reveal effect: tier 4 picks 0 to 3, tier 2 picks 0 to 2, and tier 0
                // keeps 0.
                if (result[i] > 3)
                {
                    random = UnityEngine.Random.Range(0, 4);
                }
                else if (result[i] > 1)
                {
                    random = UnityEngine.Random.Range(0, 3);
                }
                else if (skip)
                {
                    ResultText.text += resultcard[i] + "\n";
                    Debug.Log(resultcard[i]);
                    textadd = false;
                    // Skips the whole reveal for this card and goes on to the next one.
                    continue;
                }

                // The three color steps give the card color. Tier 0 stays grey. For tiers 2 and 4,
                // a roll of 0, 2 or 3 shows gold at once, while a roll of 1 starts grey and turns
                // gold after the spin. For example, a tier 4 card starts grey with chance 1 in 4
                // and a tier 2 card with chance 1 in 3.
                if (random >= 2)
                {
                    CardImage.color = new Color(1f, 0.75f, 0f, 1f);
                }
                else
                {
                    CardImage.color = new Color(0.55f, 0.55f, 0.55f, 1f);
                }

                if (random == 0)
                {
                    if (result[i] > 1)
                        CardImage.color = new Color(1f, 0.75f, 0f, 1f);
                }

                CardObj.transform.AddLocalEulerAnglesY(0);
                // Makes the card visible before it spins.
                CardCanvasGroup.alpha = 1;
                bool spinSkipped = false;
                // Each of the three loops turns the card 360 degrees (9×40, 18×20, 36×10), so it
                // spins three times while slowing down. A tap breaks the current loop, and since
                // spinSkipped stays true, each later loop turns one step and breaks too.
                for (int j = 0; j < 9; j++)
                {
                    CardObj.transform.AddLocalEulerAnglesY(40);
                    if (Input.touchCount >= 1 || Input.GetMouseButtonDown(0))
                    {
                        spinSkipped = true;
                    }
                    if (spinSkipped == false && forceskip == false)
                        yield return null;
                    else break;
                }

                for (int j = 0; j < 18; j++)
                {
                    CardObj.transform.AddLocalEulerAnglesY(20);
                    if (Input.touchCount >= 1 || Input.GetMouseButtonDown(0))
                    {
                        spinSkipped = true;
                    }
                    if (spinSkipped == false && forceskip == false)
                        yield return null;
                    else break;
                }

                for (int j = 0; j < 36; j++)
                {
                    CardObj.transform.AddLocalEulerAnglesY(10);
                    if (Input.touchCount >= 1 || Input.GetMouseButtonDown(0))
                    {
                        spinSkipped = true;
                    }
                    if (spinSkipped == false && forceskip == false)
                        yield return null;
                    else break;
                }
                // Squares the card up, because a break leaves it part way round; for example,
                // ForceSkip during the first loop leaves 40 + 20 + 10 = 70 degrees.
                CardObj.transform.SetLocalEulerAnglesY(0);
                // Holds the squared card for four frames before the color change or reveal.
                yield return null;
                yield return null;
                yield return null;
                yield return null;

                // ForceSkip during the spin turns a roll-1 card gold at once instead of fading it.
                if (forceskip)
                {
                    if (random == 1) CardImage.color = new Color(1f, 0.75f, 0f, 1f);
                }
                else if (random == 1)
                {
                    // After a one-second pause, fades from grey to gold over 60 frames. At j = 30
                    // the color is (0.775, 0.65, 0.275). The fade stops at j = 59, so the exact
                    // gold is set afterwards, and an early break from ForceSkip also ends on gold.
                    yield return new WaitForSeconds(1.0f);
                    for (int j = 0; j < 60; j++)
                    {
                        CardImage.color = new Color(0.55f + 0.45f * ((float)j / 60), 0.55f + 0.2f * ((float)j / 60), 0.55f - 0.55f * ((float)j / 60), 1f);
                        if (forceskip)
                            break;
                        else
                            yield return null;
                    }
                    CardImage.color = new Color(1f, 0.75f, 0f, 1f);
                    yield return null;
                }

                // Sets the illustration now, while its group is still at alpha 0, so it appears
                // only through the fade below.
                CardImage2.sprite = sprite;
                CardImage2.SetNativeSize();

                // Fades in over 20 frames from 0 to 0.95; the next step sets the alpha to exactly
                // 1.
                for (int j = 0; j < 20; j++)
                {
                    CardCanvasGroup2.alpha = 0.05f * j;
                    yield return null;
                }

                CardCanvasGroup2.alpha = 1;
                yield return null;

                // Shows the animation on sss_root and plays it for this card.
                sss_root.FlagHideForce = false;
                sss_root.AnimationPlay(-1, -1, -1, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);

                // Shows the card in text until the end of this card and appends it to the running
                // results list.
                if (textadd)
                {
                    text.text = resultcard[i];
                    ResultText.text += resultcard[i] + "\n";
                    Debug.Log(resultcard[i]);
                }

                yield return null;
                yield return null;
                yield return null;
                yield return null;
                // Normally holds the card for two seconds, fades it out over 20 frames, then waits
                // one second; with ForceSkip the card is hidden at once.
                if (forceskip == false)
                {
                    yield return new WaitForSeconds(2f);
                    for (int j = 0; j < 20; j++)
                    {
                        CardCanvasGroup.alpha = 1 - 0.05f * j;
                        yield return null;
                    }
                    CardCanvasGroup.alpha = 0;
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    CardCanvasGroup.alpha = 0;
                }
                text.text = string.Empty;
                yield return null;
            }
        }
        // After the last card, hides and stops the animation and shows the full result text and
        // the return button.
        sss_root.FlagHideForce = true;
        sss_root.AnimationStop();
        ResultText.gameObject.SetActive(true);
        ButtonObj.SetActive(true);
    }

    public void ForceSkip()
    {
        // Takes effect at the next check inside Animation; cards not yet started go down the
        // text-only path.
        forceskip = true;
    }

    /// <summary>
    /// カードの確率抽選をする関数
    /// </summary>
    /// <param name="drawCount">引く回数</param>
    private void GetCardDecision(int drawCount = 10)
    {
        float rarity = 0;
        if (drawCount == 10)
        {
            for (int i = 0; i < 10; i++)
            {
                rarity = UnityEngine.Random.Range(0f, 100f);
                if (i == 9)
                {
                    if (SRrate2 > rarity)
                    {
                        if (SRPrate2 > rarity)
                        {
                            int getCard = UnityEngine.Random.Range(0, SRPList.Count);
                            result.Add(3);
                            resultcard.Add(SRPList[getCard]);
                        }
                        else
                        {
                            int getCard = UnityEngine.Random.Range(0, SRList.Count);
                            result.Add(2);
                            resultcard.Add(SRList[getCard]);
                        }
                    }
                    else if (Rrate + SRrate + SSRPrate > rarity)
                    {
                        int getCard = UnityEngine.Random.Range(0, SSRPList.Count);
                        result.Add(5);
                        resultcard.Add(SSRPList[getCard]);
                    }
                    else
                    {
                        int getCard = UnityEngine.Random.Range(0, SSRList.Count);
                        result.Add(4);
                        resultcard.Add(SSRList[getCard]);
                    }
                }
                else
                {
                    //R,R+
                    if (Rrate > rarity)
                    {
                        //R+
                        if (RPrate > rarity)
                        {
                            int getCard = UnityEngine.Random.Range(0, RPList.Count);
                            result.Add(1);
                            resultcard.Add(RPList[getCard]);
                        }
                        //R
                        else
                        {
                            int getCard = UnityEngine.Random.Range(0, RList.Count);
                            result.Add(0);
                            resultcard.Add(RList[getCard]);
                        }
                    }
                    //SR,SR+
                    else if (SRrate + Rrate > rarity)
                    {
                        //SR+
                        if (Rrate + SRPrate > rarity)
                        {
                            int getCard = UnityEngine.Random.Range(0, SRPList.Count);
                            result.Add(3);
                            resultcard.Add(SRPList[getCard]);
                        }
                        //SR
                        else
                        {
                            int getCard = UnityEngine.Random.Range(0, SRList.Count);
                            result.Add(2);
                            resultcard.Add(SRList[getCard]);
                        }
                    }
                    else
                    {
                        //SSR+
                        if (Rrate + SRrate + SSRPrate > rarity)
                        {
                            int getCard = UnityEngine.Random.Range(0, SSRPList.Count);
                            result.Add(5);
                            resultcard.Add(SSRPList[getCard]);
                        }
                        //SSR
                        else
                        {
                            int getCard = UnityEngine.Random.Range(0, SSRList.Count);
                            result.Add(4);
                            resultcard.Add(SSRList[getCard]);
                        }
                    }
                }
            }
        }
    }

    public void SetGachaID(int _gacha_id)
    {
        // Static, so the choice lasts until the next call and is sent by DoGacha as the request's
        // gacha_id.
        gacha_id = _gacha_id;
    }

    // カード確率抽選時に表示する時用
    public void DoGacha()
    {
        Debug.Log("Do Gacha");
        // Ignores repeat calls until Accessing finishes or a failure clears the flag.
        if (isProcessing == false)
        {
            //通信処理開始
            isProcessing = true;

            SendGacha_Draw sendGachaDraw = new SendGacha_Draw();
            sendGachaDraw.version = TopController.client_version;
            sendGachaDraw.user_id = UserDataController.getUserData.user_id;
            sendGachaDraw.verification_data = UserDataController.getUserData.verification_data;
            sendGachaDraw.gacha_id = gacha_id;
            sendGachaDraw.count = playnum;

            string sendData = JsonUtility.ToJson(sendGachaDraw) ?? "";
            // The request goes out under the "Gacha_Draw" name; Accessing polls WebTest.jrc for
            // the reply.
            WebTest.jrc.StartConnection("Gacha_Draw", sendData);

            StartCoroutine(Accessing());
        }
    }
    public IEnumerator Accessing()
    {
        // Clears the previous draw before waiting so stale cards cannot mix with the new reply.
        ResultCardIllust.Clear();
        result.Clear();
        resultcard.Clear();


        // Turns off UI input while the request is out. It is turned back on only when no reply
        // arrives; the other paths change scenes instead.
        GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = false;

        // Polls once per frame until WebTest.jrc reports that it is no longer connecting.
        while (WebTest.jrc.isConnecting())
        {
            yield return null;
        }

        //エラーが起きていなかったら
        if (WebTest.jrc.isConnecting() == false)
        {
            if (WebTest.jrc.getRecievedJson() != null)
            {
                string json = WebTest.jrc.getRecievedJson();
                Debug.Log("text : " + json);
                GachaManager.GachaResult ret = JsonUtility.FromJson<GachaManager.GachaResult>(json);
                StringBuilder sb = new StringBuilder();
                if (ret == null)
                {
                    //接続数を超えている
                    SceneManager.LoadScene("Error");
                    yield break;
                }
                else
                {
                    foreach (GachaData gachaData in ret.result)
                    {
                        Debug.Log("card : " + gachaData.object_id);
                        int rarity = 1;
                        string name = string.Empty;
                        for (int i = 0; i < CardDataManager.mstCard.mst_card.Length; i++)
                        {
                            if (CardDataManager.mstCard.mst_card[i].card_id == gachaData.object_id)
                            {
                                rarity = CardDataManager.mstCard.mst_card[i].rarity;
                                name = CardDataManager.mstCard.mst_card[i].name;
                                // This overwrites the name just read, so the displayed text and
                                // the illustration key are both the card id as text.
                                name = CardDataManager.mstCard.mst_card[i].card_id.ToString();
                            }
                        }
                        // The tier mapping matches Update's: rarity 1 or 2 is plain text, rarity 3
                        // is yellow, and any other rarity is red. All three also store the id in
                        // ResultCardIllust.
                        if (rarity == 1 || rarity == 2)
                        {
                            result.Add(0);
                            resultcard.Add(name);
                            ResultCardIllust.Add(name);
                            sb.Append(name + " ");
                        }
                        else if (rarity == 3)
                        {
                            result.Add(2);
                            resultcard.Add("<color=yellow>" + name + "</color>");
                            ResultCardIllust.Add(name);
                            sb.Append("<color=yellow>" + name + "</color> ");
                        }
                        else
                        {
                            result.Add(4);
                            resultcard.Add("<color=red>" + name + "</color>");
                            ResultCardIllust.Add(name);
                            sb.Append("<color=red>" + name + "</color> ");
                        }
                    }
                }
                foreach (string word in sb.ToString().Split(' '))
                {
                    resultTextStr = word;
                }
                // Waits until UserDataController.isProcessing turns false before leaving the
                // scene.
                UserDataController.Instance.SendUserDataFunc();
                while (UserDataController.isProcessing)
                {
                    yield return null;
                }

                isProcessing = false;
                //ガチャ演出のシーンに移動
                hide_CommonUI.SetNextScene("Gacha_Show");
                show_CommonUI.ChangeUI(hide_CommonUI.gameObject);
            }
            else
            {
                // With no reply, the flag is cleared and input is turned back on so DoGacha can be
                // tried again.
                isProcessing = false;
                GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
            }
        }
    }
}
