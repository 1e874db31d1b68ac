using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives ironSource. It shows rewarded video when AdActionManager asks, throttles interstitials by
/// in-game time and shows a bottom banner.
/// </summary>
public class AdManager : MonoBehaviour
{
    [field: SerializeField]
    public float adMenuDelay { get; private set; } = 1;
    [field: SerializeField]
    public int deathsBeforeAd { get; private set; } = 5;
    /// <summary>
    /// Minimum seconds of in-game time between interstitials. It is static, so the Inspector
    /// doesn't set it.
    /// </summary>
    public static float f_interstitialTimerStartValue = 30f;
    float _f_interstitialTimer;
    bool b_rewardedClosed = false;
    bool b_rewarded = false;
    public static AdManager Instance { get; private set; }

    /// <summary>
    /// While this is false the interstitial timer doesn't advance.
    /// </summary>
    public static bool b_IsInGame = false;

    public event Action AdOverEvent;
    public event Action AdCancelEvent;

    void Awake()
    {
        Instance = this;
        // Set before init so the SDK starts with the saved GDPR choice.
        IronSource.Agent.setConsent(SC_SaveManager.saveContainer.b_gdpr_accepted);
        IronSource.Agent.init("IRONSOURCE_APP_KEY",
                        IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);
        InitiateIronSourceCallbakcs();

        // Players who bought no-ads never load interstitials or banners; rewarded video is still
        // offered on request.
        if (!SC_SaveManager.saveContainer.b_noads)
        {
            IronSource.Agent.loadInterstitial();
            // The banner loads at 5 s and is shown at 10 s. Invoke takes method names as strings,
            // so renaming these methods means updating the strings.
            Invoke("DelayeLoadBanner", 5);
            Invoke("DelayeShowBanner", 10);
        }
    }

    void Start()
    {
        // Done in Start because AdActionManager sets Instance in its Awake.
        AdActionManager.Instance.startAd += PlayAd;
    }

    void Update()
    {
        // Unscaled, so time spent with timeScale at zero during a game still counts toward the
        // gap.
        if (b_IsInGame)
            _f_interstitialTimer += Time.unscaledDeltaTime;
    }

    void DelayeLoadBanner()
    {
        IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
    }

    void DelayeShowBanner()
    {
        IronSource.Agent.displayBanner();
    }

    void PlayAd()
    {
        // If no video is ready, the request is cancelled at once so AdActionManager can take the
        // next one.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            // Cleared before showing so GiveRewardCoroutine waits for this ad's close, and the
            // previous ad's close no longer cancels.
            b_rewardedClosed = false;
            b_rewarded = false;
            StopCoroutine("CancelIfNotRewardedCoroutine");
            Debug.Log("isRewardedVideoAvailableTrue and Show rewarded");
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            AdCancelEvent?.Invoke();
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// The banner is destroyed, not just hidden, and comes back only if it is loaded again.
    /// </summary>
    public void HideAds()
    {
        IronSource.Agent.hideBanner();
        IronSource.Agent.destroyBanner();
    }

    /// <summary>
    /// Shows only when the player hasn't bought no-ads, more than 30 s of in-game time have passed
    /// since the last ad and one is loaded. At 25 s nothing is shown.
    /// </summary>
    public void TryCallInterstitalAd()
    {
        if (!SC_SaveManager.saveContainer.b_noads)
            if (_f_interstitialTimer > f_interstitialTimerStartValue)
                if (IronSource.Agent.isInterstitialReady())
                    IronSource.Agent.showInterstitial();
    }
    //IRONSOURCE CALLBACKS

    //Invoked when the interstitial ad fails to load.
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
    }
    //Invoked when the Interstitial Ad Unit has opened, and user left the application screen.
    //This point can potentially be triggered when moving to browser
    void InterstitialAdShowSucceededEvent()
    {}
    //Invoked when the ad fails to show.
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {}
    // Invoked when end user clicked on the interstitial ad
    void InterstitialAdClickedEvent()
    {}
    //Invoked when the interstitial ad closed and the user goes back to the application screen.
    void InterstitialAdClosedEvent()
    {
        // Loads the next interstitial right away so one is ready at the next check; resetting the
        // timer restarts the gap.
        IronSource.Agent.loadInterstitial();
        _f_interstitialTimer = 0;
    }
    //Invoked when the interstitial ad is ready to be shown.
    void InterstitialAdReadyEvent()
    {}
    //Invoked when the Interstitial Ad Unit has opened
    void InterstitialAdOpenedEvent()
    {}

    // Invoked when the RewardedVideo ad view has opened.
    // Your Activity will lose focus. Please avoid performing heavy
    // tasks till the video ad will be closed.
    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }
    // Invoked when the RewardedVideo ad view is about to be closed.
    // Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
        Debug.Log("RewardedVideoAdClosedEvent");
        b_rewardedClosed = true;
        StartCoroutine("CancelIfNotRewardedCoroutine");
    }

    // Invoked when there is a change in the ad availability status.
    //	@param - available - value will change to true when rewarded videos are available.
    //     You can then show the video by calling showRewardedVideo().
    //     Value will change to false when no videos are available.
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
    }
    // Invoked when the video ad starts playing.
    void RewardedVideoAdStartedEvent()
    {
        Debug.Log("RewardedVideoAdStartedEvent");
    }
    // Invoked when the video ad finishes playing.
    void RewardedVideoAdEndedEvent()
    {
        Debug.Log("RewardedVideoAdEndedEvent");
    }
    // Invoked when the user completed the video and should be rewarded.
    // If using server-to-server callbacks you may ignore this event and wait for the ironSource server callback.
    //	@param - placement - placement object which contains the reward data
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("RewardedVideoAdRewardedEvent " + placement.getPlacementName());
        b_rewarded = true;

        // Stopping first leaves only one waiting coroutine if the rewarded callback repeats, so
        // AdOverEvent fires once. Stopping by name needs the string form of StartCoroutine.
        StopCoroutine("GiveRewardCoroutine");
        StartCoroutine("GiveRewardCoroutine");

    }
    // Invoked when RewardedVideo call to show a rewarded video has failed
    // IronSourceError contains the reason for the failure.
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Debug.Log("RewardedVideoAdShowFailedEvent");
        // A failed show also restarts the interstitial gap and cancels the pending action.
        _f_interstitialTimer = 0;
        AdCancelEvent?.Invoke();
    }

    /// <summary>
    /// Waits for the closed callback so the reward runs after the ad view is gone, whichever of the
    /// two callbacks comes first.
    /// </summary>
    IEnumerator GiveRewardCoroutine()
    {
        while (!b_rewardedClosed)
        {
            yield return null;
        }

        // Restarting the gap keeps an interstitial from following right after a rewarded ad.
        _f_interstitialTimer = 0;
        AdOverEvent?.Invoke();
    }

    /// <summary>
    /// A video closed before its end brings no rewarded callback. The reward may still follow the
    /// close, so it gets a second of real time; then the request is cancelled.
    /// </summary>
    IEnumerator CancelIfNotRewardedCoroutine()
    {
        yield return new WaitForSecondsRealtime(1);
        if (!b_rewarded)
            AdCancelEvent?.Invoke();
    }

    // Invoked when the Banner has been loaded
    void BannerAdLoadedEvent()
    {
        Debug.Log("BannerAdLoadedEvent");
    }

    // Invoked when the banner loading process has failed.
    //	@param description - string - contains information about the failure.
    void BannerAdLoadFailedEvent(IronSourceError error)
    {
        Debug.Log("BannerAdLoadFailedEvent");
        Debug.Log(error.getCode() + error.getDescription());

    }

    // Invoked when end user clicks on the banner ad
    void BannerAdClickedEvent()
    {
        Debug.Log("BannerAdClickedEvent");
    }
    // Notifies the presentation of a full screen content following user click
    void BannerAdScreenPresentedEvent()
    {
        Debug.Log("BannerAdScreenPresentedEvent");
    }
    // Notifies the presented screen has been dismissed
    void BannerAdScreenDismissedEvent()
    {
        Debug.Log("BannerAdScreenDismissedEvent");
    }
    // Invoked when the user leaves the app
    void BannerAdLeftApplicationEvent()
    {
        Debug.Log("BannerAdLeftApplicationEvent");
    }

    /// <summary>
    /// Only the interstitial-closed, rewarded-closed, rewarded and rewarded-show-failed handlers
    /// change game state; the rest log or do nothing.
    /// </summary>
    void InitiateIronSourceCallbakcs()
    {
        //Add Interstitial Events
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

        //Add Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;

        //Add Banner Events
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
    }
}
