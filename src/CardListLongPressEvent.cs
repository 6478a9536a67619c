/*
 * Turns a press held on a card list entry into a popup request by counting frames. OnPointerDown
 * starts the count, and OnPointerUp and OnPointerExit stop it. While the press lasts, Update adds
 * one each frame. When the count reaches 60, Update looks in
 * UserDataController.userPlayData.user_card for the card whose id matches the one given to SetId,
 * hands it to the CardPOPUPManager given to SetCardPOPUPManager, and resets.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CardListLongPressEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    private int count;
    private bool countstart;
    private bool UpdateStop;
    private CardPOPUPManager cardPOPUPManager;
    private int cardNo;
    private int id;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While UpdateStop is true, any press in progress is dropped every frame.
        if (UpdateStop == false)
        {
            if (countstart)
            {
                // Fires on the 61st Update after the press, since count first climbs from 0 to 60;
                // at 60 fps that is just over one second.
                if (count >= 60)
                {
                    // Matches on id only, not cardNo. If no card matches, nothing is shown but the
                    // count still resets.
                    for(int i = 0; i < UserDataController.userPlayData.user_card.Count; i++)
                    {
                        if(UserDataController.userPlayData.user_card[i].id == id)
                        {
                            cardPOPUPManager.PushFunc(UserDataController.userPlayData.user_card[i]);
                            break;
                        }
                    }
                    countstart = false;
                    count = 0;
                }
                // Also runs right after the reset, leaving count at 1, but the next frame sees
                // countstart false and sets it back to 0.
                count += 1;
            }
            else
            {
                count = 0;
            }
        }
        else
        {
            countstart = false;
            count = 0;
        }
    }

    /// <summary>
    /// Must be set before a long press completes, since Update calls PushFunc on this reference.
    /// </summary>
    public void SetCardPOPUPManager(CardPOPUPManager _cardPOPUPManager)
    {
        cardPOPUPManager = _cardPOPUPManager;
    }

    public CardPOPUPManager GetCardPOPUPManager()
    {
        return cardPOPUPManager;
    }

    public void SetCardNo(int _cardNo)
    {
        cardNo = _cardNo;
    }
    public int GetCardNo()
    {
        return cardNo;
    }

    public void SetId(int _id)
    {
        id = _id;
    }
    public int GetId()
    {
        return id;
    }

    void OnDrag(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnSubmit(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnMove(AxisEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        countstart = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        countstart = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        countstart = false;
    }

    public void OnSelect(BaseEventData eventData)
    {
    }
}
