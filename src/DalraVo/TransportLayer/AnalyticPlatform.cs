namespace DalraVo.TransportLayer
{
    /// <summary>
    /// GameAnalytics is the 0 member, so `default(AnalyticPlatform)` and `new AnalyticPlatform[1]` name it.
    /// </summary>
    public enum AnalyticPlatform
    {
        GameAnalytics,
        Firebase,
        Facebook,
        Appodeal
    }
}
