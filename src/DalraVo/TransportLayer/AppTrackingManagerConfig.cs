/*
 * Tokens for the app tracker: the app's own and one per tracked event.
 */
using System;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class AppTrackingManagerConfig
    {
        public string appToken;
        public string levelEventToken;
        public string tutorialCompletedEventToken;
    }
}
