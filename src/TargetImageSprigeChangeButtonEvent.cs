/*
 * Swaps targetImage to sprite_ON on click, submit, pointer down and select, and back to sprite_OFF
 * on deselect; enter, exit, up and move do nothing. A mouse press therefore keeps the ON sprite
 * until selection moves elsewhere. targetImage must be assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TargetImageSprigeChangeButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Image targetImage;      // 変化させる画像の対象
    [SerializeField] private Sprite sprite_ON;       // 画像がONになっている場合
    [SerializeField] private Sprite sprite_OFF;      // 画像がOFFになっている場合


    public void OnPointerClick(PointerEventData eventData)
    {
        targetImage.sprite = sprite_ON;
        // SetNativeSize resizes the image's RectTransform to the sprite's pixel size, so ON and
        // OFF sprites of different sizes change the layout.
        targetImage.SetNativeSize();
    }

    public void OnSubmit(BaseEventData eventData)
    {
        targetImage.sprite = sprite_ON;
        targetImage.SetNativeSize();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        targetImage.sprite = sprite_OFF;
        targetImage.SetNativeSize();
    }

    public void OnMove(AxisEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        targetImage.sprite = sprite_ON;
        targetImage.SetNativeSize();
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
        targetImage.sprite = sprite_ON;
        targetImage.SetNativeSize();
    }
}
