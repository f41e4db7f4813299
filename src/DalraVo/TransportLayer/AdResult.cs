namespace DalraVo.TransportLayer
{
    /// <summary>
    /// How a shown ad ended: REWARD when a rewarded video was watched to the end, CLOSE when the ad was
    /// closed without a reward, ERROR when it could not be shown.
    /// </summary>
    public enum AdResult
    {
        NONE,
        REWARD,
        CLOSE,
        ERROR
    }
}
