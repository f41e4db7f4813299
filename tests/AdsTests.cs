/*
 * Plays the game through its menus and checks the revive, badge, ad, notification-permission and
 * leaderboard paths. The checks look at the saved profile, the panel on top, and the call and
 * event lists kept by the ad and analytics libraries. Most tests begin with Menu, which writes an
 * encrypted remote config through Remote, saves a profile past the tutorial and restarts. Press
 * waits for a named button to be active and interactable before clicking it. PlayToDuelEnd and
 * BadgeClaimShown build on Press to reach the end of the first duel and its badge offer. Each test
 * ends with NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Revive, badges, ads, the notification permission and the social platform.</summary>
    public class AdsTests : GameTest
    {
        /// <summary>A saved profile past the tutorial, on a remote config with short rounds (two elimination
        /// rounds, then duels whose rival starts rivalStart points from the player) and rivals that score
        /// nothing, so an idle player passes the rounds.</summary>
        private void Menu(Action<SaveState> profile = null, int rivalStart = -100000, bool offerAfterRound1 = false)
        {
            // The profile is changed after Start and before Save, so Restart comes up with both
            // the remote file and the edited profile. The callback runs after isTutorialFinished
            // is set, so it can override that flag.
            Start(Remote(rivalStart, offerAfterRound1));
            Saved.isTutorialFinished = true;
            profile?.Invoke(Saved);
            SaveManager.Instance.Save();
            Restart();
        }

        private string Remote(int rivalStart = -100000, bool offerAfterRound1 = false)
        {
            Directory.CreateDirectory(ProfileDir);
            // The file maps each GameScene config key to the Helper.Encrypt form of that config's
            // JsonUtility text, and its path is returned for Start.
            string file = Path.Combine(ProfileDir, "remote.json");
            LevelConfigData rounds = new LevelConfigData();
            // Two level configs give the two elimination rounds, three seconds each, with eight
            // and then seven players.
            rounds.levelConfigList.Add(new GameManager.LevelConfig { playerCount = 8, roundTime = 3f });
            rounds.levelConfigList.Add(new GameManager.LevelConfig { playerCount = 7, roundTime = 3f });
            // With offerAfterRound1, level 1 is listed in specialOfferLevelIdList. Only the
            // offerSkin case of ARewardedVideoResultReachesGameManager asks for this.
            GameConfig config = new GameConfig { freeModeRoundTime = 4f, freeModeExtraTime = 3f, oneLevelModeRoundTime = 4f, versusModeRoundTime = 4f,
                specialOfferLevelIdList = offerAfterRound1 ? new List<int> { 1 } : new List<int>() };
            // rivalStart goes into ASTi1Sc. The revive cases pass 1000 instead of the default
            // -100000, so their duel ends in the revive offer rather than a win.
            File.WriteAllText(file, JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { GameScene.GameConfigKey, Helper.Encrypt(UnityEngine.JsonUtility.ToJson(config)) },
                { GameScene.LevelConfigKey, Helper.Encrypt(UnityEngine.JsonUtility.ToJson(rounds)) },
                { GameScene.AIConfigKey, Helper.Encrypt(UnityEngine.JsonUtility.ToJson(new AIConfig { wiAIMiFa = 1e9f, wiAIMaFa = 1e9f, losAIMiFa = 0f, losAIMaFa = 0f, AIRnScMiFa = 0f, AIRnScMaFa = 0f, OLWiAIMiFa = 1e9f, OLWiAIMaFa = 1e9f, OLLosAIMiFa = 0f, OLLosAIMaFa = 0f, beAIMiFa = 0f, beAIMaFa = 0f, OLBeAIMiFa = 0f, OLBeAIMaFa = 0f })) },
                { GameScene.AIVersusConfigKey, Helper.Encrypt(UnityEngine.JsonUtility.ToJson(new AIVersusConfig { ASTi1Sc = rivalStart, vsAILowLiMi = 0f })) }
            }));
            return file;
        }

        private static void Press(string button, float maxSeconds = 10f)
        {
            // The found reference only serves the wait, since the click itself goes through Do. If
            // the button never becomes active and interactable within maxSeconds, the test fails
            // with "<button> not shown".
            Button b = null;
            Assert.True(WaitUntil(() => (b = Host.FindActive<Button>(button)) != null && b.interactable, maxSeconds), button + " not shown");
            Do("click " + button);
        }

        private static bool Shown(string name) => Host.FindActive<UnityEngine.Component>(name) != null;

        /// <summary>Waits for the badge claim's countdown on the time-out panel, continuing past a skin
        /// unlocked by the round.</summary>
        private static bool BadgeClaimShown(float maxSeconds)
        {
            // The claim button and the timer must both be active. If the skin panel was dismissed,
            // the claim gets up to five more seconds, and false means it never appeared.
            Func<bool> claim = () => Shown("claimBadgeButton") && Shown("timer");
            WaitUntil(() => Top == Panel.Type.SkinUnlock || claim(), maxSeconds);
            if (Top == Panel.Type.SkinUnlock)
            {
                Press("okButton");
            }
            return WaitUntil(claim, 5f);
        }

        /// <summary>
        /// FindActive gives null for a missing object, as Shown relies on, so reading a text that
        /// isn't active throws NullReferenceException instead of failing an assertion.
        /// </summary>
        private static string Text(string name) => Host.FindActive<TMPro.TMP_Text>(name).text;

        /// <summary>Plays both elimination rounds (idle, passing each) to the end of the first duel.</summary>
        private static void PlayToDuelEnd()
        {
            Do("click playButton", "click eliminationButton");
            // Each idle round ends with nextLevelButton, and the Game panel must come back before
            // the next round. After round two the duel is played out.
            for (int round = 1; round <= 2; round++)
            {
                Press("nextLevelButton", 30f);
                Assert.True(WaitUntil(() => Top == Panel.Type.Game, 5f));
            }
            // The duel ends on the revive panel if it was lost and on the time-out panel
            // otherwise, which is why either one is accepted.
            Assert.True(WaitUntil(() => Top == Panel.Type.Revive || Top == Panel.Type.TimeOut, 30f));
        }

        /// <summary>
        /// Matches by prefix, so a call recorded with its arguments still counts under its bare
        /// name.
        /// </summary>
        private static int Count(List<string> calls, string call) => calls.Count(c => c.StartsWith(call));

        [Fact]
        public void SoloTimeOutOffersAReviveAndTheWatchedVideoGivesExtraTime()
        {
            Menu();
            Do("click playButton", "click soloRunButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Revive, 15f));
            Assert.Equal("Want more time?", Text("freeModeQuestionText"));
            // An idle player has covered none of the course; the percent sign comes first and one
            // decimal is shown.
            Assert.Equal("%0.0", Text("completionText"));
            // Accepting the revive plays a rewarded video, counted in rewardedCount. Play resumes
            // for freeModeExtraTime (three seconds), after which the time-out panel follows.
            Press("okButton");
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 5f));
            Assert.Equal(Panel.Type.Game, Top);
            Assert.Equal(1, Saved.rewardedCount);
            Assert.True(WaitUntil(() => Top == Panel.Type.TimeOut, 5f));
            NoExceptions();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReviveExpiryOrExitShowsTheTimeOutPanel(bool exit)
        {
            Menu();
            Do("click playButton", "click soloRunButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.Revive, 15f));
            if (exit)
            {
                Press("exitButton", 3f);
                Wait(0.5f);
            }
            else
            {
                // The revive panel is still up after seven seconds and gone one second later, so
                // its countdown runs out between those two points.
                Wait(7f);
                Assert.Equal(Panel.Type.Revive, Top);
                Wait(1f);
            }
            Assert.Equal(Panel.Type.TimeOut, Top);
            // Neither expiry nor exit may play a rewarded video.
            Assert.Equal(0, Count(MoPubAndroid.Calls, "ShowRewardedVideo"));
            NoExceptions();
        }

        [Fact]
        public void DuelWinOffersTheBadgeAndTheWatchedVideoUnlocksAndEquipsIt()
        {
            Menu();
            PlayToDuelEnd();
            // With rivals scoring nothing and the default rivalStart, the duel is won and the
            // first badge offer appears.
            Assert.True(BadgeClaimShown(5f));
            Assert.Equal("Hunter Badge", Text("badgeNameText"));
            Assert.Equal("Get It In!", Text("timerStaticText"));
            // Claiming unlocks and equips badge 1, and the quest index moves from 1 to 2.
            Do("click claimBadgeButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.SkinUnlock, 3f));
            Assert.Equal("Unlocked: Earn a badge", Text("infoText"));
            Assert.Contains(1, Saved.unlockedBadgeIndexList);
            Assert.Equal(1, Saved.equippedBadgeIndex);
            Assert.Equal(2, Saved.nextBadgeQuestIndex);
            NoExceptions();
        }

        [Fact]
        public void ASkippedLastChanceMovesTheBadgeQuestOn()
        {
            Menu();
            PlayToDuelEnd();
            Assert.True(BadgeClaimShown(5f));
            Assert.Equal("Get It In!", Text("timerStaticText"));
            // Skipping the first offer keeps the quest at index 1, so the next round offers the
            // same badge again.
            Press("nextLevelButton");
            Assert.Equal(1, Saved.nextBadgeQuestIndex);
            Assert.True(WaitUntil(() => Top == Panel.Type.Game, 5f));
            Assert.True(BadgeClaimShown(30f));
            // The leading spaces are part of the expected text, since Assert.Equal compares
            // exactly.
            Assert.Equal("          Last Chance!", Text("timerStaticText"));
            Press("nextLevelButton");
            // Skipping the last chance moves the quest to index 2 without unlocking badge 1.
            Assert.Equal(2, Saved.nextBadgeQuestIndex);
            Assert.DoesNotContain(1, Saved.unlockedBadgeIndexList);
            NoExceptions();
        }

        [Fact]
        public void TutorialRequestsTheBannerAndAnInterstitialFollowsGameOver()
        {
            // Starts without Menu, so the tutorial is unfinished and playButton opens the Tutorial
            // panel. The banner has been requested by then.
            Start(Remote());
            Do("click playButton");
            Assert.Equal(Panel.Type.Tutorial, Top);
            Assert.Contains("CreateBanner(banner-unit, BottomCenter)", MoPubAndroid.Calls);
            PlayTutorial();
            Press("menuButton", 20f);
            // Leaving after the tutorial passes through LockUI before Main, and exactly one
            // interstitial is shown.
            Assert.Equal(Panel.Type.LockUI, Top);
            Assert.True(WaitUntil(() => Top == Panel.Type.Main, 5f));
            Assert.Equal(1, Count(MoPubAndroid.Calls, "ShowInterstitialAd"));
            Assert.Equal(1, Saved.interstitialCount);
            // Last picks the latest interstitial show or request, so this checks that a new
            // interstitial is requested after the one shown.
            Assert.Equal("RequestInterstitialAd(interstitial-unit)", MoPubAndroid.Calls.Last(c => c.Contains("InterstitialAd(")));
            NoExceptions();
        }

        [Theory]
        [InlineData(false, "MoPub")]
        [InlineData(true, "Unity")]
        public void AnInterstitialBetweenLevelsClosesAndTheNextLevelStarts(bool moPubNoFill, string network)
        {
            Menu();
            // When MoPub has no fill, the interstitial after round 1 plays through Unity Ads'
            // Show(video). In either case exactly one interstitial is counted, its close reaches
            // GameAnalytics, and level 2 starts.
            MoPubAndroid.StandInNoFill = moPubNoFill;
            Do("click playButton", "click eliminationButton");
            Press("nextLevelButton", 30f);
            Assert.True(WaitUntil(() => Top == Panel.Type.Game, 5f));
            Assert.Equal(2, Game.currentLevelCount);
            Assert.Equal(network == "MoPub" ? 1 : 0, Count(MoPubAndroid.Calls, "ShowInterstitialAd"));
            Assert.Equal(network == "Unity" ? 1 : 0, Count(Advertisement.Calls, "Show(video)"));
            Assert.Equal(1, Saved.interstitialCount);
            Assert.Contains("AD_INT_SHOW_CLOSE", GameAnalyticsSDK.GameAnalytics.Events);
            // The score of 1 is logged through Social.ReportScore after round 1.
            Assert.True(Logged("Social.ReportScore 1 to ''"));
            NoExceptions();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WithMoPubUnfilledTheRewardedVideoPlaysOnUnityAdsAndRewardsOnlyAFinishedView(bool watched)
        {
            Menu();
            MoPubAndroid.StandInNoFill = true;
            Advertisement.StandInWatchToEnd = watched;
            Wait(1f);
            // The skin after the first needs a rewarded video to try. With MoPub unfilled, that
            // video goes to Unity Ads. Only a video watched to the end starts try-skin mode on the
            // Game panel; a skipped one leaves the Skins panel on top.
            Do("click skinsButton", "click nextSkinButton", "click tryButton");
            Wait(1f);
            Assert.Equal(1, Count(Advertisement.Calls, "Show(rewardedVideo)"));
            Assert.Equal(0, Count(MoPubAndroid.Calls, "ShowRewardedVideo"));
            Assert.Equal(watched, Game.isInTrySkinMode);
            Assert.Equal(watched ? Panel.Type.Game : Panel.Type.Skins, Top);
            Assert.Contains("AD_REW_SHOW_trySkin_" + (watched ? "REWARD" : "CLOSE"), GameAnalyticsSDK.GameAnalytics.Events);
            NoExceptions();
        }

        [Theory]
        [InlineData("revive", true)]
        [InlineData("revive", false)]
        [InlineData("claimBadge", false)]
        [InlineData("freeModeRevive", false)]
        [InlineData("trySkin", true)]
        [InlineData("trySkin", false)]
        [InlineData("watchAdSkin", true)]
        [InlineData("watchAdSkin", false)]
        [InlineData("offerSkin", true)]
        [InlineData("offerSkin", false)]
        [InlineData("startBigger", true)]
        [InlineData("startBigger", false)]
        public void ARewardedVideoResultReachesGameManager(string from, bool watched)
        {
            // playCountForClassic is 3 in every case. rivalStart 1000 applies only to the revive
            // cases, and the special offer after level 1 only to offerSkin.
            Menu(s => s.playCountForClassic = 3, from == "revive" ? 1000 : -100000, from == "offerSkin");
            string button = "okButton";
            switch (from)
            {
                case "revive":
                case "claimBadge":
                    PlayToDuelEnd();
                    if (from == "claimBadge")
                    {
                        Assert.True(BadgeClaimShown(5f));
                        button = "claimBadgeButton";
                    }
                    break;
                case "freeModeRevive":
                    Do("click playButton", "click soloRunButton");
                    break;
                case "trySkin":
                case "watchAdSkin":
                    Do("click skinsButton");
                    // trySkin clicks nextSkinButton once and watchAdSkin seven times (i from 6 or
                    // 0 up to 6), which lands on "skin-level" and "skin-ads" as checked below.
                    for (int i = from == "trySkin" ? 6 : 0; i < 7; i++)
                    {
                        Do("click nextSkinButton");
                    }
                    button = from == "trySkin" ? "tryButton" : "watchAdButton";
                    break;
                case "offerSkin":
                    Do("click playButton", "click eliminationButton");
                    button = "watchButton";
                    break;
                case "startBigger":
                    Do("click playButton", "click classicButton");
                    button = "watchButton";
                    break;
            }
            // Set just before the press, so this flag decides whether this one video is watched to
            // the end.
            MoPubAndroid.StandInWatchToEnd = watched;
            Press(button, 30f);
            Wait(1f);

            // For example, "trySkin_REWARD". The same AD_REW_SHOW_ event must reach all three
            // analytics lists.
            string result = from + "_" + (watched ? "REWARD" : "CLOSE");
            foreach (List<string> events in new[] { GameAnalyticsSDK.GameAnalytics.Events, Firebase.Analytics.FirebaseAnalytics.Events, Facebook.Unity.FB.Events })
            {
                Assert.Contains("AD_REW_SHOW_" + result, events);
            }
            Assert.Equal(1, Saved.rewardedCount);
            // After the video, the latest rewarded call is a new request, so another video is
            // loading for the next offer.
            Assert.StartsWith("RequestRewardedVideo", MoPubAndroid.Calls.Last(c => c.StartsWith("RequestRewardedVideo") || c.StartsWith("ShowRewardedVideo")));
            // The panel UIManager reports as current is checked alongside Top, and the two may
            // differ.
            Panel.Type panel = UIManager.Instance.GetCurrentPanelType();
            // The blank panel shown during the video left nothing switched on under the next screen.
            Assert.Equal(new[] { panel, Top }.Distinct().OrderBy(t => t), UnityEngine.Object.FindObjectsOfType<Panel>().Where(p => p.gameObject.activeInHierarchy).Select(p => p.panelType).OrderBy(t => t));
            switch (result)
            {
                // A watched revive and a skipped badge claim both continue the game at level 4
                // with the quest still at index 1.
                case "revive_REWARD":
                case "claimBadge_CLOSE":
                    Assert.Equal(4, Game.currentLevelCount);
                    Assert.Equal(Panel.Type.Game, panel);
                    Assert.Equal(1, Saved.nextBadgeQuestIndex);
                    break;
                case "offerSkin_CLOSE":
                    Assert.True(SaveManager.Instance.GetSkinIsLocked(Game.lastOfferSkin.UUID));
                    Assert.Equal(Panel.Type.TimeOut, panel);
                    break;
                case "revive_CLOSE":
                case "freeModeRevive_CLOSE":
                    Assert.Equal(Panel.Type.TimeOut, panel);
                    break;
                case "trySkin_REWARD":
                    Assert.True(Game.isInTrySkinMode);
                    Assert.Equal("skin-level", Game.player.equippedSkin.UUID);
                    Assert.Equal(Panel.Type.Game, panel);
                    break;
                case "watchAdSkin_REWARD":
                    Assert.Equal(1, SaveManager.Instance.GetSkinWatchAdCount("skin-ads"));
                    // Views so far over views needed: one of three after this watch.
                    Assert.Equal("1/3", Text("progressText"));
                    break;
                case "trySkin_CLOSE":
                case "watchAdSkin_CLOSE":
                    Assert.Equal(Panel.Type.Skins, Top);
                    // A skipped skin video keeps the Skins panel, shows videoFailedText and adds
                    // no view.
                    Assert.True(Shown("videoFailedText"));
                    Assert.Equal(0, SaveManager.Instance.GetSkinWatchAdCount("skin-ads"));
                    break;
                case "offerSkin_REWARD":
                    Assert.Equal(Panel.Type.SkinUnlock, Top);
                    Assert.False(SaveManager.Instance.GetSkinIsLocked(Game.lastOfferSkin.UUID));
                    break;
                // With the data above, only the two startBigger results reach this case. The
                // player starts at the level's startLevel, plus startBiggerExtraPart only if the
                // video was watched.
                default:
                    Assert.Equal(Panel.Type.Game, panel);
                    Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
                    Assert.Equal(Game.GetCurrentLevel().startLevel + (watched ? Game.gameConfig.startBiggerExtraPart : 0), Game.player.currentLevel);
                    break;
            }
            NoExceptions();
        }

        private static int Requests(bool rewarded) => Count(MoPubAndroid.Calls, rewarded ? "RequestRewardedVideo" : "RequestInterstitialAd");

        /// <summary>
        /// Asks the ad manager directly, with the same unit names the recorded calls use in the
        /// tests above.
        /// </summary>
        private static void Request(bool rewarded)
        {
            if (rewarded)
            {
                DalraVo.TransportLayer.TransportLayer.AdManager.RequestRewardedVideo("rewarded-unit");
            }
            else
            {
                DalraVo.TransportLayer.TransportLayer.AdManager.RequestInterstitialAd("interstitial-unit");
            }
        }

        /// <summary>A request while the ad is loaded (as after a fallback ad closes) leaves no loop
        /// behind, so the ad is requested again once it expires.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnAdRequestedWhileLoadedIsRequestedAgainAfterItExpires(bool rewarded)
        {
            Start();
            Wait(0.5f);
            Request(rewarded);
            Wait(1f);
            // The loaded unit expires between the two requests. A count above two would mean a
            // request loop left running, and below two that the expired ad was not requested
            // again.
            MoPubAndroid.StandInExpire(rewarded ? "rewarded-unit" : "interstitial-unit");
            Request(rewarded);
            Wait(0.5f);
            Assert.Equal(2, Requests(rewarded));
            NoExceptions();
        }

        /// <summary>With no fill on a slow network (an answer a second after each request), each
        /// retry waits for the answer to the last request.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnfilledRequestsRetryOnlyAfterEachAnswer(bool rewarded)
        {
            Start();
            MoPubAndroid.StandInNoFill = true;
            // The ad manager is restarted after the no-fill and load-delay settings, so every
            // request it makes runs under them.
            MoPubAndroid.StandInLoadFrames = 60;
            DalraVo.TransportLayer.TransportLayer.AdManager.Restart();
            Request(rewarded);
            Wait(3f);
            // Over three seconds, with each answer a second after its request, retries that wait
            // for the answer give three requests; retries that did not wait would give more.
            Assert.Equal(3, Requests(rewarded));
            NoExceptions();
        }

        [Fact]
        public void TheNotificationPermissionIsAskedOnceAfterTheSecondPlay()
        {
            Menu();
            // Each classic play ends at menuButton with one interstitial. The permission request
            // is logged after the second play and not again after the third.
            for (int play = 1; play <= 3; play++)
            {
                Do("click playButton", "click classicButton");
                Press("menuButton", 20f);
                Assert.True(WaitUntil(() => Top == Panel.Type.Main, 5f));
                Assert.Equal(play, Saved.interstitialCount);
                Assert.Equal(play >= 2 ? 1 : 0, UnityHost.Engine.Log.Count(l => l.Contains("requestPermissions")));
            }
            Restart();
            // After Restart, okButton closes the panel shown at startup. One more play must log no
            // permission request.
            Do("wait 1", "click okButton", "click playButton", "click classicButton");
            Press("menuButton", 20f);
            Assert.True(WaitUntil(() => Top == Panel.Type.Main, 5f));
            Assert.Equal(0, UnityHost.Engine.Log.Count(l => l.Contains("requestPermissions")));
            NoExceptions();
        }

        [Fact]
        public void SignInLogsTheSharedKeyExceptionAndAClassicMatchReportsItsWins()
        {
            Menu();
            // Menu's startup leaves exactly one ArgumentException that IsSignInReport recognizes,
            // and no score has been reported yet.
            Assert.Single(UnityHost.Engine.Exceptions, e => e is ArgumentException && IsSignInReport(e));
            Assert.False(Logged("Social.ReportScore"));
            Assert.Equal(Panel.Type.Main, Top);
            Do("click playButton", "click classicButton");
            Assert.True(WaitUntil(() => Top == Panel.Type.TimeOut, 15f));
            // The logged score is the profile's classic-mode win total after the match.
            Assert.True(Logged("Social.ReportScore " + Saved.totalWinsInClassicMode + " to ''"));
            NoExceptions();
        }
    }
}
