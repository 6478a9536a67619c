// Stand-in for the IronSource ad SDK (IronSource.Agent, IronSourceEvents, IronSourceError, IronSourcePlacement).
// No ad network: everything answers at once, inside the call. loadInterstitial makes an interstitial ready
// (onInterstitialAdReadyEvent); showInterstitial fires opened, show succeeded, then closed, and the ad is used up
// until the next load; showing with none ready fires onInterstitialAdShowFailedEvent. Rewarded videos are
// always available; showRewardedVideo fires opened, rewarded (with the placement named), then closed.
using System;
using UnityEngine;

public class IronSourceError { }

public class IronSourcePlacement
{
    private readonly string placementName;
    public IronSourcePlacement(string placementName) { this.placementName = placementName; }
    public string getPlacementName() { return placementName; }
}

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    internal static void InterstitialReady() { if (onInterstitialAdReadyEvent != null) onInterstitialAdReadyEvent(); }
    internal static void InterstitialShown()
    {
        if (onInterstitialAdOpenedEvent != null) onInterstitialAdOpenedEvent();
        if (onInterstitialAdShowSucceededEvent != null) onInterstitialAdShowSucceededEvent();
        if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent();
    }
    internal static void InterstitialShowFailed(IronSourceError e) { if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(e); }
    internal static void RewardedVideoShown(IronSourcePlacement placement)
    {
        if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent();
        if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement);
        if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent();
    }
}

public class IronSource
{
    private static readonly IronSource agent = new IronSource();
    private bool interstitialReady;

    public static IronSource Agent { get { return agent; } }

    public bool isInterstitialReady() { return interstitialReady; }

    public void loadInterstitial()
    {
        interstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            IronSourceEvents.InterstitialShowFailed(new IronSourceError());
            return;
        }
        interstitialReady = false;
        IronSourceEvents.InterstitialShown();
    }

    public bool isRewardedVideoAvailable() { return true; }
    public void showRewardedVideo(string placementName)
    {
        IronSourceEvents.RewardedVideoShown(new IronSourcePlacement(placementName));
    }
}
