/*
 * Shows three modal panels (yes/no, OK and notify) as coroutines that a caller can yield on, each
 * panel driven by its own AlphaMotion component. The yes/no and OK coroutines wait on a shared
 * decide flag that DecideYESNO or DecideOK sets. They then play motion type 2, wait for it to end,
 * hide the panel and clear the flags, and the yes/no answer stays readable through GetReturnYESNO.
 * The notify panel has no decision step: it stays up until HideDialogNOTIFY runs, and showDialog
 * stays true in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class MyDialog : MonoBehaviour {
    [SerializeField]
    private GameObject yesno;
    [SerializeField]
    private Text yesnoText;
    [SerializeField]
    private GameObject ok;
    [SerializeField]
    private Text okText;
    [SerializeField]
    private GameObject notify;
    [SerializeField]
    private Text notifyText; 

    /// <summary>
    /// Answer from the last DecideYESNO call. It is never reset, so read it right after
    /// ShowDialogYESNO finishes.
    /// </summary>
    bool retFlag = false;
    /// <summary>
    /// Shared by the yes/no and OK panels. Each dialog clears it on close, so the next dialog waits
    /// for a fresh decision.
    /// </summary>
    bool decide = false;

    bool showDialog = false;

    // Use this for initialization
    void Start () {
        
    }

    public bool GetReturnYESNO() {
        return retFlag;
    }

    public IEnumerator ShowDialogYESNO(string text) {
        showDialog = true;
        yesno.SetActive(true);
        AlphaMotion alphamotion = yesno.GetComponent<AlphaMotion>();
        alphamotion.motiontype = 1;
        yesnoText.text = text;
		// Polls once per frame until a Decide method runs; the text and motion type 1 are already
		// set, so the panel stays up while waiting.
		while (decide == false) {
			yield return null;
		}
		// The end flag is cleared before switching to motion type 2 so the loop below waits for
		// this closing motion, not an earlier one.
		alphamotion.SetAnimationEnd(false);
	    alphamotion.motiontype = 2;
		while (alphamotion.GetAnimationEnd() == false) {
			yield return null;
		}
        yesno.SetActive(false);
        decide = false;
        showDialog = false;
    }
    
    public IEnumerator ShowDialogOK(string text) {
        showDialog = true;
        ok.SetActive(true);
        AlphaMotion alphamotion = ok.GetComponent<AlphaMotion>();
        alphamotion.motiontype = 1;
        okText.text = text;
        while (decide == false) {
            yield return null;
        }
        alphamotion.SetAnimationEnd(false);
        alphamotion.motiontype = 2;
        while (alphamotion.GetAnimationEnd() == false) {
            yield return null;
        }
        ok.SetActive(false);
        decide = false;
        showDialog = false;
    }

    public IEnumerator ShowDialogNOTIFY(string text) {
        showDialog = true;
        notify.SetActive(true);
        AlphaMotion alphamotion = notify.GetComponent<AlphaMotion>();
        alphamotion.motiontype = 1;
        notifyText.text = text;
        // Returns once the opening motion ends and leaves the panel showing; HideDialogNOTIFY is
        // what closes it.
        while (alphamotion.GetAnimationEnd() == false) {
            yield return null;
        }
    }

    public IEnumerator HideDialogNOTIFY() {
        AlphaMotion alphamotion = notify.GetComponent<AlphaMotion>();
        alphamotion.SetAnimationEnd(false);
        alphamotion.motiontype = 2;
        while (alphamotion.GetAnimationEnd() == false) {
            yield return null;
        }
        notify.SetActive(false);
        showDialog = false;
    }

    public void DecideYESNO (bool flag) {
        retFlag = flag;
        decide = true;
    }

    public void DecideOK () {
        decide = true;
    }

    /// <summary>
    /// True from the moment any Show coroutine starts until its panel is hidden again.
    /// </summary>
    public bool GetShowDialog() {
        return showDialog;
    }
}
