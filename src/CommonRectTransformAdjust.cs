/*
 * Offsets a RectTransform from its anchor by half its size toward the inside, plus addX and addY,
 * so that with a centered pivot its matching edge or corner lines up with the anchor point. Awake
 * reads the size and maps the anchors to one of nine presets, and LateUpdate recomputes the
 * position only when the integer width or height changes. Example: TopLeft with width 200 and
 * height 100 gives (100, -50), and BottomRight gives (-100, 50). Anchors are read only in Awake,
 * so later anchor changes are not picked up.
 */
using UnityEngine;

public class CommonRectTransformAdjust : MonoBehaviour
{
	
    public enum Type
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// Not serialized, and never set when the anchors match no preset, so it then stays at its
    /// default, TopLeft.
    /// </summary>
    Type type;
    public int addX;
    public int addY;

    RectTransform RT;

    /// <summary>
    /// Hold sizeDelta truncated to int; halving uses integer division, so a width of 101 gives an
    /// offset of 50.
    /// </summary>
    int width;
    int height;

    // Use this for initialization
    void Awake()
    {
        RT = GetComponent<RectTransform>();
        width = (int)RT.sizeDelta.x;
        height = (int)RT.sizeDelta.y;
        SetAnchorType();
        ChangeAnchoredPosition();
    }

    void Start()
    {

    }

    void LateUpdate()
    {
        // Because the stored values are truncated, a size change that stays within the same
        // integer does not trigger an update.
        if (CheckWidthAndHeghtChange() == true)
        {
            width = (int)RT.sizeDelta.x;
            height = (int)RT.sizeDelta.y;
            ChangeAnchoredPosition();
        }
    }

    void ChangeAnchoredPosition()
    {
        int x = 0;
        int y = 0;

        // MiddleCenter has no case, so x and y stay 0 and only addX and addY apply.
        switch(type)
        {
            case Type.TopLeft:
                x = width / 2;
                y = -(height / 2);
                break;
            case Type.TopCenter:
                x = 0;
                y = -(height / 2);
                break;
            case Type.TopRight:
                x = -(width / 2);
                y = -(height / 2);
                break;
            case Type.MiddleLeft:
                x = width / 2;
                y = 0;
                break;
            case Type.MiddleRight:
                x = -(width / 2);
                y = 0;
                break;
            case Type.BottomLeft:
                x = width / 2;
                y = height / 2;
                break;
            case Type.BottomCenter:
                x = 0;
                y = height / 2;
                break;
            case Type.BottomRight:
                x = -(width / 2);
                y = height / 2;
                break;
        }

        // The extra offsets are added after the preset offset; for example, TopLeft (100, -50)
        // with addX 10 gives x 110.
        RT.SetAnchoredPosition(x + addX, y + addY);
    }

    /// <summary>
    /// Matches only point anchors whose min and max are exactly 0, 0.5 or 1 on each axis, using
    /// exact float comparison; stretched or other anchors match none of the nine checks and leave
    /// type unchanged.
    /// </summary>
    void SetAnchorType()
    {
        if (RT.anchorMax.x == 0f)
        {
            if (RT.anchorMax.y == 1f)
            {
                if (RT.anchorMin.x == 0f)
                {
                    if (RT.anchorMin.y == 1f)
                    {
                        type = Type.TopLeft;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 0.5f)
        {
            if (RT.anchorMax.y == 1f)
            {
                if (RT.anchorMin.x == 0.5f)
                {
                    if (RT.anchorMin.y == 1f)
                    {
                        type = Type.TopCenter;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 1f)
        {
            if (RT.anchorMax.y == 1f)
            {
                if (RT.anchorMin.x == 1f)
                {
                    if (RT.anchorMin.y == 1f)
                    {
                        type = Type.TopRight;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 0f)
        {
            if (RT.anchorMax.y == 0.5f)
            {
                if (RT.anchorMin.x == 0f)
                {
                    if (RT.anchorMin.y == 0.5f)
                    {
                        type = Type.MiddleLeft;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 0.5f)
        {
            if (RT.anchorMax.y == 0.5f)
            {
                if (RT.anchorMin.x == 0.5f)
                {
                    if (RT.anchorMin.y == 0.5f)
                    {
                        type = Type.MiddleCenter;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 1f)
        {
            if (RT.anchorMax.y == 0.5f)
            {
                if (RT.anchorMin.x == 1f)
                {
                    if (RT.anchorMin.y == 0.5f)
                    {
                        type = Type.MiddleRight;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 0f)
        {
            if (RT.anchorMax.y == 0f)
            {
                if (RT.anchorMin.x == 0f)
                {
                    if (RT.anchorMin.y == 0f)
                    {
                        type = Type.BottomLeft;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 0.5f)
        {
            if (RT.anchorMax.y == 0f)
            {
                if (RT.anchorMin.x == 0.5f)
                {
                    if (RT.anchorMin.y == 0f)
                    {
                        type = Type.BottomCenter;
                        return;
                    }
                }
            }
        }
        if (RT.anchorMax.x == 1f)
        {
            if (RT.anchorMax.y == 0f)
            {
                if (RT.anchorMin.x == 1f)
                {
                    if (RT.anchorMin.y == 0f)
                    {
                        type = Type.BottomRight;
                        return;
                    }
                }
            }
        }
    }

    bool CheckWidthAndHeghtChange()
    {
        if (width != (int)RT.sizeDelta.x || height != (int)RT.sizeDelta.y)
        {
            return true;
        }

        return false;
    }
}
