/*
 * Game-side analytics calls, all routed through TransportLayer.AnalyticManager. Plain events go by
 * name, to the platforms given or with a numeric value. UI and gameplay logs put their strings
 * into a parameter dictionary under a fixed label, so many actions share one event name.
 */
using System.Collections.Generic;
using DalraVo.TransportLayer;

/// <summary>
/// The game's analytics calls, through TransportLayer.AnalyticManager. SendEvent names its platforms;
/// the UI and gameplay logs go as one event with parameters ("UI_Button", "GD_Player").
/// </summary>
public static class AnalyticUtility
{
    public static void SendEvent(string eventName, params AnalyticPlatform[] platforms)
    {
        TransportLayer.AnalyticManager.SendEvent(eventName, platforms);
    }

    public static void SendEvent(string eventName, int value)
    {
        // The int is widened to float to match IAnalyticManager.SendEvent(string, float); a float
        // holds integers exactly only up to 2^24, so larger counts may round.
        TransportLayer.AnalyticManager.SendEvent(eventName, (float)value);
    }

    public static void LogUI_ButtonEvent(string screen, string button)
    {
        TransportLayer.AnalyticManager.SendEvent("UI_Button", new Dictionary<string, object>
        {
            { "screen", screen },
            { "button", button }
        });
    }

    public static void LogGD_PlayerEvent(string action)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player", new Dictionary<string, object>
        {
            { "action", action }
        });
    }

    public static void LogGD_PlayerEvent(string action, string detail)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player", new Dictionary<string, object>
        {
            { "action", action },
            { "detail", detail }
        });
    }

    /// <summary>
    /// value goes beside the dictionary rather than inside it, which selects the three-argument
    /// overload; FirebaseAnalyticsHandler then adds it as a "value" parameter.
    /// </summary>
    public static void LogGD_PlayerEvent(string action, string detail, int value)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player", new Dictionary<string, object>
        {
            { "action", action },
            { "detail", detail }
        }, value);
    }
}
