/*
 * Lets the player pick a character sprite for one of four display slots. Start finds four
 * candidate images under the character selection panel and four slot images in the title view by
 * hierarchy path. SetNo records which slot is being edited. Dicide then copies the chosen
 * candidate's sprite into that slot and stores the choice in the shared ClothPanelOpen.charaIDs
 * table. SetNo must run before Dicide: no starts at 0, so without it slot 0 is changed.
 */
using UnityEngine;
using UnityEngine.UI;

//選択した画像のIDを受け取る
public class ChangeImage : MonoBehaviour
{
    private Image ChangeChara;

    private Image Chara;

    private Image ChangeChara1;

    private Image Chara1;

    private Image ChangeChara2;

    private Image Chara2;

    private Image ChangeChara3;

    private Image Chara3;

    int no;


    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find only finds active objects, so the selection panel is reached through
        // transform.Find under its canvas, which also finds inactive children. Every path must
        // exist, or the chained call throws NullReferenceException.
        ChangeChara = GameObject.Find("RenderCanvas").transform.Find("CharaPanel/ScrollView/Content/ChangeChara").GetComponent<Image>();
        Chara = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara").GetComponent<Image>();
        ChangeChara1 = GameObject.Find("RenderCanvas").transform.Find("CharaPanel/ScrollView/Content/ChangeChara1").GetComponent<Image>();
        Chara1 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara1").GetComponent<Image>();
        ChangeChara2 = GameObject.Find("RenderCanvas").transform.Find("CharaPanel/ScrollView/Content/ChangeChara2").GetComponent<Image>();
        Chara2 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara2").GetComponent<Image>();
        ChangeChara3 = GameObject.Find("RenderCanvas").transform.Find("CharaPanel/ScrollView/Content/ChangeChara3").GetComponent<Image>();
        Chara3 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara3").GetComponent<Image>();

    }

    

    public void SetNo(int _no)
    {
        this.no = _no;
    }

    public void Dicide(int ClothNo)
    {
        // This stays null for a ClothNo outside 0–3, and the null then clears the slot's sprite
        // below.
        Sprite SelectedSprite = null;
        {  
            switch (ClothNo)
            {
                case 0:
                    SelectedSprite = ChangeChara.sprite;
                    break;
                case 1:
                    SelectedSprite = ChangeChara1.sprite;
                    break;
                case 2:
                    SelectedSprite = ChangeChara2.sprite;
                    break;
                case 3:
                    SelectedSprite = ChangeChara3.sprite;
                    break;
            }

            
        }
        // The choice is recorded before the slot switch, so ClothPanelOpen later opens the
        // clothing panel for this character. A no outside 0–3 throws IndexOutOfRangeException
        // here, before any image changes. Example: with no 2 and ClothNo 1, charaIDs[2] becomes 1
        // and Chara2 shows ChangeChara1's sprite.
        ClothPanelOpen.charaIDs[no] = ClothNo;

        switch (no)
        {
          
            case 0:
                Chara.sprite = SelectedSprite;
                // preserveAspect keeps the sprite from stretching. SetNativeSize then resizes the
                // RectTransform to the sprite's pixel size, so each slot fits whatever sprite it
                // receives.
                Chara.GetComponent<Image>().preserveAspect = true;
                Chara.GetComponent<Image>().SetNativeSize();
                break;
            case 1:
                Chara1.sprite = SelectedSprite;
                Chara1.GetComponent<Image>().preserveAspect = true;
                Chara1.GetComponent<Image>().SetNativeSize();
                break;
            case 2:
                Chara2.sprite = SelectedSprite;
                Chara2.GetComponent<Image>().preserveAspect = true;
                Chara2.GetComponent<Image>().SetNativeSize();
                break;
            case 3:
                Chara3.sprite = SelectedSprite;
                Chara3.GetComponent<Image>().preserveAspect = true;
                Chara3.GetComponent<Image>().SetNativeSize();
                break;


        }


    }






}
