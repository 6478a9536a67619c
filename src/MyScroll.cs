/*
 * Snaps a ScrollRect to whole item indices from 0 to max. Drag events turn the normalized scroll
 * position into an index, while DecNum, AddNum and SetNum change the index and move the scroll
 * position to match. Each change then updates an optional label or deck number, chosen by the
 * active scene. ButtonUpdate leaves only the current item's button interactable and shows or hides
 * the arrows. With Loop set, going past either end wraps to the other end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MyScroll : MonoBehaviour, IEndDragHandler, IDragHandler
{
    private ScrollRect scrollRect;

    [SerializeField]
    private float startnum;

    [SerializeField]
    private bool Loop;

    [SerializeField]
    private Button leftButton;

    [SerializeField]
    private Button rightButton;

    [SerializeField]
    private Button topButton;

    [SerializeField]
    private Button bottomButton;

    [SerializeField]
    private GameObject Content;

    [SerializeField]
    private Text text;

    [SerializeField]
    private _LiveManager liveManager;

    /// <summary>
    /// Indexed by num, so when non-empty it needs an entry for every index from 0 to max.
    /// </summary>
    public List<Button> buttons = new List<Button>();

    /// <summary>
    /// Last normalized position read during a drag; only the drag handlers read it back.
    /// </summary>
    private float pos;
    private int num;
    /// <summary>
    /// Index before the last change; ButtonUpdate uses it to turn that item's button back off.
    /// </summary>
    private int prevnum;

    [SerializeField]
    private float max = 8.0f;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        // Turns the inspector's item count into the highest index: the default 8 gives indices 0
        // to 7.
        max -= 1.0f;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Start only refreshes the label and does not move the scroll position, so num begins at
        // 0.
        if (text != null || liveManager != null)
        {
            TextUpdate();
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (scrollRect.vertical)
        {
            // Clamping to -1..2 limits overscroll past the ends before the index is computed.
            pos = Mathf.Clamp(GetComponent<ScrollRect>().verticalNormalizedPosition, -1.0f, 2.0f);

            prevnum = num;
            // Vertical positions run from 1 at the top to 0 at the bottom, so the top maps to
            // index 0. With max 7, a position of 0.6 gives round(7 - 4.2) = 3.
            num = Mathf.RoundToInt(max - (max * pos));

            // Overscroll gives an index outside 0..max. Loop wraps it to the far end; otherwise it
            // is held at the near end.
            if (num < 0)
            {
                if (Loop)
                {
                    pos = 1.0f;
                    num = (int)max;
                }
                else
                {
                    pos = 0.0f;
                    num = 0;
                }
            }
            if (num > max)
            {
                if (Loop)
                {
                    pos = 0.0f;
                    num = 0;
                }
                else
                {
                    pos = 1.0f;
                    num = (int)max;
                }
            }
        }
        else if (scrollRect.horizontal)
        {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().horizontalNormalizedPosition, -1.0f, 2.0f);

            prevnum = num;
            // Horizontal positions run left to right. With max 7, 0.6 gives 4, and an overscroll
            // of -0.2 gives -1, which then wraps or clamps.
            num = Mathf.RoundToInt(max * pos);

            if (num < 0)
            {
                if (Loop)
                {
                    pos = 1.0f;
                    num = (int)max;
                }
                else
                {
                    pos = 0.0f;
                    num = 0;
                }
            }
            if (num > max )
            {
                if (Loop)
                {
                    pos = 0.0f;
                    num = 0;
                }
                else
                {
                    pos = 1.0f;
                    num = (int)max;
                }
            }
        }
        if (text != null || liveManager != null)
        {
            TextUpdate();
        }

        // During a drag the ScrollRect keeps its own position; only the label and buttons follow
        // the index.
        ButtonUpdate();
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (scrollRect.vertical)
        {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().verticalNormalizedPosition, -1.0f, 2.0f);

            prevnum = num;
            num = Mathf.RoundToInt(max - (max * pos));

            if (num < 0)
            {
                if (Loop)
                {
                    pos = 1.0f;
                    num = (int)max;
                }
                else
                {
                    pos = 0.0f;
                    num = 0;
                }
            }
            if (num > max)
            {
                if (Loop)
                {
                    pos = 0.0f;
                    num = 0;
                }
                else
                {
                    pos = 1.0f;
                    num = (int)max;
                }
            }
        }
        else if (scrollRect.horizontal)
        {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().horizontalNormalizedPosition, -1.0f, 2.0f);

            prevnum = num;
            num = Mathf.RoundToInt(max * pos);

            if (num < 0)
            {
                if (Loop)
                {
                    pos = 1.0f;
                    num = (int)max;
                }
                else
                {
                    pos = 0.0f;
                    num = 0;
                }
            }
            if (num > max)
            {
                if (Loop)
                {
                    pos = 0.0f;
                    num = 0;
                }
                else
                {
                    pos = 1.0f;
                    num = (int)max;
                }
            }
        }
        // Unlike OnDrag, ending a drag snaps the ScrollRect to the exact position of the chosen
        // index.
        ScrollUpdate();

        if (text != null || liveManager != null)
        {
            TextUpdate();
        }

        ButtonUpdate();
    }

    public int GetNum()
    {
        return num;
    }

    public void SetNum(int no)
    {
        prevnum = num;
        // There is no range check, so callers must pass an index from 0 to max.
        num = no;

        ScrollUpdate();

        if (text != null || liveManager != null)
        {
            TextUpdate();
        }

        ButtonUpdate();
    }

    public void ScrollUpdate()
    {
        if (scrollRect.vertical)
        {
            // Inverse of the drag mapping: with max 7, index 3 gives (7 - 3) / 7 ≈ 0.571
            // vertically and 3 / 7 ≈ 0.429 horizontally. Because max is a float, these are not
            // integer divisions.
            scrollRect.verticalNormalizedPosition = (max - num) / max;
        }
        else if (scrollRect.horizontal)
        {
            scrollRect.horizontalNormalizedPosition = num / max;
        }
    }

    public void DecNum()
    {
        prevnum = num;
        num--;
        // Stepping below 0 goes to max with Loop and stays at 0 without it; AddNum mirrors this at
        // the top end.
        if (num < 0)
        {
            if (Loop)
            {
                num = (int)max;
            }
            else
            {
                num = 0;
            }
        }

        ScrollUpdate();
        if (text != null || liveManager != null)
        {
            TextUpdate();
        }

        ButtonUpdate();
    }

    public void AddNum()
    {
        prevnum = num;
        num++;
        if (num > max)
        {
            if (Loop)
            {
                num = 0;
            }
            else
            {
                num = (int)max;
            }
        }

        ScrollUpdate();
        if (text != null || liveManager != null)
        {
            TextUpdate();
        }


        ButtonUpdate();
    }

    /// <summary>
    /// Sets interactable afresh on every button, unlike ButtonUpdate, which only touches the
    /// previous and current ones.
    /// </summary>
    public void ButtonInit()
    {
        for (int a = 0; a < buttons.Count; a++)
        {
            if (a == num)
            {
                buttons[a].interactable = true;
            }
            else
            {
                buttons[a].interactable = false;
            }
        }
    }

    /// <summary>
    /// 表現用関数
    /// </summary>
    public void ButtonUpdate()
    {
        if (buttons.Count > 0)
        {
            // Only the previous and current buttons change, so all others must already be off, as
            // ButtonInit leaves them.
            if (prevnum >= 0)
            {
                buttons[prevnum].interactable = false;
            }
            if (num >= 0)
            {
                buttons[num].interactable = true;
            }
        }

        // Without Loop, the left and top arrows hide at index 0 and the right and bottom arrows
        // hide at max. With Loop, every assigned arrow stays visible.
        if (!Loop)
        {
            if (leftButton != null)
            {
                if (num <= 0)
                {
                    leftButton.gameObject.SetActive(false);
                }
                else
                {
                    leftButton.gameObject.SetActive(true);
                }
            }

            if (rightButton != null)
            {
                if (max <= num)
                {
                    rightButton.gameObject.SetActive(false);
                }
                else
                {
                    rightButton.gameObject.SetActive(true);
                }
            }

            if (topButton != null)
            {
                if (num <= 0)
                {
                    topButton.gameObject.SetActive(false);
                }
                else
                {
                    topButton.gameObject.SetActive(true);
                }
            }

            if (bottomButton != null)
            {
                if (max <= num)
                {
                    bottomButton.gameObject.SetActive(false);
                }
                else
                {
                    bottomButton.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (leftButton != null)
            {
                leftButton.gameObject.SetActive(true);
            }

            if (rightButton != null)
            {
                rightButton.gameObject.SetActive(true);
            }

            if (topButton != null)
            {
                topButton.gameObject.SetActive(true);
            }

            if (bottomButton != null)
            {
                bottomButton.gameObject.SetActive(true);
            }
        }
    }

    private void TextUpdate()
    {
        string name = SceneManager.GetActiveScene().name;
        // The scene decides what an index change does. "Live" shows the live number counting from
        // 1, and "Live_Start" passes the index to UpdateDeckNo. "Live_SupportSelect" and any other
        // scene do nothing.
        switch (name)
        {
            case "Live_SupportSelect":
                break;
            case "Live":
                if (text != null)
                {
                    text.text = "ライブ" + (num + 1).ToString();
                }
                break;
            case "Live_Start":
                if (liveManager != null)
                {
                    liveManager.UpdateDeckNo(num);
                }
                break;
        }

    }

    public void SetMax(int _max)
    {
        // Stored as given, without the subtraction Awake applies, so SetMax(5) allows indices 0 to
        // 5. num is not re-clamped here.
        max = _max;
    }
}
