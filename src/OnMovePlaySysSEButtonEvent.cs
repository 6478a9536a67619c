/*
 * When a move event arrives and this object is not the current selection, plays the sysse_select
 * sound through the AudioManager cached in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnMovePlaySysSEButtonEvent : MonoBehaviour, IMoveHandler
{
    private AudioManager audiomanager;

    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    public void OnMove(AxisEventData eventData)
    {
        if (EventSystem.current.currentSelectedGameObject != gameObject)
        {
            audiomanager.PlaySysSEStart("sysse_select");
        }
    }
}
