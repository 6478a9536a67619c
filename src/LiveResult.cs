/*
 * Shows a live's result screen. Awake blanks the texts, then Start hides the end button and runs a
 * coroutine. The coroutine counts the point total up over 60 frames, prints the clear line, and
 * shows whether the live was cleared. All values come from static state on _LiveManager, indexed
 * by the current live number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LiveResult : MonoBehaviour
{
    #region [SerializeField]

    [SerializeField]
    private Text ClearLineText;

    [SerializeField]
    private Text SumResultText;

    [SerializeField]
    private Text ResultText;

    [SerializeField]
    private GameObject EndButton;

    #endregion

    private void Awake()
    {
        ClearLineText.text = string.Empty;
        SumResultText.text = string.Empty;
        ResultText.text = string.Empty;
    }

    // Use this for initialization
    private void Start()
    {
        EndButton.SetActive(false);
        // UI 表示コルーチン起動
        StartCoroutine(ShowResult());
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// 結果表示コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowResult()
    {
        int liveNo = _LiveManager.liveNo;
        int clearPoint = _LiveManager.liveList[liveNo];
        int sumPoint = _LiveManager.liveResultSumPointList[liveNo];

        // This live's gain is the selected deck's value times boost. Subtracting it from the
        // stored total gives the count-up start, which is clamped to 0 below.
        int livePoint = _LiveManager.deckList[_LiveManager.deckNo] * _LiveManager.boost;
        int startPoint = sumPoint - livePoint;

        if (startPoint < 0)
        { startPoint = 0; }
        //ポイントカウントアップ
        for (int i = 0; i < 60; i++)
        {
            // Integer division makes each step a whole number: a gain of 130 steps by 2, so the
            // last frame shows start + 118, and the exact total is written after the loop.
            SumResultText.text = "合計獲得ポイント：" + (startPoint + (livePoint / 60) * i).ToString();
            yield return null;
        }

        SumResultText.text = "合計獲得ポイント：" + sumPoint.ToString();
        yield return null;

        //クリアラインを出力
        ClearLineText.text = "クリアライン：" + clearPoint.ToString();
        yield return null;
        // クリア結果を出す
        if (_LiveManager.clear)
        {
            ResultText.text = "達成";
            ResultText.color = Color.white;
            // Clearing resets this live's accumulated total to zero; a live that is not cleared
            // keeps its total.
            _LiveManager.liveResultSumPointList[liveNo] = 0;
        }
        else
        {
            ResultText.text = "未達成";
            ResultText.color = Color.red;
        }

        // The end button appears only after every text has been set.
        EndButton.SetActive(true);
        yield return null;
    }
}
