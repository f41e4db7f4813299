using System.Collections.Generic;
using Facebook.Unity;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Hands AnalyticManager's calls on to the Facebook SDK as app events.
    /// </summary>
    public class FacebookAnalyticsHandler
    {
        public void Initialize()
        {
            FB.Init();
        }

        public void SendEvent(string eventName)
        {
            FB.LogAppEvent(eventName);
        }

        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            FB.LogAppEvent(label, value, parameters);
        }

        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            FB.LogAppEvent(label, null, parameters);
        }

        /// <summary>
        /// A return to the app counts as an activation.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                FB.ActivateApp();
            }
        }
    }
}
