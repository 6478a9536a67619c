/*
 * Shorthand extension methods that replace or offset a Transform's world or local position, its
 * local Y Euler angle, or a RectTransform's anchored position. The one-component methods read the
 * current vector, build a new one with only that component changed, and assign it back. This is
 * needed because these properties return struct copies, so a single field of them cannot be
 * assigned in place.
 */
using UnityEngine;

/// <summary>
/// Shorthands that set or add to one part of a Transform's or RectTransform's position or rotation.
/// </summary>
public static class TransformExtensions
{
    public static void SetPosition(this Transform transform, float x, float y, float z)
    {
        transform.position = new Vector3(x, y, z);
    }

    public static void AddPosition(this Transform transform, float x, float y, float z)
    {
        transform.position += new Vector3(x, y, z);
    }

    public static void SetLocalPosition(this Transform transform, float x, float y, float z)
    {
        transform.localPosition = new Vector3(x, y, z);
    }

    public static void AddLocalPosition(this Transform transform, float x, float y, float z)
    {
        transform.localPosition += new Vector3(x, y, z);
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        // The whole vector is read first so that y and z survive: (1, 2, 3) with x = 5 becomes (5,
        // 2, 3).
        Vector3 localPosition = transform.localPosition;
        transform.localPosition = new Vector3(x, localPosition.y, localPosition.z);
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 localPosition = transform.localPosition;
        transform.localPosition = new Vector3(localPosition.x, y, localPosition.z);
    }

    public static void SetLocalEulerAnglesY(this Transform transform, float y)
    {
        Vector3 localEulerAngles = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(localEulerAngles.x, y, localEulerAngles.z);
    }

    public static void AddLocalEulerAnglesY(this Transform transform, float y)
    {
        // Adds to the Y angle as Unity reads it back, which is in the range 0 to 360. For example,
        // 350 plus 20 is written as 370, and it later reads back as 10.
        Vector3 localEulerAngles = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y + y, localEulerAngles.z);
    }

    public static void SetAnchoredPosition(this RectTransform rectTransform, float x, float y)
    {
        rectTransform.anchoredPosition = new Vector2(x, y);
    }

    public static void AddAnchoredPosition(this RectTransform rectTransform, float x, float y)
    {
        rectTransform.anchoredPosition += new Vector2(x, y);
    }

    public static void SetAnchoredPositionX(this RectTransform rectTransform, float x)
    {
        // Only x changes; the current anchored y is kept.
        rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
    }

    public static void SetAnchoredPositionY(this RectTransform rectTransform, float y)
    {
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
    }
}
