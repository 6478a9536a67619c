using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Gives the pad's focus to a button when the screen starts; a screen that restores its own focus disables this first.
/// </summary>
public class SetFocusButton : MonoBehaviour
{
    [SerializeField]
    private Button focusButton;

    void Start()
    {
        if (focusButton != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(focusButton.gameObject);
        }
    }

    public void SetfocusValue(Button button)
    {
        focusButton = button;
    }
}
