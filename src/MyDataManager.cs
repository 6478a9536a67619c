/*
 * Fills a profile screen at Awake from NBPTMainSystem data. It writes the user name and id, then
 * sets every character text to zero progress. For each scenario whose storyID matches the
 * "chara_1" mydata entry, it then writes the read percentage, scenario and affection into the
 * first text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マイデータ管理
/// </summary>
public class MyDataManager : MonoBehaviour {
    public Text userNameText;         // ユーザ名
    public Text idText;               // ユーザID
    public Text[] charaTexts;          // キャラごとの状況テキスト

    private void Awake () {
        userNameText.text = "" + NBPTMainSystem.userStatus.firstName + " " + NBPTMainSystem.userStatus.lastName;
        idText.text = NBPTMainSystem.userStatus.userID.Value.ToString();
        // Placeholder text, kept for characters with no matching data.
        for (int i = 0; i < charaTexts.Length; i++) {
            string str = string.Empty;
            str += "Progress:0%\n";
            str += "Scenario:\n";
            str += "Affection:0\n";
            charaTexts[i].text = str;
        }
        for (int i = 0; i < NBPTMainSystem.storyStatus.scenarioData.Length; i++) {
            NBPTMainSystem.StoryStatusScenarioData scenario = NBPTMainSystem.storyStatus.scenarioData[i];
            NBPTMainSystem.MyData mydata = null;
            // Ends on the last entry whose charaID is "chara_1".
            for (int j = 0; j < NBPTMainSystem.mydata.Length; j++) {
                Debug.Log("NBPTMainSystem.mydata[j].charaID : " + NBPTMainSystem.mydata[j].charaID);
                if (NBPTMainSystem.mydata[j].charaID == "chara_1") {
                    mydata = NBPTMainSystem.mydata[j];
                }
            }
            // Without such an entry, the placeholders stay.
            if (mydata == null) {
                continue;
            }
            if (scenario.storyID == mydata.storyID) {
                int readCount = 0;
                int sceneCount = 0;
                for (int j = 0; j < scenario.stages.Length; j++) {
                    for (int k = 0; k < scenario.stages[j].scenarios.Length; k++) {
                        if (scenario.stages[j].scenarios[k].read) {
                            readCount++;
                        }
                        sceneCount++;
                    }
                }
                // Counts read scenes across all stages and rounds the percentage up. For example,
                // 3 of 8 read gives 37.5, shown as 38%.
                float progress = (float)readCount / sceneCount * 100.0f;

                string str = string.Empty;
                str += "Progress : " + Mathf.CeilToInt(progress) + "%\n";
                str += "Scenario : " + mydata.scenario + "\n";
                str += "Affection : " + mydata.affection + "\n";
                // Only the first text is ever overwritten.
                charaTexts[0].text = str;
            }
        }
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }
}
