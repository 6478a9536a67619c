/*
 * Drives a settings screen. It snapshots the current audio mixer levels and adventure settings
 * when created, lets child controls edit the live values, and on confirm either adopts them as the
 * new baseline or restores the snapshot. Child controls coordinate with this class only through
 * the static flags upDateStop, initConfig and changeParam, which they read every frame. While a
 * yes/no dialog coroutine runs, forceUpDateStop keeps upDateStop raised, which freezes both this
 * input handler and the child controls. The shoulder buttons swap to a neighbouring panel by
 * activating another object and deactivating this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class Config : MonoBehaviour
{

    public static string returnScene;

    AudioManager audiomanager;

    public CommonUI commonUI;

    /// <summary>
    /// Panel shown by the left shoulder button or the R key. This object is deactivated at the same
    /// time, so when it comes back OnEnable clears the pause flag.
    /// </summary>
    public GameObject ChangeUI_L;

    public GameObject ChangeUI_R;

    // 初期値保存用変数
    private float BGMGROUP_VOLUME_BAK;
    private float SEGROUP_VOLUME_BAK;
    private float VOICEGROUP_VOLUME_BAK;
    private float ETC_VOICE_VOLUME_BAK;
    private int sysvoiceCharaNo_BAK;
    private float messageSpeed_BAK;
    private float messageTransparent_BAK;
    private float autoSpeed_BAK;
    private float skipSpeed_BAK;
    private bool forceskip_BAK;
    private bool faceON_BAK;
    private int time;
    /// <summary>
    /// Index into the table in GetLanguage, where 0, 1 and 2 map to suffixes. The default of 2
    /// matches the PlayerPrefs fallback in LoadConfig.
    /// </summary>
    public static int languageType = 2;

    /// <summary>
    /// Raised by child controls whenever they alter a live value. It decides whether cancel asks
    /// before discarding, and whether confirm opens the save dialog or only plays an error sound.
    /// </summary>
    public static bool changeParam;

    /// <summary>
    /// Raised by InitConfig so child controls reload their displayed values. It is cleared at the
    /// next unpaused Update of this class, so children see it only in a FixedUpdate or Update that
    /// runs before that clear.
    /// </summary>
    public static bool initConfig;

    /// <summary>
    /// Shared pause flag. The child controls stop reacting to input while it is true, and cancel
    /// with no pending changes sets it until the screen is shown again.
    /// </summary>
    public static bool upDateStop;
    /// <summary>
    /// Held true by a dialog coroutine for its whole run. Update copies it into upDateStop every
    /// frame, so the screen cannot be unpaused while the dialog is open.
    /// </summary>
    private bool forceUpDateStop;

    // Use this for initialization
    void Awake()
    {

        // The snapshot taken here is what cancel restores. Mixer parameters are read in decibels
        // and stored as they are.
        audiomanager = AudioManager.Instance;

        AudioManager.Mixer.GetFloat("BGMVolume", out BGMGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("SEVolume", out SEGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("ETCVolume", out ETC_VOICE_VOLUME_BAK);
        sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo;
        messageSpeed_BAK = ADVManager.messageSpeed;
        messageTransparent_BAK = ADVManager.messageTransparent;
        autoSpeed_BAK = ADVManager.autoSpeed;
        skipSpeed_BAK = ADVManager.skipSpeed;

        forceskip_BAK = ADVManager.forceskip;
        faceON_BAK = PlayerFaceConfig.faceON;

    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        // Reopening the screen clears any pause left by a cancel with no pending changes, so input
        // works again.
        time = 0;
        upDateStop = false;
    }

    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {

        // 強制更新
        if (forceUpDateStop == true)
        {
            upDateStop = true;
        }

        // システム処理停止
        if (upDateStop == false)
        {

            // イニシャライズ
            if (initConfig == true)
            {
                initConfig = false;
            }

            // These input branches are exclusive and checked in this order, so only one action
            // runs per frame even if several buttons go down together.
            if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
            {
                audiomanager.PlaySysSEStart("sysse_cancel");
                if (changeParam == true)
                {
                    StartCoroutine(NoSaveDialog());
                }
                else
                {
                    // With nothing to discard, pausing is the whole effect of cancel. The pause
                    // lasts until OnEnable runs again.
                    upDateStop = true;
                }
            }
            else if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
            {
                audiomanager.PlaySysSEStart("sysse_select");
                ChangeUI_L.SetActive(true);
                this.gameObject.SetActive(false);
            }
            else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
            {
                audiomanager.PlaySysSEStart("sysse_select");
                ChangeUI_R.SetActive(true);
                this.gameObject.SetActive(false);
            }
            else if (
                    Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.I))
            {
                Debug.Log("upDateStop = " + upDateStop);
                audiomanager.PlaySysSEStart("sysse_ok");
                StartCoroutine(InitDialog());

            }
            else if (Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return))
            {
                // Confirm only opens the save dialog when there are pending changes; otherwise it
                // just plays the error sound.
                if (changeParam == true)
                {
                    audiomanager.PlaySysSEStart("sysse_ok");
                    StartCoroutine(SaveDialog());
                }
                else
                {
                    audiomanager.PlaySysSEStart("sysse_error");
                }
            }
        }
        time++;
    }

    /// <summary>
    /// Resets every setting to its default on the live values without touching the snapshot, so a
    /// later cancel can still restore the previous values. Linear gain becomes decibels as
    /// 20·log10: with a bgmMaxVol of 1 the gain is 0.8, which gives about -1.94 dB. The 0.0001
    /// floor keeps Log10 finite and maps to exactly -80 dB, the bottom of the clamp.
    /// </summary>
    void InitConfig()
    {

        initConfig = true;

        float vol;

        vol = Mathf.Clamp(0.8f * AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol);
        float db = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(db, -80.0f, 0.0f));

        vol = Mathf.Clamp(0.8f * AudioManager.seMaxVol, 0.0001f, AudioManager.seMaxVol);
        db = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(db, -80.0f, 0.0f));

        vol = Mathf.Clamp(0.8f, 0.0001f, 1.0f);
        db = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(db, -80.0f, 0.0f));

        // Zero decibels is full gain for this group; no scaling is applied.
        AudioManager.Mixer.SetFloat("ETCVolume", 0);

        AudioManager.sysvoiceCharaNo = 0;
        ADVManager.messageSpeed = 0.8f;
        ADVManager.messageTransparent = 0.8f;
        ADVManager.autoSpeed = 0.8f;
        ADVManager.skipSpeed = 0.8f;

        ADVManager.forceskip = false;
        PlayerFaceConfig.faceON = true;

    }

    /// <summary>
    /// Writes the snapshot back into the live statics and mixer, undoing any edits made since Awake
    /// or the last confirmed save.
    /// </summary>
    void SetBackUpConfig()
    {

        AudioManager.Mixer.SetFloat("BGMVolume", BGMGROUP_VOLUME_BAK);

        AudioManager.Mixer.SetFloat("SEVolume", SEGROUP_VOLUME_BAK);

        AudioManager.Mixer.SetFloat("VOICEVolume", VOICEGROUP_VOLUME_BAK);

        AudioManager.Mixer.SetFloat("ETCVolume", ETC_VOICE_VOLUME_BAK);

        AudioManager.sysvoiceCharaNo = sysvoiceCharaNo_BAK;
        ADVManager.messageSpeed = messageSpeed_BAK;
        ADVManager.messageTransparent = messageTransparent_BAK;
        ADVManager.autoSpeed = autoSpeed_BAK;
        ADVManager.skipSpeed = skipSpeed_BAK;

        ADVManager.forceskip = forceskip_BAK;
        PlayerFaceConfig.faceON = faceON_BAK;

    }

    /// <summary>
    /// A reset sets changeParam, so the defaults must still be confirmed with the save dialog or
    /// discarded on cancel. The selected UI object is stored before the dialog and restored after
    /// it, so focus returns to the control the user was on.
    /// </summary>
    IEnumerator InitDialog()
    {

        forceUpDateStop = true;

        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        yield return FileManager.myDialog.ShowDialogYESNO("設定を初期化しますか？");

        if (FileManager.myDialog.GetReturnYESNO() == true)
        {

            InitConfig();

            changeParam = true;

        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(selected);

        // Both flags drop together. Clearing only upDateStop would be undone by Update on the next
        // frame.
        upDateStop = false;
        forceUpDateStop = false;

    }

    IEnumerator SaveDialog()
    {

        forceUpDateStop = true;

        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        yield return FileManager.myDialog.ShowDialogYESNO("設定を変更します。\nよろしいですか？");

        if (FileManager.myDialog.GetReturnYESNO() == true)
        {

            // Re-snapshot: the values just confirmed become what a later cancel restores to.
            AudioManager.Mixer.GetFloat("BGMVolume", out BGMGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("SEVolume", out SEGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("ETCVolume", out ETC_VOICE_VOLUME_BAK);
            sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo;
            messageSpeed_BAK = ADVManager.messageSpeed;
            messageTransparent_BAK = ADVManager.messageTransparent;
            autoSpeed_BAK = ADVManager.autoSpeed;
            skipSpeed_BAK = ADVManager.skipSpeed;

            forceskip_BAK = ADVManager.forceskip;
            faceON_BAK = PlayerFaceConfig.faceON;

            changeParam = false;

        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(selected);

        upDateStop = false;
        forceUpDateStop = false;

    }

    IEnumerator NoSaveDialog()
    {

        forceUpDateStop = true;

        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        yield return FileManager.myDialog.ShowDialogYESNO("設定変更が保存されていません。\n変更内容を破棄しますが、よろしいですか？");

        if (FileManager.myDialog.GetReturnYESNO() == true)
        {

            // Restores the snapshot, then passes the first entry of commonUI.cancelUI to ChangeUI.
            SetBackUpConfig();

            commonUI.ChangeUI(commonUI.cancelUI[0]);

            changeParam = false;

        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(selected);

        upDateStop = false;
        forceUpDateStop = false;

    }

    /// <summary>
    /// Updates the static and saves it to PlayerPrefs at once, so LoadConfig returns the same value
    /// on the next launch.
    /// </summary>
    public static void SetLanguageType(int type)
    {
        languageType = type;
        PlayerPrefs.SetInt("nbpt_language_type", type);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// A value outside 0 to 2 matches no case and returns string.Empty.
    /// </summary>
    public static string GetLanguage()
    {
        string fileName = string.Empty;
        switch (languageType)
        {
            case 0:
                fileName = "_de";
                break;
            case 1:
                fileName = "_fr";
                break;
            case 2:
                fileName = "_en";
                break;
        }
        return fileName;
    }
    /// <summary>
    /// Reads the stored language, falling back to 2 when nothing has been saved yet.
    /// </summary>
    public static void LoadConfig()
    {
        languageType = PlayerPrefs.GetInt("nbpt_language_type", 2);
        PlayerPrefs.Save();
    }

}
