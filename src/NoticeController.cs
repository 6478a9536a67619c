/*
 * Declares the serializable shapes of the notice list and notice detail requests and of the list
 * reply; JsonUtility maps each public field to the JSON key of the same name. Start and Update are
 * empty.
 */
using UnityEngine;
using System;

public class NoticeController : MonoBehaviour
{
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

    /// <summary>
    /// Detail request: the list request's credentials plus the notice_id taken from a list reply.
    /// </summary>
    [Serializable]
    public class SendNoticeGet
    {
        public string version;
        public string user_id;
        public string verification_data;
        public int notice_id;
    }

    // Use this for initialization
    void Start()
    {

    }
    
	// Update is called once per frame
	void Update () {
		
	}

    
}
