/*
 * Builds the game's canvas in code and fills in the references that UIManager, the panels and
 * their helper scripts hold, in the way a loaded scene would set them. BuildCanvas creates an
 * inactive canvas root with a SafeArea child and a UIManager, then builds each panel under
 * SafeArea. Every panel goes through PanelObject, which leaves the panel inactive, gives it a
 * background image and sets its type and popup flag. Public fields are assigned directly, and
 * private serialized fields go through Private by reflection. Because the root stays inactive, no
 * component wakes while its references are still unset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Example.SceneKit;

namespace Example
{
    /// <summary>The game's canvas: UIManager and every panel with the fields its code reads.</summary>
    public static class UiScene
    {
        public static GameObject BuildCanvas()
        {
            // The root is inactive, so UIManager and the panels don't run Awake while their fields
            // are still being filled in below.
            GameObject canvas = Root("Canvas", true);
            canvas.AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080f, 1920f);
            RectTransform safeArea = Ui(canvas.transform, "SafeArea");
            // Every panel is built as a child of SafeArea, so SetPanelBounds sits above all of
            // them.
            safeArea.gameObject.AddComponent<SetPanelBounds>();

            UIManager ui = canvas.AddComponent<UIManager>();
            // The order of these calls sets sibling order under SafeArea. Canvas UI draws later
            // siblings on top, so FirstPanel is lowest and EmptyPanel, built last, is drawn above
            // the rest.
            ui.firstPanel = FirstPanel(safeArea);
            ui.mainPanel = MainPanel(safeArea);
            ui.selectModePanel = SelectModePanel(safeArea);
            ui.tutorialPanel = TutorialPanel(safeArea);
            ui.gamePanel = GamePanel(safeArea);
            ui.timeOutPanel = TimeOutPanel(safeArea);
            ui.revivePanel = RevivePanel(safeArea);
            ui.ratePanel = RatePanel(safeArea);
            ui.skinsPanel = SkinsPanel(safeArea);
            ui.skinUnlockPanel = SkinUnlockPanel(safeArea);
            ui.offerSkinPanel = OfferSkinPanel(safeArea);
            ui.startBiggerPanel = StartBiggerPanel(safeArea);
            // These four panels use the base Panel component with no subclass. Screenshot and
            // Empty are not popups; ConnectionLost and LockUI are.
            ui.screenshotPanel = Plain(safeArea, "ScreenshotPanel", Panel.Type.Screenshot, false);
            ui.connectionLostPanel = Plain(safeArea, "ConnectionLostPanel", Panel.Type.ConnectionLost, true);
            ui.lockUIPanel = Plain(safeArea, "LockUIPanel", Panel.Type.LockUI, true);
            ui.emptyPanel = Plain(safeArea, "EmptyPanel", Panel.Type.Empty, false);

            // The FPS counter is a direct child of the canvas, outside SafeArea, and is created
            // after it, so it draws above every panel.
            FPSCounter fps = Ui<FPSCounter>(canvas.transform, "FPSCounter");
            // FPSCounter is given a legacy UI Text rather than a TextMeshPro text.
            fps.fpsText = LegacyText(fps.transform, "fpsText");
            return canvas;
        }

        private static T PanelObject<T>(Transform parent, string name, Panel.Type type, bool popup = false) where T : Panel
        {
            // Only the panel object starts inactive. Its children are created active, so they show
            // as soon as the panel itself is activated.
            RectTransform rect = Ui(parent, name, false);
            T panel = rect.gameObject.AddComponent<T>();
            panel.panelType = type;
            panel.isAlwaysPopup = popup;
            // The background is the panel's first child, so every element added after it is drawn
            // on top.
            Image(rect, "background");
            return panel;
        }

        private static Panel Plain(Transform parent, string name, Panel.Type type, bool popup)
        {
            return PanelObject<Panel>(parent, name, type, popup);
        }

        private static FirstPanel FirstPanel(Transform parent)
        {
            FirstPanel panel = PanelObject<FirstPanel>(parent, "FirstPanel", Panel.Type.First);
            // title is stored as a GameObject, not as the text component.
            panel.title = Text(panel.transform, "title", "SNAKE ARENA").gameObject;
            panel.nameInputField = Ui<TMP_InputField>(panel.transform, "nameInputField");
            panel.playButton = Button(panel.transform, "playButton");
            return panel;
        }

        private static MainPanel MainPanel(Transform parent)
        {
            MainPanel panel = PanelObject<MainPanel>(parent, "MainPanel", Panel.Type.Main);
            panel.playButton = Button(panel.transform, "playButton");
            panel.skinsButton = Button(panel.transform, "skinsButton");
            panel.rateButton = Button(panel.transform, "rateButton");
            panel.socialButton = Button(panel.transform, "socialButton");
            string[] networks = { "Facebook", "Twitter", "Youtube", "Instagram" };
            // The count of 4 matches the networks array. Each icon is named from the lowercased
            // network, for example "facebookIcon" with a "Facebook" label, and is parented under
            // socialButton.
            panel.socialIcons = Array(4, i =>
            {
                GameObject icon = Image(panel.socialButton.transform, networks[i].ToLower() + "Icon").gameObject;
                Text(icon.transform, "socialText", networks[i]);
                return icon;
            });
            panel.vibrationToggle = Ui<Toggle>(panel.transform, "vibrationToggle");
            // Toggle shows or hides its graphic by isOn, so the checkmark image is the part that
            // changes.
            panel.vibrationToggle.graphic = Image(panel.vibrationToggle.transform, "checkmark");
            CrossPromotionButton crossPromotion = Ui<CrossPromotionButton>(panel.transform, "crossPromotion");
            Button crossPromotionButton = Button(crossPromotion.transform, "crossPromotionButton");
            // This position is local to the crossPromotion object, which stays at its parent's
            // origin.
            crossPromotionButton.transform.localPosition = new Vector3(-400f, 200f, 0f);
            // CrossPromotionButton receives both of its references as private fields, by their
            // exact field names.
            Private(crossPromotion, "button", crossPromotionButton);
            Private(crossPromotion, "appIcon", Image(crossPromotionButton.transform, "appIcon"));
            return panel;
        }

        private static GamePanel GamePanel(Transform parent)
        {
            GamePanel panel = PanelObject<GamePanel>(parent, "GamePanel", Panel.Type.Game);
            panel.snakeArrowIndicators = Ui(panel.transform, "snakeArrowIndicators");
            // inGameUI starts inactive, so the timers and the leaderboard under it stay hidden
            // until it is enabled.
            panel.inGameUI = Ui(panel.transform, "inGameUI", false).gameObject;
            panel.timerText = Text(panel.inGameUI.transform, "timerText");
            panel.classicTimerText = Text(panel.inGameUI.transform, "classicTimerText");
            panel.classicTimerNameText = Text(panel.inGameUI.transform, "classicTimerNameText");
            RectTransform leaderboard = Ui(panel.inGameUI.transform, "leaderboard");
            // Eight slots are made. i is zero-based, so the names run from position1 to position8,
            // and leaderboardPositionArray[0] is position1.
            panel.leaderboardPositionArray = Array<Transform>(8, i => Ui(leaderboard, "position" + (i + 1)));
            // The respawn timer starts hidden.
            panel.respawnTimerText = Text(panel.transform, "respawnTimerText", "", false);
            // The CanvasGroup's object starts inactive. Its own text child is active, so the text
            // shows once the group's object is enabled.
            panel.controlsInfoCanvasGroup = Ui<CanvasGroup>(panel.transform, "controlsInfo", false);
            Text(panel.controlsInfoCanvasGroup.transform, "controlsText", "Touch and drag to steer");
            return panel;
        }

        private static RatePanel RatePanel(Transform parent)
        {
            // RatePanel is always a popup.
            RatePanel panel = PanelObject<RatePanel>(parent, "RatePanel", Panel.Type.Rate, true);
            Text(panel.transform, "rateText", "Enjoying the game? Rate us!");
            panel.rateButton = Button(panel.transform, "rateButton");
            panel.closeButton = Button(panel.transform, "closeButton");
            return panel;
        }

        private static OfferSkinPanel OfferSkinPanel(Transform parent)
        {
            OfferSkinPanel panel = PanelObject<OfferSkinPanel>(parent, "OfferSkinPanel", Panel.Type.OfferSkin);
            Text(panel.transform, "offerText", "SPECIAL OFFER! Watch a video to unlock this skin");
            panel.watchButton = Button(panel.transform, "watchButton");
            panel.closeButton = Button(panel.transform, "closeButton");
            return panel;
        }

        private static ChangeColor ChangeColor(Transform parent)
        {
            ChangeColor changeColor = Ui<ChangeColor>(parent, "changeColor");
            // One button is made for each of GameScene.ColorCount colours, named colorButton0
            // upward, so the array length follows that constant.
            changeColor.colorButtons = Array(GameScene.ColorCount, i => Button(changeColor.transform, "colorButton" + i));
            return changeColor;
        }

        private static SelectModePanel SelectModePanel(Transform parent)
        {
            // The panel type used here is SelectModeSelect.
            SelectModePanel panel = PanelObject<SelectModePanel>(parent, "SelectModePanel", Panel.Type.SelectModeSelect);
            panel.exitButton = Button(panel.transform, "exitButton");
            panel.eliminationButton = Button(panel.transform, "eliminationButton");
            panel.soloRunButton = Button(panel.transform, "soloRunButton");
            panel.classicButton = Button(panel.transform, "classicButton");
            panel.eliminationLevelText = Text(panel.transform, "eliminationLevelText");
            panel.eliminationBestScoreText = Text(panel.transform, "eliminationBestScoreText");
            panel.soloRunBestPercentageText = Text(panel.transform, "soloRunBestPercentageText");
            panel.classicWinCountText = Text(panel.transform, "classicWinCountText");
            panel.soloRunQuestText = Text(panel.transform, "soloRunQuestText");
            panel.classicQuestText = Text(panel.transform, "classicQuestText");
            return panel;
        }

        private static TutorialPanel TutorialPanel(Transform parent)
        {
            TutorialPanel panel = PanelObject<TutorialPanel>(parent, "TutorialPanel", Panel.Type.Tutorial);
            // The skip button starts hidden.
            panel.skipTutorialButton = Button(panel.transform, "skipTutorialButton", false);
            panel.tutorialEatText = Text(panel.transform, "tutorialEatText", "Eat the highlighted objects!");
            // This uses the same child name, "controlsInfo", as the one in GamePanel, but the two
            // live under different panels.
            panel.controlsAnimationCanvasGroup = Ui<CanvasGroup>(panel.transform, "controlsInfo", false);
            Text(panel.controlsAnimationCanvasGroup.transform, "controlsText", "Touch and drag to steer");
            // The web variant is an inactive CanvasGroup with no children.
            panel.controlsAnimationCanvasGroupWeb = Ui<CanvasGroup>(panel.transform, "controlsInfoWeb", false);
            // The finish text starts hidden, and the panel keeps only its Transform.
            panel.tutorialFinishText = Text(panel.transform, "tutorialFinishText", "GREAT!", false).transform;
            return panel;
        }

        private static RevivePanel RevivePanel(Transform parent)
        {
            RevivePanel panel = PanelObject<RevivePanel>(parent, "RevivePanel", Panel.Type.Revive);
            // reviveBackground is a second image over the panel's own background. Everything below
            // hangs from it, so showing or hiding it affects the whole revive content.
            panel.background = Image(panel.transform, "reviveBackground").transform;
            // The classic-mode and free-mode groups are both created active under the same
            // background.
            panel.classicModeObjects = Ui(panel.background, "classicModeObjects").gameObject;
            panel.scoreText = Text(panel.classicModeObjects.transform, "scoreText");
            panel.freeModeObjects = Ui(panel.background, "freeModeObjects").gameObject;
            panel.completionText = Text(panel.freeModeObjects.transform, "completionText");
            panel.freeModeQuestionText = Text(panel.freeModeObjects.transform, "freeModeQuestionText", "Want more time?");
            panel.reviveHeartParent = Ui(panel.background, "reviveHeartParent");
            // The heart image gets its own parent, so the parent can be moved or scaled separately
            // from the rest.
            panel.reviveHeartImage = Image(panel.reviveHeartParent, "reviveHeartImage");
            panel.okButton = Button(panel.background, "okButton");
            panel.exitButton = Button(panel.background, "exitButton");
            return panel;
        }

        private static StartBiggerPanel StartBiggerPanel(Transform parent)
        {
            StartBiggerPanel panel = PanelObject<StartBiggerPanel>(parent, "StartBiggerPanel", Panel.Type.StartBigger);
            // As in RevivePanel, the content hangs from an inner background, kept here as a
            // Transform.
            panel.backgroundTransform = Image(panel.transform, "startBiggerBackground").transform;
            panel.snakesParent = Ui(panel.backgroundTransform, "snakesParent");
            panel.snakesImage = Image(panel.snakesParent, "snakesImage");
            panel.watchButton = Button(panel.backgroundTransform, "watchButton");
            panel.closeButton = Button(panel.backgroundTransform, "closeButton");
            return panel;
        }

        private static SkinUnlockPanel SkinUnlockPanel(Transform parent)
        {
            // SkinUnlockPanel is always a popup.
            SkinUnlockPanel panel = PanelObject<SkinUnlockPanel>(parent, "SkinUnlockPanel", Panel.Type.SkinUnlock, true);
            panel.backgroundImage = Image(panel.transform, "skinBackgroundImage");
            panel.particleImage = Image(panel.transform, "particleImage").gameObject;
            // bannerShine is kept only as its RectTransform, not as the image.
            panel.bannerShineRectTransform = Image(panel.transform, "bannerShine").rectTransform;
            // The banner, info text, tick and OK button hang under one parent, so all of them move
            // together with it.
            panel.parentTransform = Ui(panel.transform, "parent");
            panel.bannerImage = Image(panel.parentTransform, "bannerImage").gameObject;
            panel.bannerForInfoImage = Image(panel.parentTransform, "bannerForInfoImage").gameObject;
            panel.infoText = Text(panel.bannerForInfoImage.transform, "infoText");
            panel.tickImage = Image(panel.parentTransform, "tickImage").gameObject;
            panel.okButton = Button(panel.parentTransform, "okButton");
            return panel;
        }

        private static SkinsPanel SkinsPanel(Transform parent)
        {
            SkinsPanel panel = PanelObject<SkinsPanel>(parent, "SkinsPanel", Panel.Type.Skins);
            // The HorizontalScrollSnap comes from UnityEngine.UI.Extensions. Its next and previous
            // buttons are siblings on the panel, while its content is a child of the scroll snap.
            panel.scrollSnap = Ui<HorizontalScrollSnap>(panel.transform, "scrollSnap");
            panel.scrollSnap.NextButton = Button(panel.transform, "nextSkinButton").gameObject;
            panel.scrollSnap.PrevButton = Button(panel.transform, "previousSkinButton").gameObject;
            panel.scrollSnap.content = Ui(panel.scrollSnap.transform, "content");
            // The listener is added while the canvas is built, so every page change of the scroll
            // snap calls panel.ViewSkin.
            panel.scrollSnap.OnSelectionPageChangedEvent.AddListener(panel.ViewSkin);
            panel.descriptionPanel = Image(panel.transform, "descriptionPanel").gameObject;
            panel.descriptionText = Text(panel.descriptionPanel.transform, "descriptionText");
            panel.progressText = Text(panel.descriptionPanel.transform, "progressText");
            panel.facebookButton = Button(panel.descriptionPanel.transform, "facebookButton");
            panel.twitterButton = Button(panel.descriptionPanel.transform, "twitterButton");
            panel.instagramButton = Button(panel.descriptionPanel.transform, "instagramButton");
            panel.youtubeButton = Button(panel.descriptionPanel.transform, "youtubeButton");
            panel.tryButton = Button(panel.descriptionPanel.transform, "tryButton");
            panel.watchAdButton = Button(panel.descriptionPanel.transform, "watchAdButton");
            // The cooldown panel is an image inside the description panel, with the cooldown text
            // as its child.
            panel.watchAdCooldownPanel = Image(panel.descriptionPanel.transform, "watchAdCooldownPanel").gameObject;
            panel.cooldownText = Text(panel.watchAdCooldownPanel.transform, "cooldownText");
            panel.changeColorPanel = Image(panel.transform, "changeColorPanel").gameObject;
            // The colour picker is built inside changeColorPanel, so hiding that panel also hides
            // the colour buttons.
            panel.changeColor = ChangeColor(panel.changeColorPanel.transform);
            panel.selectButton = Button(panel.transform, "selectButton");
            panel.exitButton = Button(panel.transform, "exitButton");
            panel.closePanelButton = Button(panel.transform, "closePanelButton");
            // The video-failed message and the failedToLoad group both start hidden.
            panel.videoFailedText = Text(panel.transform, "videoFailedText", "Video failed to load", false);
            panel.failedToLoad = Ui(panel.transform, "failedToLoad", false).gameObject;
            panel.failedToLoadImage = Image(panel.failedToLoad.transform, "failedToLoadImage");
            return panel;
        }

        private static TimeOutPanel TimeOutPanel(Transform parent)
        {
            TimeOutPanel panel = PanelObject<TimeOutPanel>(parent, "TimeOutPanel", Panel.Type.TimeOut);
            Transform t = panel.transform;
            panel.bannerObject = Image(t, "bannerObject").gameObject;
            panel.bannerLevelText = Text(panel.bannerObject.transform, "bannerLevelText");
            panel.completedText = Text(panel.bannerObject.transform, "completedText");
            panel.hiddenBannerObject = Image(t, "hiddenBannerObject").gameObject;
            panel.bannerShineObject = Image(t, "bannerShine").gameObject;
            // The cast always holds, because Image creates its object through Ui with a
            // RectTransform.
            panel.bannerShineRectTransform = (RectTransform)panel.bannerShineObject.transform;
            panel.snakeRectTransform = Image(t, "snakeImage").rectTransform;
            panel.trophyImage = Image(t, "trophyImage");
            panel.eliminatedText = Text(t, "eliminatedText", "ELIMINATED!");

            panel.leaderboard = Ui(t, "leaderboard").gameObject;
            panel.leaderboardParentRectTransform = Ui(panel.leaderboard.transform, "leaderboardParent");
            // These are two parallel arrays of eight. Index i holds slot position(i+1) and the
            // skull image inside that slot.
            panel.leaderboardPositionArray = new Transform[8];
            panel.leaderboardSkullRectTransformArray = new RectTransform[8];
            for (int i = 0; i < 8; i++)
            {
                RectTransform slot = Ui(panel.leaderboardParentRectTransform, "position" + (i + 1));
                panel.leaderboardPositionArray[i] = slot;
                // Each skull starts hidden inside its slot.
                panel.leaderboardSkullRectTransformArray[i] = Image(slot, "skull", false).rectTransform;
            }

            panel.tipBannerRectTransform = Image(t, "tipBanner").rectTransform;
            panel.tipText = Text(panel.tipBannerRectTransform, "tipText");

            // The claim badge starts inactive. Of its children, only the timer and the warning are
            // also made inactive.
            panel.claimBadgeRectTransform = Ui(t, "claimBadge", false);
            panel.badgeImage = Image(panel.claimBadgeRectTransform, "badgeImage");
            panel.badgeNameText = Text(panel.claimBadgeRectTransform, "badgeNameText");
            panel.claimBadgeButton = Button(panel.claimBadgeRectTransform, "claimBadgeButton");
            panel.timerObject = Ui(panel.claimBadgeRectTransform, "timer", false).gameObject;
            panel.timerText = Text(panel.timerObject.transform, "timerText");
            panel.timerStaticText = Text(panel.claimBadgeRectTransform, "timerStaticText");
            panel.timerWarningObject = Image(panel.claimBadgeRectTransform, "timerWarning", false).gameObject;

            panel.buttonsRectTransform = Ui(t, "buttons");
            // The next-level and menu button groups are both created active under one buttons
            // parent.
            panel.nextLevelButtonsObject = Ui(panel.buttonsRectTransform, "nextLevelButtons").gameObject;
            panel.nextLevelButtonsContainerRectTransform = Ui(panel.nextLevelButtonsObject.transform, "nextLevelButtonsContainer");
            panel.nextLevelButton = Button(panel.nextLevelButtonsContainerRectTransform, "nextLevelButton");
            panel.nextLevelText = Text(panel.nextLevelButton.transform, "nextLevelText");
            panel.giveUpButton = Button(panel.nextLevelButtonsContainerRectTransform, "giveUpButton");
            panel.menuButtonsObject = Ui(panel.buttonsRectTransform, "menuButtons").gameObject;
            panel.menuButton = Button(panel.menuButtonsObject.transform, "menuButton");
            panel.retryFreeModeButton = Button(panel.menuButtonsObject.transform, "retryFreeModeButton");
            panel.versusWinsIconObject = Image(panel.buttonsRectTransform, "versusWinsIcon").gameObject;
            panel.versusWinsText = Text(panel.versusWinsIconObject.transform, "versusWinsText");
            panel.versusIconObject = Image(panel.buttonsRectTransform, "versusIcon").gameObject;

            // particleCamera carries only a RectTransform. It and the particle image start
            // inactive, and the star and rain objects are its inactive children.
            GameObject particleCamera = Ui(t, "particleCamera", false).gameObject;
            GameObject particleImage = Image(t, "particleImage", false).gameObject;
            GameObject star = Ui(particleCamera.transform, "starParticle", false).gameObject;
            GameObject rain = Ui(particleCamera.transform, "rainParticle", false).gameObject;
            // These four references are private fields on TimeOutPanel, so they are set through
            // Private.
            Private(panel, "particleCameraObject", particleCamera);
            Private(panel, "particleImageObject", particleImage);
            Private(panel, "starParticle", star);
            Private(panel, "rainParticle", rain);
            return panel;
        }

        /// <summary>Sets a [SerializeField] private field, as the inspector would.</summary>
        public static void Private(object target, string field, object value)
        {
            // GetType gives the runtime type, and these flags find instance non-public fields on
            // it. A wrong name makes GetField return null, so SetValue throws; a value of the
            // wrong type makes SetValue throw ArgumentException.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(target, value);
        }
    }
}
