/*
 * Unity Ads game id and placement names, which TransportLayer hands to
 * AdManager.InitializeUnityAds.
 */
using System;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class UnityAdsManagerConfig
    {
        public string gameId;
        public string interstitialPlacement;
        public string rewardedPlacement;
    }
}
