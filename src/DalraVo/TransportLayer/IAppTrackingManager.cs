/*
 * App tracker facade: configured from its tokens, then sent AppTrackingEvents.
 */
namespace DalraVo.TransportLayer
{
    public interface IAppTrackingManager
    {
        void Initialize(AppTrackingManagerConfig appTrackingManagerConfig);
        void TrackEvent(AppTrackingEvent trackingEvent);
    }
}
