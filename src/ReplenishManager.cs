/*
 * Lets the player spend diamonds (coin) to refill the story gauge or add affection points to the
 * selected character. On each enable it rebuilds the message and turns every amount button on or
 * off against the balance and the limits. A button click starts a coroutine that asks a yes/no
 * dialog, posts the request through MyWebRequest and, on success, refreshes the panel. The static
 * type picks the message variant and limitAffection caps the affection buttons; neither is
 * assigned in this file.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
/// <summary>
/// ダイヤを使ってストーリーゲージや好感度を補充する
/// </summary>
public class ReplenishManager : MonoBehaviour
{
	public enum Type
	{
		Normal,
		Affection,
		Trust
	}
	/// <summary>
	/// Static, so the value outlives any one panel; TextUpdate reads it on every enable to pick the
	/// message.
	/// </summary>
	public static ReplenishManager.Type type = ReplenishManager.Type.Normal;
	public StoryManager storyManager;
	public Text replenishText;
	public CanvasGroup replenishCanvasGroup;
	public GameObject parentObject;

	public Button[] replenishButtons;

	public Button[] replenishAffectionButtons;

	public GameObject IncreasedAffection;
	
	/// <summary>
	/// Ceiling for the selected character's currentStoryPoint, checked in
	/// InitReplenishAffrctionButton.
	/// </summary>
	public static int limitAffection;

	/// <summary>
	/// Rebuilding on every enable means a reopened panel shows the latest balance, gauge and
	/// points.
	/// </summary>
	private void OnEnable()
	{
		InitReplenishButton();
		InitReplenishAffrctionButton();
		TextUpdate();
	}

	private void TextUpdate()
	{
		switch (type)
		{
			case Type.Normal:
				replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGems);
				replenishText.text += "\n";
				replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
				// The placeholder is filled in on the joined two-line text, using the current coin
				// balance.
				replenishText.text = SystemTextManager.TextReplace(replenishText.text, "[num]", NBPTMainSystem.userStatus.coin.Value.ToString());
				break;
			case Type.Affection:
				replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheAffection);
				replenishText.text += "\n";
				replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
				replenishText.text = SystemTextManager.TextReplace(replenishText.text, "[num]", NBPTMainSystem.userStatus.coin.Value.ToString());
				break;
			case Type.Trust:
				replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheTrust);
				replenishText.text += "\n";
				replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
				replenishText.text = SystemTextManager.TextReplace(replenishText.text, "[num]", NBPTMainSystem.userStatus.coin.Value.ToString());
				break;
			default:
				break;
		}
	}

	private void InitReplenishButton()
	{
		// Button i costs i + 1 diamonds and adds i + 1 to the gauge. For example, with coin 3 and
		// gauge 8 of 10, buttons 0 and 1 stay on, button 2 fails the gauge test and button 3 fails
		// both tests.
		for(int i = 0;i < replenishButtons.Length;i++)
		{
			// When coin is null, this test leaves the button enabled.
			if(NBPTMainSystem.userStatus.coin != null && i + 1> NBPTMainSystem.userStatus.coin)
			{
				replenishButtons[i].interactable = false;
			}
			else
			{
				replenishButtons[i].interactable = true;
			}
			// This runs after the coin test, so it can turn a button off but never back on.
			if(i + 1 + NBPTMainSystem.storyGauge > NBPTMainSystem.storyGaugeMax)
			{
				replenishButtons[i].interactable = false;
			}
		}
	}

	private void InitReplenishAffrctionButton()
	{
		for(int i = 0;i < replenishAffectionButtons.Length;i++)
		{
			if(NBPTMainSystem.userStatus.coin != null && i + 1> NBPTMainSystem.userStatus.coin)
			{
				replenishAffectionButtons[i].interactable = false;
			}
			else
			{
				replenishAffectionButtons[i].interactable = true;
			}

			Debug.Log("limitAffection : " + limitAffection);
			// Button i stays on only while i*100 is below the points still left under the limit.
			// For example, with limit 500 and current 350 the gap is 150, so buttons 0 and 1 stay
			// on and button 2 (200) is disabled.
			if(i*100 >= limitAffection - NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].currentStoryPoint)
			{
				replenishAffectionButtons[i].interactable = false;
			}
		}
	}

	public void ReplenishStoryGauge(int num)
	{
		// Entry point for button clicks; the work runs as a coroutine so it can wait on the dialog
		// and the request.
		StartCoroutine(ReplenishStoryGaugeCoroutine(num));
	}

	public IEnumerator ReplenishStoryGaugeCoroutine(int num)
	{
		System.Collections.IEnumerator coroutine = null;

		// These early exits show no dialog and leave the panel as it is.
		if(NBPTMainSystem.userStatus.coin < num)
		{
			yield break;
		}

		if(NBPTMainSystem.storyGauge >= NBPTMainSystem.storyGaugeMax)
		{
			yield break;
		}

		// The panel is hidden while the confirm dialog is up and shown again after it, whatever
		// the answer.
		replenishCanvasGroup.alpha = 0f;

		yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.TextReplace(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youHaveUsedGemsToReplenish), "[num]", num.ToString()));

		replenishCanvasGroup.alpha = 1f;
		
		if (FileManager.myDialog.GetReturnYESNO())
		{
			WWWForm form = new WWWForm();
			form.AddField("usePoint", num);
			form.AddField("storyGauge", NBPTMainSystem.StoryGaugeGet());
			// The language sent is the second underscore-separated segment of
			// Config.GetLanguage().
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("user/storypoint/addStoryGauge", MyWebRequest.ErrorDialogType.YESNO, form);
			
			replenishCanvasGroup.alpha = 0f;
			yield return StartCoroutine(coroutine);
			replenishCanvasGroup.alpha = 1f;

			// The request coroutine's last yielded value is read as its success flag; on failure,
			// input is re-enabled and the panel keeps its old texts.
			if ((bool)coroutine.Current == false)
			{
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			NBPTMainSystem.eventSystemObj.SetActive(true);

			// After success, the texts and buttons are rebuilt so the new balance and gauge apply
			// without reopening the panel.
			TextUpdate();
			InitReplenishButton();
			replenishCanvasGroup.alpha = 1f;
		}
		else
		{
			yield break;
		}

		if (storyManager != null)
		{
			storyManager.StatusUpdate(false);
		}

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	public void ReplenishAffection(int num)
	{
		StartCoroutine(ReplenishAffectionCoroutine(num));
	}

	public IEnumerator ReplenishAffectionCoroutine(int num)
	{
		System.Collections.IEnumerator coroutine = null;

		// Only the balance is checked here; the affection limit is enforced through the disabled
		// buttons.
		if(NBPTMainSystem.userStatus.coin < num)
		{
			yield break;
		}

		replenishCanvasGroup.alpha = 0f;

		yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourAffectionWithGems));

		replenishCanvasGroup.alpha = 1f;
		
		if (FileManager.myDialog.GetReturnYESNO())
		{
			WWWForm form = new WWWForm();
			form.AddField("usePoint", num);
			// The points go to the storyID held in the selected character's scenarioStatus entry.
			form.AddField("storyID", NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].storyID);
			Debug.Log("storyID : " + NBPTMainSystem.userStatus.scenarioStatus[NBPTMainSystem.selectCharaNumber].storyID);
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("user/storypoint/addStoryPoint", MyWebRequest.ErrorDialogType.YESNO, form);
			
			replenishCanvasGroup.alpha = 0f;
			yield return StartCoroutine(coroutine);
			replenishCanvasGroup.alpha = 1f;

			if ((bool)coroutine.Current == false)
			{
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}

			yield return null;

			NBPTMainSystem.eventSystemObj.SetActive(true);
			replenishCanvasGroup.alpha = 0f;
			// The result popup is given type ReplenishIncreased before its Start runs, so it shows
			// the addStoryPoint figures. The panel stays hidden while the popup is up.
			var popObj = GameObject.Instantiate(IncreasedAffection, new Vector3(0f, 0f, 0f), IncreasedAffection.transform.rotation);

			popObj.GetComponent<IncrasedAffectionManager>().type = IncrasedAffectionManager.Type.ReplenishIncreased;
			
			// This polls once per frame until the popup is destroyed, since Unity's null
			// comparison turns true after Destroy. The buttons and StatusUpdate therefore wait for
			// the player to dismiss it.
			while (popObj != null)
			{
				yield return null;
			}
			InitReplenishAffrctionButton();
		}
		else
		{
			yield break;
		}
		if (storyManager != null)
		{
			storyManager.StatusUpdate(true);
		}
		replenishCanvasGroup.alpha = 1f;
		// Unlike the gauge refill, a successful affection refill closes the whole panel through
		// parentObject.
		parentObject.SetActive(false);
		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

}
