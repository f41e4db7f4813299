using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Hands AnalyticManager's calls on to GameAnalytics as design events and custom dimensions.
    /// </summary>
    public class GameAnalyticsHandler
    {
        public void Initialize()
        {
            GameAnalytics.Initialize();
        }

        public void SendEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }

        public void SendEvent(string eventName, float value)
        {
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        /// <summary>
        /// The dimension maps each name to its value; the name whose value is given is set. A value
        /// with no name sets nothing.
        /// </summary>
        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            string name = DimensionName(value, dimension);
            if (name != null)
            {
                GameAnalytics.SetCustomDimension01(name);
            }
        }

        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            string name = DimensionName(value, dimension);
            if (name != null)
            {
                GameAnalytics.SetCustomDimension02(name);
            }
        }

        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            string name = DimensionName(value, dimension);
            if (name != null)
            {
                GameAnalytics.SetCustomDimension03(name);
            }
        }

        internal static string DimensionName(int value, Dictionary<string, int> dimension)
        {
            return dimension.Where(d => d.Value == value).Select(d => d.Key).FirstOrDefault();
        }
    }
}
