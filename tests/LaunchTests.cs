/*
 * Covers launch and the saved profile: first-launch creation with the first panel and fly-over
 * camera, the main menu for a finished tutorial, the daily open counter, a full SaveState round
 * trip, and the back key. Restart relaunches on the same profile folder, so each check after it
 * reads what the previous launch saved. The back-key tests count toast calls in the engine log and
 * read Engine.QuitRequested.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Launch, the saved profile and the back key.</summary>
    public class LaunchTests : GameTest
    {
        private static int ToastsShown()
        {
            // Counts every toast shown so far, so tests can tell one toast from two.
            return Engine.Log.Count(l => l.Contains("android.widget.Toast.makeText.show()"));
        }

        [Fact]
        public void FirstLaunchCreatesAndSavesTheProfileAndShowsTheFirstPanelWithTheFlyOver()
        {
            Start();
            Assert.True(Logged("No save file found, creating a new one!"));
            Assert.Equal(Panel.Type.First, Top);
            Assert.NotNull(Host.FindActive<TMPro.TMP_InputField>("nameInputField"));
            Assert.Contains("[playButton]", Host.Screen());
            Assert.True(Game.firstSceneCamera.gameObject.activeSelf);
            Assert.False(Game.gameCamera.gameObject.activeSelf);
            // During the fly-over, the first-scene camera moves more than one unit along x in a
            // second.
            Vector3 from = Game.firstSceneCamera.transform.position;
            Wait(1f);
            Assert.True(Game.firstSceneCamera.transform.position.x > from.x + 1f);

            // The second launch finds the save. The tutorial is still unfinished, so the first
            // panel shows, with the default badge, default skin and a day count of 0.
            Restart();
            Assert.False(Logged("No save file found"));
            Assert.Equal(Panel.Type.First, Top);
            Assert.Equal(new[] { 0 }, Saved.unlockedBadgeIndexList);
            Assert.Equal(Game.skinsList.Single(s => s.isDefaultSkin).UUID, Saved.selectedSkinUUID);
            Assert.Equal(0, Saved.gameOpenedDaysCount);
            NoExceptions();
        }

        [Fact]
        public void SavedProfileWithTheTutorialDoneOpensTheMainMenu()
        {
            Start();
            SaveManager.Instance.FinishTutorial();
            Restart();
            Assert.Equal(Panel.Type.Main, Top);
            Assert.True(Game.gameCamera.gameObject.activeSelf);
            Assert.False(Game.firstSceneCamera.gameObject.activeSelf);
            NoExceptions();
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 1)]
        public void DaysOpenedRisesOncePerCalendarDay(int daysSinceLastOpened, int expectedCount)
        {
            Start();
            // The date is stored as DateTime.ToBinary text. With 0 it is today, so the count stays
            // 0; with 1 it is yesterday, so the count rises to 1.
            Saved.lastGameOpenedDate = DateTime.Today.AddDays(-daysSinceLastOpened).ToBinary().ToString();
            SaveManager.Instance.Save();
            Restart();
            Assert.Equal(expectedCount, Saved.gameOpenedDaysCount);
            // A second launch on the same day, with a different seed, leaves the count unchanged.
            Restart(3);
            Assert.Equal(expectedCount, Saved.gameOpenedDaysCount);
        }

        [Fact]
        public void QuittingAndStartingAgainKeepsEveryFieldEncodedInPlayerPrefs()
        {
            Start();
            // s refers to the live state, so each assignment below changes what Save writes.
            SaveState s = Saved;
            s.bestScore = 4200;
            s.lastScore = 3100;
            s.bestWinStreak = 3;
            s.bestLevel = 7;
            s.totalWinsCount = 5;
            s.totalWinsInClassicMode = 2;
            s.playCountForElimination = 9;
            s.playCountForClassic = 4;
            s.playCountForSoloMode = 6;
            s.facebookLiked = s.twitterFollowed = s.youtubeSubscribed = s.instagramFollowed = true;
            s.isFirstPlay = false;
            s.isTutorialFinished = s.isSkippedTutorial = true;
            s.isActiveVibration = false;
            s.defaultSkinColorId = 3;
            s.rewardedCount = 11;
            s.interstitialCount = 12;
            s.socialButtonNextId = 2;
            s.equippedBadgeIndex = 1;
            s.nextBadgeQuestIndex = 2;
            s.unlockedBadgeIndexList.Add(1);
            s.bestEatenObjectCountInLevelList.AddRange(new[] { 8, 13 });
            s.tutorialTime = 12.5f;
            s.bestFreeModePercentage = 61.25f;
            s.lastFreeModePercentage = 40.5f;
            s.selectedSkinUUID = s.skinStatusList[1].UUID;
            s.gameOpenedDaysCount = 6;
            // Every skin unlocked, so no unlock is met at the next start.
            s.skinStatusList.ForEach(skin => skin.isLocked = false);
            s.skinStatusList[1].watchAdCount = 2;
            s.skinStatusList[1].lastAdTime = DateTime.Today.ToBinary().ToString();
            SaveManager.Instance.Save();
            // The snapshot is taken after saving, so it must equal the state rebuilt by the next
            // launch.
            string before = Helper.Serialize(Saved);

            Do("quit");
            Restart();
            Assert.Equal(before, Helper.Serialize(Saved));
            Assert.Equal(Panel.Type.Main, Top);
            string file = File.ReadAllText(Directory.GetFiles(ProfileDir, "PlayerPrefs*").Single());
            // Neither type names nor field names appear as plain text in the PlayerPrefs file.
            Assert.DoesNotContain("SaveState", file);
            Assert.DoesNotContain("bestScore", file);
            // The file holds the "save" string, and decrypting that string yields XML that
            // includes the edited skin's SkinStatus element.
            string stored = PlayerPrefs.GetString("save");
            Assert.Contains(stored, file);
            Assert.Contains("<SkinStatus UUID=\"" + s.skinStatusList[1].UUID + "\">", Helper.Decrypt(stored));
            NoExceptions();
        }

        [Fact]
        public void EscapeShowsTheCloseToastAndASecondEscapeWithinTheCooldownQuits()
        {
            Start();
            Do("key Escape");
            // The first Escape shows the close toast once and does not quit.
            Assert.True(Logged("java.lang.String(" + Game.closeToastText + ")"));
            Assert.Equal(1, ToastsShown());
            Assert.False(Engine.QuitRequested);
            // A second Escape within half the cooldown asks the engine to quit.
            Wait(Game.backButtonCooldown / 2f);
            Do("key Escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void EscapeAfterTheCooldownShowsTheToastAgainInsteadOfQuitting()
        {
            Start();
            Do("key Escape");
            // Once the cooldown has passed, the second Escape shows a second toast instead of
            // quitting.
            Wait(Game.backButtonCooldown + 0.1f);
            Do("key Escape");
            Assert.False(Engine.QuitRequested);
            Assert.Equal(2, ToastsShown());
        }
    }
}
