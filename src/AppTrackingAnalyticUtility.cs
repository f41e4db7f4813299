using System.Collections.Generic;
using DalraVo.TransportLayer;

/// <summary>
/// The game's app tracking events, through TransportLayer.AppTrackingManager with the scene's tokens.
/// </summary>
public static class AppTrackingAnalyticUtility
{
    /// <summary>
    /// The level goes with the event as the "level" callback and partner parameter.
    /// </summary>
    public static void LevelEvent(int level)
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent
        {
            EventToken = TransportLayer.Instance.appTrackingManagerConfig.levelEventToken,
            CallbackList = new List<string> { "level", level.ToString() },
            PartnerList = new List<string> { "level", level.ToString() }
        });
    }

    public static void TutorialCompletedEvent()
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent
        {
            EventToken = TransportLayer.Instance.appTrackingManagerConfig.tutorialCompletedEventToken
        });
    }
}
