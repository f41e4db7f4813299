namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Ad event names sent to analytics: REQ is a request's outcome, START a show call, SHOW a show's
    /// result, START_FAIL a show with no ad ready.
    /// </summary>
    public enum AdAnalyticEvents
    {
        AD_BANNER_REQ,
        AD_INT_REQ,
        AD_INT_START,
        AD_INT_START_FAIL,
        AD_INT_SHOW,
        AD_REW_REQ,
        AD_REW_START,
        AD_REW_START_FAIL,
        AD_REW_SHOW
    }
}
