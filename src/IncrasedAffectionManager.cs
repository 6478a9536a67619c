/*
 * Fills an affection-gain popup with a before value, a now value and a localized message whose
 * "[num]" is replaced by the gain. Which static NBPTMainSystem figures it reads depends on type,
 * so a caller must set type right after instantiating, before Start runs on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedAffectionManager : MonoBehaviour
{
	public enum Type{
		ChoiceIncreased,
		ReplenishIncreased
	}

	public Text beforeText;
	public Text nowText;
	public Text yourChoice;
	public Type type;

	void Awake()
	{
	}

	// Start is called before the first frame update
	void Start()
    {
		//初期化
		if(type == Type.ChoiceIncreased)
		{
			// The gain is the difference of the two static affection values; for example, before
			// 30 and now 45 put 15 into the message.
			yourChoice.text = SystemTextManager.TextReplace(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.yourChoiceIncreased), "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
			beforeText.text = NBPTMainSystem.beforeAffection.ToString();
			nowText.text = NBPTMainSystem.nowAffection.ToString();
		}
		else if(type == Type.ReplenishIncreased)
		{
			yourChoice.text = SystemTextManager.TextReplace(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theAffectionIncreased), "[num]", NBPTMainSystem.addStoryPoint.addStoryPoint.ToString());
			// The earlier value is derived by subtracting the added points from the current ones;
			// for example, current 250 with 100 added shows 150 before.
			beforeText.text = (NBPTMainSystem.addStoryPoint.currentStoryPoint - NBPTMainSystem.addStoryPoint.addStoryPoint).ToString();
			nowText.text = NBPTMainSystem.addStoryPoint.currentStoryPoint.ToString();
		}
	}

	// Update is called once per frame
	void Update()
    {
        
    }

    /// <summary>
    /// 関数を呼び出したオブジェクトを削除する
    /// </summary>
	public void DestroyObject(GameObject obj)
	{
        // When obj is the popup itself, its destruction is what lets the wait loop in
        // ReplenishManager.ReplenishAffectionCoroutine continue.
        Destroy(obj);
    }
}
