// Stand-in for the ironSource ads SDK: rewarded videos are always available and play over the next frames; no network.
using System;
using System.Collections.Generic;

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO => "rewardedVideo";
    public static string OFFERWALL => "offerwall";
}

/// <summary>Rewards are always reported on the client here, so the setting changes nothing.</summary>
public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool status) { }
}

public class IronSourceError { }

public class IronSourcePlacement { }

public static class IronSourceEvents
{
    public static event Action onOfferwallClosedEvent;
    public static event Action onOfferwallOpenedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    /// <summary>Opened, started, ended, rewarded, closed: one per frame from the next frame on.</summary>
    internal static void PlayRewardedVideo(Action done)
    {
        ServiceRunner.Steps(
            () => ServiceRunner.Live(ref onRewardedVideoAdOpenedEvent)?.Invoke(),
            () => ServiceRunner.Live(ref onRewardedVideoAdStartedEvent)?.Invoke(),
            () => ServiceRunner.Live(ref onRewardedVideoAdEndedEvent)?.Invoke(),
            () => ServiceRunner.Live(ref onRewardedVideoAdRewardedEvent)?.Invoke(new IronSourcePlacement()),
            () => { done(); ServiceRunner.Live(ref onRewardedVideoAdClosedEvent)?.Invoke(); });
    }

    internal static void RewardedVideoShowFailed(IronSourceError error) => ServiceRunner.Live(ref onRewardedVideoAdShowFailedEvent)?.Invoke(error);
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    bool playing;

    static IronSource() => ServiceRunner.SessionReset += () => Agent.playing = false;

    /// <summary>
    /// Only prints the ad units; the app key is ignored and nothing is loaded.
    /// </summary>
    public void init(string appKey, params string[] adUnits) => ServiceRunner.Log("ironSource: init " + string.Join(", ", adUnits));

    public void shouldTrackNetworkState(bool track) { }

    public void onApplicationPause(bool pause) { }

    /// <summary>
    /// Always true here. In ironSource it is true only once a rewarded video has been loaded from
    /// the network.
    /// </summary>
    public bool isRewardedVideoAvailable() => true;

    /// <summary>
    /// Never capped here, whatever capping or pacing the placement has in ironSource.
    /// </summary>
    public bool isRewardedVideoPlacementCapped(string placementName) => false;

    /// <summary>A second show while one is playing fails with the show-failed event.</summary>
    public void showRewardedVideo(string placementName)
    {
        ServiceRunner.Touch();
        if (playing)
        {
            IronSourceEvents.RewardedVideoShowFailed(new IronSourceError());
            return;
        }
        playing = true;
        ServiceRunner.Log("ironSource: rewarded video " + placementName);
        IronSourceEvents.PlayRewardedVideo(() => playing = false);
    }
}
