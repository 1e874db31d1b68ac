// Stand-in for the ironSource ads SDK: no ad network is reached. Each call prints what it does; a
// shown ad raises the SDK's callbacks at once. Setting IRONSOURCE_FILL=none: no rewarded video.
using System;

public class IronSource
{
    bool interstitialReady;

    public static IronSource Agent { get; } = new IronSource();

    static void Print(string what) => Console.WriteLine("[IronSource] " + what);

    public void setConsent(bool consent) => Print("consent " + consent);
    public void init(string appKey, params string[] adUnits) => Print("init " + string.Join(", ", adUnits));
    public void onApplicationPause(bool isPaused) => Print("pause " + isPaused);

    /// <summary>
    /// Ready at once, and onInterstitialAdReadyEvent is never raised, though the real SDK raises it
    /// when a load completes.
    /// </summary>
    public void loadInterstitial()
    {
        Print("interstitial loaded");
        interstitialReady = true;
    }

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial()
    {
        Print("interstitial shown");
        interstitialReady = false;
        IronSourceEvents.onInterstitialAdOpenedEvent?.Invoke();
        IronSourceEvents.onInterstitialAdShowSucceededEvent?.Invoke();
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    /// <summary>
    /// No onBannerAdLoadedEvent is raised, unlike the real SDK when a banner loads.
    /// </summary>
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) => Print($"banner loaded ({position})");
    public void displayBanner() => Print("banner shown");
    public void hideBanner() => Print("banner hidden");
    public void destroyBanner() => Print("banner destroyed");

    public bool isRewardedVideoAvailable() => Environment.GetEnvironmentVariable("IRONSOURCE_FILL") != "none";

    /// <summary>
    /// Plays and rewards even when isRewardedVideoAvailable is false, where the real SDK reports a
    /// show failure instead.
    /// </summary>
    public void showRewardedVideo()
    {
        Print("rewarded video shown");
        IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdStartedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdEndedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("DefaultRewardedVideo"));
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
        onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent,
        onRewardedVideoAdEndedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent, onBannerAdLoadFailedEvent;
    public static Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent,
        onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description) { this.code = code; this.description = description; }

    public int getCode() => code;
    public string getDescription() => description;
}

public class IronSourcePlacement
{
    readonly string placementName;

    public IronSourcePlacement(string placementName) { this.placementName = placementName; }

    public string getPlacementName() => placementName;
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedVideo", INTERSTITIAL = "interstitial", BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition { TOP, BOTTOM }
