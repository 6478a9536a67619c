/*
 * Locks one movie-room button unless at least one of the comma-separated names in filename is
 * marked read in ADVManager.AlreadyRead_Movie. A locked button gets an error sound and the noImage
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadCheck : MonoBehaviour
{
    [SerializeField]
    private CommonUI commonui_Show;

    [SerializeField]
    private CommonUI commonui_Hide;

    [SerializeField]
    private MovieRoom movieroom;

    [SerializeField]
    private SetFocusButton setfocusbutton;

    public Sprite noImage;
    public string filename;
    public Button button;
    public CommonUI commonui;

    void Awake()
    {
        int flagAlreadyRead = 0;

        // Names are used as keys exactly as split, with no extension removal or trimming, so "a,
        // b" looks up " b".
        string[] files = filename.Split(',');

        foreach(string file in files)
        {
            ADVManager.AlreadyRead_Movie.TryGetValue(file, out flagAlreadyRead);
            // Breaking keeps the flag at 1, which the check after the loop relies on.
            if (flagAlreadyRead == 1)
            {
                break;
            }
        }

        if (flagAlreadyRead != 1)
        {
            button.onClick.AddListener(() => { commonui.PlaySysSE("sysse_error"); });
            Image image = GetComponent<Image>();
            image.sprite = noImage;
            image.SetNativeSize();
        }

    }
}
