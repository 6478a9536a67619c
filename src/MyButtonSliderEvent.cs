/*
 * Records a direction from a move event for other code to read once. OnMove reads the raw
 * horizontal and vertical axes and lets the Dleft, Dup, Dright and Ddown buttons override them. If
 * the axis button has just gone down, it also rounds any fraction to ±1. GetMove hands back that
 * direction and zeroes it, and OnDeselect also zeroes it; the other handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

	public class MyButtonSliderEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
        private Vector2 move;
        [Tooltip("Input manager horizontal axis to use for UI navigation.")]
        public string m_HorizontalAxis = "Horizontal";

        [Tooltip("Input manager vertical axis to use for UI navigation.")]
        public string m_VerticalAxis = "Vertical";

	    public void OnPointerClick(PointerEventData eventData)
	    {
	    }

	    public void OnSubmit(BaseEventData eventData)
	    {
	    }

	    public void OnDeselect(BaseEventData eventData)
	    {
            move.x = 0;
            move.y = 0;
        }

	    public void OnMove(AxisEventData eventData)
	    {
	    	move.x = Input.GetAxisRaw(m_HorizontalAxis);
	    	move.y = Input.GetAxisRaw(m_VerticalAxis);

	    	// Later checks win: holding Dleft and Dright gives 1, and Dup and Ddown gives -1. Each
	    	// named button must exist in the Input Manager, or Input.GetButton throws.
	    	if(Input.GetButton("Dleft")){
	    		move.x = -1.0f;
	    	}
	    	if(Input.GetButton("Dup")){
	    		move.y = 1.0f;
	    	}
	    	if(Input.GetButton("Dright")){
	    		move.x = 1.0f;
	    	}
	    	if(Input.GetButton("Ddown")){
	    		move.y = -1.0f;
	    	}
	    

	    // A stick reading of 0.4 on the frame the axis goes down becomes 1; on other frames a
	    // fraction stays as read.
	    if (Input.GetButtonDown(m_HorizontalAxis))
	    {
	      if (move.x < 0)
	      {
	      	move.x = -1f;
	      }
	      if (move.x > 0)
	      {
	      	move.x = 1f;
	      }
	    }
	    if (Input.GetButtonDown(m_VerticalAxis))
	    {
	      if (move.y < 0)
	      {
	      	move.y = -1f;
	      }
	      if (move.y > 0)
	      {
	      	move.y = 1f;
	      }
	    }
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
    public Vector2 GetMove()
    {
        // Read-and-clear: a second call with no move event in between returns zero.
        Vector2 tempMove = move;
        move.x = 0;
        move.y = 0;
        return tempMove;
    }
}
