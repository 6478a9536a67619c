/*
 * Drives the mouth sprite of one Image: mouse_range 0 to 3 picks mouse_00 to mouse_03, with 3 as
 * the rest pose set in Awake and after speech, and ChangeMouse applies it only when it changes.
 * Update starts lip sync when voice channel 0 of AudioManager is playing and this character's name
 * matches ADVManager.talkobjname. LipSyncStart finds a volume CSV for the current voice, and
 * LipSync maps playback time to mouth numbers until the voice ends. Expression changes on the
 * ChangeFace two levels up swap in new mouth sprites through CheckMouseType and SetMouseType, and
 * the PreLoadMouseType coroutines cache named sprites in FileManager.spriteDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MoveMouse : MonoBehaviour
{
    SpriteAtlas spriteatlas;
    private ChangeFace _changeface;


    public Sprite mouse_00;                  //口notemmy_00
    public Sprite mouse_01;                  //口notemmy_01
    public Sprite mouse_02;                  //口notemmy_02
    public Sprite mouse_03;                  //口notemmy_03

    public SpriteRenderer _mouse_00;                  //口notemmy_00
    public SpriteRenderer _mouse_01;                  //口notemmy_01
    public SpriteRenderer _mouse_02;                  //口notemmy_02
    public SpriteRenderer _mouse_03;                  //口notemmy_03

    [Range(0, 3)]
    public int mouse_range;
    private int prev_range;                         //前回の口の画像番号
    private int prev_facerange;                     //前回の表情

    private bool ismove;                            //自動口パク移動中フラグ

    private Image image;
    /// <summary>
    /// Each entry holds one expression's mouth sprites, indexed by face_range.
    /// </summary>
    [SerializeField]
    private List<MouseList> _mouseList = new List<MouseList>();       //ユニティ上で設定したリストはこちらに格納される
    /// <summary>
    /// Sprite names for the same index; when non-empty this list takes precedence in SetMouseType.
    /// </summary>
    [SerializeField]
    private List<MouseList2> _mouseList2 = new List<MouseList2>();       //ユニティ上で設定したリストはこちらに格納される

    private ADVManager advmanager;
    private AudioManager audiomanager;
    private FileManager filemanager;
    private bool islipsync;
    private string parentname;
    private GUIStyle style;
    private GUIStyleState stylestate;
    /// <summary>
    /// Holds the latest request of whichever preload coroutine ran last.
    /// </summary>
    ResourceRequest resReq;


    // Use this for initialization
    void Awake()
    {
        string parentname;
        // Same atlas rule as the eye: a six-levels-up name such as a_b_c loads Atlas/a_b_c_Atlas,
        // and any other name leaves spriteatlas null. This parentname is a local, separate from
        // the field that Start sets.
        parentname = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
        if (parentname.Split('_').Length == 3)
        {
            spriteatlas = Resources.Load<SpriteAtlas>("Atlas/" + parentname.Split('_')[0] + "_" + parentname.Split('_')[1] + "_" + parentname.Split('_')[2] + "_Atlas");
        }
        // Starting at 3 keeps the mouth at rest, and prev_range -1 makes the first ChangeMouse
        // apply it.
        mouse_range = 3;
        prev_range = -1;
        prev_facerange = -1;
        _changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
    }

    // Use this for initialization
    void Start()
    {
        style = new GUIStyle();
        style.fontSize = 30;
        stylestate = new GUIStyleState();
        stylestate.textColor = Color.blue;
        style.normal = stylestate;


        // Both managers come from their Instance members; audiomanager is used by Update every
        // frame.
        audiomanager = AudioManager.Instance;
        filemanager = FileManager.Instance;

        image = GetComponent<Image>();
        image.sprite = mouse_03;
        image.SetNativeSize();
        // GameObject.Find returns null when no object is named ADVManager, and GetComponent would
        // then throw.
        advmanager = GameObject.Find("ADVManager").GetComponent<ADVManager>();
        parentname = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
        // Keeps only the part before the first underscore, so a_b_c gives a, which Update compares
        // with ADVManager.talkobjname.
        parentname = parentname.Split('_')[0];
    }

    void OnEnable()
    {
        // Clearing the flag lets lip sync start again for the next voice after the object is
        // re-enabled.
        islipsync = false;
    }

    // Update is called once per frame
    void Update()
    {
        //音声リップシンク開始
        if (islipsync == false && parentname == ADVManager.talkobjname && audiomanager.GetVoiceisPlay(0) == true)
        {
            // islipsync is set at once so only one run starts per voice; LipSync or
            // SyncFileLoadFailed clears it when the voice stops.
            StartCoroutine(LipSyncStart(AudioManager.voicename));
            islipsync = true;
        }

        //口の種類反映
        CheckMouseType();

        //口パク反映
        ChangeMouse();
        
    }

    //口パク反映
    private void ChangeMouse()
    {

        // Values outside 0 to 3, such as an unexpected CSV number, leave the sprite and prev_range
        // unchanged.
        if (mouse_range != prev_range)
        {

            //口パク
            switch (mouse_range)
            {
                case 0:
                    prev_range = mouse_range;
                    image.sprite = mouse_00;
                    break;
                case 1:
                    prev_range = mouse_range;
                    image.sprite = mouse_01;
                    break;
                case 2:
                    prev_range = mouse_range;
                    image.sprite = mouse_02;
                    break;
                case 3:
                    prev_range = mouse_range;
                    image.sprite = mouse_03;
                    break;
            }
            image.SetNativeSize();
        }
    }

    //リップシンク開始
    private IEnumerator LipSyncStart(string dataname)
    {
        // A voice named v first tries the file v.vol.csv through FileManager, read with WWW from
        // FileManager.URI plus its path; otherwise it loads voicecsv/v.vol from Resources, whose
        // paths omit the extension. Either way LipSync runs as its own coroutine, so this one ends
        // as soon as the data is read.
        if (filemanager.FileExists(dataname+ ".vol.csv") == true)
        {
            WWW www = new WWW(FileManager.URI + filemanager.FilePath(dataname + ".vol.csv"));

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                System.IO.StringReader sr = new System.IO.StringReader(www.text);

                StartCoroutine(LipSync(sr));
            }
            else
            {
                // Without data the mouth cannot follow the voice, but islipsync must stay set
                // until the voice ends, or Update would retry every frame.
                StartCoroutine(SyncFileLoadFailed());
            }
        }
        else
        {
            //csvファイルのロード
            TextAsset csvFile = Resources.Load("voicecsv/" + dataname + ".vol") as TextAsset;
            if (csvFile != null)
            {
                System.IO.StringReader sr = new System.IO.StringReader(csvFile.text);

                StartCoroutine(LipSync(sr));
            }
            else
            {
                StartCoroutine(SyncFileLoadFailed());
            }
        }
    }

    //キャラクタリップシンク同期ファイル無し
    private IEnumerator SyncFileLoadFailed()
    {
        // Waits for channel 0 to stop, then returns the mouth to rest and allows the next lip
        // sync.
        while (audiomanager.GetVoiceisPlay(0) == true)
        {
            yield return null;
        }

        mouse_range = 3;
        islipsync = false;
        yield return null;
    }

    //キャラクタリップシンク
    private IEnumerator LipSync(System.IO.StringReader sr)
    {
        string str = sr.ReadToEnd();

        // The data holds comma-separated values, one for every 1/60 s of voice. At 1.5 s into
        // playback the index is 90. ChangeMouse only acts on 0 to 3, so other values leave the
        // image as it was; past the end of the data the last value stays, and an empty one reads 0.
        string[] sarray = str.Split(',');

        // Runs until the voice stops or ADVManager.lipSync turns off; either way the mouth goes
        // back to 3 and islipsync clears.
        while (audiomanager.GetVoiceisPlay(0) == true && ADVManager.lipSync == true)
        {

                //再生位置取得
                int index = (int)(audiomanager.GetVoiceTime(0) * 60);
                // Non-numeric entries also read 0, because TryParse writes 0 on failure.
                if (index < sarray.Length) int.TryParse(sarray[index], out mouse_range);

            yield return null;
        }

        //表情を元に戻す
        mouse_range = 3;
        islipsync = false;
        yield return null;
    }

    //自動口パク
    private IEnumerator AutoMoveMouse()
    {
        // Plays 0, 1, 2, 1, 0 in 0.05 s steps, about 0.25 s, then rests at 3 and clears ismove.
        mouse_range = 0;
        yield return new WaitForSeconds(0.05f);
        mouse_range = 1;
        yield return new WaitForSeconds(0.05f);
        mouse_range = 2;
        yield return new WaitForSeconds(0.05f);
        mouse_range = 1;
        yield return new WaitForSeconds(0.05f);
        mouse_range = 0;
        yield return new WaitForSeconds(0.05f);
        mouse_range = 3;
        ismove = false;
    }

    //口パク状態取得
    public int GetMouseRange()
    {
        return mouse_range;
    }

    //口パク画像取得
    public Sprite RetMouse(int no)
    {
        // Numbers outside 0 to 3 give null.
        switch (no)
        {
            case 0:
                return mouse_00;
            case 1:
                return mouse_01;
            case 2:
                return mouse_02;
            case 3:
                return mouse_03;
            default:
                return null;
        }
    }


    //口の種類確認
    public void CheckMouseType()
    {


        if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange)
        {
            // Same rule as the eye: both the previous and the new number must be below
            // face.Length, and prev_facerange updates either way, so a skipped number is not
            // retried until face_range changes again.
            if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range)
            {
                SetMouseType(_changeface.face_range);
            }
            prev_facerange = _changeface.face_range;
        }
    }


    //口の種類反映
    public void SetMouseType(int no)
    {

        // With _mouseList2, only the first three sprites are replaced from the atlas and mouse_03
        // keeps its earlier sprite; the _mouseList path replaces all four and needs four entries.
        if (_mouseList2.Count > 0)
        {
            //口のタイプ
            //イメージ
            mouse_00 = spriteatlas.GetSprite(_mouseList2[no].List[0]);
            mouse_01 = spriteatlas.GetSprite(_mouseList2[no].List[1]);
            mouse_02 = spriteatlas.GetSprite(_mouseList2[no].List[2]);
        }
        else
        {
            //口のタイプ
            //イメージ
            mouse_00 = _mouseList[no].List[0];
            mouse_01 = _mouseList[no].List[1];
            mouse_02 = _mouseList[no].List[2];
            mouse_03 = _mouseList[no].List[3];

        }
        //口パク
        switch (mouse_range)
        {
            case 0:
                image.sprite = mouse_00;
                break;
            case 1:
                image.sprite = mouse_01;
                break;
            case 2:
                image.sprite = mouse_02;
                break;
            case 3:
                image.sprite = mouse_03;
                break;
        }
        // ChangeMouse reacts only to mouse_range changes, so the current mouth is reapplied here
        // at native size.
        image.SetNativeSize();
    }


    // 口パク列リストを持つクラス
    [Serializable]
    public class MouseList
    {
        // Spriteのリスト
        public List<Sprite> List = new List<Sprite>();

        /// <summary>
        /// Wraps one expression's mouth sprites so the nested list can be serialized in the
        /// Inspector.
        /// </summary>
        public MouseList(List<Sprite> list)
        {
            List = list;
        }
    }

    // 口パク列リスト2を持つクラス
    [Serializable]
    public class MouseList2
    {
        // Sprite名のリスト
        public List<string> List = new List<string>();

        /// <summary>
        /// Same wrapper for sprite names; the atlas path uses three of them and the preload
        /// coroutines use four.
        /// </summary>
        public MouseList2(List<string> list)
        {
            List = list;
        }
    }

    /// <summary>
    /// For expression no, loads the four named sprites one after another: a non-null entry in
    /// FileManager.spriteDic is kept, otherwise Resources.LoadAsync reads FaceParts/&lt;name&gt;,
    /// yielding each frame until done. Results are stored even when null, so a missing asset is
    /// requested again on the next call. Every entry needs four names.
    /// </summary>
    public IEnumerator PreLoadMouseType(int no)
    {
        if (_mouseList2.Count > 0)
        {
            //口のタイプ

            //口左
            Sprite spr;
            FileManager.spriteDic.TryGetValue(_mouseList2[no].List[0], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[no].List[0]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_mouseList2[no].List[0]] = spr;

            }

            //口右
            FileManager.spriteDic.TryGetValue(_mouseList2[no].List[1], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[no].List[1]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_mouseList2[no].List[1]] = spr;

            }

            //口前
            FileManager.spriteDic.TryGetValue(_mouseList2[no].List[2], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[no].List[2]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_mouseList2[no].List[2]] = spr;

            }

            //顎
            FileManager.spriteDic.TryGetValue(_mouseList2[no].List[3], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[no].List[3]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_mouseList2[no].List[3]] = spr;

            }
        }
    }

    //初回起動時に表情差分を裏でロードする
    private IEnumerator PreLoadMouseType()
    {
        // Preloads all expressions in order with the same per-sprite steps, skipping empty lists
        // and the expression currently shown.
        if (_mouseList2.Count > 0)
        {
            //口のタイプ
            for (int i = 0; i < _mouseList2.Count; i++)
            {
                //0.11リリースで左右口と前口差分が別画像に分かれたため0.11以前のデータが存在すると加算対象のリストが存在せずにエラーになってしまうのでそれを回避する
                if (_mouseList2[i].List.Count == 0)
                {
                    continue;
                }

                //現在読み込んでいる差分は飛ばす
                if (_changeface.face_range == i)
                {
                    continue;
                }

                //口左
                Sprite spr;
                FileManager.spriteDic.TryGetValue(_mouseList2[i].List[0], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[i].List[0]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_mouseList2[i].List[0]] = spr;



                }

                //口右
                FileManager.spriteDic.TryGetValue(_mouseList2[i].List[1], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[i].List[1]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_mouseList2[i].List[1]] = spr;



                }

                //口前
                FileManager.spriteDic.TryGetValue(_mouseList2[i].List[2], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[i].List[2]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_mouseList2[i].List[2]] = spr;



                }

                //顎
                FileManager.spriteDic.TryGetValue(_mouseList2[i].List[3], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _mouseList2[i].List[3]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_mouseList2[i].List[3]] = spr;

                }

            }
        }
    }

}
