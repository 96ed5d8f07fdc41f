// Stand-in for the IronSource ad SDK: no ad network here. Banner loads at once, an
// interstitial is ready once loaded, rewarded video is available after init; showing one
// raises the SDK's events in order (opened, rewarded, closed) and nothing is drawn.
using System;
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();

    internal static void Reset()
    {
        Agent = new IronSource();
        foreach (var field in typeof(IronSourceEvents).GetFields()) field.SetValue(null, null);
    }

    private bool _initialized, _interstitialReady;
    public bool bannerVisible { get; private set; }

    public void init(string appKey)
    {
        _initialized = true;
        Debug.Log("IronSource: init " + appKey);
    }

    /// <summary>
    /// Size and position are ignored and the loaded event fires inside this call. The real SDK
    /// loads the banner over the network and reports later.
    /// </summary>
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) => IronSourceEvents.Raise(IronSourceEvents.onBannerAdLoadedEvent);
    public void displayBanner() => bannerVisible = true;
    public void hideBanner() => bannerVisible = false;

    /// <summary>
    /// Loading here is instant and cannot fail, so onInterstitialAdLoadFailedEvent is never raised.
    /// The real SDK can report a failed load.
    /// </summary>
    public void loadInterstitial() => _interstitialReady = true;
    public bool isInterstitialReady() => _interstitialReady;

    public void showInterstitial(string placement)
    {
        if (!_interstitialReady) return;
        _interstitialReady = false;
        Debug.Log("IronSource: interstitial " + placement);
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdOpenedEvent);
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdClosedEvent);
    }

    public bool isRewardedVideoAvailable() => _initialized;

    public void showRewardedVideo() => showRewardedVideo("DefaultRewardedVideo");

    public void showRewardedVideo(string placementName)
    {
        if (!_initialized) return;
        Debug.Log("IronSource: rewarded video " + placementName);
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdOpenedEvent);
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placementName));
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdClosedEvent);
    }
}

public static class IronSourceEvents
{
    public static Action onBannerAdLoadedEvent;
    public static Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;

    internal static void Raise(Action e) => e?.Invoke();
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    TOP,
    BOTTOM
}

public class IronSourceError
{
    private readonly string _description;
    public IronSourceError(string description) => _description = description;
    public string getDescription() => _description;
}

public class IronSourcePlacement
{
    private readonly string _name;
    public IronSourcePlacement(string name) => _name = name;
    public string getPlacementName() => _name;
}
