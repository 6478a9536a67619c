// Stand-in for SpriteStudio 5's Script_SpriteStudio_Root (the animation player of an SS5 effect). Nothing is
// drawn: it records whether the animation plays (AnimationCheckPlay).
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle { NO_CHANGE = -1 }

    public bool FlagHideForce;
    private bool playing;

    // -1 (0 for the rate, NO_CHANGE for the style) keeps the current animation's setting.
    public bool AnimationPlay(int No = -1, int TimesPlay = -1, int FrameInitial = -1, float RateTime = 0f,
                              PlayStyle KindStylePlay = PlayStyle.NO_CHANGE)
    {
        playing = true;
        return true;
    }

    public void AnimationStop() { playing = false; }

    public bool AnimationCheckPlay() { return playing; }
}
