/*
 * Drives the menu screens end to end. The MenuTest base reaches the menu with a prepared save. It
 * launches, finishes the tutorial, applies an optional edit to the save, saves and restarts. It
 * can also first write a remote.json into the profile folder holding encrypted game and round
 * configs. The tests then issue Do commands and read the top panel and the rendered screen text.
 * They also check saved values and logged calls. MenuTests covers the mode select, social,
 * vibration and rate buttons, and RateTests covers when the rate popup appears and what comes
 * after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Reaches the menu through a saved profile and writes the remote config the scene reads.</summary>
    public abstract class MenuTest : GameTest
    {
        /// <summary>
        /// The order matters. The tutorial is finished and the save edited during the first launch,
        /// then saved before Restart, so the second launch loads a profile with the tutorial done.
        /// With no remote config, null goes to Start and roundTime is unused.
        /// </summary>
        protected void Menu(GameConfig remote = null, System.Action<SaveState> profile = null, float roundTime = 40f)
        {
            Start(remote == null ? null : Remote(remote, roundTime));
            SaveManager.Instance.FinishTutorial();
            // The edit runs on Saved before Save, so its values are the ones the relaunch reads.
            profile?.Invoke(Saved);
            SaveManager.Instance.Save();
            Restart();
        }

        /// <summary>
        /// Builds the file the scene reads as remote settings: a JSON object mapping the
        /// game-config key and the level-config key to encrypted JsonUtility JSON. Every default
        /// round gets the same roundTime, for example 40 seconds each when none is given. The file
        /// is rewritten on every call, and its path is returned for Start.
        /// </summary>
        protected string Remote(GameConfig config, float roundTime = 40f)
        {
            // CreateDirectory does nothing when the folder already exists, so repeated calls need
            // no check.
            Directory.CreateDirectory(ProfileDir);
            string file = Path.Combine(ProfileDir, "remote.json");
            LevelConfigData rounds = new LevelConfigData { levelConfigList = GameScene.DefaultRounds() };
            rounds.levelConfigList.ForEach(r => r.roundTime = roundTime);
            File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { GameScene.GameConfigKey, Helper.Encrypt(JsonUtility.ToJson(config)) },
                { GameScene.LevelConfigKey, Helper.Encrypt(JsonUtility.ToJson(rounds)) }
            }));
            return file;
        }

        /// <summary>Menu → Play → Classic, then waits for the time-out panel and its popups.</summary>
        protected static void PlayClassic()
        {
            Do("click playButton", "click classicButton");
            // Ends once the top panel is neither the game nor the mode select, meaning the round
            // has ended and an end panel or popup is up. The 30 s limit bounds a stuck round. The
            // result is ignored, so callers assert the panel themselves.
            WaitUntil(() => Top != Panel.Type.Game && Top != Panel.Type.SelectModeSelect, 30f);
            Wait(3f);
        }

        /// <summary>
        /// Exact log line written when the store page opens; tests pass it to Logged.
        /// </summary>
        protected const string Store = "Application.OpenURL: https://play.google.com/store/apps/details?id=com.standin.snakearena";

        /// <summary>
        /// The text lists the top panel's name, each visible text as name: value, and each button
        /// in brackets, all joined by " | ".
        /// </summary>
        protected static string Screen()
        {
            return Host.Screen();
        }
    }

    public class MenuTests : MenuTest
    {
        [Fact]
        public void PlayShowsTheModeSelectWithTheBestsAndStartsAMode()
        {
            // The saved bests appear formatted on the mode select: a best score of 12345 reads
            // 12.3k, and a percentage of 42.5 reads %42.5.
            Menu(null, s => { s.bestLevel = 2; s.bestScore = 12345; s.bestFreeModePercentage = 42.5f; s.totalWinsInClassicMode = 3; });
            // A popup over the menu is dismissed with okButton before the main panel is expected
            // on top.
            Do("wait 1", "click okButton");
            Assert.Equal(Panel.Type.Main, Top);
            Do("click playButton");
            Assert.Equal("[screen] SelectModeSelect | eliminationLevelText: 2 | eliminationBestScoreText: 12.3k | soloRunBestPercentageText: %42.5 | classicWinCountText: 3"
                + " | soloRunQuestText: Destroy %100 of the map in 70 secs! | classicQuestText: Play a match with 8 players! | [exitButton] | [eliminationButton] | [soloRunButton] | [classicButton]", Screen());
            // Starting solo run from the mode select switches straight to the game panel in
            // FREE_MODE.
            Do("click soloRunButton");
            Assert.Equal(Panel.Type.Game, Top);
            Assert.Equal(GameManager.GameType.FREE_MODE, Game.gameType);
            NoExceptions();
        }

        [Fact]
        public void SocialButtonStepsThroughTheFourNetworksAndHides()
        {
            // The loop walks the networks in the order the button offers them. Each tap logs that
            // network's page and shows an unlock popup that must be closed before the next tap.
            Menu();
            string[] networks = { "Facebook", "Twitter", "Youtube", "Instagram" };
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains("socialText: " + networks[i], Screen());
                Do("click socialButton", "wait 2");
                Assert.True(Logged(networks[i].ToLower() + ".com/snakearena"));
                Assert.Contains("infoText: Unlocked: ", Screen());
                Do("click okButton", "wait 0.5");
            }
            // After the fourth network the button is gone. It stays gone after Restart because the
            // followed state is saved.
            Assert.DoesNotContain("socialButton", Screen());
            Assert.True(SaveManager.Instance.IsAllSocialNetworksFollowed());
            Restart();
            Assert.DoesNotContain("socialButton", Screen());
        }

        [Fact]
        public void ARoundEndingUnderASkinUnlockPopupLeavesOnlyTheTimeOutScreen()
        {
            Menu(new GameConfig { oneLevelModeRoundTime = 5f }, s => s.skinStatusList.Find(k => k.UUID == "skin-classic").isLocked = false);
            // The social tap raises a skin unlock popup, and the match is started underneath it.
            // With a 5 s round, the round ends while the popup is still up.
            Do("click socialButton", "click playButton", "click classicButton", "wait 2");
            Assert.Equal(Panel.Type.SkinUnlock, Top);
            Assert.True(WaitUntil(() => Top == Panel.Type.TimeOut, 10f));
            // Only panels active in the hierarchy count, so any popup left visible over the
            // time-out panel fails the check.
            Assert.Equal(new[] { Panel.Type.TimeOut }, Object.FindObjectsOfType<Panel>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.panelType));
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void VibrationToggleIsSavedAndRoundEndVibratesOnlyWhenOn(bool on, int vibrations)
        {
            Menu(new GameConfig { oneLevelModeRoundTime = 5f }, s => s.skinStatusList.Find(k => k.UUID == "skin-classic").isLocked = false);
            // One click turns vibration off and a second turns it back on. The "wait 0" is a no-op
            // so both cases send two commands.
            Do("click vibrationToggle", on ? "click vibrationToggle" : "wait 0");
            Assert.Equal(on, Saved.isActiveVibration);
            Restart();
            // Restart reloads the save, so the toggle's state proves that the flag was persisted
            // and read back.
            Assert.Equal(on, UIManager.Instance.mainPanel.vibrationToggle.isOn);
            PlayClassic();
            Assert.Equal(Panel.Type.TimeOut, Top);
            // A finished round logs exactly one vibrate call when vibration is on, and none when
            // it is off.
            Assert.Equal(vibrations, Engine.Log.Count(l => l == "Handheld.Vibrate"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RateButtonFollowsTheRemoteConfigAndOpensTheStorePage(bool shown)
        {
            Menu(new GameConfig { isActiveRateMainMenu = shown });
            // ForceUpdate makes the remote settings apply now, before the button's visibility is
            // checked.
            RemoteSettings.ForceUpdate();
            Assert.Equal(shown, Screen().Contains("[rateButton]"));
            // The click is sent in both cases. When the button is hidden it must do nothing: no
            // store log, isRated stays false, and Main stays on top.
            Do("click rateButton");
            Assert.Equal(shown, Logged(Store));
            Assert.Equal(shown, Game.isRated);
            Assert.Equal(Panel.Type.Main, Top);
        }
    }

    public class RateTests : MenuTest
    {
        [Theory]
        [InlineData("rateButton", true)]
        [InlineData("closeButton", false)]
        public void RatePopupShowsOnceAfterTheConfiguredPlaysAndRateOpensTheStorePage(string button, bool rated)
        {
            // With ratePopupShowPlayCount at 2, the first classic round ends on the time-out panel
            // and the second brings the rate popup.
            Menu(new GameConfig { oneLevelModeRoundTime = 5f, ratePopupShowPlayCount = 2 }, s => s.skinStatusList.Find(k => k.UUID == "skin-classic").isLocked = false);
            PlayClassic();
            Assert.Equal(Panel.Type.TimeOut, Top);
            Do("click menuButton", "wait 1");
            PlayClassic();
            Assert.Equal(Panel.Type.Rate, Top);
            Do("click " + button);
            Assert.Equal(Panel.Type.TimeOut, Top);
            Assert.Equal(rated, Logged(Store));
            // After quitting and relaunching, isRated must match the choice. The RatePopUpShowed
            // pref must be 1 whichever button closed the popup, so the popup is recorded as shown
            // once.
            Do("quit");
            Restart();
            Assert.Equal(rated, Game.isRated);
            Assert.Equal(1, PlayerPrefs.GetInt("RatePopUpShowed"));
        }

        [Theory]
        [InlineData("rateButton")]
        [InlineData("closeButton")]
        public void AfterTheRatePopupTheNextBadgeOfferCountsDown(string button)
        {
            // With a play count of 1, the rate popup follows the very first round.
            Menu(new GameConfig { oneLevelModeRoundTime = 5f, ratePopupShowPlayCount = 1, soloAndClassicModeSpecialOfferGap = 100 }, s => s.skinStatusList.Find(k => k.UUID == "skin-classic").isLocked = false);
            PlayClassic();
            Assert.Equal(Panel.Type.Rate, Top);
            Do("click " + button, "click menuButton", "wait 1");
            // canShowClaimReward is forced on so that the next round may offer the badge reward.
            // The test then expects a countdown timer and "Last Chance!" text.
            Game.canShowClaimReward = true;
            PlayClassic();
            Assert.True(WaitUntil(() => Host.FindActive<TMPro.TMP_Text>("timerText") != null, 8f));
            Assert.Contains("Last Chance!", Screen());
        }

        [Fact]
        public void EliminationShowsTheRatePopupOncePastTheConfiguredLevel()
        {
            // With ratePopupShowLevel at 1 and 5 s rounds, finishing elimination round one must
            // bring the rate popup. Closing it leaves the next-level button on the time-out panel.
            Menu(new GameConfig { ratePopupShowLevel = 1 }, null, 5f);
            Do("click playButton", "click eliminationButton");
            PlayRound();
            Assert.True(Game.player.isSkippedLevel);
            Wait(3f);
            Assert.Equal(Panel.Type.Rate, Top);
            Do("click closeButton");
            Assert.Contains("[nextLevelButton]", Screen());
        }
    }
}
