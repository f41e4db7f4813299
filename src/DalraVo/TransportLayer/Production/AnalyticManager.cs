using System.Collections.Generic;
using GameAnalyticsSDK;
using Firebase;
using Firebase.Analytics;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Routes events to GameAnalytics, Firebase and Facebook. Every call is dropped unless the
    /// manager is both initialized and enabled.
    /// </summary>
    public class AnalyticManager : IAnalyticManager
    {
        /// <summary>
        /// Starts false, so EnableAnalytics must be called as well as Initialize before anything is
        /// sent.
        /// </summary>
        private bool isEnabled;
        private bool isInitialized;

        public static GameAnalyticsHandler gameAnalyticsHandler = new GameAnalyticsHandler();
        public static FirebaseAnalyticsHandler firebaseAnalyticsHandler = new FirebaseAnalyticsHandler();
        public static FacebookAnalyticsHandler facebookAnalyticsHandler = new FacebookAnalyticsHandler();
        
        public AnalyticManager()
        {
        }

        #region Init
        /// <summary>
        /// Handlers are initialized in the order GameAnalytics, Facebook, Firebase. If one throws,
        /// isInitialized stays false and every send stays off.
        /// </summary>
        public void Initialize()
        {
            gameAnalyticsHandler.Initialize();
            facebookAnalyticsHandler.Initialize();
            firebaseAnalyticsHandler.Initialize();
            
            isInitialized = true;
        }
        public bool IsInitialized()
        {
            return isInitialized;
        }
        #endregion

        #region Enable Disable

        public void EnableAnalytics()
        {
            isEnabled = true;
        }

        public void DisableAnalytics()
        {
            isEnabled = false;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        #endregion

        /// <summary>
        /// Sends only to the listed platforms. Duplicates in the list send duplicate events, and an
        /// empty list sends nothing.
        /// </summary>
        public void SendEvent(string eventName, params AnalyticPlatform[] platforms)
        {
            if(isEnabled && isInitialized)
            {
                foreach (var platform in platforms)
                {
                    if (platform == AnalyticPlatform.GameAnalytics)
                    {
                        gameAnalyticsHandler.SendEvent(eventName);
                    }
                    else if (platform == AnalyticPlatform.Facebook)
                    {
                        facebookAnalyticsHandler.SendEvent(eventName);
                    }
                    else if (platform == AnalyticPlatform.Firebase)
                    {
                        firebaseAnalyticsHandler.SendEvent(eventName);
                    }
                }
            }
        }

        /// <summary>
        /// The valued form goes to GameAnalytics only.
        /// </summary>
        public void SendEvent(string eventName, float value)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SendEvent(eventName, value);
            }
        }

        /// <summary>
        /// The parameter forms go to Firebase and Facebook only, never to GameAnalytics.
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SendEvent(label, parameters, value);
                facebookAnalyticsHandler.SendEvent(label, parameters, value);
            }
        }

        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SendEvent(label, parameters);
                facebookAnalyticsHandler.SendEvent(label, parameters);
            }
        }

        /// <summary>
        /// This label-based dimension is set on Firebase only. The numbered dimensions below go to
        /// GameAnalytics.
        /// </summary>
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetCustomDimension(label, value, dimension);
            }
        }

        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension01(value, dimension);
            }
        }

        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension02(value, dimension);
            }
        }

        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension03(value, dimension);
            }
        }

        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value, valueList);
            }
        }

        public void SetUserProperty(string propertyLabel, string value)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value);
            }
        }

        /// <summary>
        /// Forwarded only to Facebook, and only while enabled and initialized.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (isEnabled && isInitialized)
            {
                facebookAnalyticsHandler.OnApplicationPause(paused);
            }
        }
    }
}
