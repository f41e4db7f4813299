using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Unity Ads, AdManager's fallback for interstitial and rewarded ads. Placements load on their own
    /// once the SDK is initialized, so there is no request call. Nothing is ready or shown until
    /// SetStatus(true).
    /// </summary>
    public class UnityAdsManager
    {
        private string interstitialPlacement;
        private string rewardedPlacement;
        private bool isEnabled;

        public event Action<string, AdResult> OnInterstitialShowEvent;
        public event Action<string, string, AdResult> OnRewardedShowEvent;

        public void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement)
        {
            this.interstitialPlacement = interstitialPlacement;
            this.rewardedPlacement = rewardedPlacement;
            Advertisement.Initialize(gameId);
        }

        public bool IsInitialized()
        {
            return Advertisement.isInitialized;
        }

        public void SetStatus(bool enabled)
        {
            isEnabled = enabled;
        }

        public bool IsInterstitialReady()
        {
            return isEnabled && Advertisement.isInitialized && Advertisement.IsReady(interstitialPlacement);
        }

        /// <summary>
        /// Expects IsInterstitialReady; a show that cannot play reports ERROR.
        /// </summary>
        public void ShowInterstitial()
        {
            SendAnalyticEvent(AdAnalyticEvents.AD_INT_START.ToString());
            Advertisement.Show(interstitialPlacement, new ShowOptions { resultCallback = OnInterstitialResult });
        }

        public bool IsRewardedReady()
        {
            return isEnabled && Advertisement.isInitialized && Advertisement.IsReady(rewardedPlacement);
        }

        /// <summary>
        /// Expects IsRewardedReady. The reward is given only when the view finished; a skipped view
        /// reports CLOSE and one that cannot play ERROR.
        /// </summary>
        public void ShowRewarded(string from)
        {
            SendAnalyticEvent(AdAnalyticEvents.AD_REW_START.ToString());
            Advertisement.Show(rewardedPlacement, new ShowOptions { resultCallback = result => OnRewardedResult(from, result) });
        }

        private void OnInterstitialResult(ShowResult showResult)
        {
            AdResult adResult = showResult == ShowResult.Failed ? AdResult.ERROR : AdResult.CLOSE;
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW, adResult));
            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(interstitialPlacement, adResult);
            }
        }

        private void OnRewardedResult(string from, ShowResult showResult)
        {
            AdResult adResult = showResult == ShowResult.Finished ? AdResult.REWARD : showResult == ShowResult.Skipped ? AdResult.CLOSE : AdResult.ERROR;
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW, adResult));
            if (OnRewardedShowEvent != null)
            {
                OnRewardedShowEvent(rewardedPlacement, from, adResult);
            }
        }

        /// <summary>
        /// Named like MoPubAdManager's events, with a "_UnityAds" suffix.
        /// </summary>
        private void SendAnalyticEvent(string eventName)
        {
            try
            {
                TransportLayer.AnalyticManager.SendEvent(string.Format("{0}_{1}", eventName, "UnityAds"), AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook);
            }
            catch (Exception)
            {
                Debug.Log("Send Analytic exception - UnityAdsManager");
            }
        }
    }
}
