/*
 * Shows and hides inspector-assigned objects in response to UI events. Click, submit, pointer
 * down, pointer enter and select each switch on ON and every object in ONs, and switch off OFF and
 * every object in OFFs. Deselect, pointer up, pointer exit and OnDisable do the reverse. Each
 * handler has its own bool that can turn it off. Pointer exit reverts only when this object isn't
 * the EventSystem's current selection, so a highlight kept by keyboard or gamepad selection
 * survives the mouse leaving.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyImageSpriteChangeButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    //画像を動かすタイプのボタンイベント

    public GameObject ON;           //表示したいボタンを指定する
    public GameObject OFF;          //表示を切り替えたいオブジェクトを指定する
    public GameObject[] ONs;        //複数のオブジェクトの表示非表示を指定する
    public GameObject[] OFFs;       //複数のオブジェクトの表示非表示を指定する
    /// <summary>
    /// Each flag gates one handler; with a flag off, that event leaves the objects as they are.
    /// </summary>
    public bool onPointerClick =true;
    public bool onSubmit = true;
    public bool onDeselect = true;
    public bool onPointerDown = true;
    public bool onPointerEnter = true;
    public bool onPointerExit = true;
    public bool onPointerUp = true;
    public bool onSelect = true;
    /// <summary>
    /// When true, disabling this component keeps the current shown or hidden state instead of
    /// reverting to the off state.
    /// </summary>
    public bool noOnDisable = false;

    /// <summary>
    /// For a mouse press over the object, enter and down show, up hides, and click, which arrives
    /// after up, shows again, so the objects stay shown after the click.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(!onPointerClick)
        {
            return;
        }
        // ON and OFF may be left unassigned, but the entries of ONs and OFFs are used unchecked,
        // so none may be null.
        if (ON != null)
        {
            ON.SetActive(true);
        }
        if (OFF != null)
        {
            OFF.SetActive(false);
        }
        if (ONs.Length > 0)//オブジェクトをTrueにしている数を取得し0以上であれば実行する
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);//オブジェクトの指定した数だけオブジェクトの表示をONする
            }
        }
        if (OFFs.Length > 0)//オブジェクトをFalseにしている数を取得し0以上であれば実行する
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);//オブジェクトの指定した数だけオブジェクトの表示をOFFする
            }
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (!onSubmit)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(true);
        }
        if (OFF != null)
        {
            OFF.SetActive(false);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deselect reverts even while the pointer is still over the object.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        if (!onDeselect)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(false);
        }
        if (OFF != null)
        {
            OFF.SetActive(true);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(false);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(true);
            }
        }
    }

    public void OnMove(AxisEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!onPointerDown)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(true);
        }
        if (OFF != null)
        {
            OFF.SetActive(false);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!onPointerEnter)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(true);
        }
        if (OFF != null)
        {
            OFF.SetActive(false);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!onPointerExit)
        {
            return;
        }
        // Compared against the EventSystem's selected object, so EventSystem.current must exist
        // when this runs.
        if (EventSystem.current.currentSelectedGameObject != gameObject)
        {
            if (ON != null)
            {
                ON.SetActive(false);
            }
            if (OFF != null)
            {
                OFF.SetActive(true);
            }
            if (ONs.Length > 0)
            {
                for (int i = 0; i < ONs.Length; i++)
                {
                    ONs[i].SetActive(false);
                }
            }
            if (OFFs.Length > 0)
            {
                for (int i = 0; i < OFFs.Length; i++)
                {
                    OFFs[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Unlike pointer exit, this ignores selection, so releasing a press hides the objects even
    /// when this object is selected.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!onPointerUp)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(false);
        }
        if (OFF != null)
        {
            OFF.SetActive(true);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(false);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(true);
            }
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (!onSelect)
        {
            return;
        }
        if (ON != null)
        {
            ON.SetActive(true);
        }
        if (OFF != null)
        {
            OFF.SetActive(false);
        }
        if (ONs.Length > 0)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);
            }
        }
        if (OFFs.Length > 0)
        {
            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Also runs when the GameObject is deactivated or destroyed, so the targets are left in the
    /// off state unless noOnDisable is set.
    /// </summary>
    void OnDisable()
    {
        if (!noOnDisable)
        {
            if (ON != null)
            {
                ON.SetActive(false);
            }
            if (OFF != null)
            {
                OFF.SetActive(true);
            }
            if (ONs.Length > 0)
            {
                for (int i = 0; i < ONs.Length; i++)
                {
                    ONs[i].SetActive(false);
                }
            }
            if (OFFs.Length > 0)
            {
                for (int i = 0; i < OFFs.Length; i++)
                {
                    OFFs[i].SetActive(true);
                }
            }
        }
    }
}
