/*
 * Changes one of four character display slots to an outfit sprite. Start loads eight outfit
 * sprites from Resources and finds the four slot images by hierarchy path. SetNo chooses the slot,
 * and Dicide, given an outfit index from 0 to 7, puts that sprite into the slot. Unlike
 * ChangeImage, it leaves ClothPanelOpen.charaIDs untouched, so the character recorded for the
 * slot, and the clothing panel that opens next, stay the same.
 */
using UnityEngine;
using UnityEngine.UI;

//選択した画像のIDを受け取る
public class ClothChangeImage : MonoBehaviour
{
    private Sprite Cloth;
    private Image Chara;

    private Sprite Cloth1;
    private Image Chara1;

    private Sprite Cloth2;
    private Image Chara2;

    private Sprite Cloth3;
    private Image Chara3;

    private Sprite Cloth4;
    private Sprite Cloth5;
    private Sprite Cloth6;
    private Sprite Cloth7;

    int no;



    void Start()
    {
        // Resources.Load returns null when no sprite exists at the path under a Resources folder.
        // A missing asset therefore makes its outfit index clear the slot instead of failing.
        Cloth = Resources.Load<Sprite>("DCGSCloth/四之宮渓_U_Edit_S");
        Cloth1 = Resources.Load<Sprite>("DCGSCloth/四之宮稜平_School_Edit_S");
        Cloth2 = Resources.Load<Sprite>("DCGSCloth/四之宮稜平_U_Edit_S");
        Cloth3 = Resources.Load<Sprite>("DCGSCloth/四之宮航平_M_Edit_S");
        Cloth4 = Resources.Load<Sprite>("DCGSCloth/四之宮航平_U_Edit_S");
        Cloth5 = Resources.Load<Sprite>("DCGSCloth/四之宮航平_School_Edit_S");
        Cloth6 = Resources.Load<Sprite>("DCGSCloth/四之宮蒼_M_Edit_S");
        Cloth7 = Resources.Load<Sprite>("DCGSCloth/四之宮蒼_School_Edit_S");

        // The slot images must be active when Start runs, because GameObject.Find skips inactive
        // objects and a null result throws here.
        Chara = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara").GetComponent<Image>();
        Chara1 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara1").GetComponent<Image>();
        Chara2 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara2").GetComponent<Image>();
        Chara3 = GameObject.Find("RenderCanvas/Title1/Show/ScrollView/Content/GameObject/Chara3").GetComponent<Image>();

    }

    


    public void SetNo(int _no)
    {
        this.no = _no;
    }

    public void Dicide(int ClothNo)
    {
        // ClothNo picks one of the eight cached sprites; any other value leaves null, which
        // empties the slot.
        Sprite SelectedSprite = null;
        {
            switch (ClothNo)
            {
                case 0:
                    SelectedSprite = Cloth;
                    break;
                case 1:
                    SelectedSprite = Cloth1;
                    break;
                case 2:
                    SelectedSprite = Cloth2;
                    break;
                case 3:
                    SelectedSprite = Cloth3;
                    break;
                case 4:
                    SelectedSprite = Cloth4;
                    break;
                case 5:
                    SelectedSprite = Cloth5;
                    break;
                case 6:
                    SelectedSprite = Cloth6;
                    break;
                case 7:
                    SelectedSprite = Cloth7;
                    break;



            }


        }
        // no comes from SetNo and defaults to 0; a value outside 0–3 changes nothing. Example:
        // SetNo(1) followed by Dicide(5) puts the sixth loaded sprite on Chara1.
        switch (no)
        {

            case 0:
                Chara.sprite = SelectedSprite;
                // The aspect is kept and the RectTransform is sized to the sprite's native pixels,
                // so outfits of different dimensions show unstretched.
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
