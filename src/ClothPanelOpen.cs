/*
 * Opens the clothing panel that fits the character currently shown in a display slot. The static
 * charaIDs table, written by ChangeImage.Dicide, maps each of four slots to a character index.
 * ClothShowPanel reads the entry for the given slot and activates the matching panel. Start fills
 * the slot and candidate references by hierarchy path.
 */
using UnityEngine;
using UnityEngine.UI;

//着替えボタンを押すと着替えのパネルが開く
public class ClothPanelOpen : MonoBehaviour
{

    //Chara変数を宣言
    public GameObject Chara;

    //Chara1変数を宣言
    public GameObject Chara1;

    //Chara2変数を宣言
    public GameObject Chara2;

    //Chara3変数を宣言
    public GameObject Chara3;

    public GameObject ChangeChara;

    public GameObject ChangeChara1;

    public GameObject ChangeChara2;

    public GameObject ChangeChara3;

    public GameObject Panel;

    public GameObject Panel1;

    public GameObject Panel2;

    public GameObject Panel3;

    public GameObject Panel4;

    //ClothPanel変数を宣言
    public GameObject ClothPanel;

    /// <summary>
    /// This is static so ChangeImage can update it without a reference. It starts as the identity
    /// mapping, where slot n shows character n, and keeps its values across scene loads.
    /// </summary>
    public static int[] charaIDs = { 0, 1, 2, 3 };

    public void Start()
    {
        this.Chara = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara");
        this.Chara1 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara1");
        this.Chara2 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara2");
        this.Chara3 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara3");

        // transform.Find searches below this object, so these paths require the selection panel to
        // be a child of the object carrying this script.
        this.ChangeChara = transform.Find("CharaPanel/ScrollView/Content/ChangeChara").gameObject;
        this.ChangeChara1 = transform.Find("CharaPanel/ScrollView/Content/ChangeChara1").gameObject;
        this.ChangeChara2 = transform.Find("CharaPanel/ScrollView/Content/ChangeChara2").gameObject;
        this.ChangeChara3 = transform.Find("CharaPanel/ScrollView/Content/ChangeChara3").gameObject;

    }

    //ClothShowPanel()関数を宣言
    public void ClothShowPanel(int no)
    {
        // Indices 0–3 open Panel through Panel3, and any other stored value falls back to
        // ClothPanel. A no outside 0–3 throws IndexOutOfRangeException. Example: once ChangeImage
        // has set charaIDs[1] to 3, ClothShowPanel(1) activates Panel3.
        if(charaIDs[no] == 0)
        {
            Panel.gameObject.SetActive(true);
        }
        else if (charaIDs[no] == 1)
        {
            Panel1.gameObject.SetActive(true);
        }
        else if (charaIDs[no] == 2)
        {
            Panel2.gameObject.SetActive(true);
        }
        else if (charaIDs[no] == 3)
        {
            Panel3.gameObject.SetActive(true);
        }
        else
        {
            ClothPanel.gameObject.SetActive(true);
        }
        
        
    }
    
}
