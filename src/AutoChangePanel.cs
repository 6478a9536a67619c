/*
 * Opens a panel when the main character image is showing the sprite held by one particular
 * candidate image.
 */
using UnityEngine;
using UnityEngine.UI;

//オートボタンを押すと着替えのパネルが開く
public class AutoChangePanel : MonoBehaviour
{
    public Image Chara;

    public Image ChangeChara;

    public Image ChangeChara1;

    public Image ChangeChara2;

    public Image ChangeChara3;

    public Image Cloth;

    public Image Cloth1;

    public Image Cloth2;

    public Image Cloth3;

    public Image Cloth4;

    public Image Cloth5;
    

    public GameObject Panel;
  


    public void AutoChange()
    {
        // This compares sprite references, not pixels, so the panel opens only when Chara holds
        // the very sprite object of ChangeChara2; otherwise the call does nothing.
        if (Chara.sprite == ChangeChara2.sprite)
        {
            Panel.gameObject.SetActive(true);
        }
    }

}
