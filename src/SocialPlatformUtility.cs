using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.TransportLayer;
using UnityEngine;

public class SocialPlatformUtility : MonoBehaviour
{
    public static readonly String MaxLevelLeaderboardID = "leaderboard_max_level";
    public static readonly String VersusWinsLeaderboardID = "leaderboard_versus_wins";
    public static readonly String ScoreLeaderboardID = "leaderboard_score";
    public static readonly String SoloPercentageLeaderboardID = "leaderboard_solo_percentage";
    public static readonly string ClassicWinsLeaderboardID = "leaderboard_classic_wins";

    /// <summary>
    /// Built anew from saved state on every read.
    /// </summary>
    private static Dictionary<string, long> SocialPlatformDictionary
    {
        get
        {
            return new Dictionary<string, long>()
            {
                { MaxLevelLeaderboardID, (long)SaveManager.Instance.state.bestLevel},
                { ScoreLeaderboardID, (long)SaveManager.Instance.state.bestScore},
                {VersusWinsLeaderboardID , (long)SaveManager.Instance.state.totalWinsCount },
                { SoloPercentageLeaderboardID, (long)(SaveManager.Instance.state.bestFreeModePercentage * 100) },
                { ClassicWinsLeaderboardID , (long)SaveManager.Instance.state.totalWinsInClassicMode }
            };
        }
    }
    public static void SocialPlatformManager_AuthenticateCallback(bool success)
    {
        if (success)
        {
            // Each ElementAt reads the property again and builds a fresh dictionary.
            for (var i = 0; i < SocialPlatformDictionary.Count; i++)
            {
                TransportLayer.SocialPlatformManager.ReportScore(SocialPlatformDictionary.ElementAt(i).Value, SocialPlatformDictionary.ElementAt(i).Key);
            }
        }
    }
}
