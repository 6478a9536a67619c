using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MypageController : MonoBehaviour {

	[SerializeField]
	Text textUserId;

	[SerializeField]
	Text textUserName;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshed every frame, so values set on WebTest after this scene loads still show.
		textUserId.text = "User ID : " + WebTest.userId;
		textUserName.text = "User Name : " + WebTest.userName;
	}

	public void OnClickGachaSceneButton()
	{
		SceneManager.LoadSceneAsync("Gacha");
	}
}
