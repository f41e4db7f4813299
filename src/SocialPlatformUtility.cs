/*
 * Reports saved player records to leaderboards when the social platform reports a sign-in result.
 * The dictionary property maps each leaderboard ID to a value read from SaveManager's saved state.
 * On success the callback sends every pair to TransportLayer.SocialPlatformManager.ReportScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.TransportLayer;
using UnityEngine;

public class SocialPlatformUtility : MonoBehaviour
{
    public static readonly String MaxLevelLeaderboardID = string.Empty;
    public static readonly String VersusWinsLeaderboardID = string.Empty;
    public static readonly String ScoreLeaderboardID = string.Empty;
    public static readonly String SoloPercentageLeaderboardID = string.Empty;
    public static readonly string ClassicWinsLeaderboardID = string.Empty;

    /// <summary>
    /// Built anew on every read, so each report takes the values saved at that moment. The solo
    /// percentage is scaled by 100 and truncated to a long; 12.5 becomes 1250.
    /// </summary>
    private static Dictionary<string, long> SocialPlatformDictionary
    {
        get
        {
            return new Dictionary<string, long>()
            {
                { MaxLevelLeaderboardID, SaveManager.Instance.state.bestLevel},
                { ScoreLeaderboardID, SaveManager.Instance.state.bestScore},
                {VersusWinsLeaderboardID , SaveManager.Instance.state.totalWinsCount },
                { SoloPercentageLeaderboardID, (long)(SaveManager.Instance.state.bestFreeModePercentage * 100) },
                { ClassicWinsLeaderboardID , SaveManager.Instance.state.totalWinsInClassicMode }
            };
        }
    }
    public static void SocialPlatformManager_AuthenticateCallback(bool success)
    {
        if (success)
        {
            // Each pass reads the property, and so builds the dictionary again; ElementAt picks
            // the i-th pair of that new copy.
            for (var i = 0; i < SocialPlatformDictionary.Count; i++)
            {
                TransportLayer.SocialPlatformManager.ReportScore(SocialPlatformDictionary.ElementAt(i).Value, SocialPlatformDictionary.ElementAt(i).Key);
            }
        }
    }
}
