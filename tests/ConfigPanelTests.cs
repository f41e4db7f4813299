/*
 * Exercises the runtime config panel: showing and hiding it, bringing the hierarchy or inspector
 * to the front, and saving, loading and resetting the live game config. The file dialog is driven
 * by typed "pick" lines. Saving replaces the ConfigManager instance, so Config re-reads the
 * singleton on every use instead of caching it. Saved files go to the test's profile folder and
 * are edited as text or JSON between save and load, to show which values a load applies and which
 * it ignores.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    public class ConfigPanelTests : GameTest
    {
        private static ConfigManager Config
        {
            get { return ConfigManager.Instance; }
        }

        /// <summary>Saves the live config through the panel's save dialog (which restarts the scene); returns the written file.</summary>
        private string SaveThroughPanel(string name = "tuning")
        {
            // The trailing 0.1-second wait lets the restarted scene come up before the caller
            // reads it.
            Do("click showConfigButton", "click saveConfigButton", "pick " + Path.Combine(ProfileDir, name), "wait 0.1");
            // The returned path is fixed. It only matches the saved file for names that save as
            // tuning.txt, such as "tuning" or "tuning.txt".
            return Path.Combine(ProfileDir, "tuning.txt");
        }

        /// <summary>
        /// Asserting the old text first makes a change in the saved format fail here, instead of
        /// leaving the file unchanged. Replace changes every occurrence, not just the first.
        /// </summary>
        private static void Edit(string file, string from, string to)
        {
            string text = File.ReadAllText(file);
            Assert.Contains(from, text);
            File.WriteAllText(file, text.Replace(from, to));
        }

        [Fact]
        public void ConfigPanelSavesLoadsAndResetsTheLiveConfig()
        {
            Start();
            Do("click showConfigButton");
            Assert.True(Config.runtimePanels.activeInHierarchy);
            Assert.False(Config.showConfigButton.gameObject.activeSelf);
            Assert.True(Logged("RuntimeInspector: inspecting GameConfigs"));
            Do("click hierarchyButton");
            // Each panel button moves its panel to the last sibling index, which draws it above
            // the other runtime panels.
            Assert.Equal(Config.runtimePanels.transform.childCount - 1, Config.runtimeHierarchy.transform.GetSiblingIndex());
            Do("click inspectorButton");
            Assert.Equal(Config.runtimePanels.transform.childCount - 1, Config.runtimeInspector.transform.GetSiblingIndex());
            Do("click hideConfigButton");
            Assert.False(Config.runtimePanels.activeInHierarchy);
            Assert.True(Config.showConfigButton.gameObject.activeSelf);

            // An edit in the inspector changes the live config; saving writes it and the restarted scene takes it.
            ConfigManager before = Config;
            // Setting the field directly stands in for an inspector edit. The 1.5 must survive the
            // save and the scene restart.
            Game.gameConfig.respawnCooldown = 1.5f;
            string file = SaveThroughPanel();
            Assert.True(File.Exists(file));
            // A different instance shows that the save restarted the scene. The profile has not
            // finished the tutorial, so the first panel shows.
            Assert.NotSame(before, Config);
            Assert.Equal(Panel.Type.First, Top);
            Assert.Equal(1.5f, Game.gameConfig.respawnCooldown);

            // The saved file is compact JSON, so the value appears as "firstSpeed":8.0 with no
            // spaces.
            Edit(file, "\"firstSpeed\":8.0", "\"firstSpeed\":9.5");
            Do("click showConfigButton", "click loadConfigButton", "pick " + file, "wait 0.1");
            // Replace changed every "firstSpeed":8.0, so both levels[0] and the tutorial level
            // read 9.5. The respawn cooldown keeps the saved 1.5.
            Assert.Equal(9.5f, Game.gameConfig.levels[0].firstSpeed);
            Assert.Equal(9.5f, Game.gameConfig.tutorialLevel.firstSpeed);
            Assert.Equal(1.5f, Game.gameConfig.respawnCooldown);

            // The default button drops both the loaded file and the earlier edit, restoring 8 and
            // 3.
            Do("click showConfigButton", "click defaultConfigButton", "wait 0.1");
            Assert.Equal(8f, Game.gameConfig.levels[0].firstSpeed);
            Assert.Equal(3f, Game.gameConfig.respawnCooldown);
            NoExceptions();
        }

        [Fact]
        public void AFileWithFewerLevelsLoadsWithoutAnExceptionAndItsNumbersApply()
        {
            Start();
            string file = SaveThroughPanel();
            JObject json = JObject.Parse(File.ReadAllText(file));
            // Cuts the levels array down to its first element only.
            json["levels"] = new JArray(json["levels"][0]);
            json["levels"][0]["firstSpeed"] = 9.5f;
            json["tutorialLevel"]["firstSpeed"] = 7.5f;
            File.WriteAllText(file, json.ToString());
            Do("click showConfigButton", "click loadConfigButton", "pick " + file, "wait 0.1");
            Assert.Equal(9.5f, Game.gameConfig.levels[0].firstSpeed);
            // Level 1 keeps its default 8, so a shorter array overwrites only the levels it holds.
            Assert.Equal(8f, Game.gameConfig.levels[1].firstSpeed);
            Assert.Equal(7.5f, Game.gameConfig.tutorialLevel.firstSpeed);
            NoExceptions();
        }

        [Fact]
        public void APickIntoAMissingFolderIsLoggedAndThePanelStaysUsable()
        {
            Start();
            // No wait follows the pick. The save into a missing folder fails with
            // DirectoryNotFoundException, which the engine records, and the panel stays open.
            Do("click showConfigButton", "click saveConfigButton", "pick " + Path.Combine(ProfileDir, "no-such-folder", "tuning"));
            Assert.IsType<DirectoryNotFoundException>(UnityHost.Engine.Exceptions.Last());
            Assert.True(Config.runtimePanels.activeInHierarchy);
            // A normal save afterwards still writes its file.
            Assert.True(File.Exists(SaveThroughPanel()));
        }

        [Theory]
        [InlineData("tuning")]
        [InlineData("tuning.txt")]
        public void SavedConfigFileEndsInTxtOnce(string typedName)
        {
            Start();
            string file = SaveThroughPanel(typedName);
            // Only one file matches "tuning*", so a typed ".txt" is not doubled.
            Assert.Equal(new[] { file }, Directory.GetFiles(ProfileDir, "tuning*"));
        }

        [Theory]
        [InlineData(true, 3f)]
        [InlineData(false, 1.5f)]
        public void ALoadedFileIsForgottenOnlyByQuitting(bool quit, float respawnCooldownAtNextLaunch)
        {
            Start();
            Game.gameConfig.respawnCooldown = 1.5f;
            SaveThroughPanel();
            // With "quit" the next launch goes back to the default 3. Without it, Restart still
            // applies the saved file's 1.5.
            if (quit)
            {
                Do("quit");
            }
            Restart();
            Assert.Equal(respawnCooldownAtNextLaunch, Game.gameConfig.respawnCooldown);
        }

        [Fact]
        public void ALoadedFileAppliesOnlyItsNumbers()
        {
            Start();
            string file = SaveThroughPanel();
            // Edits a string, an int list and a float in the saved file. After loading, only the
            // float takes effect.
            Edit(file, "\"badgeName\":\"Starter\"", "\"badgeName\":\"Edited\"");
            Edit(file, "\"specialOfferLevelIdList\":[2,5,10,15,30]", "\"specialOfferLevelIdList\":[7]");
            Edit(file, "\"maxJoystickSize\":100.0", "\"maxJoystickSize\":120.0");
            Do("click showConfigButton", "click loadConfigButton", "pick " + file, "wait 0.1");
            Assert.Equal(120f, Game.gameConfig.maxJoystickSize);
            Assert.Equal("Starter", Game.gameConfig.badgeQuestList[0].badgeName);
            Assert.Equal(new[] { 2, 5, 10, 15, 30 }, Game.gameConfig.specialOfferLevelIdList);
            NoExceptions();
        }
    }
}
