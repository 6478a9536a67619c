/*
 * Implements every pointer, selection, move and submit handler with an empty body, and holds one
 * Button in target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PushActionByPassButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    public Button target; // もう一つの登録してあるボタンイベントのボタンを押す対象
    /// <summary>
    /// Because this interface is implemented, the EventSystem treats this object as the handler for
    /// clicks and pointer presses on it, so those events stop here instead of passing to a parent
    /// that also handles them.
    /// </summary>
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

    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

    public void OnSelect(BaseEventData eventData)
    {

    }
}
