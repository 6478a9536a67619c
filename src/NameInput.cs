/*
 * Runs a name entry screen of up to four characters driven by two cursors. NameInputCursor picks a
 * cell on a 5 by 11 grid, and NameInputCursor2 picks a character in a scrolling window filled with
 * the characters listed for that cell. LateUpdate calls Main each frame while input is active and
 * no confirmation dialog is open; Main draws the highlight, handles the confirm, cancel, reset and
 * finish buttons, and opens or closes the window through onNameWindow. The name lives in the
 * static name field; BackDialog restores the copy taken in Awake, while DecideDialog stores it in
 * ADVManager.playername. Leaving either way clears isMain, after which LateUpdate fades the screen
 * and loads Stopover with the next scene name set.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LitJson;

public class NameInput : MonoBehaviour {
    private AudioManager audiomanager;

    public Text[] hiragana;

    /// <summary>
    /// Static, so the entered name is kept between visits to this scene; Start and NameUpDate cut
    /// it to 4 characters.
    /// </summary>
    public static string name = "らんたん";

    /// <summary>
    /// Copy of name taken in Awake, put back when the player returns to the title.
    /// </summary>
    private string name_BAK;

    /// <summary>
    /// Name restored by the reset button and filled in when the player finishes with an empty name.
    /// </summary>
    public string initname;

    /// <summary>
    /// One cell per name character; underbar marks the next slot to fill.
    /// </summary>
    public Text[] text;
    public GameObject[] underbar;

    public NameInputCursor nameinputcursor;

    public GameObject selectname;

    public NameInputCursor2 nameinputcursor2;
    public Text selectnametext;

    //文字リスト
    private int curindex = 0;
    private int prev_namelength = 0;
    /// <summary>
    /// Each pair of tables gives, per grid cell [row, column], the first and last Shift_JIS code of
    /// a range; -1 means that table has no range for the cell. All tables share the 5 by 11 shape
    /// of strArray and the grid cursor.
    /// </summary>
    int[,] charArray = null;
    int[,] charArray2 = null;
    int[,] charArray_hira = null;
    int[,] charArray2_hira = null;
    int[,] charArray_kata = null;
    int[,] charArray2_kata = null;
    int[,] charArray_extra = null;
    int[,] charArray2_extra = null;

    /// <summary>
    /// Grid labels by [row, column], used only to find which character to highlight in the hiragana
    /// label texts.
    /// </summary>
    string[,] strArray;

    /// <summary>
    /// True while the character window (selectname) is open; it switches Main between grid and
    /// window handling.
    /// </summary>
    bool onNameWindow = false;

    /// <summary>
    /// Characters listed in the window, 13 per line, each line ended by '\n', so one line takes 14
    /// characters of the string.
    /// </summary>
    private string _text;

    /// <summary>
    /// isMain is true while input is accepted; isHide is set once the fade-out has started;
    /// isBackToTitle makes the title, not route selection, the next scene.
    /// </summary>
    private bool isMain = false;
    private bool isHide = false;
    private bool isBackToTitle = false;
    AsyncOperation async;

    public AlphaMotion nameinputalphamotion;

    /// <summary>
    /// Set by BackDialog and DecideDialog while their dialogs are open; Main is skipped meanwhile.
    /// </summary>
    private bool showDialog = false;

	// Use this for initialization
	void Awake () {
        audiomanager = AudioManager.Instance;

        isMain = true;
        name_BAK = name;
        //名前入力
        strArray = new string[, ]
        {
            {"あ","い","う","え","お","は","ひ","ふ","へ","ほ",string.Empty},
            {"か","き","く","け","こ","ま","み","む","め","も",string.Empty},
            {"さ","し","す","せ","そ","や","　","ゆ","　","よ","英"},
            {"た","ち","つ","て","と","ら","り","る","れ","ろ","数"},
            {"な","に","ぬ","ね","の","わ","　","を","　","ん","記"}
        };
    }

    void OnDestroy() {
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start () {

        ADVManager.isNormalPlay = true;

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray = new [,]
        {
            {0x889F,0x88C8,0x8945,0x8960,0x8997,
             0x9462,0x94D9,0x9573,0x95B8,0x95DB,-1},
            {0x89BA,0x8AE9,0x8BE3,0x8C54,0x8CC1,
             0x9680,0x96A1,0x96B1,0x96BB,0x96CC,-1},
            {0x8DB1,0x8E64,0x9079,0x90A2,0x9158,
             0x96E7,-1,0x96F9,-1,0x975C,0x8260},
            {0x91BC,0x926C,0x92C3,0x92E0,0x9365,
             0x9785,0x9798,0x97DA,0x97DF,0x9843,0x824F},
            {0x93DE,0x93F1,0x9447,0x9448,0x9454,
             0x9860,-1,1,-1,1,0x8148}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray2 = new [,]
        {
            {0x88C7,0x8944,0x895F,0x8996,0x89B9,
             0x94D8,0x9572,0x95B7,0x95DA,0x967E,-1},
            {0x8AE8,0x8BE2,0x8C53,0x8CC0,0x8DB0,
             0x96A0,0x96B0,0x96BA,0x96CB,0x96E6,-1},
            {0x8E63,0x9078,0x90A1,0x9157,0x91BB,
             0x96F8,-1,0x975B,-1,0x9784,0x829A},
            {0x926B,0x92C2,0x92DF,0x9364,0x93DD,
             0x9797,0x97D9,0x97DE,0x9842,0x985F,0x8258},
            {0x93F0,0x9446,0x9447,0x9453,0x9461,
             0x9872,-1,-1,-1,-1,0x81FC}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray_hira = new [,]
        {
            {0x829F,0x82A1,0x82A3,0x82A5,0x82A7,
             0x82CD,0x82D0,0x82D3,0x82D6,0x82D9,-1},
            {0x82A9,0x82AB,0x82AD,0x82AF,0x82B1,
             0x82DC,0x82DD,0x82DE,0x82DF,0x82E0,-1},
            {0x82B3,0x82B5,0x82B7,0x82B9,0x82BB,
             0x82E1,-1,0x82E3,-1,0x82E5,-1},
            {0x82BD,0x82BF,0x82C1,0x82C4,0x82C6,
             0x82E7,0x82E8,0x82E9,0x82EA,0x82EB,-1},
            {0x82C8,0x82C9,0x82CA,0x82CB,0x82CC,
             0x82EC,-1,0x82F0,-1,0x82F1,-1}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray2_hira = new [,]
        {
            {0x82A0,0x82A2,0x82A4,0x82A6,0x82A8,
             0x82CF,0x82D2,0x82D5,0x82D8,0x82DB,-1},
            {0x82AA,0x82AC,0x82AE,0x82B0,0x82B2,
             0x82DC,0x82DD,0x82DE,0x82DF,0x82E0,-1},
            {0x82B4,0x82B6,0x82B8,0x82BA,0x82BC,
             0x82E2,-1,0x82E4,-1,0x82E6,-1},
            {0x82BE,0x82C0,0x82C3,0x82C5,0x82C7,
             0x82E7,0x82E8,0x82E9,0x82EA,0x82EB,-1},
            {0x82C8,0x82C9,0x82CA,0x82CB,0x82CC,
             0x82EF,-1,0x82F0,-1,0x82F1,-1}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray_kata = new [,]
        {
            {0x8340,0x8342,0x8344,0x8346,0x8348,
             0x836E,0x8371,0x8374,0x8377,0x837A,-1},
            {0x834A,0x834C,0x834E,0x8350,0x8352,
             0x837D,0x837E,0x837F,0x8380,0x8381,-1},
            {0x8354,0x8356,0x8358,0x835A,0x835C,
             0x8383,-1,0x8385,-1,0x8387,-1},
            {0x835E,0x8360,0x8362,0x8365,0x8367,
             0x8389,0x838A,0x838B,0x838C,0x838D,-1},
            {0x8369,0x836A,0x836B,0x836C,0x836D,
             0x838E,-1,0x8392,-1,0x8393,-1}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray2_kata = new [,]
        {
            {0x8341,0x8343,0x8345,0x8347,0x8349,
             0x8370,0x8373,0x8376,0x8379,0x837C,-1},
            {0x834B,0x834D,0x834F,0x8351,0x8353,
             0x837D,0x837E,0x837F,0x8380,0x8381,-1},
            {0x8355,0x8357,0x8359,0x835B,0x835D,
             0x8384,-1,0x8386,-1,0x8388,-1},
            {0x835F,0x8361,0x8364,0x8366,0x8368,
             0x8389,0x838A,0x838B,0x838C,0x838D,-1},
            {0x8369,0x836A,0x836B,0x836C,0x836D,
             0x8391,-1,0x8392,-1,0x8393,-1}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray_extra = new [,]
        {
            {-1,-1,0x8394,-1,-1,-1,-1,-1,-1,-1,-1},
            {0x8395,-1,-1,0x8396,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1}
        };

        // 文字コードのリスト文字コードはシフトJISを想定
        charArray2_extra = new [,]
        {
            {-1,-1,0x8394,-1,-1,-1,-1,-1,-1,-1,-1},
            {0x8395,-1,-1,0x8396,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},
            {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1}
        };

        for (int i = 0; i < text.Length; ++i) {
            text [i].text = string.Empty;
        }
        // A stored name longer than 4 is cut to its first 4 characters.
        if (name.Length > 4) {
            name = name.Substring (0, 4);
        }
        for (int i = 0; i < name.Length; ++i) {
            text [i].text = name.Substring (i, 1);
        }
        // Only the underbar at index name.Length is shown; with a 4-character name and 4 underbars
        // none is.
        for (int i = 0; i < underbar.Length; ++i) {
            underbar [i].SetActive(false);
        }
        if (name.Length < underbar.Length) {
            underbar [name.Length].SetActive(true);
        }
        prev_namelength = name.Length;
    }

	// Update is called once per frame
	void LateUpdate () {
        if (isMain) {
            if (!showDialog) {
                Main();
            }
        }
        else if (isBackToTitle) {
            // The fade-out is started once; on each later frame the scene loads as soon as the
            // AlphaMotion reports the motion has ended.
            if (!isHide) {
                NameInputHide();
            }
            else {
                if (nameinputalphamotion.GetAnimationEnd()) {
                    Stopover.nextScene = "Title";
                    Stopover.nowloading = true;
                    SceneManager.LoadScene("Stopover");
                }        
            }
        }
        else if ((!audiomanager.GetSysVoiceisPlaying())) {
            if (!isHide) {
                NameInputHide();
            }
            else {
                if (nameinputalphamotion.GetAnimationEnd()) {
                    Stopover.nextScene = "RouteSelect";
                    Stopover.nowloading = true;
                    SceneManager.LoadScene("Stopover");
                }        
            }
        }
	}

    private void Main() {
        if (!onNameWindow) {
            // Labels hold one row of five cells per block of five columns, so index = 5 × (x / 5)
            // + y: x = 7, y = 3 gives 8. The last column (x = 10) maps to 10 + y, and only labels
            // 12 to 14 are set there.
            int labelIndex = 5 * (nameinputcursor.GetPosX() / 5) + nameinputcursor.GetPosY();
            // All labels are rewritten every frame, which drops the previous frame's color tag
            // before the current cell is wrapped in one.
            hiragana[0].text = "あいうえお";
            hiragana[1].text = "かきくけこ";
            hiragana[2].text = "さしすせそ";
            hiragana[3].text = "たちつてと";
            hiragana[4].text = "なにぬねの";
            hiragana[5].text = "はひふへほ";
            hiragana[6].text = "まみむめも";
            hiragana[7].text = "や　ゆ　よ";
            hiragana[8].text = "らりるれろ";
            hiragana[9].text = "わ　を　ん";
            hiragana[12].text = "英";
            hiragana[13].text = "数";
            hiragana[14].text = "記";
            string s = strArray[nameinputcursor.GetPosY(), 5 * (nameinputcursor.GetPosX() / 5) + nameinputcursor.GetPosX() % 5];
            hiragana[labelIndex].text = hiragana[labelIndex].text.Replace(s, "<color=#000000>" + s + "</color>");
        }
        else {
            // Tags from the previous frame are stripped first so highlights don't pile up.
            selectnametext.text = selectnametext.text.Replace("<color=#FFFFFF>", string.Empty);
            selectnametext.text = selectnametext.text.Replace("</color>", string.Empty);
            // A line is 13 characters plus '\n', so the index in _text is x + (visible row +
            // scroll offset) × 14: x = 2, row 1, offset 3 gives 2 + 4 × 14 = 58. Full-width spaces
            // are padding and are never highlighted.
            int index = nameinputcursor2.GetPosX() + (nameinputcursor2.GetPosY() + nameinputcursor2.GetCurIndexY()) * 14;
            if (index < _text.Length) {
                if (_text.Substring(index, 1) != "　") {
                    selectnametext.text = selectnametext.text.Replace(_text.Substring(index, 1), "<color=#FFFFFF>" + _text.Substring(index, 1) + "</color>");
                }
            }
        }

        if (Input.GetButtonDown("Circle") || Input.GetKeyDown (KeyCode.Return)) {
            // A full name blocks both opening the window and adding a character, with an error
            // sound.
            if (name.Length == 4) {
                audiomanager.PlaySysSEStart("sysse_error");
            }
            else if (!onNameWindow) {
                audiomanager.PlaySysSEStart("sysse_ok");
                int arrayX = nameinputcursor.GetPosX();
                int arrayY = nameinputcursor.GetPosY();
                // The hiragana, katakana and extra ranges of the cell are appended in that order,
                // sharing one 13-per-line count, so they flow onto common lines.
                int startCode = charArray_hira[arrayY, arrayX];
                int endCode = charArray2_hira[arrayY, arrayX];
                _text = string.Empty;
                int count = 0;
                int posY = 0;
                if (startCode != -1) {
                    for (int code = startCode; code <= endCode; code++) {
                    // The code becomes 4 hex digits split into two bytes, e.g. 0xABCD gives 0xAB
                    // and 0xCD, which are decoded together as one Shift_JIS character.
                    var hex = code.ToString ("x4");
                    string[] sa = { hex.Substring (0, 2), hex.Substring (2, 2) };
                    byte[] ba = new byte[sa.Length];
                    for (int i = 0; i < sa.Length; i++) {
                        ba [i] = System.Convert.ToByte (sa [i], 16);
                    }
                    string s = Encoding.GetEncoding ("shift_jis").GetString (ba);
                    // A code that decodes to "?" yields no character and is skipped without being
                    // counted.
                    if (s != "?") {
                        _text += Encoding.GetEncoding("shift_jis").GetString(ba);
                        count++;
                    }
                    // After 13 kept characters a line break is added; posY counts finished lines
                    // and later sets the scroll limit.
                    if (count == 13) {
                        _text += '\n';
                        count = 0;
                        posY++;
                    }
                    }
                }
                startCode = charArray_kata[arrayY, arrayX];
                endCode = charArray2_kata[arrayY, arrayX];
                if (startCode != -1) {
                    for (int code = startCode; code <= endCode; code++) {
                    var hex = code.ToString ("x4");
                    string[] sa = { hex.Substring (0, 2), hex.Substring (2, 2) };
                    byte[] ba = new byte[sa.Length];
                    for (int i = 0; i < sa.Length; i++) {
                        ba [i] = System.Convert.ToByte (sa [i], 16);
                    }
                    string s = Encoding.GetEncoding ("shift_jis").GetString (ba);
                    if (s != "?") {
                        _text += Encoding.GetEncoding("shift_jis").GetString(ba);
                        count++;
                    }
                    if (count == 13) {
                        _text += '\n';
                        count = 0;
                        posY++;
                    }
                    }
                }
                startCode = charArray_extra[arrayY, arrayX];
                endCode = charArray2_extra[arrayY, arrayX];
                if (startCode != -1) {
                    for (int code = startCode; code <= endCode; code++) {
                    var hex = code.ToString ("x4");
                    string[] sa = { hex.Substring (0, 2), hex.Substring (2, 2) };
                    byte[] ba = new byte[sa.Length];
                    for (int i = 0; i < sa.Length; i++) {
                        ba [i] = System.Convert.ToByte (sa [i], 16);
                    }
                    string s = Encoding.GetEncoding ("shift_jis").GetString (ba);
                    if (s != "?") {
                        _text += Encoding.GetEncoding("shift_jis").GetString(ba);
                        count++;
                    }
                    if (count == 13) {
                        _text += '\n';
                        count = 0;
                        posY++;
                    }
                    }
                }
                startCode = charArray[arrayY, arrayX];
                endCode = charArray2[arrayY, arrayX];
                // For these two start codes the extra line counted by posY++ below is cancelled
                // out.
                if (startCode == 0x8260 || startCode == 0x8148) {
                    posY--;
                }
                // The window opens only when the cell has a charArray range; otherwise the text
                // built above is never shown.
                if (startCode != -1) {
                    // The current line is filled to 13 with full-width spaces and ended, so the
                    // charArray range starts on its own line.
                    if (_text.Length != 0) {
                        for (int i = count; i < 13; ++i) {
                            _text += '　';
                        }
                        _text += '\n';
                    }
                    count = 0;
                    posY++;
                    for (int code = startCode; code <= endCode; code++) {
                    var hex = code.ToString ("x4");
                    string[] sa = { hex.Substring (0, 2), hex.Substring (2, 2) };
                    byte[] ba = new byte[sa.Length];
                    for (int i = 0; i < sa.Length; i++) {
                        ba [i] = System.Convert.ToByte (sa [i], 16);
                    }
                    string s = Encoding.GetEncoding ("shift_jis").GetString (ba);
                    if (s != "?") {
                        _text += Encoding.GetEncoding("shift_jis").GetString(ba);
                        count++;
                    }
                    if (count == 13) {
                        _text += '\n';
                        count = 0;
                        posY++;
                    }
                    }
                    // The window shows five lines (see SetText), so the scroll limit is posY minus
                    // four, floored at 0: posY = 7 gives 3.
                    int maxIndexY = posY - 4;
                    if (maxIndexY >= 0) {
                        nameinputcursor2.SetCurMaxIndexY(maxIndexY);
                    }
                    else {
                        nameinputcursor2.SetCurMaxIndexY(0);
                    }
                    // The window is filled from the current scroll offset, then input moves from
                    // the grid cursor to the window cursor.
                    SetText();
                    nameinputcursor.CurStop();
                    nameinputcursor2.CurStart();
                    selectname.SetActive(true);
                    onNameWindow = true;
                }
            }
            else {
                int index = nameinputcursor2.GetPosX() + (nameinputcursor2.GetPosY() + nameinputcursor2.GetCurIndexY()) * 14;
                // Same index rule as the highlight above; padding and positions past the text are
                // ignored without a sound.
                if (index < _text.Length && _text.Substring(index, 1) != "　") {
                    audiomanager.PlaySysSEStart("sysse_ok");
                    name += _text.Substring(index, 1);
                    NameUpDate();
                    nameinputcursor.CurStart();
                    nameinputcursor2.CurStop();
                    selectname.GetComponent<CanvasGroup>().alpha = 0.0f;
                    selectname.SetActive(false);
                    onNameWindow = false;
                }
            }
        }
        else if (Input.GetButtonDown("Cross") || Input.GetKeyDown (KeyCode.Escape)) {
            if (!onNameWindow) {
                // Cancel on the grid deletes the last character; on an empty name it asks whether
                // to go back to the title instead.
                if (name.Length != 0) {
                    audiomanager.PlaySysSEStart("sysse_cancel");
					name = name.Substring(0, name.Length-1) ;
                    NameUpDate();
                }
                else {
                    StartCoroutine(BackDialog());
                }
            }
            else {
                // Cancel in the window closes it without adding anything and gives input back to
                // the grid cursor.
                audiomanager.PlaySysSEStart("sysse_cancel");
                nameinputcursor.CurStart();
                nameinputcursor2.CurStop();
                selectname.GetComponent<CanvasGroup>().alpha = 0.0f;
                selectname.SetActive(false);
                onNameWindow = false;
            }
        }
        else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown (KeyCode.F1)) {
            // Resets the name to initname at any time, in either mode.
            audiomanager.PlaySysSEStart("sysse_ok");
            name = initname;
            NameUpDate();
        }
        else if (Input.GetButtonDown ("Start") || Input.GetKeyDown (KeyCode.End)) {
            if (!onNameWindow) {
                audiomanager.PlaySysSEStart("sysse_ok");
                // Finishing with an empty name fills in initname instead of asking; a second press
                // then opens the confirmation.
                if (name == string.Empty) {
                    name = initname;
                    NameUpDate();
                }
                else {
                    StartCoroutine(DecideDialog());
                }
            }
        }
        // Redraws the window only when the window cursor's scroll offset differs from the one
        // SetText last used.
        if (curindex != nameinputcursor2.GetCurIndexY()) {
            SetText();
        }
    }

    /// <summary>
    /// Sets isHide first so LateUpdate starts the fade only once, then restarts the AlphaMotion
    /// with motion type 2.
    /// </summary>
    private void NameInputHide() {
        isHide = true;
        nameinputalphamotion.InitAlphaUpdate();
        nameinputalphamotion.motiontype = 2;
        nameinputalphamotion.OnEnable();
    }
    private void NameUpDate() {
        if (name.Length > 4) {
            name = name.Substring (0, 4);
        }
        for (int i = 0; i < name.Length; ++i) {
            text [i].text = name.Substring (i, 1);
        }
        // Clears only the cell just after the last character, which covers a one-character
        // deletion.
        if (text.Length > name.Length) {
            text [name.Length].text = string.Empty;
        }
        for (int i = 0; i < underbar.Length; ++i) {
            underbar [i].SetActive (false);
        }
        if (name.Length < underbar.Length) {
            underbar [name.Length].SetActive (true);
        }
        prev_namelength = name.Length;
    }

    private void SetText() {
        System.IO.StringReader sr = new System.IO.StringReader(_text);
        int lineNum = 0;
        curindex = nameinputcursor2.GetCurIndexY();
        string s;
        string visibleText = string.Empty;
        while ((s = sr.ReadLine()) != null) { // 一行ずつ読み込み
            if (curindex > lineNum) {
                lineNum++;
            }
            else {
                if (curindex + 4 < lineNum) {
                    break;
                }
                else {
                    visibleText += s + '\n';
                    lineNum++;
                }
            }
        }
        selectnametext.text = visibleText;
    }

    /// <summary>
    /// Stops both cursors and blocks Main while the shared yes/no dialog is open. Yes restores the
    /// name from Awake and leaves input mode for the title; no hands control back to the cursors.
    /// The selected UI object is cleared in both cases.
    /// </summary>
    private IEnumerator BackDialog() {
        showDialog = true;
        nameinputcursor.CurStop();
        nameinputcursor2.CurStop();
        yield return FileManager.myDialog.ShowDialogYESNO("タイトル画面に戻ります。\nよろしいですか？");
        if (FileManager.myDialog.GetReturnYESNO()) {
            isBackToTitle = true;
            isMain = false;
            name = name_BAK;
        }
        else {
            nameinputcursor.CurStart();
            nameinputcursor2.CurStart();
        }
        showDialog = false;
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Plays one system voice and waits for it, then asks to confirm the name. On yes the name goes
    /// to ADVManager.playername, a second voice is awaited and isMain is cleared, so LateUpdate
    /// moves on to route selection; the cursors stay stopped in that case.
    /// </summary>
    private IEnumerator DecideDialog() {
        showDialog = true;
        nameinputcursor.CurStop();
        nameinputcursor2.CurStop();
        yield return audiomanager.PlaySysVoice("system_countdown_11");
        yield return FileManager.myDialog.ShowDialogYESNO("名前は『" + name + "』でよろしいですか？");
        if (FileManager.myDialog.GetReturnYESNO()) {
            ADVManager.playername = name;
            yield return audiomanager.PlaySysVoice("system_countdown_12");
            isMain = false;
        }
        else {
            nameinputcursor.CurStart();
            nameinputcursor2.CurStart();
        }
        showDialog = false;
        EventSystem.current.SetSelectedGameObject(null);
    }
}
