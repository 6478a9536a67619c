/*
 * Shows a character bust-up by instantiating a body prefab and a face prefab from Resources/chara
 * under two parent objects, chosen by an index into fileList. Start takes the index from
 * SelectCharacter.selectCharacter; ChangeBustUp sets a clamped index and ChangeBustUpAddNum steps
 * with wraparound, both rebuilding through BustUpShow. Each rebuild destroys the previous
 * instances, sets the new face's face_range to firstFaceNo and hands the face object to the body's
 * charatest component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonCharacterBustUpShow : MonoBehaviour {
    public GameObject CharaCreateParent;
    public GameObject FaceCreateParent;
    private GameObject charaobj;
    private GameObject faceobj;

    private int fileNo;

    /// <summary>
    /// One selectable bust-up; a null or empty FaceFileName is derived from FileName.
    /// </summary>
    [System.Serializable]
    public class File
    {
        public string FileName;
        public string FaceFileName;
        public int firstFaceNo;                   
    }

    public List<File> fileList = new List<File>() ;

    // Use this for initialization
    void Start()
    {
        // selectCharacter is used unclamped, so it must be a valid fileList index.
        fileNo = SelectCharacter.selectCharacter;

        BustUpShow();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //立ち絵番号指定
    public void ChangeBustUp(int no)
    {
        fileNo = no;

        // Clamps to the list; with 3 entries, -1 becomes 0 and 5 becomes 2.
        fileNo = fileNo < 0 ? 0 : fileNo;
        fileNo = fileNo >= fileList.Count ? fileList.Count - 1 : fileNo;

        BustUpShow();
    }

    //立ち絵番号増減
    public void ChangeBustUpAddNum(int num)
    {
        fileNo = fileNo + num;

        // With 3 entries, 2 + 1 becomes 0 and 0 - 1 becomes 2; any step past an end lands on the
        // opposite end rather than wrapping by the remainder.
        fileNo = fileNo < 0 ? fileList.Count - 1 : fileNo;
        fileNo = fileNo >= fileList.Count ? 0 : fileNo;
        ChangeBustUp(fileNo);
    }

    //現在の立ち絵表示
    void BustUpShow()
    {
        if (charaobj != null)
        {
            Destroy(charaobj);
        }
        if (faceobj != null)
        {
            Destroy(faceobj);
        }

        string filename = fileList[fileNo].FileName;
        string facefilename = fileList[fileNo].FaceFileName;
        int firstFace = fileList[fileNo].firstFaceNo;

        if (filename != null)
        {
            if (facefilename == null || facefilename == string.Empty)
            {
                // For example, a.prefab gives a_face.prefab and a bare a gives a_face.
                facefilename = System.IO.Path.GetFileNameWithoutExtension(filename) + "_face" + System.IO.Path.GetExtension(filename);
            }

            // Only a .prefab extension in any letter case, or no extension, is handled; for others
            // nothing is shown, since the previous objects are already destroyed.
            if (System.IO.Path.GetExtension(filename).ToUpper() == ".PREFAB" || System.IO.Path.GetExtension(filename) == string.Empty)
            {
                GameObject charaPrefab = null;
                GameObject facePrefab = null;
                faceobj = null;
                charaobj = null;

                // The face is created before the body because the body is handed the face object;
                // prefabs load by name with the extension removed.
                facePrefab = (GameObject)Resources.Load("chara/" + System.IO.Path.GetFileNameWithoutExtension(facefilename));
                if (facePrefab != null)
                {
                    faceobj = Instantiate(facePrefab, new Vector3(0f, 0f, 0f), transform.rotation);
                    faceobj.transform.SetParent(FaceCreateParent.transform, false);
                    faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = firstFace;
                }

                charaPrefab = (GameObject)Resources.Load("chara/" + System.IO.Path.GetFileNameWithoutExtension(filename));
                if (charaPrefab != null)
                {
                    charaobj = Instantiate(charaPrefab, new Vector3(0f, 0f, 0f), transform.rotation);
                    charaobj.transform.SetParent(CharaCreateParent.transform, false);

                    if (faceobj != null)
                    {
                        charaobj.transform.Find("base/face").GetComponent<charatest>().SetRawImage(faceobj);
                    }
                }
            }
        }
    }
}
