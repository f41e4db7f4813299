using DalraVo.TransportLayer;

/// <summary>
/// Book-keeping after an ad ends: the shown ad is counted in the save, its result sent to analytics
/// and the next ad of its unit requested.
/// </summary>
public static class AdUtility
{
    public static void HandleRewardedAdShow(string unitId, string from, AdResult result)
    {
        if (result != AdResult.ERROR)
        {
            SaveManager.Instance.AddRewardedCount();
        }

        AnalyticUtility.SendEvent(string.Format("{0}_{1}_{2}", AdAnalyticEvents.AD_REW_SHOW, from, result), AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook);
        TransportLayer.AdManager.RequestRewardedVideo(unitId);
    }

    public static void HandleInterstitialAdShow(string unitId, AdResult result)
    {
        if (result != AdResult.ERROR)
        {
            SaveManager.Instance.AddInterstitialCount();
        }

        AnalyticUtility.SendEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW, result), AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook);
        TransportLayer.AdManager.RequestInterstitialAd(unitId);
    }
}
