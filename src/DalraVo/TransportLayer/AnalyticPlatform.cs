/*
 * Analytics back ends a SendEvent call can name as targets.
 */
namespace DalraVo.TransportLayer
{
    public enum AnalyticPlatform
    {
        GameAnalytics,
        Firebase,
        Facebook,
        Appodeal
    }
}
