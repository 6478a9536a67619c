/*
 * Holds the player's login credentials and play data in static fields and refreshes them from the
 * server through WebTest.jrc. SendUserDataFunc posts a Home request, clears userPlayData and
 * starts CoroutineProcessing. CoroutineProcessing waits until the connection is idle and parses
 * the reply by request type; for Home, when the player has no deck and at least four cards, it
 * creates nine decks and then asks for Home again. SendCardLockFunc posts a Card_Lock request and
 * disables the scene's EventSystem while waiting, then re-enables it and refreshes Home whether or
 * not a reply arrived. The static isProcessing flag keeps these requests from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UserDataController : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the Instance getter, so a component placed in a scene by hand is not picked
    /// up here.
    /// </summary>
    static UserDataController mInstance = null;

    [Serializable]
    public class GetUserData
    {
        public string user_id;
        public string verification_data;
    }


    /// <summary>
    /// On first access, creates a GameObject named UserDataController with this component and keeps
    /// it across scene loads; later reads return that same component.
    /// </summary>
    public static UserDataController Instance
    {
        get
        {
            if (mInstance == null)
            {
                var obj = new GameObject();
                obj.name = "UserDataController";
                mInstance = obj.AddComponent<UserDataController>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    [Serializable]
    public class SendUserData
    {
        public string version;
        public string user_id;
        public string verification_data;
    }

    /// <summary>
    /// Shape of the Home reply parsed in CoroutineProcessing; JsonUtility fills the List and the
    /// arrays alike from JSON arrays.
    /// </summary>
    [Serializable]
    public class GetUserPlayData
    {
        public int tutorial;
        public List<UserCard> user_card;
        public UserData user_data;
        public UserDeck[] user_deck;
        public UserItem[] user_item;
        public UserStone user_stone;
    }

    [Serializable]
    public class UserData
    {
        public string user_id;
        public int birth;
        public string created;
        public int del_flg;
        public int exp;
        public int friend_pt;
        public int friend_user_id;
        public int id;
        public int limit_card;
        public string login_time;
        public int lp;
        public int lp_max;
        public string lp_modified;
        public string modified;
        public int money;
        public int music_pt;
        public string name;
        public int rank;
        public int title;
        public int tp;
        public int tp_max;
        public string tp_modified;
        public UserDataModifiedParam modified_param;
    }

    [Serializable]
    public class UserCardModifiedParam
    {
        public int ba;
        public int dr;
        public int gt;
        public int vo;
        public int exp;
        public int lv;
        public int stamina;
        public int trust;
    }

    [Serializable]
    public class UserDeck
    {
        public int card_id1;
        public int card_id2;
        public int card_id3;
        public int card_id4;
    }

    [Serializable]
    public class UserCard
    {
        public int attribute;
        public int ba;
        public int card_id;
        public int chara_id;
        public int chara_skill_id;
        public string created;
        public int del_flg;

        public int lock_flg;
        public int dr;
        public int exp;
        public int exp_flg;
        public int growth_id;
        public int gt;
        public int id;
        public int leader_skill_id;
        public int limitbreak;
        public int lv;
        public string modified;
        public int rarity;
        public int stamina;
        public string stamina_modified;
        public int trust;
        public string user_id;
        public int vo;
        public UserCardModifiedParam modified_params;
    }

    [Serializable]
    public class UserItem
    {
        public string user_id;
        public string created;
        public int del_flg;
        public int id;
        public int item_id;
        public string modified;
        public int num;
    }

    [Serializable]
    public class UserStone
    {
        public int free;
        public int purchase;
    }

    [Serializable]
    public class UserDataModifiedParam
    {
        public int exp;
        public int lp;
        public int lp_max;
        public int rank;
        public int tension;
        public int tension_bonus;
        public int tp;
        public int tp_max;
    }

    /// <summary>
    /// Credentials from the Login reply. Every request body in this class copies user_id and
    /// verification_data from it, so it must be set before any of them runs.
    /// </summary>
    public static GetUserData getUserData;
    /// <summary>
    /// Null while a Home request is pending and after one that returned no reply.
    /// </summary>
    public static GetUserPlayData userPlayData;

    /// <summary>
    /// Static, so it is shared across all instances; true while a request from this class is
    /// pending.
    /// </summary>
    public static bool isProcessing = false;

    // Use this for initialization
    void Start()
    {

    }
    
	// Update is called once per frame
	void Update () {
		
	}

    public void SendUserDataFunc()
    {
        if(isProcessing == true)
        {
            return;
        }
        // Raised before sending; CoroutineProcessing lowers it once the reply has been handled.
        isProcessing = true;

        SendUserData sendUserData = new SendUserData();
        sendUserData.version = TopController.client_version;
        sendUserData.user_id = getUserData.user_id;
        sendUserData.verification_data = getUserData.verification_data;
        string sendUserDataJson = JsonUtility.ToJson(sendUserData) ?? "";
        WebTest.jrc.StartConnection("Home", sendUserDataJson);

        userPlayData = null;

        // Started after StartConnection so its wait loop polls the request just sent.
        StartCoroutine(CoroutineProcessing("Home"));
    }
	
    [Serializable]
    public class SendCardLock
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int card_id;
    }


    /// <summary>
    /// An iterator: nothing in it, including the isProcessing guard, runs until a caller passes it
    /// to StartCoroutine.
    /// </summary>
    public IEnumerator SendCardLockFunc(int card_id)
    {
        if(isProcessing == true)
        {
            yield break;
        }
        isProcessing = true;

        SendCardLock sendCardLock = new SendCardLock();
        sendCardLock.version = TopController.client_version;
        sendCardLock.user_id = getUserData.user_id;
        sendCardLock.verification_data = getUserData.verification_data;
        sendCardLock.card_id = card_id;

        string sendCardLockJson = JsonUtility.ToJson(sendCardLock) ?? "";

        WebTest.jrc.StartConnection("Card_Lock", sendCardLockJson);

        // Disabling the EventSystem stops UI input until the lock reply is handled.
        // GameObject.Find only finds an active object named EventSystem.
        GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = false;

        // Yielding the iterator runs CoroutineProcessing to its end before this coroutine
        // finishes.
        yield return CoroutineProcessing("Card_Lock");
    }




    private IEnumerator CoroutineProcessing(string type)
    {
        
        // Yields one frame at a time until the pending request is no longer in flight.
        while (WebTest.jrc.isConnecting() == true)
        {
            yield return null;
        }
        
        // A null reply, as after a failed request, sends control to the else branch, which still
        // clears isProcessing.
        if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
        {
            // Cleared before the deck loop, so the loop's first wait passes at once and the later
            // SendUserDataFunc call is not refused.
            isProcessing = false;
            string text = WebTest.jrc.getRecievedJson();
            Debug.Log("text : " + text);
            switch (type)
            {
                case "Home":
                    userPlayData = JsonUtility.FromJson<GetUserPlayData>(text);

                    Debug.Log(userPlayData.user_data.name);

                    // カードが4枚以上存在していて、デッキが存在していなければ
                    if((userPlayData.user_deck.Length == 0) && userPlayData.user_card.Count >= 4)
                    {
                        // Deck_Set requests go out one after another, each waiting for the
                        // previous one to finish; every deck gets the same four cards, the first
                        // four entries of user_card.
                        for (int i = 0; i < 9; i++)
                        {
                            // Waits if another request from this class raised isProcessing in the
                            // meantime.
                            while (isProcessing == true)
                            {
                                yield return null;
                            }
                            isProcessing = true;

                            DeckManager.SendDeckSet sendDeckSet = new DeckManager.SendDeckSet();
                            sendDeckSet.version = TopController.client_version;
                            sendDeckSet.user_id = getUserData.user_id;
                            sendDeckSet.verification_data = getUserData.verification_data;
                            // i runs from 0 to 8, so deck ids 1 through 9 are set.
                            sendDeckSet.deck_id = i + 1;
                            sendDeckSet.card_id1 = userPlayData.user_card[0].id;
                            sendDeckSet.card_id2 = userPlayData.user_card[1].id;
                            sendDeckSet.card_id3 = userPlayData.user_card[2].id;
                            sendDeckSet.card_id4 = userPlayData.user_card[3].id;

                            string sendDeckSetJson = JsonUtility.ToJson(sendDeckSet) ?? "";
                            WebTest.jrc.StartConnection("Deck_Set", sendDeckSetJson);

                            // One frame passes after StartConnection before the connection state
                            // is polled.
                            yield return null;
                            while (WebTest.jrc.isConnecting() == true)
                            {
                                yield return null;
                            }
                            if (WebTest.jrc.isConnecting() == false && WebTest.jrc.getRecievedJson() != null)
                            {
                                isProcessing = false;
                            }
                            isProcessing = false;
                        }
                        // Asks for Home again once the decks are set, which clears userPlayData
                        // and then replaces it with the new reply.
                        SendUserDataFunc();
                    }

                    break;
                case "Card_Lock":
                    // Input is restored before the refresh; SendUserDataFunc then reloads the play
                    // data.
                    GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
                    isProcessing = false;
                    SendUserDataFunc();
                    break;
            }

        }
        else
        {
            // Without a reply, Home only clears the busy flag, while Card_Lock still restores
            // input and requests Home.
            switch (type)
            {
                case "Home":
                    isProcessing = false;
                    break;
                case "Card_Lock":
                    GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
                    isProcessing = false;
                    SendUserDataFunc();
                    break;
            }
        }

    }
}
