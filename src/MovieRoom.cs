/*
 * Builds the movie room's buttons, matched to filename by index. Buttons whose movie is marked
 * read in ADVManager.AlreadyRead_Movie get listeners that play it and remember where to return;
 * the others get an error sound and a placeholder sprite. A static focus index lasts through the
 * return to this scene, so Start can reselect the pressed button.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MovieRoom : MonoBehaviour
{

    [SerializeField]
    private CommonUI commonui_Show;

    [SerializeField]
    private CommonUI commonui_Hide;

    public SetFocusButton setfocusbutton;
    /// <summary>
    /// -1 means there is no focus to restore. A button press sets it, and Start consumes it and
    /// resets it.
    /// </summary>
    public static int returnfocus = -1;

    public Button[] Buttons;
    public Sprite noImage;
    public string[] filename;

    void Awake()
    {
        int flagAlreadyRead = 0;

        for (int a = 0; a < Buttons.Length; a++)
        {
            // The key is the file name without extension, so "op.mp4" looks up "op"; only a stored
            // 1 counts as read.
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(filename[a]), out flagAlreadyRead);
            // Copy of the loop index for the lambdas; capturing a itself would give every listener
            // the value a has after the loop.
            int n = a;

            if (flagAlreadyRead != 1)
            {
                Buttons[a].onClick.AddListener(() => { commonui_Show.PlaySysSE("sysse_error"); });
                Image image = Buttons[a].gameObject.GetComponent<Image>();
                image.sprite = noImage;
                image.SetNativeSize();
            }
            else
            {
                // Listeners run in the order added: start the movie, play the OK sound, set the
                // return scene, switch UI, store the focus index, set focus, then flag Movie to
                // play this file.
                Buttons[a].onClick.AddListener(() => { commonui_Hide.PlayMovie(filename[n]); });
                Buttons[a].onClick.AddListener(() => { commonui_Show.PlaySysSE("sysse_ok"); });
                Buttons[a].onClick.AddListener(() => { commonui_Show.SetMovieReturnScene("MovieRoom"); });
                Buttons[a].onClick.AddListener(() => { commonui_Show.ChangeUI(commonui_Hide.gameObject); });
                Buttons[a].onClick.AddListener(() => { SetReturnFocus(n); });
                Buttons[a].onClick.AddListener(() => { setfocusbutton.SetfocusValue(Buttons[n]); });
                Buttons[a].onClick.AddListener(() => { SetMoviePlayerMode(); });
            }
        }

    }


    void Start()
    {
        if(returnfocus >= 0)
        {
            // Disabled so setfocusbutton does not replace the restored selection.
            setfocusbutton.enabled = false;
            Buttons[returnfocus].Select();
            returnfocus = -1;
        }

    }

    public void SetReturnFocus(int focus)
    {
        returnfocus = focus;
    }

    public void SetMoviePlayerMode()
    {
        Movie.moviePlayerMode = true;
    }

    public void CheckTrophy()
    {
        bool cleard = true;
        int flagAlreadyRead = 0;

        // Stops at the first movie not marked read, so cleard stays true only when every one is
        // read.
        foreach(string file in filename)
        {
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(file), out flagAlreadyRead);
            if(flagAlreadyRead != 1)
            {
                cleard = false;
                break;
            }
        }

        if(cleard == true)
        {
        }
    }
}
