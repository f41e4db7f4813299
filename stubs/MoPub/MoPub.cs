// Stand-in for the MoPub Unity SDK on Android (MoPubAndroid, MoPubManager's static events, MoPubBase,
// MoPub, AbstractNativeAd): the ad service is not rebuilt. Every call is recorded in MoPubAndroid.Calls and
// logged; a requested ad fills (or, with StandInNoFill, fails with "No ads found") on a later frame, and a
// shown ad raises shown, reward (rewarded video watched to the end) and closed on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHost;

public class MoPubBase
{
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public struct Reward
    {
        public string Label;
        public int Amount;
    }
}

public static class MoPub
{
    public const string SdkName = "MoPub (stand-in)";
}

public abstract class AbstractNativeAd : MonoBehaviour
{
}

/// <summary>
/// No method here raises the click, expand, collapse or leaving-application events, so their
/// handlers never run in this stub, unlike the SDK, which raises them on user action.
/// </summary>
public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void SdkInitialized(string adUnitId)
    {
        OnSdkInitializedEvent?.Invoke(adUnitId);
    }

    internal static void AdLoaded(string adUnitId, float height)
    {
        OnAdLoadedEvent?.Invoke(adUnitId, height);
    }

    internal static void AdFailed(string adUnitId, string error)
    {
        OnAdFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void InterstitialLoaded(string adUnitId)
    {
        OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialFailed(string adUnitId, string error)
    {
        OnInterstitialFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void InterstitialShown(string adUnitId)
    {
        OnInterstitialShownEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialDismissed(string adUnitId)
    {
        OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialExpired(string adUnitId)
    {
        OnInterstitialExpiredEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoLoaded(string adUnitId)
    {
        OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoFailed(string adUnitId, string error)
    {
        OnRewardedVideoFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedVideoExpired(string adUnitId)
    {
        OnRewardedVideoExpiredEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoShown(string adUnitId)
    {
        OnRewardedVideoShownEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoFailedToPlay(string adUnitId, string error)
    {
        OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
    }

    internal static void RewardedVideoClosed(string adUnitId)
    {
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}

public static class MoPubAndroid
{
    /// <summary>Stand-in setting: every ad request fails with "No ads found" (so the fallback network serves).</summary>
    public static bool StandInNoFill;

    /// <summary>Stand-in setting: the viewer watches a rewarded video to the end (reward before close).</summary>
    public static bool StandInWatchToEnd = true;

    /// <summary>Stand-in setting: frames an interstitial or rewarded request takes to answer (the real SDK waits on the network).</summary>
    public static int StandInLoadFrames = 1;

    /// <summary>The reward a finished rewarded video grants.</summary>
    public static MoPubBase.Reward StandInReward = new MoPubBase.Reward { Label = "reward", Amount = 1 };

    /// <summary>Every call the SDK was sent, in order, as logged (without the "MoPub " prefix).</summary>
    public static readonly List<string> Calls = new List<string>();

    private static readonly HashSet<string> loadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();

    public static bool IsSdkInitialized { get; private set; }

    /// <summary>Forgets the SDK's state, records and settings, as a new process would.</summary>
    public static void StandInReset()
    {
        StandInNoFill = false;
        StandInWatchToEnd = true;
        StandInLoadFrames = 1;
        Calls.Clear();
        loadedInterstitials.Clear();
        loadedRewardedVideos.Clear();
        IsSdkInitialized = false;
    }

    /// <summary>Stand-in action: the unit's loaded interstitial or rewarded video expires, as the real SDK reports after some hours.</summary>
    public static void StandInExpire(string adUnitId)
    {
        if (loadedInterstitials.Remove(adUnitId))
        {
            MoPubManager.InterstitialExpired(adUnitId);
        }
        if (loadedRewardedVideos.Remove(adUnitId))
        {
            MoPubManager.RewardedVideoExpired(adUnitId);
        }
    }

    private static void Answer(int frames, Action action)
    {
        Engine.NextFrame(frames > 1 ? () => Answer(frames - 1, action) : action);
    }

    private static void Record(string call)
    {
        Calls.Add(call);
        Debug.Log("MoPub " + call);
    }

    public static void InitializeSdk(string anyAdUnitId)
    {
        Record(string.Format("InitializeSdk({0})", anyAdUnitId));
        IsSdkInitialized = true;
        Engine.NextFrame(() => MoPubManager.SdkInitialized(anyAdUnitId));
    }

    public static void EnableLocationSupport(bool shouldUseLocation)
    {
        Record(string.Format("EnableLocationSupport({0})", shouldUseLocation));
    }

    public static void ReportApplicationOpen(string iTunesAppId)
    {
        Record(string.Format("ReportApplicationOpen({0})", iTunesAppId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Record(string.Format("LoadBannerPluginsForAdUnits({0})", string.Join(", ", adUnitIds)));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Record(string.Format("LoadInterstitialPluginsForAdUnits({0})", string.Join(", ", adUnitIds)));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Record(string.Format("LoadRewardedVideoPluginsForAdUnits({0})", string.Join(", ", adUnitIds)));
    }

    // ----- banner -----

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Record(string.Format("CreateBanner({0}, {1})", adUnitId, position));
        bool noFill = StandInNoFill;
        Engine.NextFrame(() =>
        {
            if (noFill)
            {
                MoPubManager.AdFailed(adUnitId, "No ads found.");
            }
            else
            {
                // The banner always reports a height of 50, where the SDK reports the height of
                // the ad it loaded.
                MoPubManager.AdLoaded(adUnitId, 50f);
            }
        });
    }

    /// <summary>
    /// ShowBanner, RefreshBanner and DestroyBanner only record the call here and change no view,
    /// unlike the SDK, which shows, hides, reloads or removes the banner.
    /// </summary>
    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Record(string.Format("ShowBanner({0}, {1})", adUnitId, shouldShow));
    }

    public static void RefreshBanner(string adUnitId, string keywords, string userDataKeywords)
    {
        Record(string.Format("RefreshBanner({0}, {1}, {2})", adUnitId, keywords, userDataKeywords));
    }

    public static void DestroyBanner(string adUnitId)
    {
        Record(string.Format("DestroyBanner({0})", adUnitId));
    }

    // ----- interstitial -----

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        // The keywords are dropped here, where the SDK sends them with the request.
        Record(string.Format("RequestInterstitialAd({0})", adUnitId));
        bool noFill = StandInNoFill;
        Answer(StandInLoadFrames, () =>
        {
            if (noFill)
            {
                MoPubManager.InterstitialFailed(adUnitId, "No ads found.");
            }
            else
            {
                loadedInterstitials.Add(adUnitId);
                MoPubManager.InterstitialLoaded(adUnitId);
            }
        });
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Record(string.Format("ShowInterstitialAd({0})", adUnitId));
        if (!loadedInterstitials.Remove(adUnitId))
        {
            Engine.NextFrame(() => MoPubManager.InterstitialFailed(adUnitId, "No ad loaded."));
            return;
        }
        Engine.NextFrame(() =>
        {
            MoPubManager.InterstitialShown(adUnitId);
            // The interstitial is dismissed one frame after it is shown, with no user action,
            // where the SDK waits for the viewer to close it.
            Engine.NextFrame(() => MoPubManager.InterstitialDismissed(adUnitId));
        });
    }

    // ----- rewarded video -----

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords, double latitude, double longitude, string customerId)
    {
        // Mediation settings, keywords, location and customer id are ignored in this stub, where
        // the SDK passes them with the request.
        Record(string.Format("RequestRewardedVideo({0})", adUnitId));
        bool noFill = StandInNoFill;
        Answer(StandInLoadFrames, () =>
        {
            if (noFill)
            {
                MoPubManager.RewardedVideoFailed(adUnitId, "No ads found.");
            }
            else
            {
                loadedRewardedVideos.Add(adUnitId);
                MoPubManager.RewardedVideoLoaded(adUnitId);
            }
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        bool has = loadedRewardedVideos.Contains(adUnitId);
        Record(string.Format("HasRewardedVideo({0}) = {1}", adUnitId, has));
        return has;
    }

    public static MoPubBase.Reward[] GetAvailableRewards(string adUnitId)
    {
        Record(string.Format("GetAvailableRewards({0})", adUnitId));
        return new[] { StandInReward };
    }

    public static void SelectReward(string adUnitId, MoPubBase.Reward selectedReward)
    {
        // The selection is only recorded: ShowRewardedVideo grants StandInReward whatever was
        // selected, unlike the SDK, which grants the selected reward.
        Record(string.Format("SelectReward({0}, {1} {2})", adUnitId, selectedReward.Amount, selectedReward.Label));
    }

    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        Record(string.Format("ShowRewardedVideo({0})", adUnitId));
        if (!loadedRewardedVideos.Remove(adUnitId))
        {
            Engine.NextFrame(() =>
            {
                MoPubManager.RewardedVideoFailedToPlay(adUnitId, "No ad loaded.");
                MoPubManager.RewardedVideoClosed(adUnitId);
            });
            return;
        }
        bool watchToEnd = StandInWatchToEnd;
        MoPubBase.Reward reward = StandInReward;
        Engine.NextFrame(() =>
        {
            MoPubManager.RewardedVideoShown(adUnitId);
            Engine.NextFrame(() =>
            {
                if (watchToEnd)
                {
                    MoPubManager.RewardedVideoReceivedReward(adUnitId, reward.Label, reward.Amount);
                }
                Engine.NextFrame(() => MoPubManager.RewardedVideoClosed(adUnitId));
            });
        });
    }
}
