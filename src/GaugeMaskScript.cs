/*
 * Clips a gauge by sliding a mask RectTransform along one axis and moving its targets by the
 * opposite amount. LateUpdate recomputes positions only when value or type has changed since the
 * last run, and ExecuteInEditMode lets this happen in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]

public class GaugeMaskScript : MonoBehaviour
{


    public enum Type
    {
        LeftToRight, RightToLeft, TopToBottom, BottomToTop,
    }

    /// <summary>
    /// Fill fraction: 1 leaves everything at offset zero, while 0 shifts by the mask's full width
    /// or height.
    /// </summary>
    [Range(0, 1)]
    public float value = 1.0f;
    [SerializeField]
    private Type type;

    public GameObject[] targets;

    /// <summary>
    /// Awake copies value, and prevType starts at LeftToRight, so the first recompute happens only
    /// once value changes or when the type is not LeftToRight.
    /// </summary>
    private float prevValue;
    private Type prevType;

    void Awake()
    {
        this.prevValue = this.value;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    void LateUpdate()
    {
        if (this.value != this.prevValue || this.type != this.prevType)
        {
            MaskFunc();
        }
    }

    void MaskFunc()
    {
        RectTransform RT = (RectTransform)this.GetComponent("RectTransform");
        RectTransform[] targetRTs = new RectTransform[targets.Length];

        for (int i = 0; i < targetRTs.Length; i++)
        {
            targetRTs[i] = (RectTransform)this.targets[i].GetComponent("RectTransform");
        }

        float workValue = 0;

        switch (this.type)
        {
            default:

                break;
            case Type.LeftToRight:
            case Type.RightToLeft:
                // Hidden length is the mask size times the empty fraction, so a width of 200 and a
                // value of 0.25 give 150.
                workValue = RT.sizeDelta.x * (1.0f - this.value);
                break;
            case Type.TopToBottom:
            case Type.BottomToTop:
                workValue = RT.sizeDelta.y * (1.0f - this.value);
                break;
        }

        switch (this.type)
        {
            default:

                break;
            case Type.LeftToRight:
            case Type.TopToBottom:
                // LeftToRight and TopToBottom pass the length as is; the other two pass it
                // negated.
                SetPosition(RT, targetRTs, workValue);
                break;
            case Type.RightToLeft:
            case Type.BottomToTop:
                SetPosition(RT, targetRTs, -workValue);
                break;
        }

        this.prevValue = this.value;
        this.prevType = this.type;
    }




    void SetPosition(RectTransform RT, RectTransform[] targetRTs, float setValue)
    {
        switch (this.type)
        {
            default:

                break;
            case Type.LeftToRight:
            case Type.RightToLeft:
                // The mask gets the negated offset and each target the offset itself, so
                // LeftToRight with 150 puts the mask at x -150 and the targets at x 150; the other
                // axis is reset to zero.
                RT.SetAnchoredPositionX(-setValue);
                RT.SetAnchoredPositionY(0.0f);
                for (int i = 0; i < targetRTs.Length; i++)
                {
                    targetRTs[i].SetAnchoredPositionX(setValue);
                    targetRTs[i].SetAnchoredPositionY(0.0f);
                }
                break;
            case Type.TopToBottom:
            case Type.BottomToTop:
                RT.SetAnchoredPositionY(-setValue);
                RT.SetAnchoredPositionX(0.0f);
                for (int i = 0; i < targetRTs.Length; i++)
                {
                    targetRTs[i].SetAnchoredPositionY(setValue);
                    targetRTs[i].SetAnchoredPositionX(0.0f);
                }
                break;
        }
    }


}
