// Stand-in for the Appodeal SDK (AppodealAds.Unity.Api): the ad service is not rebuilt. The game only asks
// whether an ad type is loaded; the answer is a stand-in setting per type (loaded by default). Every query is
// recorded in Appodeal.Calls and logged.
using System.Collections.Generic;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        /// <summary>Stand-in setting: whether an interstitial is loaded.</summary>
        public static bool StandInInterstitialLoaded = true;

        /// <summary>Stand-in setting: whether a rewarded video is loaded.</summary>
        public static bool StandInRewardedVideoLoaded = true;

        /// <summary>Every call the SDK was sent, in order, as logged (without the "Appodeal " prefix).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Forgets the records and puts the settings back to their defaults.</summary>
        public static void StandInReset()
        {
            StandInInterstitialLoaded = true;
            StandInRewardedVideoLoaded = true;
            Calls.Clear();
        }

        public static bool isLoaded(int adTypes)
        {
            bool loaded = (adTypes == INTERSTITIAL && StandInInterstitialLoaded) || (adTypes == REWARDED_VIDEO && StandInRewardedVideoLoaded);
            string call = string.Format("isLoaded({0}) = {1}", adTypes == INTERSTITIAL ? "INTERSTITIAL" : adTypes == REWARDED_VIDEO ? "REWARDED_VIDEO" : adTypes.ToString(), loaded);
            Calls.Add(call);
            Debug.Log("Appodeal " + call);
            return loaded;
        }
    }
}
