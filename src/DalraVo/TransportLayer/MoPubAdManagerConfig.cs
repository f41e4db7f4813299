/*
 * MoPub ad unit ids per ad type, as serialised lists.
 */
using System;
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class MoPubAdUnit
    {
        public string id;
    }

    [Serializable]
    public class MoPubAdManagerConfig
    {
        /// <summary>
        /// AdsManager reads index 0 here and in RewardedAdUnits, so neither may be empty.
        /// </summary>
        public List<MoPubAdUnit> InterstitialAdUnits;
        public List<MoPubAdUnit> RewardedAdUnits;
        public List<MoPubAdUnit> BannerAdUnits;
        public List<MoPubAdUnit> RichMediaAdUnits;
    }
}
