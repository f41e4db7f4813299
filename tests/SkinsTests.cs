/*
 * Covers the skins screen and skin unlocks, building on MenuTest to reach the menu with a prepared
 * save. Page opens the skins panel and steps forward a given number of pages. Material reads the
 * material name of the menu's skin preview. Tests check what each page shows and which choices
 * persist across Restart. They also check the ad-watch count and its cooldown, and the unlocks and
 * offers that appear at launch or after a round.
 */
using System;
using Xunit;

namespace Game.Tests
{
    public class SkinsTests : MenuTest
    {
        private static string Material()
        {
            // The name follows the chosen colour: after colorButton3 it reads snake3.
            return UIManager.Instance.mainPanel.chooseSkin.cubeRenderers[0].material.name;
        }

        private static void Page(int index)
        {
            // Pages count from 0, the default skin's page, so Page(9) lands on the tenth skin.
            Do("click skinsButton");
            for (int i = 0; i < index; i++)
            {
                Do("click nextSkinButton");
            }
        }

        [Fact]
        public void BrowsingShowsHowEachLockedSkinUnlocks()
        {
            // Each stat sits below its threshold, so every locked page shows progress, for example
            // 1/2 wins and 2/3 opened days.
            Menu(null, s => { s.bestLevel = 2; s.totalWinsCount = 1; s.bestFreeModePercentage = 12.5f; s.gameOpenedDaysCount = 2; });
            string[] pages =
            {
                "[colorButton5] | [selectButton]", "Best:  2 | ", "1/2 | ", "0/1 | ", "Best:  %12.5 | ", "0/1 | ", "2/3 | ",
                "0/3 | [nextSkinButton] | [previousSkinButton] | [watchAdButton]", "[facebookButton]", "[twitterButton]", "[youtubeButton]", "[instagramButton]"
            };
            Page(0);
            for (int i = 0; i < pages.Length; i++)
            {
                // Pages 1 to 6 also offer a try button. Page 0 has the colour buttons, page 7 is
                // the ad skin with watchAdButton, and the last four are the social skins.
                Assert.Contains(pages[i] + (i > 0 && i < 7 ? "[nextSkinButton] | [previousSkinButton] | [tryButton]" : ""), Screen());
                Do("click nextSkinButton");
            }
            // Next on the last page stays there, so two backs land on page 9, the Twitter skin.
            Do("click previousSkinButton", "click previousSkinButton");
            Assert.Contains("descriptionText: Follow us on Twitter", Screen());
        }

        [Fact]
        public void DefaultSkinColourAndTheSelectedSkinAreSavedAndShownInTheMenu()
        {
            // skin-twitter is unlocked in the save beforehand, so its page offers selectButton.
            Menu(null, s => s.skinStatusList.Find(x => x.UUID == "skin-twitter").isLocked = false);
            Assert.Equal("snake0", Material());
            Page(0);
            Do("click colorButton3");
            Assert.Equal(3, Saved.defaultSkinColorId);
            Assert.Equal("snake3", Material());
            Do("click exitButton");
            // Selecting skin-twitter changes the preview to snake4. After Restart the preview
            // keeps it, while defaultSkin keeps colour 3.
            Page(9);
            Do("click selectButton", "click exitButton");
            Assert.Equal("skin-twitter", Saved.selectedSkinUUID);
            Assert.Equal("snake4", Material());
            Restart();
            Assert.Equal("snake4", Material());
            Assert.Equal("snake3", Game.defaultSkin.properties.snakeMaterial.name);
        }

        [Fact]
        public void WatchingAdsCountsWaitsForTheCooldownAndUnlocksTheSkin()
        {
            Menu();
            Page(7);
            // With the watch-to-end flag off, the click shows the failed-video text and the count
            // stays at 0/3.
            MoPubAndroid.StandInWatchToEnd = false;
            Do("click watchAdButton", "wait 0.2");
            Assert.Contains("progressText: 0/3 | videoFailedText: Video failed to load", Screen());
            MoPubAndroid.StandInWatchToEnd = true;
            for (int watched = 1; watched <= 3; watched++)
            {
                Do("click watchAdButton", "wait 0.2");
                Assert.Equal(watched, SaveManager.Instance.GetSkinWatchAdCount("skin-ads"));
                Assert.Contains("progressText: " + watched + "/3 | cooldownText: 00 : 5", Screen());
                Assert.DoesNotContain("watchAdButton", Screen());
                // Moving the last ad time an hour back ends the cooldown, so the watch button
                // returns for the next ad.
                SaveManager.Instance.SetSkinLastAdTime("skin-ads", DateTime.Now.AddHours(-1));
                Do("wait 0.1");
                // The third ad unlocks the skin: no more ads are offered for it.
                Assert.Equal(watched < 3, Screen().Contains("[watchAdButton]"));
            }
            Assert.False(SaveManager.Instance.GetSkinIsLocked("skin-ads"));
        }

        [Fact]
        public void ASavedSelectedSkinMissingFromTheListFallsBackToTheDefaultSkin()
        {
            // An unknown saved UUID is replaced with skin-default once the skins panel opens, and
            // its first page shows the default skin's colour buttons.
            Menu(null, s => s.selectedSkinUUID = "skin-removed");
            Page(0);
            Assert.Contains("[colorButton5] | [selectButton]", Screen());
            Assert.Equal("skin-default", Saved.selectedSkinUUID);
            NoExceptions();
        }

        [Fact]
        public void TryingASkinPlaysAClassicMatchWearingItWithoutUnlockingIt()
        {
            Menu(new GameConfig { oneLevelModeRoundTime = 5f });
            // Page 1 is skin-level. Trying it starts a classic match wearing that skin. After the
            // 5 s round it is still locked, and the selection is still skin-default.
            Page(1);
            Do("click tryButton", "wait 0.2");
            Assert.Equal(Panel.Type.Game, Top);
            Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
            Assert.Equal("skin-level", Game.player.equippedSkin.UUID);
            WaitUntil(() => Top != Panel.Type.Game, 30f);
            Assert.True(SaveManager.Instance.GetSkinIsLocked("skin-level"));
            Assert.Equal("skin-default", Saved.selectedSkinUUID);
        }

        [Theory]
        [InlineData("bestLevel", "skin-level")]
        [InlineData("wins", "skin-wins")]
        [InlineData("classic", "skin-classic")]
        [InlineData("solo", "skin-solo")]
        [InlineData("badges", "skin-badges")]
        [InlineData("days", "skin-days")]
        [InlineData("ads", "skin-ads")]
        [InlineData("youtube", "skin-youtube")]
        public void AMetUnlockShowsTheSkinUnlockPopupAtLaunch(string stat, string uuid)
        {
            // Each case sets one stat high enough for its skin, for example best level 3, two
            // wins, or three opened days. After launch the unlock popup shows that skin's
            // description, and the save marks the skin unlocked.
            Menu(null, s =>
            {
                switch (stat)
                {
                    case "bestLevel": s.bestLevel = 3; break;
                    case "wins": s.totalWinsCount = 2; break;
                    case "classic": s.totalWinsInClassicMode = 1; break;
                    case "solo": s.bestFreeModePercentage = 50f; break;
                    case "badges": s.unlockedBadgeIndexList.Add(2); break;
                    case "days": s.gameOpenedDaysCount = 3; break;
                    case "ads": s.skinStatusList.Find(x => x.UUID == uuid).watchAdCount = 3; break;
                    default: s.youtubeSubscribed = true; break;
                }
            });
            Do("wait 1");
            Assert.Equal("[screen] SkinUnlock | infoText: Unlocked: " + Game.skinsList.Find(x => x.UUID == uuid).description + " | [okButton]", Screen());
            Assert.False(SaveManager.Instance.GetSkinIsLocked(uuid));
            Do("click okButton");
            Assert.Equal(Panel.Type.Main, Top);
        }

        [Theory]
        [InlineData("watchButton", true, true)]
        [InlineData("watchButton", false, false)]
        [InlineData("closeButton", true, false)]
        public void SpecialOfferGivesARandomLockedSkinForAVideo(string button, bool watchToEnd, bool unlocked)
        {
            // With playCountForClassic at 2 and skin-classic already unlocked, this classic round
            // ends on the offer panel for a skin that is still locked.
            Menu(new GameConfig { oneLevelModeRoundTime = 5f }, s => { s.playCountForClassic = 2; s.skinStatusList.Find(k => k.UUID == "skin-classic").isLocked = false; });
            PlayClassic();
            Assert.Equal(Panel.Type.OfferSkin, Top);
            string offered = Game.lastOfferSkin.UUID;
            Assert.True(SaveManager.Instance.GetSkinIsLocked(offered));
            MoPubAndroid.StandInWatchToEnd = watchToEnd;
            // Only a video watched to the end unlocks the offered skin and shows its unlock popup.
            // Closing the offer, or a video cut short, leaves the skin locked. Either way the
            // time-out panel with its menu button follows.
            Do("click " + button, "wait 0.2");
            Assert.Equal(unlocked, !SaveManager.Instance.GetSkinIsLocked(offered));
            if (unlocked)
            {
                Assert.Equal(Panel.Type.SkinUnlock, Top);
                Do("wait 1", "click okButton");
            }
            Do("wait 2");
            Assert.Equal(Panel.Type.TimeOut, Top);
            Assert.Contains("[menuButton]", Screen());
        }
    }
}
