namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Banner positions. The values match MoPubBase.AdPosition, which MoPubAdManager casts to.
    /// </summary>
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
