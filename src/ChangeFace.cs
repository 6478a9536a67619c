/*
 * Holds the expression number face_range, limited to 0–99 in the Inspector, and the face array
 * that the eye and mouth components compare it against; Start also parses a character number from
 * an ancestor's name. Update, and Awake when ADVManager.skip is set, only record each new
 * non-negative face_range in prev_range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeFace : MonoBehaviour
{
    [Range(0, 99)]
    public int face_range;
    private int prev_range;                         //前回の表情

    public GameObject[] face;
    private bool destroyed;
    private GameObject _face;

    public int charaNo;

    private void Awake()
    {
        prev_range = -1;
        if (ADVManager.skip)
         ChangeFaceType();
    }

    private void Start()
    {
        
        //キャラクタ番号取得 ※キャラクタ番号はオブジェクトの名前から判断
        var str = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
        str = str.Replace("chara", string.Empty);
        str = str.Split('_')[0];
        try
        {
            charaNo = int.Parse(str);
        }
        catch
        {
            Debug.Log("charaNo failed");
        }
    }

    private void Update()
    {
        //表情反映
        ChangeFaceType();
    }

    //表情反映
    private void ChangeFaceType()
    {

        if (face_range >= 0 && face_range != prev_range)
        {
            prev_range = face_range;

        }
    }
    

    private void InitFaceObject()
    {
    }

    [System.Serializable]
    public class ChinList
    {
        public List<Sprite> List = new List<Sprite>();
        public ChinList(List<Sprite> list)
        {
            List = list;
        }
    }



}
