using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Facade over a primary ad network (MoPub) with Unity Ads as fallback for interstitial and
    /// rewarded ads. Banners go through MoPub only.
    /// </summary>
    public class AdManager : IAdManager
    {
        private string[] interstitialMoPubAdUnits;
        private string[] rewardedVideoMoPubAdUnits;
        private string[] bannerMoPubAdUnits;
        private string[] rewardedRichMediaMoPubAdUnits;

        private bool isInterstitialDisabled;

        private int[] rewardedRequestIntervals = new int[1];
        private string rewardedShowFrom;

        /// <summary>
        /// Static, so every AdManager instance shares one MoPub manager and one Unity Ads manager.
        /// </summary>
        public static MoPubAdManager MoPubAdManager = new MoPubAdManager();
        public static UnityAdsManager UnityAdsManager = new UnityAdsManager();

        /// <summary>
        /// Each constructed instance adds its own handlers to the shared static managers. A second
        /// instance would therefore forward every show result a second time.
        /// </summary>
        public AdManager()
        {
            MoPubAdManager.OnInterstitialShowEvent += MoPubAdManager_OnInterstitialShowEvent;
            MoPubAdManager.OnRewardedVideoShowEvent += MoPubAdManager_OnRewardedVideoShowEvent;

            UnityAdsManager.OnInterstitialShowEvent += UnityAdsManager_OnInterstitialShowEvent;
            UnityAdsManager.OnRewardedShowEvent += UnityAdsManager_OnRewardedShowEvent;
        }

        #region Mopub

        public void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig)
        {
            // Renames the caller's object, so the container passed in is expected to be a
            // dedicated coroutine runner.
            container.name = "MoPubAdManagerCoroutineRunner";

            // Configuration lists must be non-null. An empty list gives an empty array, not null.
            interstitialMoPubAdUnits = moPubAdManagerConfig.InterstitialAdUnits.Select(l => l.id).ToArray();
            rewardedVideoMoPubAdUnits = moPubAdManagerConfig.RewardedAdUnits.Select(l => l.id).ToArray();
            bannerMoPubAdUnits = moPubAdManagerConfig.BannerAdUnits.Select(l => l.id).ToArray();
            rewardedRichMediaMoPubAdUnits = moPubAdManagerConfig.RichMediaAdUnits.Select(l => l.id).ToArray();

            // The SDK is initialized with the first unit of the first non-empty type, in the order
            // interstitial, rewarded, banner, rich media. If all four are empty, Initialize is
            // never called but the setup calls below still run.
            if (interstitialMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, interstitialMoPubAdUnits[0]);
            }
            else if (rewardedVideoMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, rewardedVideoMoPubAdUnits[0]);
            }
            else if (bannerMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, bannerMoPubAdUnits[0]);
            }
            else if (rewardedRichMediaMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, rewardedRichMediaMoPubAdUnits[0]);
            }

            // A throw from any setup call skips the setup calls after it. The message goes to Log,
            // which discards it.
            try
            {
                MoPubAdManager.SetupInterstitial(interstitialMoPubAdUnits);
                MoPubAdManager.SetupRewardedVideo(rewardedVideoMoPubAdUnits);
                MoPubAdManager.SetupBanner(bannerMoPubAdUnits);
                MoPubAdManager.SetupRichMedia(rewardedRichMediaMoPubAdUnits);
            }
            catch (Exception e)
            {
                Log(e.Message);
            }
        }
        
        public bool IsMoPubSdkInitialized()
        {
            return MoPubAdManager.IsSdkInitialized();
        }

        #endregion
        
        #region Unity Ads

        public void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig)
        {
            container.name = "UnityAdsAdManagerCoroutineRunner";
            UnityAdsManager.Initialize(unityAdsManagerConfig.gameId, unityAdsManagerConfig.interstitialPlacement, unityAdsManagerConfig.rewardedPlacement);
        }

        public bool IsUnityAdsSdkInitialized()
        {
            return UnityAdsManager.IsInitialized();
        }
        
        #endregion
        
        public void ReportApplicationOpen(string iTunesAppId = null)
        {
            MoPubAdManager.ReportApplicationOpen(iTunesAppId);
        }
        
        public void Restart()
        {
            MoPubAdManager.Restart();
        }

        #region Enable Disable

        public void SetUnityAdsStatus(bool enabled)
        {
            UnityAdsManager.SetStatus(enabled);
        }

        public void SetMopubStatus(bool enabled)
        {
            MoPubAdManager.SetStatus(enabled);
        }

        #endregion

        private void SendAnalyticEvent(string eventName)
        {
            try
            {
                // Failures are reported to GameAnalytics, Firebase and Facebook only. Nothing is
                // sent unless analytics is both initialized and enabled.
                TransportLayer.AnalyticManager.SendEvent(eventName, AnalyticPlatform.GameAnalytics,AnalyticPlatform.Firebase,AnalyticPlatform.Facebook);
            }
            catch (Exception)
            {
                Debug.Log("Send Analytic exception - AdManager");
            }
        }

        #region Banner Ads
        public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
        {
            MoPubAdManager.CreateBanner(adUnitId, position, bannerType);
        }

        public bool IsBannerReady(string adUnitId)
        {
            return MoPubAdManager.IsBannerReady(adUnitId);
        }

        public bool IsBannerShown(string adUnitId)
        {
            return MoPubAdManager.IsBannerShown(adUnitId);
        }

        public void ShowBanner(string adUnitId)
        {
            MoPubAdManager.ShowBanner(adUnitId);
        }

        public void HideBanner(string adUnitId)
        {
            MoPubAdManager.HideBanner(adUnitId);
        }

        public void DestroyBanner(string adUnitId)
        {
            MoPubAdManager.DestroyBanner(adUnitId);
        }

        public void DisableBanner()
        {
            MoPubAdManager.DisableBanner();
        }

        /// <summary>
        /// Re-enables with the unit list captured at MoPub initialization. Before InitializeMoPub
        /// this list is null.
        /// </summary>
        public void EnableBanner()
        {
            MoPubAdManager.EnableBanner(bannerMoPubAdUnits);
        }

        public bool IsBannerEnabled()
        {
            return MoPubAdManager.IsBannerEnabled();
        }
        #endregion

        #region Interstitial Ads

        public event Action<string, AdResult> OnInterstitialShowEvent;

        public void SetInterstitialParameters(int[] requestWaitIntervals)
        {
            MoPubAdManager.SetInterstitialParameters(requestWaitIntervals);
        }

        public void RequestInterstitialAd(string adUnitId)
        {
            MoPubAdManager.RequestInterstitialAd(adUnitId);
        }

        /// <summary>
        /// Does nothing while interstitials are disabled. Otherwise it tries the MoPub unit first,
        /// then the Unity Ads placement. The Unity Ads placement ignores adUnitId.
        /// </summary>
        public void ShowInterstitialAd(string adUnitId)
        {
            if (isInterstitialDisabled == false)
            {
                if (MoPubAdManager.IsInterstitialReady(adUnitId))
                {
                    MoPubAdManager.ShowInterstitialAd(adUnitId);
                }
                else if (UnityAdsManager.IsInterstitialReady())
                {
                    UnityAdsManager.ShowInterstitial();
                }
                else
                {
                    SendAnalyticEvent(AdAnalyticEvents.AD_INT_START_FAIL.ToString());
                    Log("Interstitial Show Fail");
                }
            }
        }

        /// <summary>
        /// Disabled interstitials always report not ready. Otherwise this is true if either network
        /// can show, matching the fallback order in ShowInterstitialAd.
        /// </summary>
        public bool IsInterstitialReady(string adUnitId)
        {
            if (isInterstitialDisabled)
                return false;

            return (MoPubAdManager.IsInterstitialReady(adUnitId) || UnityAdsManager.IsInterstitialReady());
        }

        public void DestroyInterstitialAd(string adUnitId)
        {
            MoPubAdManager.DestroyInterstitialAd(adUnitId);
        }

        /// <summary>
        /// The local flag is what ShowInterstitialAd and IsInterstitialReady check, so it also
        /// blocks the Unity Ads fallback.
        /// </summary>
        public void DisableInterstitial()
        {
            MoPubAdManager.DisableInterstitialAd();
            isInterstitialDisabled = true;
        }

        public void EnableInterstitial()
        {
            MoPubAdManager.EnableInterstitialAd(interstitialMoPubAdUnits);
            isInterstitialDisabled = false;
        }

        public bool IsInterstitialEnabled()
        {
            return isInterstitialDisabled == false;
        }

        #endregion

        #region Rewarded Video

        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        public void SetRewardedVideoParameters(int[] requestWaitIntervals)
        {
            MoPubAdManager.SetRewardedVideoParameters(requestWaitIntervals);
        }

        public void RequestRewardedVideo(string adUnitId)
        {
            MoPubAdManager.RequestRewardedVideo(adUnitId);
        }

        /// <summary>
        /// True when Unity Ads has any rewarded ad, even if this MoPub unit has none.
        /// </summary>
        public bool HasRewardedVideo(string adUnitId)
        {
            return
                MoPubAdManager.HasRewardedVideo(adUnitId) ||
                UnityAdsManager.IsRewardedReady();
        }

        /// <summary>
        /// Rewards come from MoPub only. They do not describe a Unity Ads fallback view.
        /// </summary>
        public List<Reward> GetAvailableRewards(string adUnitId)
        {
            return MoPubAdManager.GetAvailableRewards(adUnitId);
        }

        public void SelectReward(string adUnitId, Reward selectedReward)
        {
            MoPubAdManager.SelectReward(adUnitId, selectedReward);
        }

        /// <summary>
        /// MoPub first, then Unity Ads. If neither is ready, a start-fail event is sent and no show
        /// callback is raised.
        /// </summary>
        public void ShowRewardedVideo(string adUnitId, string from)
        {
            if (MoPubAdManager.HasRewardedVideo(adUnitId))
            {
                MoPubAdManager.ShowRewardedVideo(adUnitId, from);
            }
            else if (UnityAdsManager.IsRewardedReady())
            {
                UnityAdsManager.ShowRewarded(from);
            }
            else
            {
                SendAnalyticEvent(AdAnalyticEvents.AD_REW_START_FAIL.ToString());
                Log("Rewarded Show Fail");

            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Results from both networks are raised through the same public events, so subscribers
        /// cannot tell which network served the ad.
        /// </summary>
        private void MoPubAdManager_OnInterstitialShowEvent(string adUnitId, AdResult adResult)
        {
            if (OnInterstitialShowEvent != null)
                OnInterstitialShowEvent.Invoke(adUnitId, adResult);
        }

        private void MoPubAdManager_OnRewardedVideoShowEvent(string adUnitId, string from, AdResult adResult)
        {
            if (OnRewardedVideoShowEvent != null)
                OnRewardedVideoShowEvent.Invoke(adUnitId, from, adResult);
        }

        private void UnityAdsManager_OnInterstitialShowEvent(string adUnitId, AdResult adResult)
        {
            if (OnInterstitialShowEvent != null)
                OnInterstitialShowEvent.Invoke(adUnitId, adResult);
        }

        private void UnityAdsManager_OnRewardedShowEvent(string adUnitId, string from, AdResult adResult)
        {
            if (OnRewardedVideoShowEvent != null)
                OnRewardedVideoShowEvent.Invoke(adUnitId, from, adResult);
        }

        #endregion
        
        #region Debug

        private void Log(string log)
        {
        }

        #endregion
    }
}
