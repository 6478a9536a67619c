/*
 * Fills the scroll content with card rows: Start calls CardListInit, which destroys earlier rows,
 * orders userCard through CardSortManager, then makes one row per six cards, each cell showing the
 * card's list thumbnail from the illustration database and holding a long-press handler tied to
 * the card pop-up.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chara list: the player's cards in rows of six, each with its list thumbnail and a long press for the card pop-up.
/// </summary>
public class CharaListScrollViewManager : MonoBehaviour
{
    [SerializeField]
    private GameObject contentObj;
    [SerializeField]
    private GameObject charaListLinePrefab;
    [SerializeField]
    private CardPOPUPManager cardPOPUPManager;
    private List<GameObject> objList = new List<GameObject>();
    private List<UserDataController.UserCard> userCard = new List<UserDataController.UserCard>();

    void Start()
    {
        CardListInit();
    }

    // Rebuilds the rows from userPlayData in the lists' default order (level, ascending).
    public void CardListInit()
    {
        // Rows from an earlier call are destroyed first, so calling again rebuilds the list
        // instead of adding rows.
        for (int i = 0; i < objList.Count; i++)
        {
            Destroy(objList[i]);
        }
        objList.Clear();
        CardSortManager.Sort(2, (int)CardSortManager.SHOW_TYPE.SHOW_ALL, (int)CardSortManager.SORT_UPDOWN.SORT_UP, userCard);
        JsonData json = JsonMapper.ToObject((Resources.Load("Json/CardillustrationDataBase") as TextAsset).text);
        GameObject line = null;
        for (int k = 0; k < userCard.Count; k++)
        {
            // Every sixth card starts a row with all cells hidden; for example 8 cards give
            // charaLine0 full and charaLine1 showing cells 0 and 1 only.
            if (k % 6 == 0)
            {
                line = Instantiate(charaListLinePrefab, contentObj.transform, false);
                line.name = "charaLine" + k / 6;
                objList.Add(line);
                for (int i = 0; i < line.transform.childCount; i++)
                {
                    line.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            GameObject cell = line.transform.GetChild(k % 6).gameObject;
            cell.GetComponent<Image>().sprite = Resources.Load<Sprite>(json["CardillustrationDataBase"][userCard[k].card_id.ToString()]["listThumnail"].ToString());
            // Each cell belongs to a freshly made row, so it gets exactly one handler.
            CardListLongPressEvent cllpe = cell.AddComponent<CardListLongPressEvent>();
            cllpe.SetCardPOPUPManager(cardPOPUPManager);
            cllpe.SetId(userCard[k].id);
            cell.SetActive(true);
        }
    }
}
