/*
 * Closes the clothing UI by deactivating the clothing panel and all four per-character panels, so
 * whichever one ClothPanelOpen opened is hidden. Every field must be assigned, or the call throws
 * partway through.
 */
using UnityEngine;
using UnityEngine.UI;

//右上の××ボタンを押すと着替えのパネルが閉まる
public class ClothPanelClose : MonoBehaviour
{
    //ClothPanel変数を宣言
    public GameObject ClothPanel;

    //Panel1変数を宣言
    public GameObject Panel1;

    //Panel2変数を宣言
    public GameObject Panel2;

    //Panel3変数を宣言
    public GameObject Panel3;

    public GameObject Panel;


    //ClothpanelClose()関数を宣言
    public void ClothpanelClose()
    {
        ClothPanel.gameObject.SetActive(false);

        Panel.gameObject.SetActive(false);
        Panel1.gameObject.SetActive(false);
        Panel2.gameObject.SetActive(false);
        Panel3.gameObject.SetActive(false);
    }
}
