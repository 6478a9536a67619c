/*
 * Writes to this Text the number of filenames entries with at least one comma-separated movie name
 * marked read. Entries "a,b" and "c" with only b read give 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadNumCheck : MonoBehaviour
{
    [SerializeField]
    private string[] filenames;

    private void Awake()
    {

        int flagAlreadyRead = 0;
        int seenCount = 0;

        Text text = GetComponent<Text>();

        foreach(string entry in filenames)
        {
            string[] files = entry.Split(',');

            foreach(string file in files)
            {
                ADVManager.AlreadyRead_Movie.TryGetValue(file, out flagAlreadyRead);
                if (flagAlreadyRead == 1)
                {
                    // Breaks so an entry counts once even when several of its names are read.
                    seenCount++;
                    break;
                }
            }
        }

        text.text = string.Empty + seenCount;

    }
}
