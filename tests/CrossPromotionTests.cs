/*
 * Drives the main-menu cross-promotion button against a server that promotes the campaign in a
 * folder and records clicks. StartAtMainMenu relaunches on a profile with the tutorial finished so
 * the main menu is on top. WaitReal sleeps between frames because the server answers in wall-clock
 * time. The tests check the slide from StartPosition to EndPosition, the icon pulse, click
 * reporting with the store link, the no-fill case, and an ad that loads while the menu is hidden.
 */
using System;
using System.IO;
using System.Threading;
using DalraVo.TransportLayer;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CrossPromotionTests : GameTest
    {
        /// <summary>
        /// Anchored positions of the button before its slide and after it.
        /// </summary>
        private static readonly Vector2 StartPosition = new Vector2(-400f, 200f);
        private static readonly Vector2 EndPosition = new Vector2(-400f, -22f);
        private const string StoreUrl = "https://play.google.com/store/apps/details?id=com.example.promotedgame";

        /// <summary>Launches on a profile whose tutorial is done, so the main menu shows; the server promotes the campaign folder's campaign.</summary>
        private void StartAtMainMenu(string campaignDir = null)
        {
            Start();
            SaveManager.Instance.FinishTutorial();
            Host.Stop();
            // Stopping and starting the host makes the finished tutorial apply at launch. A null
            // folder falls back to the HostOptions default campaign folder.
            Host.Start(new HostOptions { ProfileDir = ProfileDir, Seed = 2, Echo = false, CampaignDir = campaignDir ?? new HostOptions().CampaignDir });
            Assert.Equal(Panel.Type.Main, Top);
        }

        /// <summary>Runs frames while real time passes, as the server answers in wall-clock time.</summary>
        private static bool WaitReal(Func<bool> condition)
        {
            // Sleeps 5 ms before each check, and gives up once RunUntil's 5-second limit passes.
            return WaitUntil(() => { Thread.Sleep(5); return condition(); }, 5f);
        }

        private static Vector2 ButtonPosition
        {
            get { return ((RectTransform)Host.FindActive<Button>("crossPromotionButton").transform).anchoredPosition; }
        }

        private static Image Icon
        {
            get { return Host.FindActive<Image>("appIcon"); }
        }

        [Fact]
        public void PromotedAppSlidesInPulsesAndOpensItsStorePage()
        {
            StartAtMainMenu();
            Assert.Equal(StartPosition, ButtonPosition);
            // Leaving the start position means the ad loaded and the slide began. The icon sprite
            // is already set at that point.
            Assert.True(WaitReal(() => ButtonPosition != StartPosition));
            Assert.NotNull(Icon.sprite);
            Wait(0.6f);
            // The slide ends within 0.6 seconds.
            Assert.Equal(EndPosition, ButtonPosition);
            Wait(9f);
            // Nine seconds later the icon is still at scale 1. Within the next second it grows
            // past 1.05 and returns exactly to 1, which makes one pulse.
            Assert.Equal(1f, Icon.transform.localScale.x);
            Assert.True(WaitUntil(() => Icon.transform.localScale.x > 1.05f, 1f));
            Assert.True(WaitUntil(() => Icon.transform.localScale.x == 1f, 1f));

            Do("click crossPromotionButton");
            // The click reaches the server as a click action naming campaign-1 and strategy-1, and
            // the store page is opened.
            Assert.True(WaitReal(() => GameScene.Server.ClickActions.Count == 1));
            string click = GameScene.Server.ClickActions[0];
            Assert.Contains("\"type\":\"click\"", click);
            Assert.Contains("campaign-1", click);
            Assert.Contains("strategy-1", click);
            Assert.True(Logged("Application.OpenURL: " + StoreUrl));

            // Pause and resume put the button back at its start until the ad reports loaded again.
            // It then slides in once more.
            Do("pause", "resume");
            Assert.Equal(StartPosition, ButtonPosition);
            Assert.True(WaitReal(() => TransportLayer.CrossPromotionManager.IsAdLoaded()));
            Wait(0.6f);
            Assert.Equal(EndPosition, ButtonPosition);
            NoExceptions();
        }

        [Fact]
        public void WithoutACampaignTheButtonStaysAtItsStartAndOpensNothing()
        {
            // An empty campaign folder leaves the server nothing to promote, so the client logs
            // "no fill".
            string empty = Path.Combine(ProfileDir, "nocampaign");
            Directory.CreateDirectory(empty);
            StartAtMainMenu(empty);
            Assert.True(WaitReal(() => Logged("CrossPromotion: no fill")));
            Wait(1f);
            Assert.Equal(StartPosition, ButtonPosition);
            // With no ad, the click sends no action and opens no URL.
            Do("click crossPromotionButton", "wait 0.5");
            Assert.Empty(GameScene.Server.ClickActions);
            Assert.False(Logged("Application.OpenURL"));
            NoExceptions();
        }

        [Fact]
        public void IconLoadedWhileTheMenuIsHiddenSlidesInWhenItShowsAndStaysInAfterwards()
        {
            StartAtMainMenu();
            // Leaves the menu before the ad loads, so the ad is loaded but not shown.
            Do("click playButton");
            Assert.True(WaitReal(() => TransportLayer.CrossPromotionManager.IsAdLoaded()));
            Assert.False(TransportLayer.CrossPromotionManager.IsAdShowed());
            Do("click exitButton");
            // Returning to the menu starts the slide: the button is not yet in place, then is in
            // place 0.6 seconds later.
            Assert.NotEqual(EndPosition, ButtonPosition);
            Wait(0.6f);
            Assert.Equal(EndPosition, ButtonPosition);
            Do("click playButton", "click exitButton");
            // A second trip to play and back leaves the button in place without sliding again.
            Assert.Equal(EndPosition, ButtonPosition);
            NoExceptions();
        }
    }
}
