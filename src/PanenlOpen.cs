/*
 * Shows the character selection panel by activating it; calling again while it is active changes
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

//キャラチェンジボタンを押すと着替えのパネルが開く
public class PanenlOpen : MonoBehaviour
{
    //CharaPanel変数を宣言
    public GameObject CharaPanel;

    //カウンター変数を宣言（初期値：0
    private int counter = 0;



    //showPanel()関数を宣言
    public void showPanel()
    {
        CharaPanel.gameObject.SetActive(true);
        
    }
   


}
