using UnityEngine;

/// <summary>
/// Fades its object's CanvasGroup: motiontype 1 fades in, 2 fades out, over MOTION_TIME seconds.
/// Setting another motiontype starts that fade; GetAnimationEnd turns true when it has finished.
/// </summary>
public class AlphaMotion : MonoBehaviour
{
    public int motiontype;
    const float MOTION_TIME = 0.2f;

    private CanvasGroup canvasGroup;
    private int playingType;
    private float time;
    private bool animationEnd;

    /// <summary>
    /// Public so a caller can restart the fade of the current motiontype.
    /// </summary>
    public void OnEnable()
    {
        InitAlphaUpdate();
        AlphaUpdate();
    }

    void Update()
    {
        if (motiontype != playingType)
        {
            InitAlphaUpdate();
        }
        time += Time.deltaTime;
        AlphaUpdate();
    }

    /// <summary>
    /// Restarts the fade of the current motiontype from its beginning.
    /// </summary>
    public void InitAlphaUpdate()
    {
        playingType = motiontype;
        time = 0f;
        animationEnd = false;
    }

    void AlphaUpdate()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }
        float rate = Mathf.Clamp01(time / MOTION_TIME);
        if (motiontype == 1)
        {
            canvasGroup.alpha = rate;
        }
        else if (motiontype == 2)
        {
            canvasGroup.alpha = 1f - rate;
        }
        if (rate >= 1f)
        {
            animationEnd = true;
        }
    }

    public void SetAnimationEnd(bool flag)
    {
        animationEnd = flag;
    }

    public bool GetAnimationEnd()
    {
        return animationEnd;
    }
}
