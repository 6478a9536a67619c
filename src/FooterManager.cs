/*
 * Keeps the shared footer's visibility and its free-video reward balloons in step with the scene
 * and the clock. On each scene load it shows or hides the static footerObj using the common scene
 * rules, and it refreshes the balloons both then and every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class FooterManager : MonoBehaviour
{

    public static GameObject footerObj;

    public GameObject moviereward_ballon;
	public GameObject moviereward_ballon_nextTime;
	public Text moviereward_ballon_nextTimeText;

	/// <summary>
	/// Runs on every scene load while this object lives: it subscribes in Awake and unsubscribes in OnDestroy.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        CheckFooter(scene);
		UpdateFREE();
    }

    void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		UpdateFREE();
	}

	void UpdateFREE()
	{
		// Time left until the free video recovers: for example, a recovery time of 15:30 with the
		// clock at 13:05 gives 2 h 25 m and the text 'After 02 h 25 m'.
		TimeSpan remaining = NBPTMainSystem.GetWatchRecoveryTime_FREE() - System.DateTime.Now;
		moviereward_ballon_nextTimeText.text = "After " + remaining.Hours.ToString("00") + " h " + remaining.Minutes + " m";

		// Once the recovery time has passed, the reward balloon replaces the countdown balloon.
		if (remaining.TotalMinutes < 0)
		{
			moviereward_ballon.SetActive(true);
			moviereward_ballon_nextTime.SetActive(false);
		}
		else
		{
			moviereward_ballon.SetActive(false);
			moviereward_ballon_nextTime.SetActive(true);
		}

		// The countdown balloon is only ever visible on MyPage; the reward balloon still follows
		// the clock in every scene.
		if(SceneManager.GetActiveScene().name != "MyPage")
        {
			moviereward_ballon_nextTime.SetActive(false);
		}
	}

	void CheckFooter(Scene scene)
	{
        // footerObj is static and not assigned in this class; while it is null, scene loads leave
        // the footer untouched.
        if (footerObj != null)
        {
            footerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Footer));
        }
    }

    IEnumerator CheckFooterCoroutine(Scene scene)
    {

        while (((SceneManager.GetActiveScene() != scene)))
        {

            yield return null;
        }
        footerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Footer));

    }
}
