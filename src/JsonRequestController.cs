/*
 * Sends a JSON body as an HTTP POST to baseURL + "cake/" + a command name and keeps the latest
 * reply in a single field for callers to poll. StartConnection runs the DoConnection coroutine on
 * this component, which clears the previous reply, raises isConecting, waits for the response and
 * parses it into an Apiret. On a network error or any status other than 200, the reply stays null.
 * Callers wait for isConnecting to turn false and then read getRecievedJson, which returns the
 * envelope's data string or loads the "Error" scene when nothing was parsed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Text;

public class JsonRequestController : MonoBehaviour {

	/// <summary>
	/// Envelope every reply is parsed into; data carries the payload as a string, which
	/// getRecievedJson hands back for callers to parse a second time.
	/// </summary>
	[System.Serializable]
	public class Apiret
	{
		public int returnCode;
		public int  errorMessage;
		public int errorDetail;
		public string data;

		public Apiret(int returnCode, int errorMessage, int errorDetail, string data)
		{
			this.returnCode = returnCode;
			this.errorMessage = errorMessage;
			this.errorDetail = errorDetail;
			this.data = data;
		}
	}

	public static string baseURL = "http://203.0.113.10/";
	/// <summary>
	/// True from the start of DoConnection until it has stored or dropped the reply.
	/// </summary>
	private bool isConecting;
	private ICryptoTransform encryptor;
	private ICryptoTransform decryptor;

	/// <summary>
	/// Null before a reply arrives and after a failed request; getRecievedJson treats null after
	/// the request as an error.
	/// </summary>
	private Apiret recievedData;
    
	// Use this for initialization
    void Start () {
		// このオブジェクトをアプリ終了時に破棄しない（シーンを移動しても使う）
		DontDestroyOnLoad(this);

		//AESManagedオブジェクトの作成
		AesManaged aesManaged = new AesManaged();
		//各メンバの初期化
		//鍵長はサーバの仕様とあわせる
		aesManaged.KeySize = 128;
		//ブロックサイズ
		aesManaged.BlockSize = 128;
		//サーバの仕様とあわせる
		aesManaged.Mode = CipherMode.CBC;
		//IVの値はサーバ側の仕様と合わせる
		aesManaged.IV = Encoding.UTF8.GetBytes("0123456789ABCDEF");
		//共有鍵を渡す
		aesManaged.Key = Encoding.UTF8.GetBytes("0123456789ABCDEF");
		//サーバの仕様にあわせる。デフォルトがPKCS7
		aesManaged.Padding = PaddingMode.Zeros;

		//ICryptoTransformの暗号器を取得する
		this.encryptor = aesManaged.CreateEncryptor();



		//AESManagedオブジェクトの作成
		AesManaged aesManaged2 = new AesManaged();
		//各メンバの初期化
		//鍵長はサーバの仕様とあわせる
		aesManaged2.KeySize = 128;
		//ブロックサイズ
		aesManaged2.BlockSize = 128;
		//サーバの仕様とあわせる
		aesManaged2.Mode = CipherMode.CBC;
		//IVの値はサーバ側の仕様と合わせる
		aesManaged2.IV = Encoding.UTF8.GetBytes("0123456789ABCDEF");
		//共有鍵を渡す
		aesManaged2.Key = Encoding.UTF8.GetBytes("0123456789ABCDEF");
		//サーバの仕様にあわせる。デフォルトがPKCS7
		aesManaged2.Padding = PaddingMode.PKCS7;

		//ICryptoTransformの暗号器を取得する
		this.decryptor = aesManaged2.CreateDecryptor();
	}

    // Update is called once per frame
    void Update () {
    }

    IEnumerator DoConnection(string command, string jsonString)
	{
        // 受信データを削除
        deleteRecieveData();

		Debug.Log ("DoConnection:" + command);
		Debug.Log ("DoConnection:" + jsonString);

		// StartCoroutine runs the coroutine up to its first yield before returning, so the old
		// reply is cleared and this flag is set before StartConnection returns; a caller polling
		// right after never sees a stale reply.
		isConecting = true;
		string recievedJsonString = null;

		// For example, command "Login" posts to baseURL followed by "cake/Login".
		string url = baseURL + "cake/" + command;
		var request = new UnityWebRequest(url);
		request.method = UnityWebRequest.kHttpVerbPOST;
		request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsonString));
		DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
		request.downloadHandler = downloadHandler;
		request.SetRequestHeader("Content-Type", "application/json");

		// リクエスト送信
		yield return request.Send();

		// エラー
		if (request.isNetworkError) {
			recievedJsonString = null;

			// 通信エラー
		} else if (request.responseCode == 200) {
			// Only a 200 body is kept; every other outcome leaves recievedData null.
			recievedJsonString = downloadHandler.text;
		} else {
			
			recievedJsonString = null;
		}

		if (recievedJsonString != null) {
			Debug.Log ("recievedJsonString:" + recievedJsonString);
			recievedData = JsonUtility.FromJson<Apiret>(recievedJsonString);
		}

		isConecting = false;
		yield break;
	}

	public void StartConnection(string command, string jsonString){
		StartCoroutine (DoConnection (command, jsonString));
	}

	public bool isConnecting()
	{
		return isConecting;
	}

	// 通信中ならnull、それ以外ならデータを返す
	public string getRecievedJson(){
		// Null here means still waiting, so callers check isConnecting first to tell this apart
		// from a failed request.
		if (isConecting) {
			return null;
		}

		if (recievedData == null)
        {
			// A finished request with no parsed reply switches to the Error scene as a side effect
			// of this getter.
			UnityEngine.SceneManagement.SceneManager.LoadScene("Error");
			return null;
		}
		return recievedData.data;
	}

	// 受信データを削除
	public void deleteRecieveData()
	{
		// Called at the start of each DoConnection.
		recievedData = null;
	}
}
