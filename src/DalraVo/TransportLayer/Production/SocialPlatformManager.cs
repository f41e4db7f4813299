/*
 * Signs the local user in to the platform's social service and posts scores to its leaderboards;
 * the sign-in outcome is passed on to AuthenticateCallback subscribers.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Leaderboards through the platform's social service (UnityEngine.Social).
    /// </summary>
    public class SocialPlatformManager : ISocialPlatformManager
    {
        public event Action<bool> AuthenticateCallback;

        public void Authenticate()
        {
            Social.localUser.Authenticate(success =>
            {
                // With no subscriber, the sign-in result is dropped.
                if (AuthenticateCallback != null)
                {
                    AuthenticateCallback(success);
                }
            });
        }

        public void ReportScore(long score, string leaderboardId)
        {
            // The report's outcome is ignored, so a failed post is neither retried nor reported.
            Social.ReportScore(score, leaderboardId, success => { });
        }
    }
}
