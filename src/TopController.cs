/*
 * Drives the title-screen startup requests as a chain. Each public request method builds a
 * serializable body, sends its JSON through WebTest.jrc.StartConnection, records in accessCount
 * which step the reply belongs to and raises isProcessing. Update polls while isProcessing is set
 * and, once a reply string is available, parses it by accessCount and starts the next step. The
 * chain runs ConstantList, Login, an "update" notice list and an "issue" notice list, then either
 * fetches one notice's detail or goes straight to titlepushstart2.PushStart. A request method
 * called while isProcessing is set does nothing. Login2 encrypts its own body and sends it through
 * UWRManager, handling the reply in a callback.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TopController : MonoBehaviour
{
    /// <summary>
    /// Sent as the version field by every request method here except Login2, and by
    /// UserDataController.
    /// </summary>
    public static string client_version = "bbbbbbbbbb";
    public static string login2URL = "http://localhost:8765/Login";

    [Serializable]
    public class SendConstantList
    {
        public string version;
    }

    /// <summary>
    /// Shape of the ConstantList reply; JsonUtility fills fields by matching names to JSON keys, so
    /// renaming a field drops its data.
    /// </summary>
    [Serializable]
    public class GetConstantList
    {
        public Mst_Event[] mst_event;
        public CardDataManager.MstCardData[] mst_card;
    }

    [Serializable]
    public class Mst_Event
    {
        public int event_id;
        public string type;
        public int status_end;
        public int val_i1;
        public int val_i2;
        public int val_i3;
        public int val_i4;
        public int val_i5;
        public string val_s1;
        public string val_s2;
        public string val_s3;
        public string val_d1;
        public string val_d2;
        public string start_time;
        public string end_time;
        public int del_flg;
        public string created;
        public string modified;
    }

    /// <summary>
    /// Body for Login and Login2.
    /// </summary>
    [Serializable]
    public class SendData
    {
        public string version;
        public int os_type;
        public string device_id;
    }

    /// <summary>
    /// Body for Home: version plus the credentials saved from the Login reply.
    /// </summary>
    [Serializable]
    public class SendUserData
    {
        public string version;
        public string user_id;
        public string verification_data;
    }

    [Serializable]
    public class SendNoticeList
    {
        public string version;
        public string user_id;
        public string verification_data;
        public string type;
    }

    [Serializable]
    public class GetNoticeList
    {
        public Tab tab;
        public Notice[] notice;
    }

    [Serializable]
    public class Tab
    {
        public string update;
        public string friend;
        public string issue;
    }

    [Serializable]
    public class Notice
    {
        public int notice_id;
        public string type;
        public string title;
        public string body;
        public string body_image;
        public DateTime created;
    }

    [Serializable]
    public class SendNoticeGet
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int notice_id;
    }

    /// <summary>
    /// Only the declared user_data fields are read from the Home reply; JsonUtility ignores the
    /// other keys.
    /// </summary>
    [Serializable]
    public class GetHome
    {
        public User_Data user_data;
    }

    [Serializable]
    public class User_Data
    {
        public int birth;
        public string created;
    }

    [Serializable]
    public class SendGacha_Draw
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int gacha_id;
        public int count;
    }

    [Serializable]
    public class TestData
    {
        public int user_id;//みたいなフィールドを用意しておく

        public TestData( int user_id)
        {
            //コンストラクタで初期化
            this.user_id = user_id;
        }
    }



    //デバッグ
    public string url;

    /// <summary>
    /// True from sending a request until Update has handled its reply; every request method checks
    /// it, so only one request from this component is pending at a time.
    /// </summary>
    bool isProcessing;
    /// <summary>
    /// Names the switch case in Update that reads the pending reply.
    /// </summary>
    int accessCount;

    /// <summary>
    /// Last parsed notice list, overwritten by both the update and the issue replies.
    /// </summary>
    GetNoticeList noticelist;

    /// <summary>
    /// Target of the PushStart call that ends the startup chain.
    /// </summary>
    [SerializeField]
    TitlePushStart2 titlepushstart2;

    // Use this for initialization
    void Start()
    {

    }
    
	// Update is called once per frame
	void Update () {
        if (isProcessing == false)
        {
            return;
        }
        else
        {
            // The && keeps getRecievedJson from being called while the request is in flight. Once
            // the request has finished with no parsed reply, getRecievedJson loads the "Error"
            // scene and returns null, which leads to the else branch below.
            if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
            {
                // Cleared before the switch because every request method returns at once while
                // isProcessing is true; without this, the next step started inside each case would
                // be refused.
                isProcessing = false;
                string text = WebTest.jrc.getRecievedJson();
                Debug.Log("text : " + text);
                // accessCount picks how the reply is read: 0 is constants, 1 is login, 2 is home,
                // 3 and 5 are notice lists, and 6 and 7 end the chain.
                switch(accessCount)
                {
                    case 0:
                        isProcessing = false;
                        GetConstantList getconstantlist = JsonUtility.FromJson<GetConstantList>(text);
                        // Replaces the card master array held on CardDataManager.mstCard with the
                        // one just received.
                        CardDataManager.mstCard.mst_card = getconstantlist.mst_card;
                        if (getconstantlist.mst_event.Length > 0)
                        {
                            Debug.Log(getconstantlist.mst_event[0].end_time);
                        }

                        // Login sees isProcessing already false and sets accessCount to 1, so its
                        // reply lands in case 1.
                        Login();
                        break;
                    case 1:
                        isProcessing = false;
                        // The parsed user_id and verification_data become the credentials that
                        // Home, NoticeList, NoticeGet and GachaDraw copy into their bodies.
                        UserDataController.getUserData = JsonUtility.FromJson<UserDataController.GetUserData>(text);
                        NoticeList("update", 3);
                        break;

                    case 2:
                        isProcessing = false;
                        GetHome gethome = JsonUtility.FromJson<GetHome>(text);
                        Debug.Log(gethome.user_data.created);
                        NoticeList("update", 3);
                        break;

                    case 3:
                        // The update list is stored, then the issue list is requested with
                        // accessCount 5.
                        noticelist = JsonUtility.FromJson<GetNoticeList>(text);
                        
                        NoticeList("issue", 5);
                        
                        break;

                    case 4:
                        NoticeList("issue", 5);
                        break;
                    case 5:
                        noticelist = JsonUtility.FromJson<GetNoticeList>(text);
                        // An empty issue list skips the detail request. Otherwise only the first
                        // notice is fetched: for example, ids [12, 7] fetch notice 12.
                        if (noticelist.notice.Length > 0)
                        {
                            NoticeGet(noticelist.notice[0].notice_id, 6);
                        }
                        else
                        {
                            titlepushstart2.PushStart();
                        }
                        break;
                    case 6:
                        titlepushstart2.PushStart();
                        break;
                    case 7:
                        titlepushstart2.PushStart();
                        break;
                 }
               
                
            }
            else if (WebTest.jrc.isConnecting() == false)
            {
                // The request finished without a usable reply, so polling stops and a new request
                // may be started.
                isProcessing = false;
            }
        }
	}

    /// <summary>
    /// accessCount is not set here, so the reply goes to case 0 only while accessCount is still 0,
    /// as on a new component.
    /// </summary>
    public void ConstantList()
    {
        if(isProcessing == true)
        {
            return;
        }
        Debug.Log("ConstantList");
        SendConstantList sendConstantList = new SendConstantList();
        sendConstantList.version = client_version;
        string sendConstantListjson = JsonUtility.ToJson(sendConstantList) ?? "";
        WebTest.jrc.StartConnection("ConstantList", sendConstantListjson);
        // Raised after StartConnection, so Update begins polling on the next frame with the
        // request already marked in flight.
        isProcessing = true;
    }

    public void Home()
    {
        if(isProcessing == true)
        {
            return;
        }
        Debug.Log("Home");
        // Home's reply is read by case 2, which logs the created field and then asks for the
        // update notice list.
        accessCount = 2;
        SendUserData sendHomeData = new SendUserData();
        sendHomeData.version = client_version;
        // Needs UserDataController.getUserData filled by a Login reply; before that the static
        // field is null and reading its members throws.
        sendHomeData.user_id = UserDataController.getUserData.user_id;
        sendHomeData.verification_data = UserDataController.getUserData.verification_data;
        string sendHomeDataJson = JsonUtility.ToJson(sendHomeData) ?? "";
        WebTest.jrc.StartConnection("Home", sendHomeDataJson);
        isProcessing = true;
    }

    /// <summary>
    /// type is the notice category sent in the body ("update" or "issue" in this class), and
    /// accesscount is the Update case that will read the reply.
    /// </summary>
    public void NoticeList(string type, int accesscount)
    {
        if (isProcessing == true)
        {
            return;
        }
        Debug.Log("NoticeList");
        accessCount = accesscount;
        SendNoticeList sendnoticelist = new SendNoticeList();
        sendnoticelist.version = client_version;
        sendnoticelist.user_id = UserDataController.getUserData.user_id;
        sendnoticelist.verification_data = UserDataController.getUserData.verification_data;
        sendnoticelist.type = type;
        string sendnoticelistJson = JsonUtility.ToJson(sendnoticelist) ?? "";
        WebTest.jrc.StartConnection("Notice_List", sendnoticelistJson);
        isProcessing = true;
    }

    /// <summary>
    /// Carries the same credentials as NoticeList plus the notice_id to fetch. Its reply is read by
    /// the case named in accesscount, which is 6 in the startup chain.
    /// </summary>
    public void NoticeGet(int notice_id, int accesscount)
    {
        if (isProcessing == true)
        {
            return;
        }
        Debug.Log("NoticeGet");
        accessCount = accesscount;
        SendNoticeGet sendnoticeget = new SendNoticeGet();
        sendnoticeget.version = client_version;
        sendnoticeget.user_id = UserDataController.getUserData.user_id;
        sendnoticeget.verification_data = UserDataController.getUserData.verification_data;
        sendnoticeget.notice_id = notice_id;
        string sendnoticegetJson = JsonUtility.ToJson(sendnoticeget) ?? "";
        WebTest.jrc.StartConnection("Notice_Get", sendnoticegetJson);
        isProcessing = true;
    }

    /// <summary>
    /// gacha_id and count go into the body as given. The caller picks accesscount, and Update does
    /// nothing beyond clearing isProcessing for a value its switch does not list.
    /// </summary>
    public void GachaDraw(int gacha_id, int count, int accesscount)
    {
        if(isProcessing == true)
        {
            return;
        }
        Debug.Log("Gacha_Draw");
        accessCount = accesscount;
        SendGacha_Draw sendGacha_Draw = new SendGacha_Draw();
        sendGacha_Draw.version = client_version;
        sendGacha_Draw.user_id = UserDataController.getUserData.user_id;
        sendGacha_Draw.verification_data = UserDataController.getUserData.verification_data;
        sendGacha_Draw.gacha_id = gacha_id;
        sendGacha_Draw.count = count;
        string sendGacha_DrawJson = JsonUtility.ToJson(sendGacha_Draw) ?? "";
        WebTest.jrc.StartConnection("Gacha_Draw", sendGacha_DrawJson);
        isProcessing = true;
    }

    /// <summary>
    /// Works only inside an Android player, where the AndroidJavaClass calls below reach the Java
    /// runtime.
    /// </summary>
    public void Login()
    {
        if(isProcessing == true)
        {
            return;
        }

        // Set before the request so the reply is handled by case 1.
        accessCount = 1;

        Debug.Log("Login");  
		SendData sendData = new SendData ();
		sendData.version = client_version;
        sendData.os_type = 1;
        
        // 自分の情報を取得
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        // This reads the name of the setting from the Settings.Secure constant; getString below
        // uses it with the activity's content resolver to read the device's value.
        string ANDROID_ID = secure.GetStatic<string>("ANDROID_ID");

        string myDeviceId = secure.CallStatic<string>("getString", contentResolver, ANDROID_ID);
        sendData.device_id = myDeviceId;

        sendData.os_type = 2;
        string sendJson = JsonUtility.ToJson(sendData) ?? "";
		WebTest.jrc.StartConnection ("Login", sendJson);

        isProcessing = true;
    }

    /// <summary>
    /// Builds a SendData with os_type 1 and a fixed device_id, encrypts it and posts it to
    /// login2URL. It neither sets accessCount nor raises isProcessing, so Update never sees its
    /// reply.
    /// </summary>
    public void Login2()
    {
        Debug.Log("Start Login2");
        // The start message is logged even when this guard returns.
        if (isProcessing == true)
        {
            return;
        }

        SendData sendData = new SendData();
        sendData.os_type = 1;
        sendData.device_id = "createusertest";
        string sendDataJson = JsonUtility.ToJson(sendData) ?? "";

        // The JSON is encrypted as UTF-8 bytes. Zero padding rounds the ciphertext up to whole
        // 16-byte blocks: for example, 30 bytes of JSON give 32 bytes, which Base64 turns into 44
        // characters.
        byte[] sendByteArray = System.Text.Encoding.UTF8.GetBytes(sendDataJson);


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
        ICryptoTransform encryptor = aesManaged.CreateEncryptor();

        //暗号化する
        byte[] encryptByteArray = encryptor.TransformFinalBlock(sendByteArray, 0, sendByteArray.Length);

        //Base64に変換する
        string sendSecureDataJsonString = System.Convert.ToBase64String(encryptByteArray);
        
        // The Base64 text, not the raw ciphertext, becomes the request body, encoded again as
        // UTF-8.
        UploadHandler uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(sendSecureDataJsonString));
        DownloadHandler downloadHandler = new DownloadHandlerBuffer();

        // The callback runs later from UWRManager's coroutine; uwr is null when no request could
        // be started.
        UWRManager.StartWebRequestJson(login2URL, downloadHandler, uploadHandler, (UnityEngine.Networking.UnityWebRequest uwr) =>
        {
            if (uwr == null)
            {
                Debug.Log("Fail");
            }
            else
            {
                if (uwr.isNetworkError == false)
                {
                    // A finished request with an empty body is only logged.
                    if (string.IsNullOrEmpty(downloadHandler.text))
                    {
                        Debug.Log("Download Error");
                    }
                    else
                    {
                        Debug.Log("Download Successed:" + downloadHandler.text);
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
                        ICryptoTransform decryptor = aesManaged2.CreateDecryptor();

                        string dataText = downloadHandler.text;
                        // The reply must be Base64 text. FromBase64String throws FormatException
                        // on anything else, and the PKCS7 decryptor throws CryptographicException
                        // when the last block's padding does not check out.
                        byte[] recieveEncryptByteArray = System.Convert.FromBase64String(dataText);

                        string decryptData = System.Text.Encoding.UTF8.GetString(decryptor.TransformFinalBlock(recieveEncryptByteArray, 0, recieveEncryptByteArray.Length));

                        Debug.Log("decrypt:" + decryptData);
                       
                    }
                }
                else
                {
                    Debug.Log("Network Error:" + uwr.error);
                }
            }
        });

        // Logged right after the request is queued, before the callback has run.
        Debug.Log("Finish Login2");
    }

    public void Login3()
    {
    }
}
