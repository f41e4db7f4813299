/*
 * Plain serializable record of everything SaveManager persists; the field initializers are the
 * values a fresh save starts with.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveState
{
    public int bestScore = 0;
    public int lastScore = 0;
    public int bestWinStreak = 0;
    public int bestLevel = 0;
    public int totalWinsCount = 0;
    public int totalWinsInClassicMode = 0;
    public int playCountForElimination = 0;
    public int playCountForClassic = 0;
    public int playCountForSoloMode = 0;

    public bool facebookLiked = false;
    public bool twitterFollowed = false;
    public bool youtubeSubscribed = false;
    public bool instagramFollowed = false;
    public bool isFirstPlay = true;
    public bool isTutorialFinished = false;
    public bool isSkippedTutorial = false;
    public bool isActiveVibration = true;

    public int defaultSkinColorId;
    public int rewardedCount = 0;
    public int interstitialCount = 0;
    public int socialButtonNextId = 0;
    public int equippedBadgeIndex = 0;
    /// <summary>
    /// Starts at 1, while Load unlocks badge 0 for a new save.
    /// </summary>
    public int nextBadgeQuestIndex = 1;
    public List<int> unlockedBadgeIndexList = new List<int>();
    public List<int> bestEatenObjectCountInLevelList = new List<int>();

    public float tutorialTime = 0;
    public float bestFreeModePercentage = 0;
    public float lastFreeModePercentage = 0;

    public class SkinStatus
    {
        /// <summary>
        /// XmlAttribute makes XmlSerializer write UUID as an XML attribute instead of a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("UUID")]
        public string UUID;
        public int watchAdCount = 0;
        public bool isLocked = true;
        /// <summary>
        /// Empty means no ad time recorded; otherwise it holds the decimal string of a
        /// DateTime.ToBinary value, as lastGameOpenedDate does.
        /// </summary>
        public string lastAdTime = string.Empty;
    }

    public string selectedSkinUUID;
    public string lastGameOpenedDate;
    /// <summary>
    /// Set to -1 so the first IncreaseGameOpenedDaysCount call yields 0.
    /// </summary>
    public int gameOpenedDaysCount = -1;
    public List<SkinStatus> skinStatusList = new List<SkinStatus>();
}
