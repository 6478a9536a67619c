/*
 * Shows showtext in this object's Text when filename, upper-cased, is marked read in
 * ADVManager.AlreadyRead_BGM, and hidetext otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicRoom_AlreadyReadCheck : MonoBehaviour
{
    private void Awake()
    {
        int flagAlreadyRead = 0;

        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out flagAlreadyRead);
        if (flagAlreadyRead == 1)
        {
            Text text = GetComponent<Text>();
            text.text = showtext;
        }
        else
        {
            Text text = GetComponent<Text>();
            text.text = hidetext;
        }
    }

    public string showtext;
    public string hidetext;
    public string filename;
}
