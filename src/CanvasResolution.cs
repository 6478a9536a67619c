using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャンバスの解像度を合わせるためのスクリプト
/// </summary>
public class CanvasResolution : MonoBehaviour
{
    private int width;
    private int height;

    private CanvasScaler canvasscaler;

    /// <summary>
    /// Uses the screen pixel size as the reference resolution, so the canvas scales 1:1 with the
    /// screen.
    /// </summary>
    void Awake()
    {
        width = Screen.width;
        height = Screen.height;
        canvasscaler = GetComponent<CanvasScaler>();
        canvasscaler.referenceResolution = new Vector2(width, height);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Updated every frame so that resizing the window or rotating the screen keeps the 1:1
        // scale.
        width = Screen.width;
        height = Screen.height;
        canvasscaler.referenceResolution = new Vector2(width, height);
    }
}
