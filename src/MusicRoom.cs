/*
 * Runs the music room. A BGM index chosen with SetBGMNo is played, paused or resumed through
 * PlayBGM, and Update handles the rest each frame from input and AudioManager state. Track i is
 * unlocked when ADVManager.AlreadyRead_BGM holds 1 for the name GetBGMFileName builds. Four play
 * modes decide what follows the end of a track: nothing, the next unlocked track, a loop, or a
 * random unused track. PlayStateCheck keeps the stop, play and pause icon in step, and shoulder
 * buttons page through pageObjects.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicRoom : MonoBehaviour
{
    #region 変数一覧

    private AudioManager audiomanager;
    /// <summary>
    /// Name of the track PlayBGM last started. Pressing that track again toggles pause instead of
    /// restarting it; it is emptied on every stop.
    /// </summary>
    private string playingfilename = string.Empty;

    public string[] bgmlist;
    public string[] titlelist;
    /// <summary>
    /// One flag per bgmlist entry; true means the all-songs and random modes skip the track, either
    /// because it was used this round or because it is not unlocked.
    /// </summary>
    public bool[] bgmplayedlist;

    public Text PlayingTitle;
    public GameObject[] pageObjects;
    public GameObject[] pageButtonObjects;

    [SerializeField]
    private Image playState;

    [SerializeField]
    private Sprite[] playStateIcon;

    [SerializeField]
    private CommonUI commonUI;

    /// <summary>
    /// Icon state index, changed only in PlayStateCheck.
    /// </summary>
    private int playstateNo;
    // 0 : 停止
    // 1 : 再生
    // 2 : 一時停止

    [SerializeField]
    private Image[] modeIcon;
    [SerializeField]
    private Sprite[] modeIcon_On;
    [SerializeField]
    private Sprite[] modeIcon_Off;

    private int bgmNo;
    private int page;
    private int prev_page;

    private bool pause;
    /// <summary>
    /// Set by PlayBGM and cleared once AudioManager reports the BGM playing with a time above zero.
    /// While it is set, mode changes, paging and auto-advance are skipped.
    /// </summary>
    private bool waiting;
    private bool playing;
    private int playmode;
    // 0 : １曲再生
    // 1 : 全曲再生
    // 2 : 一曲ループ
    // 3 : ランダム再生


    #endregion

    #region 初期化

    private void Awake()
    {
        audiomanager = AudioManager.Instance;

        PlayingTitle.text = string.Empty;

        // Created fresh so its length always matches bgmlist, whatever the inspector held.
        bgmplayedlist = new bool[bgmlist.Length];

        for(int a = 0;a < bgmlist.Length; a++)
        {
            int flagAlreadyRead = 0;
            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(a), out flagAlreadyRead);
            // Unlocked tracks start unused; locked ones start as true so the auto modes never pick
            // them.
            if (flagAlreadyRead == 1)
            {
                bgmplayedlist[a] = false;
            }
            else
            {
                bgmplayedlist[a] = true;
            }
        }



    }
    #endregion

    #region メイン処理

    private void Start()
    {

    }

    private void Update()
    {
        // Runs first so playstateNo reflects this frame's audio before input is handled.
        PlayStateCheck();

        if (waiting)
        {
            // Requiring a time above zero waits until playback has actually advanced, not just
            // been requested.
            if (audiomanager.GetBGMisPlaying() && audiomanager.GetBGMTime() > 0.0f)
            {
                waiting = false;
                playing = true;
            }

            // While waiting, the cancel button is handled only in the paused state. It then stops
            // playback and clears the title.
            if(playstateNo == 2)
            {
                if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
                {
                    waiting = false;
                    playing = true;

                    if (playstateNo != 0)
                    {
                        audiomanager.PlaySysSEStart("sysse_cancel");
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;

                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                }
            }
        }
        else
        {
            PlayModeChange();

            if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
            {
                {
                    if (playstateNo != 0)
                    {
                        audiomanager.PlaySysSEStart("sysse_cancel");
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;

                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                }
            }
            if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
            {
                prev_page = page;
                page -= 1;
                // Paging wraps: left from page 0 with three pages lands on page 2, and right from
                // the last page lands on page 0. Page and button objects switch together, so both
                // arrays need the same length.
                if (page < 0)
                {
                    page = pageObjects.Length - 1;
                }

                pageObjects[prev_page].SetActive(false);
                pageObjects[page].SetActive(true);

                pageButtonObjects[prev_page].SetActive(false);
                pageButtonObjects[page].SetActive(true);
                audiomanager.PlaySysSEStart("sysse_select");
            }
            else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
            {
                prev_page = page;
                page += 1;
                if (page >= pageObjects.Length)
                {
                    page = 0;
                }

                pageObjects[prev_page].SetActive(false);
                pageObjects[page].SetActive(true);

                pageButtonObjects[prev_page].SetActive(false);
                pageButtonObjects[page].SetActive(true);
                audiomanager.PlaySysSEStart("sysse_select");
            }

            if (playmode == 2)
            {
                if (!audiomanager.GetBGMisPlaying())
                {

                }
            }
            else if (playmode == 1)
            {
                // The next track is chosen only after playback has ended: not paused, with playing
                // still set from the previous track.
                if (!audiomanager.GetBGMisPlaying() && !pause)
                {
                    if (playing)
                    {
                        int flagAlreadyRead = 0;
                        bool clearALL = false;
                        // Looks for an unused entry. Reaching the last index with all true ends
                        // the round, so the flags are rebuilt and playback stops instead of
                        // advancing.
                        for (int a = 0; a < bgmplayedlist.Length; a++)
                        {
                            if (bgmplayedlist[a] == false)
                            {
                                break;
                            }
                            else if (a == bgmplayedlist.Length - 1)
                            {
                                clearALL = true;

                                for (int b = 0; b < bgmlist.Length; b++)
                                {
                                    flagAlreadyRead = 0;
                                    ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(b), out flagAlreadyRead);
                                    if (flagAlreadyRead == 1)
                                    {
                                        bgmplayedlist[b] = false;
                                    }
                                    else
                                    {
                                        bgmplayedlist[b] = true;
                                    }
                                }

                                break;
                            }
                        }
                        if (clearALL)
                        {
                            pause = false;
                            playing = false;
                            playingfilename = string.Empty;
                            PlayingTitle.text = string.Empty;

                            StartCoroutine(audiomanager.PauseBGM(pause));
                            StartCoroutine(audiomanager.StopBGM());
                        }
                        else
                        {
                            // Steps to the next index with wrap-around, so with 5 tracks and bgmNo
                            // 4 the next candidate is 0. It then keeps stepping past tracks whose
                            // read flag is 0.
                            bgmNo += 1;
                            if (bgmNo >= bgmlist.Length)
                            {
                                bgmNo = 0;
                            }

                            flagAlreadyRead = 0;
                            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out flagAlreadyRead);
                            while (flagAlreadyRead == 0)
                            {
                                bgmNo += 1;
                                if (bgmNo >= bgmlist.Length)
                                {
                                    bgmNo = 0;
                                }

                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out flagAlreadyRead);
                            }
                            // Marks the pick as used in this round before starting it.
                            bgmplayedlist[bgmNo] = true;
                            PlayBGM(bgmlist[bgmNo]);
                        }
                    }
                }
            }
            else if (playmode == 3)
            {
                if (!audiomanager.GetBGMisPlaying() && !pause)
                {
                    if (playing)
                    {
                        int flagAlreadyRead = 0;
                        bool clearALL = false;
                        for (int a = 0; a < bgmplayedlist.Length; a++)
                        {
                            if (bgmplayedlist[a] == false)
                            {
                                break;
                            }
                            else if (a == bgmplayedlist.Length - 1)
                            {
                                clearALL = true;

                                for (int b = 0; b < bgmlist.Length; b++)
                                {
                                    flagAlreadyRead = 0;
                                    ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(b), out flagAlreadyRead);
                                    if (flagAlreadyRead == 1)
                                    {
                                        bgmplayedlist[b] = false;
                                    }
                                    else
                                    {
                                        bgmplayedlist[b] = true;
                                    }
                                }

                                break;
                            }
                        }
                        if (clearALL)
                        {
                            pause = false;
                            playing = false;
                            playingfilename = string.Empty;
                            PlayingTitle.text = string.Empty;

                            StartCoroutine(audiomanager.PauseBGM(pause));
                            StartCoroutine(audiomanager.StopBGM());
                        }
                        else
                        {
                            // Random.Range with int bounds excludes the upper bound, so any
                            // bgmlist index can be drawn. Draws repeat until an unused entry is
                            // hit, and its read flag must also be non-zero.
                            bgmNo = Random.Range(0, bgmlist.Length);
                            while (bgmplayedlist[bgmNo])
                            {
                                bgmNo = Random.Range(0, bgmlist.Length);
                            }

                            flagAlreadyRead = 0;
                            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out flagAlreadyRead);
                            while (flagAlreadyRead == 0)
                            {
                                while (bgmplayedlist[bgmNo])
                                {
                                    bgmNo = Random.Range(0, bgmlist.Length);
                                }

                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out flagAlreadyRead);
                            }
                            bgmplayedlist[bgmNo] = true;
                            PlayBGM(bgmlist[bgmNo]);
                        }
                    }
                }
            }
            else
            {
                if (!audiomanager.GetBGMisPlaying())
                {
                    playmode = 0;
                }
            }

            // In any mode, if a track has stopped and the icon already shows stopped, the playing
            // state and the title are cleared.
            if (!audiomanager.GetBGMisPlaying())
            {
                if (playing)
                {
                    if (playstateNo == 0)
                    {
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;

                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                }
            }
        }
    }
    #endregion

    #region 独自関数
    public void PlayBGM(string filename)
    {
        int flagAlreadyRead = 0;

        // The name is looked up upper-cased, so bgmlist entries may be in any case; only a flag of
        // 1 lets it play.
        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out flagAlreadyRead);

        if (flagAlreadyRead != 1)
        {
            audiomanager.PlaySysSEStart("sysse_error");
        }
        else
        {
            // Set before starting so Update waits for the new track and PlayStateCheck does not
            // show stopped in between.
            waiting = true;

            if (playingfilename != filename)
            {
                pause = false;
                playingfilename = filename;

                StartCoroutine(audiomanager.StopBGM());

                // The title comes from bgmNo, not filename, so SetBGMNo must select the matching
                // index before this call. Loop mode passes an extra true to AudioManager.PlayBGM.
                if (playmode == 2)
                {

                    PlayingTitle.text = titlelist[bgmNo];
                    StartCoroutine(audiomanager.PlayBGM(filename, false, true, true));
                }
                else
                {
                    if (playmode == 3 || playmode == 1)
                    {
                        bgmplayedlist[bgmNo] = true;
                    }
                    PlayingTitle.text = titlelist[bgmNo];
                    StartCoroutine(audiomanager.PlayBGM(filename, false, true));
                }

            }
            else
            {
                // The same file again toggles pause: the first press pauses and the second
                // resumes.
                pause = !pause;
                StartCoroutine(audiomanager.PauseBGM(pause));
            }
        }
    }

    public void StopBGM()
    {
        if (!audiomanager.GetBGMisPlaying())
        {
            StartCoroutine(audiomanager.StopBGM());
        }
    }

    public void PlayModeChange()
    {
        if (Input.GetButtonDown("Square") || Input.GetKeyDown(KeyCode.E))
        {
            audiomanager.PlaySysSEStart("sysse_ok");
            playmode += 1;
            // Modes cycle 0, 1, 2, 3, then back to 0. Each case lights its own icon and turns off
            // the previous mode's icon, so going from 3 to 0 switches icon 3 off.
            if (playmode > 3)
            {
                playmode = 0;
            }


            switch (playmode)
            {
                case 0:
                    modeIcon[0].sprite = modeIcon_On[0];
                    modeIcon[3].sprite = modeIcon_Off[3];

                    //ループ再生解除
                    audiomanager.SetBGMLooping(false);
                    break;
                case 1:
                    modeIcon[1].sprite = modeIcon_On[1];
                    modeIcon[0].sprite = modeIcon_Off[0];

                    // Entering all-songs mode counts the current track as used, so advancing
                    // starts after it.
                    bgmplayedlist[bgmNo] = true;
                    //ループ再生解除
                    audiomanager.SetBGMLooping(false);
                    break;
                case 2:
                    modeIcon[2].sprite = modeIcon_On[2];
                    modeIcon[1].sprite = modeIcon_Off[1];

                    //ループ再生開始
                    audiomanager.SetBGMLooping(true);
                    break;
                case 3:
                    modeIcon[3].sprite = modeIcon_On[3];
                    modeIcon[2].sprite = modeIcon_Off[2];

                    // Entering random mode starts a fresh round from the read flags, with the
                    // current track marked used.
                    for (int a = 0; a < bgmlist.Length; a++)
                    {
                        int flagAlreadyRead = 0;
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(a), out flagAlreadyRead);
                        if (flagAlreadyRead == 1)
                        {
                            bgmplayedlist[a] = false;
                        }
                        else
                        {
                            bgmplayedlist[a] = true;
                        }
                    }
                    bgmplayedlist[bgmNo] = true;

                    //ループ再生解除
                    audiomanager.SetBGMLooping(false);
                    break;
            }
        }
    }

    public void PlayStateCheck()
    {
        // Checks run in the order paused, playing, stopped, and each fires only when playstateNo
        // changes. Paused needs a non-zero time, and stopped also needs waiting to be false.
        // CommonUI is enabled only in the stopped state.
        if ((pause && audiomanager.GetBGMTime() != 0.0f) && playstateNo != 2)
        {
            playstateNo = 2;
            playState.sprite = playStateIcon[2];
            commonUI.enabled = false;
        }
        else if ((audiomanager.GetBGMisPlaying()) && playstateNo != 1)
        {
            playstateNo = 1;
            playState.sprite = playStateIcon[1];
            commonUI.enabled = false;
        }
        else if ((!audiomanager.GetBGMisPlaying() && audiomanager.GetBGMTime() == 0.0f && !waiting) && playstateNo != 0)
        {
            playstateNo = 0;
            playState.sprite = playStateIcon[0];
            commonUI.enabled = true;
        }
    }

    public void SetBGMNo(int no)
    {
        int flagAlreadyRead = 0;
        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(no), out flagAlreadyRead);
        // A locked index is ignored, leaving the current selection and title unchanged.
        if(flagAlreadyRead != 1)
        {
            return;
        }

        // Choosing a different track starts a new round for the auto modes; reselecting the same
        // one keeps the round.
        if(bgmNo != no)
        {
            for (int a = 0; a < bgmlist.Length; a++)
            {
                flagAlreadyRead = 0;
                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(a), out flagAlreadyRead);
                if (flagAlreadyRead == 1)
                {
                    bgmplayedlist[a] = false;
                }
                else
                {
                    bgmplayedlist[a] = true;
                }
            }
        }

        bgmNo = no;

        PlayingTitle.text = titlelist[bgmNo];
    }

    private string GetBGMFileName(int no)
    {
        // Turns a zero-based index into the key. Index 0 gives "BGM_01", 9 gives "BGM_10", and 99
        // gives "BGM_100", since padding only reaches two digits.
        no++;
        string value = string.Empty + no;
        string bgmname = "bgm_" + value.PadLeft(2, '0');
        return bgmname.ToUpper();
    }

    private void CheckTrophy()
    {
        bool cleard = true;
        int flagAlreadyRead = 0;

        // Uses the bgmlist entries themselves, upper-cased, as keys rather than the names from
        // GetBGMFileName. Stops at the first one not marked read.
        foreach(string bgm in bgmlist)
        {
            ADVManager.AlreadyRead_BGM.TryGetValue(bgm.ToUpper(), out flagAlreadyRead);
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

    #endregion
}
