/*
 * Plays each mode end to end against a remote.json written into the profile folder. It covers
 * elimination rounds and the final duel, solo run and its destroyed share, and classic matches
 * with the start-bigger offer. It also covers the arena walls, snake speed and growth. Every test
 * first runs StartAtMenu, which launches, types a name, and plays the tutorial and the classic
 * match it leads into. It then clears the time-out popups and returns to the main menu. Tests
 * steer with SteerToNearestTarget or PlayRound, then compare game state, the saved profile and
 * screen text with values derived from the level config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Elimination, solo run and classic, and the play rules they rest on.</summary>
    public class PlayModesTests : GameTest
    {
        /// <summary>A remote settings file, as the game's own remote config path reads it: short rounds.</summary>
        private string Remote(int rounds, float roundTime, Action<GameConfig> game = null, Action<AIVersusConfig> versus = null)
        {
            // Only the first rounds of the default list are kept, each given the same length. For
            // example, Remote(4, 8f) gives four 8-second elimination rounds.
            List<GameManager.LevelConfig> list = GameScene.DefaultRounds().Take(rounds).ToList();
            list.ForEach(r => r.roundTime = roundTime);
            // All three mode round times match the rounds, and specialOfferLevelIdList is set to
            // an empty list instead of GameConfig's own default.
            GameConfig config = new GameConfig { oneLevelModeRoundTime = roundTime, freeModeRoundTime = roundTime, versusModeRoundTime = roundTime, specialOfferLevelIdList = new List<int>() };
            // The callbacks run after these settings, so a test can override any of them, such as
            // classicModeStartBiggerGap.
            game?.Invoke(config);
            AIVersusConfig versusConfig = new AIVersusConfig();
            versus?.Invoke(versusConfig);
            Directory.CreateDirectory(ProfileDir);
            string path = Path.Combine(ProfileDir, "remote.json");
            // Unlike MenuTest.Remote, this also writes the AI versus config under its own key.
            File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { GameScene.LevelConfigKey, Helper.Encrypt(JsonUtility.ToJson(new LevelConfigData { levelConfigList = list })) },
                { GameScene.GameConfigKey, Helper.Encrypt(JsonUtility.ToJson(config)) },
                { GameScene.AIVersusConfigKey, Helper.Encrypt(JsonUtility.ToJson(versusConfig)) }
            }));
            return path;
        }

        /// <summary>A first launch played through the tutorial and the classic match it starts, then the menu.</summary>
        private void StartAtMenu(string remote, int seed = 1)
        {
            // The seed goes to Start along with the remote file. The classic test passes 2 for its
            // steered case and 1 otherwise.
            Start(remote, seed);
            Do("type nameInputField Ana");
            PlayTutorial();
            // The tutorial leads into a classic match. Its time-out panel is awaited, cleared of
            // popups, and then left through menuButton.
            Assert.True(WaitUntil(() => Top == Panel.Type.TimeOut, 15f));
            TimeOutScreen();
            Do("click menuButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Main, 3f));
        }

        /// <summary>Lets the time-out panel's animation run, closing a popup over it (skin unlocked, offer).</summary>
        private static string TimeOutScreen()
        {
            // Eight half-second steps give the panel about 4 s of animation. At each step a skin
            // unlock popup is confirmed, a skin offer is closed, or nothing is done. The time-out
            // panel must then be on top, and its screen text is returned for the caller's checks.
            for (int i = 0; i < 8; i++)
            {
                Wait(0.5f);
                Do(Top == Panel.Type.SkinUnlock ? "click okButton" : Top == Panel.Type.OfferSkin ? "click closeButton" : "wait 0");
            }
            Assert.Equal(Panel.Type.TimeOut, Top);
            return Host.Screen();
        }

        private static bool CrownOn(Snake snake, string crown)
        {
            // The crown is looked up as a child object by name. Find returns null when that child
            // is absent, so a missing crown throws instead of reading as off. activeSelf ignores
            // the parents' state.
            return snake.transform.Find(crown).gameObject.activeSelf;
        }

        [Fact]
        public void EliminationRoundEliminatesTheLastAndSavesTheBests()
        {
            StartAtMenu(Remote(4, 8f));
            Do("click playButton", "click eliminationButton");
            Assert.Equal(Panel.Type.Game, Top);
            // Right after entering, before play begins, the countdown text reads 3.
            Assert.Contains("respawnTimerText: 3", Host.Screen());
            GameManager.Level arena = Game.GetCurrentLevel();
            List<Snake> rivals = Game.snakeList.Where(s => s != Game.player).ToList();
            // Eight snakes in all: the player plus seven rivals. Each rival sits within 0.01 of
            // one of the level's spawn points, has a name, and wears a skin.
            Assert.Equal(7, rivals.Count);
            Assert.All(rivals, s =>
            {
                Assert.Contains(arena.spawnPoints, p => Vector3.Distance(p.position, s.transform.position) < 0.01f);
                Assert.False(string.IsNullOrEmpty(s.snakeName));
                Assert.NotNull(s.equippedSkin);
            });
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 4f));
            Do("touch 540 900");
            // About 5 s of steering, in 25 steps of 0.2 s, builds a ranking. listedIds holds it in
            // order: the first snake wears the gold crown and the third the bronze.
            for (int i = 0; i < 25; i++)
            {
                SteerToNearestTarget();
                Wait(0.2f);
            }
            Snake first = Game.snakeList.First(s => s.id == Game.listedIds[0]);
            Assert.True(CrownOn(first, "GoldCrown"));
            Assert.True(CrownOn(Game.snakeList.First(s => s.id == Game.listedIds[2]), "BronzeCrown"));
            Assert.Contains("rankText: 1 | nameText: " + first.snakeName, Host.Screen());
            // PlayRound carries the round on to its end.
            PlayRound();

            // Each rival's brain holds failLevelId, the zero-based round it is planned to lose.
            // The one with 0 must rank last, be dead, and be the only dead rival after round one.
            Snake loser = rivals.Single(s => s.enemyBrain.failLevelId == 0);
            Assert.Equal(loser.id, Game.listedIds.Last());
            Assert.True(loser.isDead);
            Assert.Equal(1, rivals.Count(s => s.isDead));
            Assert.True(Game.player.score > 0);
            string screen = TimeOutScreen();
            Assert.Contains("bannerLevelText: LEVEL 1 | completedText: COMPLETED!", screen);
            // The eliminated snake appears in place 8, and the skull on the eighth leaderboard row
            // (index 7) is shown.
            Assert.Contains("placeText: 8 | nameText: " + loser.snakeName, screen);
            Assert.Contains("[nextLevelButton] | [giveUpButton]", screen);
            Assert.True(UIManager.Instance.timeOutPanel.leaderboardSkullRectTransformArray[7].gameObject.activeSelf);
            // Bests are saved: the best score equals this round's score, the best level is 1, and
            // the first level's eaten count is positive. The score is also reported to Social with
            // an empty board id.
            Assert.Equal(Game.player.score, Saved.bestScore);
            Assert.Equal(1, Saved.bestLevel);
            Assert.True(Saved.bestEatenObjectCountInLevelList[0] > 0);
            Assert.True(Logged("Social.ReportScore " + Game.player.score + " to ''"));
            // Giving up returns to the menu, empties the snake list, and leaves no rival active.
            Do("click giveUpButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Main, 3f));
            Assert.Empty(Game.snakeList);
            Assert.DoesNotContain(rivals, s => s.gameObject.activeInHierarchy);
            NoExceptions();
        }

        [Fact]
        public void AnIdlePlayerFailsTheRoundAndIsOfferedARevive()
        {
            // With no input the player ranks last and gets the revive panel. Exiting it leads to a
            // FAILED banner for level 1.
            StartAtMenu(Remote(4, 8f));
            Do("click playButton", "click eliminationButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Revive, 15f));
            Assert.Equal(Game.player.id, Game.listedIds.Last());
            Do("wait 2", "click exitButton");
            Assert.Contains("bannerLevelText: LEVEL 1 | completedText: FAILED!", TimeOutScreen());
            NoExceptions();
        }

        [Fact]
        public void ASnakeDrivenAtAWallTurnsBackAndStaysInTheArena()
        {
            StartAtMenu(Remote(2, 11f));
            Do("click playButton", "click classicButton");
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 5f));
            Vector3 centre = Game.GetCurrentLevel().levelParent.transform.position;
            // Touching and releasing without steering leaves the snake heading one way until it
            // meets a wall.
            Do("touch 540 900", "release");
            float farthest = 0f;
            while (Game.gameState == GameManager.GameState.GAME)
            {
                Vector3 offset = Game.player.transform.position - centre;
                // The distance counted is the larger of the x and z offsets, so an offset of (12,
                // 0, -31) counts as 31. Reaching at least 30 shows the snake came near a wall.
                farthest = Mathf.Max(farthest, Mathf.Max(Mathf.Abs(offset.x), Mathf.Abs(offset.z)));
                Wait(0.1f);
            }
            // The walls' inner faces stand 34.5 from the centre.
            Assert.InRange(farthest, 30f, 34.5f);
            NoExceptions();
        }

        /// <summary>The duel rival starts 5000 behind (head start) or, unadjusted, 5000 ahead.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EachRoundEliminatesItsPlannedLoserAndTheDuelIsWonOnlyFromBehind(bool headStart)
        {
            // Three 5 s rounds. noASMi and noASMa are both 5000 and ASInVsMo follows headStart, so
            // the duel starts with a score gap of exactly 5000 either way.
            StartAtMenu(Remote(3, 5f, null, v => { v.ASInVsMo = headStart; v.noASMi = v.noASMa = 5000; }));
            AppodealAds.Unity.Api.Appodeal.StandInRewardedVideoLoaded = false;
            Do("click playButton", "click eliminationButton");
            List<Snake> rivals = Game.snakeList.Where(s => s != Game.player).ToList();
            // Round r eliminates the rival whose failLevelId is r - 1. That rival ranks last, dies
            // as ELIMINATED, and leaves 8 - r snakes alive, for example 6 after round 2. The third
            // round's panel announces the duel.
            for (int round = 1; round <= 3; round++)
            {
                PlayRound();
                Assert.Equal(round, Game.currentLevelCount);
                Snake planned = rivals.Single(s => s.enemyBrain.failLevelId == round - 1);
                Assert.Equal(planned.id, Game.listedIds.Last());
                Assert.Equal(Snake.DieReason.ELIMINATED, planned.dieReason);
                Assert.Contains(round == 3 ? "nextLevelText: NEXT DUEL" : "nextLevelText: NEXT LEVEL", TimeOutScreen());
                Assert.Equal(8 - round, Game.snakeList.Count(s => !s.isDead));
                Do("click nextLevelButton");
            }

            // The duel keeps only the player and one rival. Every other rival from the run must be
            // inactive.
            Assert.True(WaitUntil(() => Game.IsVersusMode(), 3f));
            Assert.Equal(2, Game.snakeList.Count);
            Snake rival = Game.snakeList.Single(s => s != Game.player);
            Assert.DoesNotContain(rivals, s => s != rival && s.gameObject.activeInHierarchy);
            Assert.Equal(10000000, rival.enemyBrain.failLevelId);
            // Snakes gone from the run took their arrows with them: the duel has one, the rival's.
            Assert.Equal(new[] { rival }, Game.snakeArrowIndicatorList.Select(a => a.mySnake));
            // Scores carry over into the duel. With headStart the rival starts at playerStart -
            // 5000, otherwise at playerStart + 5000. Both must score during the round, and the
            // player finishes first only with the head start, which gives LEVEL 4 COMPLETED! and
            // one saved win.
            int rivalStart = rival.score, playerStart = Game.player.score;
            Assert.Equal(playerStart + (headStart ? -5000 : 5000), rivalStart);
            PlayRound();
            Assert.True(Game.player.score > playerStart);
            Assert.True(rival.score > rivalStart);
            string screen = TimeOutScreen();
            Assert.Equal(headStart, Game.listedIds[0] == Game.player.id);
            Assert.Contains("bannerLevelText: LEVEL 4 | completedText: " + (headStart ? "COMPLETED!" : "FAILED!"), screen);
            Assert.Contains("versusWinsText: " + (headStart ? 1 : 0), screen);
            Assert.Equal(headStart ? 1 : 0, Saved.totalWinsCount);
            NoExceptions();
        }

        [Fact]
        public void SoloRunShowsTheDestroyedShareAndKeepsTheBest()
        {
            StartAtMenu(Remote(2, 5f));
            AppodealAds.Unity.Api.Appodeal.StandInRewardedVideoLoaded = false;
            Do("click playButton", "click soloRunButton");
            Assert.Equal(GameManager.GameType.FREE_MODE, Game.gameType);
            // Solo run spawns the player alone, with no rivals.
            Assert.Equal(new[] { Game.player }, Game.snakeList);
            Target[] targets = Game.GetCurrentLevel().targetArray;
            PlayRound();
            // The share is the eaten targets' score over the total score, times 100. For example,
            // eaten targets worth 30 out of 200 give 15. It must match the player's total to 3
            // decimals, and the banner shows it with one decimal after %.
            float share = targets.Where(t => t.isEaten).Sum(t => t.eatScore) / targets.Sum(t => t.eatScore) * 100f;
            Assert.True(share > 0f);
            Assert.Equal(share, Game.player.totalFreeModePercentage, 3);
            string screen = TimeOutScreen();
            Assert.Contains(string.Format("bannerLevelText: %{0:0.0} | completedText: DESTROYED!", share), screen);
            Assert.Contains("[retryFreeModeButton]", screen);
            // The buttons slide in on their own, not joined to the finished banner sequence.
            Assert.Equal(0f, UIManager.Instance.timeOutPanel.buttonsRectTransform.anchoredPosition.x);
            Assert.False(Logged("DOTween:"));
            // After the first run, the best and last percentages both hold that share.
            Assert.Equal(share, Saved.bestFreeModePercentage, 3);
            Assert.Equal(share, Saved.lastFreeModePercentage, 3);

            // Retry resets every target. The second run is left unsteered and destroys 0%, which
            // becomes the last percentage while the best keeps the earlier share.
            Do("click retryFreeModeButton");
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 5f));
            Assert.DoesNotContain(targets, t => t.isEaten);
            WaitUntil(() => Top == Panel.Type.TimeOut, 10f);
            Assert.Contains("bannerLevelText: %0.0 | completedText: DESTROYED!", TimeOutScreen());
            Assert.Equal(share, Saved.bestFreeModePercentage, 3);
            Assert.Equal(0f, Saved.lastFreeModePercentage);
            NoExceptions();
        }

        [Fact]
        public void WatchingDuringTheStartBiggerPopInLeavesTheMatchRunning()
        {
            // With a gap of 1, entering classic opens the start-bigger panel. watchButton is
            // tapped at once, while that panel is still coming in.
            StartAtMenu(Remote(2, 8f, g => g.classicModeStartBiggerGap = 1));
            Do("click playButton", "click classicButton", "click watchButton");
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 6f));
            // Six seconds later the match must still be on top, with no expiry logged for the
            // panel.
            Wait(6f);
            Assert.Equal(Panel.Type.Game, Top);
            Assert.False(Logged("StartBiggerPanel_Expired"));
        }

        [Fact]
        public void SoloRetriedRightAfterAnEatShowsEveryObjectInPlace()
        {
            // The 2.8 s round ends with a target just eaten. Positions are taken before play so
            // they can be compared after the retry.
            StartAtMenu(Remote(2, 2.8f));
            AppodealAds.Unity.Api.Appodeal.StandInRewardedVideoLoaded = false;
            Do("click playButton", "click soloRunButton");
            Target[] targets = Game.GetCurrentLevel().targetArray;
            Vector3[] places = targets.Select(t => t.transform.localPosition).ToArray();
            PlayRound();
            Assert.Contains(targets, t => t.isEaten);
            // Retry is tapped as the buttons slide in, while the object eaten last is still falling.
            Assert.True(WaitUntil(() => UIManager.Instance.timeOutPanel.buttonsRectTransform.anchoredPosition.x < 540f, 3f));
            Do("click retryFreeModeButton", "wait 2");
            // The indexed Select pairs each target with its own starting position. Every target
            // must be rendered and back in place.
            Assert.All(targets.Select((t, i) => t.meshRenderer.enabled && t.transform.localPosition == places[i]), Assert.True);
            NoExceptions();
        }

        /// <summary>Eating wins the classic match (a win counts); no play ends it last. Every gap plays offers to start bigger.</summary>
        [Theory]
        [InlineData(true, 2, "1st")]
        [InlineData(false, 1, "8th")]
        public void ClassicMatchIsWonByEatingAndLostIdleAndEveryGapPlaysOffersToStartBigger(bool steer, int seed, string place)
        {
            // With a gap of 2, the tutorial's match and this one make two classic plays, which is
            // why playCountForClassic reads 2 and the next entry opens the start-bigger panel.
            StartAtMenu(Remote(2, 8f, g => g.classicModeStartBiggerGap = 2), seed);
            int wins = Saved.totalWinsInClassicMode;
            Do("click playButton", "click classicButton");
            Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
            // The classic match uses level id 4 and eight snakes.
            Assert.Equal(4, Game.GetCurrentLevelId());
            Assert.Equal(8, Game.snakeList.Count);
            if (steer)
            {
                PlayRound();
            }
            // Without PlayRound the player stays idle and waits out the 8 s round. The 12 s limit
            // covers the round and its ending.
            Assert.True(WaitUntil(() => Top != Panel.Type.Game, 12f));
            Assert.Contains("bannerLevelText: " + place + " | completedText: PLACE!", TimeOutScreen());
            Assert.Equal(wins + (steer ? 1 : 0), Saved.totalWinsInClassicMode);
            Assert.Equal(2, Saved.playCountForClassic);

            Do("click menuButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Main, 3f));
            Do("click playButton", "click classicButton");
            Assert.Equal(Panel.Type.StartBigger, Top);
            NoExceptions();
        }

        /// <summary>The player's frame-to-frame travel: one fixed step of 0.02 s at most per frame.</summary>
        private static float MeasureSpeed(int frames)
        {
            // Keeps the largest distance moved in any single frame and divides it by 0.02 to get
            // units per second. For example, 0.3 in one frame reads 15. Taking the maximum skips
            // frames in which no step ran and nothing moved.
            float most = 0f;
            for (int i = 0; i < frames; i++)
            {
                Vector3 from = Game.player.transform.position;
                Wait(Host.FrameTime);
                most = Mathf.Max(most, Vector3.Distance(from, Game.player.transform.position));
            }
            return most / 0.02f;
        }

        [Theory]
        [InlineData("watchButton", 7, 11)]
        [InlineData("watchButton", 16, 20)]
        [InlineData("watchButton", 100, 40)]
        [InlineData("closeButton", 7, 4)]
        [InlineData("", 7, 4)]
        public void StartBiggerSetsTheSizeWhichSetsSpeedAndEatingGrowsItByTheGainRatio(string choice, int extraParts, int level)
        {
            // Start size is 4 plus the extra parts when the video is watched: 7 gives 11 and 16
            // gives 20. 100 yields 40, not 104. Closing the panel, or letting it time out, keeps
            // size 4.
            StartAtMenu(Remote(2, 6f, g => { g.classicModeStartBiggerGap = 1; g.startBiggerExtraPart = extraParts; }));
            Do("click playButton", "click classicButton");
            Assert.Equal(Panel.Type.StartBigger, Top);
            Wait(1.2f);
            // An empty choice taps nothing and waits 8 s for the panel to close by itself.
            Do(choice.Length > 0 ? "click " + choice : "wait 8");
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 6f));
            Snake player = Game.player;
            GameManager.Level arena = Game.GetCurrentLevel();
            Assert.Equal(level, player.currentLevel);
            Assert.Equal(level, player.bodyParts.Count);

            Do("touch 540 900");
            // Speed drops by movementSpeedDifference for each level above startLevel. For example,
            // firstSpeed 20, startLevel 4, a difference of 0.2 and level 11 give 18.6. It is
            // compared to 1 decimal.
            float speed = arena.firstSpeed - (level - arena.startLevel) * arena.movementSpeedDifference;
            Assert.Equal(speed, MeasureSpeed(10), 1);
            // Steering stops at the first point, allowing up to 50 steps of 0.1 s. Once the snake
            // has eaten, its speed is the base speed times snakeEatAccelerationFactor.
            for (int i = 0; i < 50 && player.score == 0; i++)
            {
                SteerToNearestTarget();
                Wait(0.1f);
            }
            Assert.Equal(speed * Game.gameConfig.snakeEatAccelerationFactor, MeasureSpeed(10), 1);

            for (int i = 0; i < 10; i++)
            {
                SteerToNearestTarget();
                Wait(0.2f);
            }
            Assert.Equal(GameManager.GameState.GAME, Game.gameState);
            // Growth uses the first gain-ratio point whose level is above the starting size. The
            // eaten count is score over scoreFactor, and growth is eaten × ratio ×
            // bodyGainRatioFactor, truncated. For example, score 300, scoreFactor 100, ratio 0.5
            // and factor 2 grow size 11 to 14, capped at maxLevel. With no such point, there is no
            // growth.
            GameManager.BodyGainRatioPoint point = arena.bodyGainRatioPoints.FirstOrDefault(p => level < p.level);
            float eaten = player.score / arena.scoreFactor;
            int grown = point == null ? 0 : (int)(eaten * point.ratio * Game.gameConfig.bodyGainRatioFactor);
            Assert.Equal(Math.Min(level + grown, arena.maxLevel), player.currentLevel);
            Assert.Equal(player.currentLevel, player.bodyParts.Count);
            NoExceptions();
        }
    }
}
