/*
 * Drives the gaze sprite of one eye Image: eye_range 0 to 2 picks eye_00, eye_01 or eye_02, and
 * ChangeEye applies it only when it differs from prev_range. Each frame Update may start a short
 * automatic glance. CheckEyeType then watches the ChangeFace two levels up, and on a new
 * expression number SetEyeType swaps in that expression's three sprites, either by name from a
 * sprite atlas or straight from an Inspector list. The PreLoadEyeType coroutines fetch named
 * sprites from Resources into FileManager.spriteDic, skipping any already cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MoveEye : MonoBehaviour
{
    SpriteAtlas spriteatlas;
    private ChangeFace _changeface;


    public Sprite eye_00;                  //目線notemmy_00
    public Sprite eye_01;                  //目線notemmy_01
    public Sprite eye_02;                  //目線notemmy_02

    public SpriteRenderer _eye_00;                  //目線notemmy_00
    public SpriteRenderer _eye_01;                  //目線notemmy_01
    public SpriteRenderer _eye_02;                  //目線notemmy_02

    [Range(0, 2)]
    public int eye_range;
    private int prev_range;                         //前回の目の向き
    private int prev_facerange;                     //前回の表情
    private bool ismove;                            //自動目線移動中フラグ

    [SerializeField]
    private List<EyeList> _eyeList = new List<EyeList>();       //ユニティ上で設定したリストはこちらに格納される
    [SerializeField]
    private List<EyeList2> _eyeList2 = new List<EyeList2>();       //ユニティ上で設定したリストはこちらに格納される

    private Image image;

    /// <summary>
    /// Shared by both preload coroutines, so it holds only the latest request.
    /// </summary>
    ResourceRequest resReq;


    // Use this for initialization
    void Awake()
    {
        string parentname;
        // Six levels up, a name with exactly three underscore-separated parts, such as a_b_c,
        // selects the atlas Atlas/a_b_c_Atlas; any other name leaves spriteatlas null, so only the
        // Inspector-list path of SetEyeType can work.
        parentname = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
        if (parentname.Split('_').Length == 3)
        {
            spriteatlas = Resources.Load<SpriteAtlas>("Atlas/" + parentname.Split('_')[0] + "_" + parentname.Split('_')[1] + "_" + parentname.Split('_')[2] + "_Atlas");
        }
        // The -1 values match no valid gaze or expression, so the first valid values always count
        // as changes.
        prev_range = -1;
        prev_facerange = -1;
        eye_range = 0;
        // ChangeFace must sit on the grandparent, because CheckEyeType reads it every frame.
        _changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
    }

    // Use this for initialization
    void Start()
    {
        // SetNativeSize resizes the RectTransform to the sprite, and it is repeated after every
        // later swap since the sprites may differ in size.
        image = GetComponent<Image>();
        image.sprite = eye_00;
        image.SetNativeSize();
    }


    void OnEnable()
    {
        // A glance stopped part way would leave ismove true, so Update would never start another;
        // resetting the flag and stopping any leftover sequence lets a fresh glance begin.
        ismove = false;
        StopAllCoroutines();
    }

    // Update is called once per frame
    void Update()
    {
        //目線自動移動
        if (UnityEngine.Random.value < .005f && ismove == false)
        {
            // Random.value below 0.005 gives about a 1 in 200 chance per frame, so at 60 frames
            // per second a glance starts roughly every 3.3 seconds; ismove blocks a second one
            // while the first runs.
            StartCoroutine (AutoMoveEye());
            ismove = true;
        }

        //目の種類反映
        CheckEyeType();

        //目線反映
        ChangeEye();
        

    }

    //目線反映
    private void ChangeEye()
    {

        // Values outside 0 to 2 match no case, so the sprite and prev_range stay as they were.
        if (eye_range != prev_range)
        {

            //目線
            switch (eye_range)
            {
                case 0:
                    prev_range = eye_range;
                    image.sprite = eye_00;
                    break;
                case 1:
                    prev_range = eye_range;
                    image.sprite = eye_01;
                    break;
                case 2:
                    prev_range = eye_range;
                    image.sprite = eye_02;
                    break;
            }
            image.SetNativeSize();
        }
    }

    //自動目線移動
    private IEnumerator AutoMoveEye()
    {
        // Steps the gaze 0, 1, 2, 1, 0 at 0.05 s each, about 0.25 s in all; ChangeEye shows each
        // step on the next frame, and clearing ismove at the end allows the next glance.
        eye_range = 0;
        yield return new WaitForSeconds(0.05f);
        eye_range = 1;
        yield return new WaitForSeconds(0.05f);
        eye_range = 2;
        yield return new WaitForSeconds(0.05f);
        eye_range = 1;
        yield return new WaitForSeconds(0.05f);
        eye_range = 0;
        yield return new WaitForSeconds(0.05f);
        ismove = false;
    }

    //目線状態取得
    public int GetEyeRange()
    {
        return eye_range;
    }

    //目線画像取得
    public Sprite RetEye(int no)
    {
        // Numbers outside 0 to 2 give null.
        switch (no)
        {
            case 0:
                return eye_00;
            case 1:
                return eye_01;
            case 2:
                return eye_02;
            default:
                return null;
        }
    }


    //目の種類確認
    public void CheckEyeType()
    {

        if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange)
        {
            // Both the previous and the new number must be below face.Length, and prev_facerange
            // is updated either way; with 5 faces a change to 7 is skipped, and a later change
            // from 7 to 3 is skipped too, since 5 > 7 fails.
            if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range)
            {
                SetEyeType(_changeface.face_range);
            }
            prev_facerange = _changeface.face_range;
        }
    }


    //目の種類反映
    public void SetEyeType(int no)
    {
        // A non-empty _eyeList2 takes precedence: its names are looked up in spriteatlas, which
        // must have loaded in Awake; otherwise _eyeList supplies the sprites. Either way entry no
        // needs at least three items.
        if (_eyeList2.Count > 0)
        {
            //目のタイプ
            //イメージ
            eye_00 = spriteatlas.GetSprite(_eyeList2[no].List[0]);
            eye_01 = spriteatlas.GetSprite(_eyeList2[no].List[1]);
            eye_02 = spriteatlas.GetSprite(_eyeList2[no].List[2]);
        }
        else
        {
            //目のタイプ
            //イメージ
            eye_00 = _eyeList[no].List[0];
            eye_01 = _eyeList[no].List[1];
            eye_02 = _eyeList[no].List[2];
        }
        //目線
        switch (eye_range)
        {
            case 0:
                image.sprite = eye_00;
                break;
            case 1:
                image.sprite = eye_01;
                break;
            case 2:
                image.sprite = eye_02;
                break;
        }
        // ChangeEye only reacts when eye_range changes, so the switch above reapplies the current
        // gaze with the new set.
        image.SetNativeSize();
    }



    // 表情列リストを持つクラス
    [Serializable]
    public class EyeList
    {
        // Spriteのリスト
        public List<Sprite> List = new List<Sprite>();

        /// <summary>
        /// Wraps one expression's sprites so a list of lists can be serialized and edited in the
        /// Inspector; the constructor keeps the given list reference itself.
        /// </summary>
        public EyeList(List<Sprite> list)
        {
            List = list;
        }
    }

    // 表情列リストを持つクラス
    [Serializable]
    public class EyeList2
    {
        // Sprite名のリスト
        public List<string> List = new List<string>();

        /// <summary>
        /// Same wrapper for sprite names, used by SetEyeType through spriteatlas and by the preload
        /// coroutines through Resources.
        /// </summary>
        public EyeList2(List<string> list)
        {
            List = list;
        }
    }

    /// <summary>
    /// For expression no, loads the three named sprites in order: a non-null cached entry in
    /// FileManager.spriteDic is kept, otherwise Resources.LoadAsync runs on FaceParts/&lt;name&gt;
    /// and the coroutine yields each frame until it finishes. The result is stored even when null,
    /// so a missing asset is requested again next time.
    /// </summary>
    public IEnumerator PreLoadEyeType(int no)
    {
        if (_eyeList2.Count > 0)
        {
            //目のタイプ

            //左目
            Sprite spr;
            FileManager.spriteDic.TryGetValue(_eyeList2[no].List[0], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[no].List[0]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_eyeList2[no].List[0]] = spr;

            }

            //右目
            FileManager.spriteDic.TryGetValue(_eyeList2[no].List[1], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[no].List[1]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_eyeList2[no].List[1]] = spr;

            }

            //顎
            FileManager.spriteDic.TryGetValue(_eyeList2[no].List[2], out spr);

            if (spr != null)
            {
                //素材を取得できています
            }
            else
            {
                //読込開始
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[no].List[2]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }
                spr = resReq.asset as Sprite;

                //読み込み完了->Dicに格納
                FileManager.spriteDic[_eyeList2[no].List[2]] = spr;

            }
        }
    }

    //初回起動時に表情差分を裏でロードする
    private IEnumerator PreLoadEyeType()
    {
        // Preloads every expression's three sprites the same way, one request at a time.
        if (_eyeList2.Count > 0)
        {
            //目のタイプ
            for (int i = 0; i < _eyeList2.Count; i++)
            {
                //0.11リリースで左右目と顎差分が別画像に分かれたため0.11以前のデータが存在すると加算対象のリストが存在せずにエラーになってしまうのでそれを回避する
                if (_eyeList2[i].List.Count == 0)
                {
                    continue;
                }

                //現在読み込んでいる差分は飛ばす
                if (_changeface.face_range == i)
                {
                    continue;
                }

                //左目
                Sprite spr;
                FileManager.spriteDic.TryGetValue(_eyeList2[i].List[0], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[i].List[0]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_eyeList2[i].List[0]] = spr;

                }

                //右目
                FileManager.spriteDic.TryGetValue(_eyeList2[i].List[1], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[i].List[1]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_eyeList2[i].List[1]] = spr;

                }

                //顎
                FileManager.spriteDic.TryGetValue(_eyeList2[i].List[2], out spr);

                if (spr != null)
                {
                    //素材を取得できています
                }
                else
                {
                    //読込開始
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2[i].List[2]);

                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }

                    spr = resReq.asset as Sprite;

                    //読み込み完了->Dicに格納
                    FileManager.spriteDic[_eyeList2[i].List[2]] = spr;
                }

            }
        }
    }
}
