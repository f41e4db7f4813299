using System;

namespace DalraVo.TransportLayer
{
    public interface ISocialPlatformManager
    {
        /// <summary>
        /// Raised when a sign-in attempt ends, with whether the user is signed in.
        /// </summary>
        event Action<bool> AuthenticateCallback;

        void Authenticate();
        void ReportScore(long score, string leaderboardId);
    }
}
