using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Passes the pointer, select and submit events this object gets on to the target Button (the visible copy of a list
/// cell), so tapping this one presses that one. Pointer enter and exit are passed only when onPointerEnter is set.
/// </summary>
public class BypassButtonEvent : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
{
    public Button target;
    public bool onPointerEnter;

    public void OnPointerClick(PointerEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerClickHandler);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onPointerEnter)
        {
            ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerEnterHandler);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onPointerEnter)
        {
            ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerExitHandler);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.selectHandler);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.deselectHandler);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.submitHandler);
    }
}
