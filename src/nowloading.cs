/*
 * Animates a row of images as a loading indicator. Every 15 frames the orange highlight moves to
 * the next image, wrapping at the end, and the previous image returns to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class nowloading : MonoBehaviour
{
    [SerializeField]
    private Image[] images;

    [SerializeField]
    private Sprite white;

    [SerializeField]
    private Sprite orange;

    int framecount;

    private int prevImageCur = -1;
    private int nowImageCur = -1;

    void Awake()
    {
    }

    void Update()
    {
        // prevImageCur stays -1 only on the very first step, when no image needs resetting.
        if( ( framecount % 15 ) == 0 )
        {
            prevImageCur = nowImageCur;
            nowImageCur++;

            if( nowImageCur >= images.Length )
            {
                nowImageCur = 0;
            }
            images[ nowImageCur ].sprite = orange;
            images[ nowImageCur ].SetNativeSize();

            if( prevImageCur != -1 )
            {
                images[ prevImageCur ].sprite = white;
                images[ prevImageCur ].SetNativeSize();
            }
        }
        framecount++;
    }
}
