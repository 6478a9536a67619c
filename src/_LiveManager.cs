/*
 * Keeps live-event state in static fields so it lasts across scene loads: chosen live, deck, boost
 * and each live's running point total. Start fills the default deck and live lists only when they
 * are empty, resets clear and boost in the "Live_Start" scene, and sets the labels. UpdateDeckNo
 * and SetBoost show deckList[deckNo] * boost as the expected gain, and Result adds that amount to
 * the current live's total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class _LiveManager : MonoBehaviour {
    [SerializeField]
    MyScroll myScroll;
    [SerializeField]
    Text clearLine;
    [SerializeField]
    Text sumResult;
    [SerializeField]
    Text resultPoint;

    public static int liveNo = 0;
    public static int friendNo = 0;
    public static int deckNo = 0;//最後に選択したデッキNO
    public static List<int> deckList = new List<int>();
    public static List<int> liveList = new List<int>();
    /// <summary>
    /// Holds one total for each liveList entry, indexed by liveNo.
    /// </summary>
    public static List<int> liveResultSumPointList = new List<int>();
    public static bool clear;
    public static int boost = 1;

    void Awake() {

    }
    
    void Start() {
        if (SceneManager.GetActiveScene().name == "Live_Start") {
			clear = false;
            boost = 1;
        }
        if (deckList.Count == 0) {
            deckList.Add(11424);
            deckList.Add(13421);
            deckList.Add(9042);
            deckList.Add(17542);
            deckList.Add(15012);
            deckList.Add(4911);
            deckList.Add(7641);
            deckList.Add(18201);
            deckList.Add(99999);
        }
        if (liveList.Count == 0) {
            liveList.Add(4000);
            liveList.Add(10000);
            liveList.Add(14200);
            liveList.Add(18000);
            liveList.Add(45000);
        }

        if (clearLine != null) {
            clearLine.text = "クリアライン " + liveList[liveNo];
        }

        // Built only while empty, so the totals carry over. liveNo must stay below liveList.Count
        // (5 by default).
        if (liveResultSumPointList.Count == 0) {
            for (int i = 0; i < liveList.Count; i++) {
                liveResultSumPointList.Add(0);
            }
        }
        if (sumResult != null) {
            sumResult.text = "現在合計 " + liveResultSumPointList[liveNo];
        }


    }
    
    void Update() {
    }

    public static void SetLiveNo(int no) {
        liveNo = no;
    }

    public void UpdateDeckNo(int no) {
        deckNo = no;
        resultPoint.text = "獲得想定 " + (deckList[deckNo] * boost);
    }
    public void SetBoost(int no) {
        boost = no;
        resultPoint.text = "獲得想定 " + (deckList[deckNo] * boost);
    }
    public void Result() {
        liveResultSumPointList[liveNo] += (deckList[deckNo] * boost);
        if (liveList[liveNo] > liveResultSumPointList[liveNo]) {
            clear = false;
        } else {
            clear = true;
        }
    }
}
