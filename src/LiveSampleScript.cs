using UnityEngine;
using UnityEngine.UI;

public class LiveSampleScript : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        //ライブ番号取得
        GetComponent<Text>().text = "ライブ" + (_LiveManager.liveNo + 1);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
