using UnityEngine;

/// <summary>
/// The game's wrapper over the ad network's rewarded videos: shows one for a placement, keeps game audio paused while
/// it is on screen, and on the reward starts that placement's grant (the screen's Update picks it up).
/// </summary>
public class ShowRewardedVideoScript : MonoBehaviour
{
    void OnEnable()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
    }

    // The events are static, so a screen that goes away must stop listening.
    void OnDisable()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
    }

    public void ShowRewardedVideo(string placementName)
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo(placementName);
        }
    }

    void RewardedVideoAdOpenedEvent()
    {
        AudioManager.Instance.PauseAllAudio();
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        switch (placement.getPlacementName())
        {
            case "FREE":
                FragmentManager.addFragmentStart = true;
                break;
            case "LoginBonus":
                LoginBonusManager.addBonusItemStart = true;
                break;
        }
    }

    // The screens' "video started" flags end with the video.
    void RewardedVideoAdClosedEvent()
    {
        FragmentManager.showRewordedVideoStart = false;
        LoginBonusManager.showRewordedVideoStart = false;
        AudioManager.Instance.UnPauseAllAudio();
    }
}
