using DalraVo.TransportLayer;
using UnityEngine;

/// <summary>
/// The panels' way to show ads: the first rewarded and interstitial units of the MoPub config, through
/// TransportLayer.AdManager. Results come back through AdManager's events.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private static string RewardedAdUnitId
    {
        get { return TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id; }
    }

    private static string InterstitialAdUnitId
    {
        get { return TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id; }
    }

    public void showRewardVideo(string from)
    {
        TransportLayer.AdManager.ShowRewardedVideo(RewardedAdUnitId, from);
    }

    public void showInterstialAds()
    {
        TransportLayer.AdManager.ShowInterstitialAd(InterstitialAdUnitId);
    }

    public bool isLoadedRewardVideoAds()
    {
        return TransportLayer.AdManager.HasRewardedVideo(RewardedAdUnitId);
    }
}
