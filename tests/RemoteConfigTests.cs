/*
 * Checks that values in the remote settings file reach the game: the GameConfig's rate button and
 * classic snake count, and the level config's player count for elimination round one. Remote
 * writes the profile's remote.json with each value encrypted as JsonUtility JSON, except strings,
 * which are written as given. This lets a test feed an empty value. StartAtMainMenu launches,
 * marks the tutorial done, and relaunches onto the main menu.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RemoteConfigTests : GameTest
    {
        /// <summary>Writes the remote settings file: each config's JSON, encoded as the remote values are; a string is stored as it is.</summary>
        private string Remote(Dictionary<string, object> configs)
        {
            Directory.CreateDirectory(ProfileDir);
            string file = Path.Combine(ProfileDir, "remote.json");
            File.WriteAllText(file, JsonConvert.SerializeObject(configs.ToDictionary(c => c.Key,
                c => c.Value as string ?? Helper.Encrypt(JsonUtility.ToJson(c.Value)))));
            return file;
        }

        /// <summary>Launches on a profile whose tutorial is done, so the main menu shows.</summary>
        private void StartAtMainMenu(string remoteFile)
        {
            Start(remoteFile);
            SaveManager.Instance.FinishTutorial();
            Restart();
            Assert.Equal(Panel.Type.Main, Top);
        }

        private static bool RateButtonShown
        {
            get { return UIManager.Instance.mainPanel.rateButton.gameObject.activeInHierarchy; }
        }

        [Fact]
        public void RemoteGameConfigShowsTheRateButtonAndSetsTheClassicMatchSnakes()
        {
            string file = Remote(new Dictionary<string, object> { { "gameConfig", new GameConfig { oneLevelModePlayerCount = 4, isActiveRateMainMenu = true } } });
            StartAtMainMenu(file);
            Assert.True(RateButtonShown);

            // Rewriting the file and calling ForceUpdate applies the new values without a restart.
            // With isActiveRateMainMenu left at its default, the button must be hidden.
            Remote(new Dictionary<string, object> { { "gameConfig", new GameConfig { oneLevelModePlayerCount = 4 } } });
            RemoteSettings.ForceUpdate();
            Assert.False(RateButtonShown);

            Do("click playButton", "click classicButton");
            WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 5f);
            // Rival names must come from nickNames.txt in the Resources folder next to the test
            // binaries.
            string[] nickNames = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "nickNames.txt"));
            Assert.Equal(4, Game.snakeList.Count);
            Assert.All(Game.snakeList.Where(s => s != Game.player), s => Assert.Contains(s.snakeName, nickNames));
            NoExceptions();
        }

        [Theory]
        [InlineData(null, 8)]
        [InlineData("", 8)]
        [InlineData(5, 5)]
        [InlineData(12, 8)]
        [InlineData(1, 2)]
        public void EliminationRoundOneTakesItsSnakeCountFromTheRemoteRounds(object playerCount, int snakes)
        {
            Dictionary<string, object> configs = new Dictionary<string, object>();
            // null writes no level config and "" writes an empty raw value; both still give eight
            // snakes. An int sets round one's playerCount: 5 gives 5, while 12 gives 8 and 1 gives
            // 2, so those counts are not used as they are.
            if (playerCount is int)
            {
                LevelConfigData rounds = new LevelConfigData { levelConfigList = Example.GameScene.DefaultRounds() };
                rounds.levelConfigList[0].playerCount = (int)playerCount;
                configs["levelConfig"] = rounds;
            }
            else if (playerCount != null)
            {
                configs["levelConfig"] = playerCount;
            }
            StartAtMainMenu(Remote(configs));
            Do("click playButton", "click eliminationButton");
            WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 5f);
            Assert.Equal(snakes, Game.snakeList.Count);
            NoExceptions();
        }
    }
}
