using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opening movie scene, or the movie room's chosen one. It stops all audio, plays the movie full screen, then loads nextscene.
/// </summary>
public class Movie : MonoBehaviour
{
    // 変数一覧ーーーーーーーーーーーーーーー
    // public
    public static bool moviePlayerMode = false;

    // ゲーム側で設定
    public static string nextscene = "Title";
    public static string moviefile;
    /// <summary>
    /// Static and set by the calling scene. Reset to true whenever the timed exit fires.
    /// </summary>
    public static bool canskip = true;

    // private
    private FileManager filemanager;
    private AudioManager audiomanager;
    private int time = 0;

    // ーーーーーーーーーーーーーーーーーーーー


    private void Awake()
    {
        filemanager = FileManager.Instance;
        audiomanager = AudioManager.Instance;
    }

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(audiomanager.StopSEAll());

        StartCoroutine(audiomanager.StopBGM());
        audiomanager.StopVoice();

        // Set again in OnDestroy, so the value also holds after this scene.
        QualitySettings.vSyncCount = 1;

        string filename = moviePlayerMode ? moviefile : "_kbo_op.mp4";


        // The cancel mode lets any input end the movie early.
        Handheld.PlayFullScreenMovie(filename, Color.black, FullScreenMovieControlMode.CancelOnInput);

    }

    private void OnDestroy()
    {
        QualitySettings.vSyncCount = 1;
        moviePlayerMode = false;
    }

    private void Update()
    {
        if (canskip && Input.GetButtonDown("Cross"))
        {
            SceneManager.LoadScene(nextscene);
        }

        // Counts Update calls, not seconds. The next scene loads once more than 60 frames have
        // passed after playback returns.
        if(time > 60)
        {
            canskip = true;
            SceneManager.LoadScene(nextscene);
        }

        ++time;
    }

    private void OnGUI()
    {

    }

    #region 独自関数

    public bool MovieisPlaying()
    {

        return false;
    }

    #endregion
}
