/*
 * Keeps the game's persistent progress in one SaveState held by a singleton. It writes that state
 * to PlayerPrefs as a single string under the key "save", built by Helper.Serialize and then
 * Helper.Encrypt; Load reverses this with Decrypt and Deserialize. Nearly every mutator changes a
 * field and calls Save straight away, and the best-value setters write only when the new value is
 * higher. Skin entries are matched by UUID string and combined with GameManager's skin
 * controllers, while dates are stored as strings of DateTime.ToBinary values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; set; }
    public SaveState state;

    private void Awake()
    {
        // Only the first instance becomes Instance and loads; later ones call Destroy(this), which
        // removes just this component and leaves its GameObject alive.
        if (Instance == null)
        {
            Instance = this;
            Load();
        }
        else
        {
            Destroy(this);
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString("save", Helper.Encrypt(Helper.Serialize<SaveState>(state)));
        // PlayerPrefs.Save writes to disk immediately rather than waiting for the application to
        // quit, so every setter call costs a disk write.
        PlayerPrefs.Save();
    }

    public void Load()
    {
        if (PlayerPrefs.HasKey("save"))
        {
            state = Helper.Deserialize<SaveState>(Helper.Decrypt(PlayerPrefs.GetString("save")));
        }
        else
        {
            // A new save starts from SaveState's initializers with badge 0 unlocked and is written
            // at once, so HasKey is true on the next launch.
            state = new SaveState();
            UnlockedBadge(0);
            Save();
            Debug.Log("No save file found, creating a new one!");
        }
    }

    public void ResetSave()
    {
        // Only the stored key is removed; state in memory is unchanged and PlayerPrefs.Save is not
        // called, so any later setter that calls Save writes the old progress back.
        PlayerPrefs.DeleteKey("save");
    }

    public void ResetBestScore()
    {
        state.bestScore = 0;
        Save();
    }

    public void SetBestScore(int score)
    {
        if (score > state.bestScore)
        {
            state.bestScore = score;
            Save();
        }
    }

    public void SetBestEatenObjectCountInLevel(int objectCount, int levelIndex)
    {
        if (state.bestEatenObjectCountInLevelList.Count > levelIndex)
        {
            // Raises the stored count only when the new one is higher; equal or lower counts leave
            // it and skip the write.
            if (state.bestEatenObjectCountInLevelList[levelIndex] < objectCount)
            {
                state.bestEatenObjectCountInLevelList[levelIndex] = objectCount;
                Save();
            }
        }
        else
        {
            // An index past the end is appended at the list's end rather than at levelIndex, e.g.
            // with two entries a call for index 5 stores its count at index 2.
            state.bestEatenObjectCountInLevelList.Add(objectCount);
            Save();
        }
    }

    public void SetBestWinStreak(int winStreakCount)
    {
        if (winStreakCount > state.bestWinStreak)
        {
            state.bestWinStreak = winStreakCount;
            Save();
        }
    }

    public void SetBestLevel(int level)
    {
        if (level > state.bestLevel)
        {
            state.bestLevel = level;
            Save();
        }
    }

    public void AddWinToTotalWins()
    {
        state.totalWinsCount++;
        Save();
    }

    public void SetLastScore(int score)
    {
        state.lastScore = score;
        Save();
    }

    public void SetFirstPlay(bool isFirstPlay)
    {
        state.isFirstPlay = isFirstPlay;
        Save();
    }

    public void SetDefaultSkinColor(int colorId)
    {
        state.defaultSkinColorId = colorId;
        Save();
    }

    public void LikeFacebook()
    {
        state.facebookLiked = true;
        // The four social methods set socialButtonNextId to 1, 2, 3 and 0 respectively, in the
        // order they appear here.
        state.socialButtonNextId = 1;
        Save();
    }

    public void FollowTwitter()
    {
        state.twitterFollowed = true;
        state.socialButtonNextId = 2;
        Save();
    }

    public void SubscribeYoutube()
    {
        state.youtubeSubscribed = true;
        state.socialButtonNextId = 3;
        Save();
    }

    public void FollowInstagram()
    {
        state.instagramFollowed = true;
        state.socialButtonNextId = 0;
        Save();
    }

    public void AddRewardedCount()
    {
        state.rewardedCount++;
        Save();
    }

    public void AddInterstitialCount()
    {
        state.interstitialCount++;
        Save();
    }

    public bool IsAllSocialNetworksFollowed()
    {
        return state.facebookLiked && state.twitterFollowed && state.youtubeSubscribed && state.instagramFollowed;
    }

    public void SetActiveVibration(bool isActive)
    {
        state.isActiveVibration = isActive;
        Save();
    }

    public void FinishTutorial()
    {
        state.isTutorialFinished = true;
        Save();
    }

    public bool IsTutorialFinished()
    {
        return state.isTutorialFinished;
    }

    public void ResetTutorial()
    {
        state.isTutorialFinished = false;
        Save();
    }

    public void SetTutorialTime(float time)
    {
        state.tutorialTime = time;
        Save();
    }

    public void SkipTutorial()
    {
        state.isSkippedTutorial = true;
        Save();
    }

    public void NextBadgeQuest()
    {
        // Skipped when all badges are unlocked; with an empty quest list that check is also true,
        // so the modulo below never divides by zero.
        if (!IsUnlockedAllBadges())
        {
            state.nextBadgeQuestIndex++;
            // make it looped
            state.nextBadgeQuestIndex = state.nextBadgeQuestIndex % GameManager.Instance.gameConfig.badgeQuestList.Count;


            // Skips unlocked indices, e.g. with 5 quests, index 4 and badges {0, 1} unlocked, 5 %
            // 5 = 0 and then 1 are skipped and it stops at 2. UnlockedBadge adds no duplicates, so
            // fewer unlocked entries than quests leaves at least one free index and the loop ends.
            while (state.unlockedBadgeIndexList.Contains(state.nextBadgeQuestIndex))
            {
                state.nextBadgeQuestIndex++;
                state.nextBadgeQuestIndex = state.nextBadgeQuestIndex % GameManager.Instance.gameConfig.badgeQuestList.Count;
            }

            Save();
        }
    }

    public void SetEquippedNextBadge(int index)
    {
        state.equippedBadgeIndex = index;
        Save();
    }

    public void UnlockedBadge(int index)
    {
        // Adding an index already present does nothing and skips the write.
        if (!state.unlockedBadgeIndexList.Contains(index))
        {
            state.unlockedBadgeIndexList.Add(index);
            Save();
        }
    }

    public bool IsUnlockedAllBadges()
    {
        // Compares only counts, not which indices are unlocked.
        return state.unlockedBadgeIndexList.Count >= GameManager.Instance.gameConfig.badgeQuestList.Count;
    }

    public void SetBestFreeModePercentage(float percentage)
    {
        if(percentage > state.bestFreeModePercentage)
        {
            state.bestFreeModePercentage = percentage;
            Save();
        }
    }

    public void SetLastFreeModePercentage(float percentage)
    {
        state.lastFreeModePercentage = percentage;
        Save();
    }

    public void AddPlayCountForElimination()
    {
        state.playCountForElimination++;
        Save();
    }

    public void AddPlayCountForClassic()
    {
        state.playCountForClassic++;
        Save();
    }

    public void AddPlayCountForSoloMode()
    {
        state.playCountForSoloMode++;
        Save();
    }

    public void AddWinInClassicMode()
    {
        state.totalWinsInClassicMode++;
        Save();
    }

    public void SetSelectedSkinUUID(string skinUUID)
    {
        state.selectedSkinUUID = skinUUID;
        Save();
    }

    public void AddSkinStatus(string skinUUID, bool isLocked = true)
    {
        // Appends without checking for an existing entry with this UUID; the Find lookups below
        // act on the first match.
        SaveState.SkinStatus newSkinStatus = new SaveState.SkinStatus
        {
            UUID = skinUUID,
            isLocked = isLocked,
            watchAdCount = 0,
            lastAdTime = string.Empty
        };
        state.skinStatusList.Add(newSkinStatus);
        Save();
    }

    public void SetSkinIsLocked(string skinUUID, bool isLocked)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null)
        {
            foundStatus.isLocked = isLocked;
            Save();
        }
    }

    public bool GetSkinIsLocked(string skinUUID)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null)
        {
            return foundStatus.isLocked;
        }

        // A UUID with no entry counts as locked.
        return true;
    }

    public bool IsAllSkinsUnlocked()
    {
        bool result = true;
        for (int i = 0; i < state.skinStatusList.Count; i++)
        {
            SkinController foundController = GameManager.Instance.skinsList.Find(x => x.UUID == state.skinStatusList[i].UUID);
            // A locked skin whose controller has a positive watchAdCount does not stop the result;
            // a UUID with no controller is skipped.
            if (state.skinStatusList[i].isLocked && foundController != null && foundController.watchAdCount <= 0)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public SkinController GetRandomLockedSkinController()
    {
        // Collects the same skins that make IsAllSkinsUnlocked false: locked, with a controller
        // found by UUID and a controller watchAdCount of zero or less. It therefore returns null
        // exactly when IsAllSkinsUnlocked would return true.
        List<SkinController> lockedSkinControllers = new List<SkinController>();
        for (int i = 0; i < state.skinStatusList.Count; i++)
        {
            if (state.skinStatusList[i].isLocked)
            {
                SkinController controller = GameManager.Instance.skinsList.Find(x => x.UUID == state.skinStatusList[i].UUID);
                if (controller != null && controller.watchAdCount <= 0)
                {
                    lockedSkinControllers.Add(controller);
                }
            }
        }
        if (lockedSkinControllers.Count > 0)
        {
            // Range with int arguments excludes the upper bound, so randomIndex is a valid index.
            int randomIndex = UnityEngine.Random.Range(0, lockedSkinControllers.Count);
            return lockedSkinControllers[randomIndex];
        }
        else
        {
            return null;
        }
    }

    public void SetSkinWatchAdCount(string skinUUID, int watchAdCount)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null)
        {
            foundStatus.watchAdCount = watchAdCount;
            Save();
        }
    }

    public int GetSkinWatchAdCount(string skinUUID)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null)
        {
            return foundStatus.watchAdCount;
        }

        return 0;
    }

    public void SetSkinLastAdTime(string skinUUID, DateTime lastAdTime)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null)
        {
            // ToBinary packs ticks and DateTimeKind into one long, stored as its decimal string so
            // FromBinary in GetSkinLastAdTime restores the value with its kind.
            var representation = lastAdTime.ToBinary().ToString();
            foundStatus.lastAdTime = representation;
            Save();
        }
    }

    public DateTime GetSkinLastAdTime(string skinUUID)
    {
        SaveState.SkinStatus foundStatus = state.skinStatusList.Find(s => s.UUID == skinUUID);
        if (foundStatus != null && !string.IsNullOrEmpty(foundStatus.lastAdTime))
        {
            return DateTime.FromBinary(Convert.ToInt64(foundStatus.lastAdTime));
        }

        // An unknown skin, or the empty lastAdTime that AddSkinStatus writes, yields
        // DateTime.MinValue.
        return DateTime.MinValue;
    }

    public void SetLastGameOpenedDate(DateTime date)
    {
        state.lastGameOpenedDate = date.ToBinary().ToString();
        Save();
    }

    public DateTime GetLastGameOpenedDate()
    {
        if (String.IsNullOrEmpty(state.lastGameOpenedDate))
        {
            // A date that was never set reads as today's local date at midnight.
            return DateTime.Today;
        }
        return DateTime.FromBinary(Convert.ToInt64(state.lastGameOpenedDate));
    }

    public void IncreaseGameOpenedDaysCount()
    {
        // SaveState starts this at -1, so the first increment brings it to 0.
        state.gameOpenedDaysCount += 1;
        Save();
    }

    public int GetGameOpenedDaysCount()
    {
        return state.gameOpenedDaysCount;
    }
}
