/*
 * Hides the character selection panel by deactivating its GameObject when CharapanelClose is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

//右上の××ボタンを押すと着替えのパネルが閉まる
public class PanelClose : MonoBehaviour
{
    //CharaPanel変数を宣言
    public GameObject CharaPanel;

   
    //CharapanelClose()関数を宣言
    public void CharapanelClose()
    { 
        CharaPanel.gameObject.SetActive(false);

    }

  
}
