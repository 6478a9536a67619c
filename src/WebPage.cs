/*
 * StartWebView opens a fixed web page through Application.OpenURL.
 */
using UnityEngine;

public class WebPage : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}

    public void StartWebView()
    {
        Application.OpenURL("http://company.example/inquiry/");
    }
}
