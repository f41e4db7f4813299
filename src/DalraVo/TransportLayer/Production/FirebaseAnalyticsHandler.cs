using System.Collections.Generic;
using System.Linq;
using Firebase;
using Firebase.Analytics;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Hands AnalyticManager's calls on to Firebase Analytics as events and user properties.
    /// </summary>
    public class FirebaseAnalyticsHandler
    {
        public void Initialize()
        {
            FirebaseApp.Create();
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        }

        public void SendEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }

        /// <summary>
        /// The value goes with the parameters as "value".
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            List<Parameter> list = ToParameters(parameters);
            list.Add(new Parameter("value", value));
            FirebaseAnalytics.LogEvent(label, list.ToArray());
        }

        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            FirebaseAnalytics.LogEvent(label, ToParameters(parameters).ToArray());
        }

        /// <summary>
        /// Sets the user property label to the dimension's name for value; a value with no name sets
        /// nothing.
        /// </summary>
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            string name = GameAnalyticsHandler.DimensionName(value, dimension);
            if (name != null)
            {
                FirebaseAnalytics.SetUserProperty(label, name);
            }
        }

        /// <summary>
        /// The list holds the lower bounds of the property's ranges; the property is set to the bound of
        /// the range value falls in, or to value itself when it is below every bound.
        /// </summary>
        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            List<int> bounds = valueList.Where(v => v <= value).ToList();
            FirebaseAnalytics.SetUserProperty(propertyLabel, (bounds.Count > 0 ? bounds.Max() : value).ToString());
        }

        public void SetUserProperty(string propertyLabel, string value)
        {
            FirebaseAnalytics.SetUserProperty(propertyLabel, value);
        }

        private static List<Parameter> ToParameters(Dictionary<string, object> parameters)
        {
            List<Parameter> list = new List<Parameter>();
            foreach (KeyValuePair<string, object> item in parameters)
            {
                if (item.Value is int || item.Value is long)
                {
                    list.Add(new Parameter(item.Key, System.Convert.ToInt64(item.Value)));
                }
                else if (item.Value is float || item.Value is double)
                {
                    list.Add(new Parameter(item.Key, System.Convert.ToDouble(item.Value)));
                }
                else
                {
                    list.Add(new Parameter(item.Key, System.Convert.ToString(item.Value)));
                }
            }
            return list;
        }
    }
}
