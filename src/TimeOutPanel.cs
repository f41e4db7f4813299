/*
 * Runs the end-of-round results screen. Each time the panel is enabled, PrepareForAnim resets
 * every animated element and fills in text and layout from the game type and the player's
 * placement, then StartPanelAnim plays DOTween sequences: a snake sweeps across, the banner texts
 * pop in, and then either the buttons slide in (free mode) or a leaderboard is built from pooled
 * items and a trophy animates. The completion callbacks then decide whether to open skin-unlock,
 * offer or rate panels. ContinuePanelSequence may reveal a claim-badge offer, and a countdown
 * coroutine later slides it away. The field panelSequence is reassigned at each stage, and every
 * button handler kills it before acting. Particle effects are kept on a stack so that closing one
 * brings back the one opened before it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using DateTime = System.DateTime;
using DalraVo.TransportLayer;

public class TimeOutPanel : Panel
{
    /// <summary>
    /// Each handler wired in Awake first calls KillPanelSequence, so the current stage's pending
    /// OnComplete callbacks do not run after the player has moved on.
    /// </summary>
    public Button nextLevelButton, claimBadgeButton, menuButton, retryFreeModeButton, giveUpButton;
    public GameObject bannerObject, hiddenBannerObject, nextLevelButtonsObject, menuButtonsObject, timerObject, timerWarningObject, bannerShineObject, versusWinsIconObject, versusIconObject, leaderboard;
    public TextMeshProUGUI bannerLevelText, completedText, timerStaticText, timerText, eliminatedText, nextLevelText, versusWinsText, tipText, badgeNameText;
    public RectTransform leaderboardParentRectTransform, snakeRectTransform, bannerShineRectTransform, buttonsRectTransform, tipBannerRectTransform, claimBadgeRectTransform, nextLevelButtonsContainerRectTransform;
    public Image trophyImage, badgeImage;
    public Transform[] leaderboardPositionArray;
    public RectTransform[] leaderboardSkullRectTransformArray;
    /// <summary>
    /// The particle camera stays on while openedParticles holds at least one entry; starParticle
    /// and rainParticle are never left active together.
    /// </summary>
    [SerializeField] private GameObject particleCameraObject, particleImageObject, starParticle, rainParticle;
 
    /// <summary>
    /// PrepareForAnim uses Star for a top-three non-failing result and Rain for a failed classic
    /// result.
    /// </summary>
    public enum ParticleType { Star, Rain }
 
    /// <summary>
    /// Set whenever a rate panel is opened from a completion callback; when set,
    /// ContinuePanelSequence does not start the claim-badge countdown.
    /// </summary>
    [HideInInspector] public bool isShowingRatePopup;
    /// <summary>
    /// When set in the post-leaderboard callback, that callback does not call ContinuePanelSequence
    /// itself.
    /// </summary>
    [HideInInspector] public bool isShowingSpecialOfferOrSkinUnlocked;
    [HideInInspector] public bool dontStopParticle;
    /// <summary>
    /// Reset in PrepareForAnim and set there when the placement falls past the surviving snakes. It
    /// blocks the badge offer and the top-three check in ContinuePanelSequence.
    /// </summary>
    [HideInInspector] public bool isFailedOnClassic;
    /// <summary>
    /// Kept parallel to leaderboardPositionArray, so index i in both arrays refers to the same
    /// slot.
    /// </summary>
    private RectTransform[] leaderboardPositionRectTransformArray;
    private RectTransform bannerLevelTextRectTransform, completedTextRectTransform, eliminatedTextRectTransform, particleImageRectTransform, bannerRectTransform, nextLevelTextRectTransform, versusWinsIconRectTransform, giveUpButtonRectTransform, nextLevelButtonRectTransform, menuButtonRectTransform;
    /// <summary>
    /// Holds the items spawned for the current leaderboard. It is cleared before each rebuild, and
    /// DeleteAllLevelCompletedLeaderboardItems returns the items to the pool.
    /// </summary>
    private List<LevelCompletedLeaderboardItem> levelCompletedLeaderboardItemList = new List<LevelCompletedLeaderboardItem>();
    /// <summary>
    /// leaderboardAnchoredPosOffset (2000) is the horizontal shift that moves the buttons and badge
    /// widgets off-screen. shineSpeed is the shine's rotation in degrees per second; it starts at
    /// shineMaxSpeed (-50) and is tweened to shineMinSpeed (-5). safeAreaTopPadding is computed in
    /// Awake and added to top-anchored Y targets. versusIconFirstAnchoredPosX is overwritten in
    /// PrepareForAnim for every non-free-mode round.
    /// </summary>
    private float snakeAnimTime = 1.0f, scaleUpAnimTime = 0.2f, scaleDownAnimTime = 0.1f, textScaleUpValue = 1.2f, imageScaleUpValue = 1.5f, leaderboardAnchoredPosOffset = 2000.0f, shineSpeed, shineMaxSpeed = -50.0f, shineMinSpeed = -5.0f, leaderboardParentLastAnchoredPosY = 735.0f, bannerShineMinAnchoredPosY = -680.0f, bannerShineMaxAnchoredPosY = -520.0f, particleImageMinAnchoredPosY = -200.0f, safeAreaTopPadding, bannerFirstAnchoredPosY = -240.0f, inGameLeaderboardItemMinSizeX = 126.0f, inGameLeaderboardItemMaxSizeX = 190.0f, tipBannerMinAnchoredPosY = -40.0f, tipBannerMaxAnchoredPosY = 350.0f, nextLevelVersusAnchoredPosX = 165.0f, nextLevelClassicAnchoredPosX = 145.0f, giveUpVersusAnchoredPosX = -340.0f, giveUpClassicAnchoredPosX = -320.0f, versusIconNextLevelAnchoredPosX = -70.0f, versusIconMainMenuAnchoredPosX = -360.0f, versusIconFirstAnchoredPosX;
    /// <summary>
    /// The snake starts beyond the left edge and is tweened to a point far to the right during the
    /// first snakeAnimTime second.
    /// </summary>
    private Vector2 snakeFirstAnchoredPos = new Vector2(-2001.0f, 354.0f), snakeLastAnchoredPos = new Vector2(4280.0f, 650.0f);
    /// <summary>
    /// These scratch fields are reused across methods. anchoredPosition, color and sizeDelta are
    /// struct properties, so each use reads a copy, edits one component and assigns it back.
    /// </summary>
    private Snake tempSnake;
    private Sequence panelSequence;
    private GameObject tempObject;
    private LevelCompletedLeaderboardItem tempLeaderboardItem;
    private Color tempColor;
    private Vector2 tempAnchoredPos, claimBadgeButtonFirstAnchoredPos, tempSizeDelta;
    /// <summary>
    /// Set when the badge offer is shown in ContinuePanelSequence. The next-level handler and the
    /// final slide-back in ContinuePanelSequence read it.
    /// </summary>
    private bool isShowingClaimReward;
    /// <summary>
    /// Stack of the particles shown, most recent on top; CloseCurrentParticle pops it to restore
    /// the previous effect.
    /// </summary>
    private Stack<ParticleType> openedParticles = new Stack<ParticleType>();
 
    /// <summary>
    /// Unity calls Awake before the first OnEnable, so the cached transforms and recorded positions
    /// exist before PrepareForAnim first runs.
    /// </summary>
    void Awake()
    {
        nextLevelButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            GameManager.Instance.CloseTimeOutPanelForNextLevel();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_NextLevel", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "NextLevel");
            // canShowClaimReward is toggled in ContinuePanelSequence, so false here means the
            // offer just shown was the "Last Chance!" one. Moving on without claiming then skips
            // the badge quest. Example: canShowClaimReward was true, a badge offer flips it to
            // false, the player taps next level, and SkipBadgeQuest runs.
            if (isShowingClaimReward && !GameManager.Instance.canShowClaimReward)
                GameManager.Instance.SkipBadgeQuest();
        });
        claimBadgeButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_ClaimBadge", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "ClaimBadge");
            UIManager.Instance.ShowPanel(Panel.Type.Empty);
            AdsManager.Instance.showRewardVideo("claimBadge");
        });
        menuButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_MainMenu", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "MainMenu");
            GameManager.Instance.GameOver(true, true);
        });
        retryFreeModeButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_FreeModeRetry", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "FreeModeRetry");
            GameManager.Instance.RetryFreeMode();
        });
        giveUpButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            // The per-level event name appends the level number, for example level 7 gives
            // "UI_Button_LevelCompleted_GiveUp_Level7"; a generic give-up event is sent as well.
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_GiveUp_Level" + GameManager.Instance.currentLevelCount, AnalyticPlatform.GameAnalytics);
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_GiveUp", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "GiveUp");
            // Give up and the menu button end the game with the same arguments.
            GameManager.Instance.GameOver(true, true);
        });
 
        // The RectTransforms are cached once so that the per-round resets and tweens do not call
        // GetComponent repeatedly.
        bannerLevelTextRectTransform = bannerLevelText.GetComponent<RectTransform>();
        completedTextRectTransform = completedText.GetComponent<RectTransform>();
        eliminatedTextRectTransform = eliminatedText.GetComponent<RectTransform>();
        particleImageRectTransform = particleImageObject.GetComponent<RectTransform>();
        bannerRectTransform = bannerObject.GetComponent<RectTransform>();
        nextLevelTextRectTransform = nextLevelText.GetComponent<RectTransform>();
        versusWinsIconRectTransform = versusWinsIconObject.GetComponent<RectTransform>();
        giveUpButtonRectTransform = giveUpButton.GetComponent<RectTransform>();
        nextLevelButtonRectTransform = nextLevelButton.GetComponent<RectTransform>();
        menuButtonRectTransform = menuButton.GetComponent<RectTransform>();
 
        // Built with the same length as leaderboardPositionArray so both can be indexed together
        // by DisableEmptyLeaderboardPosition.
        leaderboardPositionRectTransformArray = new RectTransform[leaderboardPositionArray.Length];
        for (int i = 0; i < leaderboardPositionRectTransformArray.Length; i++)
            leaderboardPositionRectTransformArray[i] = leaderboardPositionArray[i].GetComponent<RectTransform>();
 
        // The badge widget's starting position is saved because StartTimerForClaimBadge slides it
        // 2000 units left. PrepareForAnim restores it each round.
        claimBadgeButtonFirstAnchoredPos = claimBadgeRectTransform.anchoredPosition;
        // This initial value is replaced in PrepareForAnim by the next-level or main-menu X for
        // every non-free-mode round.
        versusIconFirstAnchoredPosX = versusWinsIconRectTransform.anchoredPosition.x;
        // The gap above the rectangle returned by SetPanelBounds.GetSafeArea is screen height
        // minus the rectangle's height minus its y. For example, 2436 - 2202 - 102 gives 132,
        // which is then added to top-anchored targets such as the banner and particle image.
        safeAreaTopPadding = Screen.height - SetPanelBounds.GetSafeArea().height - SetPanelBounds.GetSafeArea().y;
    }
 
    /// <summary>
    /// Runs on every activation. The reset must come first because the tweens in StartPanelAnim
    /// animate from the zero scales, zero alphas and off-screen positions that PrepareForAnim sets.
    /// </summary>
    void OnEnable()
    {
        PrepareForAnim();
        StartPanelAnim();
    }
 
    void Update()
    {
        // Spins the shine about its own pivot each frame by shineSpeed degrees per second, scaled
        // by frame time; the opening sequence slows it from -50 to -5.
        bannerShineRectTransform.RotateAround(bannerShineRectTransform.position, Vector3.forward, shineSpeed * Time.deltaTime);
    }
 
    /// <summary>
    /// Both effects are turned off before the chosen one is turned on, so only one is ever visible.
    /// The push lets CloseCurrentParticle return to the earlier effect; for example, opening Star
    /// and then Rain and then closing once shows Star again.
    /// </summary>
    public void OpenParticle(ParticleType particleType)
    {
        rainParticle.SetActive(false);
        starParticle.SetActive(false);
        particleCameraObject.SetActive(true);
 
        if (particleType == ParticleType.Star)
            starParticle.SetActive(true);
        else
            rainParticle.SetActive(true);
 
        openedParticles.Push(particleType);
    }
 
    /// <summary>
    /// Drops the current particle and shows the one opened before it again. Only when none is left
    /// is the particle camera turned off.
    /// </summary>
    public void CloseCurrentParticle()
    {
        rainParticle.SetActive(false);
        starParticle.SetActive(false);
 
        // The pop is guarded so that closing with an empty stack only hides the effects and turns
        // the camera off.
        if (openedParticles.Count > 0)
            openedParticles.Pop();
        if (openedParticles.Count > 0)
        {
            if (openedParticles.Peek() == ParticleType.Star)
                starParticle.SetActive(true);
            else
                rainParticle.SetActive(true);
        }
        else
            particleCameraObject.SetActive(false);
    }
 
    /// <summary>
    /// Puts every animated element back at its start state and sets text and button layout for this
    /// round; it must run before StartPanelAnim.
    /// </summary>
    private void PrepareForAnim()
    {
        // Assing Anchored Poses
        tempAnchoredPos = buttonsRectTransform.anchoredPosition;
        // The buttons start 2000 units to the right and are slid back to x = 0 either in the
        // free-mode completion callback or in ContinuePanelSequence.
        tempAnchoredPos.x = leaderboardAnchoredPosOffset;
        buttonsRectTransform.anchoredPosition = tempAnchoredPos;
        tempAnchoredPos = bannerShineRectTransform.anchoredPosition;
        tempAnchoredPos.y = bannerShineMaxAnchoredPosY;
        bannerShineRectTransform.anchoredPosition = tempAnchoredPos;
        tempAnchoredPos = bannerRectTransform.anchoredPosition;
        tempAnchoredPos.y = bannerFirstAnchoredPosY;
        bannerRectTransform.anchoredPosition = tempAnchoredPos;
        tempAnchoredPos = leaderboardParentRectTransform.anchoredPosition;
        // The leaderboard starts at y = 0. ContinuePanelSequence raises it to 735 when the badge
        // offer appears, and StartTimerForClaimBadge brings it back.
        tempAnchoredPos.y = 0.0f;
        leaderboardParentRectTransform.anchoredPosition = tempAnchoredPos;
 
        // Assign Colors
        tempColor = bannerLevelText.color;
        // Alpha 0 makes the later DOFade to 1 a fade-in.
        tempColor.a = 0.0f;
        bannerLevelText.color = tempColor;
        tempColor = completedText.color;
        tempColor.a = 0.0f;
        completedText.color = tempColor;
 
        // Assign Data
        isFailedOnClassic = false;
        bannerObject.SetActive(false);
        hiddenBannerObject.SetActive(false);
        // Zero scale makes the later DOScale to 1.2 and then back to 1 read as a pop-in.
        bannerLevelTextRectTransform.localScale = Vector2.zero;
        completedTextRectTransform.localScale = Vector2.zero;
        snakeRectTransform.anchoredPosition = snakeFirstAnchoredPos;
        timerObject.SetActive(false);
        shineSpeed = shineMaxSpeed;
        bannerShineObject.SetActive(true);
        bannerShineRectTransform.localScale = Vector2.zero;
        // Hides both effects and pops the most recent particle entry before this round's choice,
        // so the particle from the previous round is not left showing.
        CloseCurrentParticle();
        particleImageObject.SetActive(false);
        retryFreeModeButton.gameObject.SetActive(false);
        leaderboard.SetActive(true);
        eliminatedTextRectTransform.localScale = Vector2.zero;
        menuButton.interactable = true;
        giveUpButton.interactable = true;
        nextLevelButton.interactable = true;
        claimBadgeButton.interactable = true;
        claimBadgeRectTransform.gameObject.SetActive(false);
        // Free mode shows no leaderboard and only the menu layout; the banner shows the destroyed
        // percentage with one decimal after a literal percent sign, for example 42.37 becomes
        // "%42.4".
        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            retryFreeModeButton.gameObject.SetActive(true);
            leaderboard.SetActive(false);
            bannerLevelText.text = string.Format("%{0:0.0}", GameManager.Instance.player.totalFreeModePercentage);
            completedText.text = "DESTROYED!";
            versusWinsIconObject.SetActive(false);
            versusIconObject.SetActive(false);
            nextLevelButtonsObject.SetActive(false);
            menuButtonsObject.SetActive(true);
        }
        else
        {
            // Enables one leaderboard slot per snake in snakeList and sizes the slots for that
            // count.
            DisableEmptyLeaderboardPosition(GameManager.Instance.snakeList.Count);
            tempAnchoredPos = particleImageRectTransform.anchoredPosition;
            // The particle image is placed at the safe-area gap so it sits below any screen
            // cutout.
            tempAnchoredPos.y = safeAreaTopPadding;
            particleImageRectTransform.anchoredPosition = tempAnchoredPos;
            tempAnchoredPos = tipBannerRectTransform.anchoredPosition;
            // The tip banner is parked above view at 350; StartPanelAnim slides it down to -40
            // only for classic levels before the last one.
            tempAnchoredPos.y = tipBannerMaxAnchoredPosY;
            tipBannerRectTransform.anchoredPosition = tempAnchoredPos;
            claimBadgeRectTransform.anchoredPosition = claimBadgeButtonFirstAnchoredPos;
            trophyImage.transform.localScale = Vector2.zero;
            isShowingClaimReward = false;
 
            if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
            {
                // Placements 1 to 3 get "1st", "2nd" and "3rd"; any other placement gets "th", for
                // example 5 gives "5th".
                if (GameManager.Instance.playerPlacement == 1)
                    bannerLevelText.text = "1st";
                else if (GameManager.Instance.playerPlacement == 2)
                    bannerLevelText.text = "2nd";
                else if (GameManager.Instance.playerPlacement == 3)
                    bannerLevelText.text = "3rd";
                else
                    bannerLevelText.text = string.Format("{0}th", GameManager.Instance.playerPlacement);
                
                completedText.text = "PLACE!";
            }
            else
            {
                bannerLevelText.text = string.Format("LEVEL {0}", GameManager.Instance.currentLevelCount);
        
                // Failure means the player's placement is past the snakes still standing. For
                // example, with 8 listed and 3 eliminated, placement 6 or worse fails. The same
                // test is repeated in StartPanelAnim to show the eliminated text, and in
                // ContinuePanelSequence through isFailedOnClassic.
                if (GameManager.Instance.playerPlacement > (GameManager.Instance.listedIds.Count - GameManager.Instance.eliminatedSnakeCount))
                {
                    isFailedOnClassic = true;
                    completedText.text = "FAILED!";
                    OpenParticle(ParticleType.Rain);
                    particleImageObject.SetActive(true);
                    bannerShineObject.SetActive(false);
                }
                else if (GameManager.Instance.playerPlacement < 4)
                {
                    completedText.text = "COMPLETED!";
                    OpenParticle(ParticleType.Star);
                    particleImageObject.SetActive(true);
                }
                else
                {
                    completedText.text = "COMPLETED!";
                    CloseCurrentParticle();
                    particleImageObject.SetActive(false);
                }
            }
        
            // The layout depends on how the level compares with the configured level count. With
            // 10 configs, level 9 shows "NEXT LEVEL", level 10 shows "NEXT DUEL" with the classic
            // layout, and level 11 switches to the versus layout with the win streak shown.
            if (GameManager.Instance.currentLevelCount <= GameManager.Instance.gameConfig.levelConfigList.Count)
            {
                tempAnchoredPos = nextLevelTextRectTransform.anchoredPosition;
                tempAnchoredPos.x = 0.0f;
                nextLevelTextRectTransform.anchoredPosition = tempAnchoredPos;
                if (GameManager.Instance.currentLevelCount == GameManager.Instance.gameConfig.levelConfigList.Count)
                    nextLevelText.text = "NEXT DUEL";
                else
                    nextLevelText.text = "NEXT LEVEL";
                versusWinsIconObject.SetActive(false);
                versusIconObject.SetActive(false);
                tempAnchoredPos = giveUpButtonRectTransform.anchoredPosition;
                tempAnchoredPos.x = giveUpClassicAnchoredPosX;
                giveUpButtonRectTransform.anchoredPosition = tempAnchoredPos;
                tempAnchoredPos = nextLevelButtonRectTransform.anchoredPosition;
                tempAnchoredPos.x = nextLevelClassicAnchoredPosX;
                nextLevelButtonRectTransform.anchoredPosition = tempAnchoredPos;
            }
            else
            {
                tempAnchoredPos = nextLevelTextRectTransform.anchoredPosition;
                // In the versus layout the next-level text is shifted 60 to the right while the
                // versus icons are visible.
                tempAnchoredPos.x = 60;
                nextLevelTextRectTransform.anchoredPosition = tempAnchoredPos;
                nextLevelText.text = "NEXT DUEL";
                versusWinsText.text = GameManager.Instance.tempWinStreak.ToString();
                versusWinsIconObject.SetActive(true);
                versusIconObject.SetActive(true);
                tempAnchoredPos = giveUpButtonRectTransform.anchoredPosition;
                tempAnchoredPos.x = giveUpVersusAnchoredPosX;
                giveUpButtonRectTransform.anchoredPosition = tempAnchoredPos;
                tempAnchoredPos = nextLevelButtonRectTransform.anchoredPosition;
                tempAnchoredPos.x = nextLevelVersusAnchoredPosX;
                nextLevelButtonRectTransform.anchoredPosition = tempAnchoredPos;
            }
 
            // At or past the last configured level with versus mode disabled, isSkippedLevel is
            // forced to false, so this round shows only the menu buttons.
            if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.levelConfigList.Count && !GameManager.Instance.gameConfig.isVersusModeEnabled)
                GameManager.Instance.player.isSkippedLevel = false;            
        
            // isSkippedLevel selects the layout: true shows the next-level buttons, and false
            // shows the menu buttons and sends the dead events for the game type.
            if (GameManager.Instance.player.isSkippedLevel)
            {
                nextLevelButtonsObject.SetActive(true);
                menuButtonsObject.SetActive(false);
                // The versus wins icon's X depends on which button row is shown: -70 beside the
                // next-level buttons, -360 beside the menu.
                versusIconFirstAnchoredPosX = versusIconNextLevelAnchoredPosX;
            }
            else
            {
                nextLevelButtonsObject.SetActive(false);
                menuButtonsObject.SetActive(true);
                if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
                    GameManager.Instance.SendDeadEventsForOneLevelMode();
                else if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
                    GameManager.Instance.SendDeadEventsForSoloMode();
                else
                    GameManager.Instance.SendDeadEventsForElimination();
                versusIconFirstAnchoredPosX = versusIconMainMenuAnchoredPosX;
            }
 
            tempAnchoredPos = versusWinsIconRectTransform.anchoredPosition;
            tempAnchoredPos.x = versusIconFirstAnchoredPosX;
            versusWinsIconRectTransform.anchoredPosition = tempAnchoredPos;
 
            // The trophy and the eliminated text start transparent so the leaderboard stage can
            // fade them in.
            tempColor = trophyImage.color;
            tempColor.a = 0.0f;
            trophyImage.color = tempColor;
            tempColor = eliminatedText.color;
            tempColor.a = 0.0f;
            eliminatedText.color = tempColor;
        }
    }
 
    /// <summary>
    /// Builds two sequences. The snake, banner and shine sequence is not stored, so
    /// KillPanelSequence cannot stop it. The text sequence goes into panelSequence, and its
    /// OnComplete starts the next stage.
    /// </summary>
    private void StartPanelAnim()
    {
        // Timing with snakeAnimTime = 1: the banner appears at 0.33 s, and the shine scales to 1.5
        // by 0.53 s. The joined shine scale-down starts at the same point with a 1 s delay, so it
        // runs from 1.33 s to 1.73 s. The shine speed eases from -50 to -5 between 0.53 s and 0.83
        // s.
        DOTween.Sequence().Append(snakeRectTransform.DOAnchorPos(snakeLastAnchoredPos, snakeAnimTime))
            .InsertCallback(snakeAnimTime / 3.0f, () => 
            {
                bannerObject.SetActive(true);
                hiddenBannerObject.SetActive(true);
            })
            .Insert(snakeAnimTime / 3.0f, bannerShineRectTransform.DOScale(imageScaleUpValue, scaleUpAnimTime))
            .Join(bannerShineRectTransform.DOScale(1.0f, scaleUpAnimTime * 2.0f).SetDelay(1.0f))
            .Join(DOTween.To(() => { return shineSpeed; }, x => shineSpeed = x, shineMinSpeed, 0.3f).SetDelay(0.2f));
 
        // The level text scales to 1.2 over 0.2 s while fading in over 0.1 s, then settles to 1
        // over 0.1 s; the completed text repeats this pattern. SetDelay(0.5) starts the whole
        // sequence halfway through the snake sweep.
        panelSequence = DOTween.Sequence().Append(bannerLevelTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime));
        if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC && GameManager.Instance.currentLevelCount < GameManager.Instance.gameConfig.levelConfigList.Count)
        {
            // Counts the levels left before versus mode; for example, 10 configs at level 7 give
            // "3 Levels to Versus Mode!", and level 9 gives "1 Level".
            int levelToVersus = GameManager.Instance.gameConfig.levelConfigList.Count - GameManager.Instance.currentLevelCount;
            tipText.text = string.Format("{0} {1} to Versus Mode!", levelToVersus, (levelToVersus > 1) ? "Levels" : "Level");
            panelSequence.Join(tipBannerRectTransform.DOAnchorPosY(tipBannerMinAnchoredPosY, scaleUpAnimTime));
        }
        
        panelSequence.Join(bannerLevelText.DOFade(1.0f, scaleUpAnimTime / 2.0f))
            .Append(bannerLevelTextRectTransform.DOScale(1.0f, scaleDownAnimTime))
            .Append(completedTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime))
            .Join(completedText.DOFade(1.0f, scaleUpAnimTime / 2.0f))
            .Append(completedTextRectTransform.DOScale(1.0f, scaleDownAnimTime))
            .SetDelay(snakeAnimTime / 2.0f);

        // In free mode the panel skips the leaderboard and the badge offer. After the texts, it
        // may open a skin-unlock, offer or rate panel and then slides the buttons in.
        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            panelSequence.OnComplete(() =>
            {
                if (GameManager.Instance.GetUnlockedSkin())
                {
                    GameManager.Instance.CheckAndShowSkinUnlocked(true);
                }
                else
                {
                    bool isShowingRewardOffer = false;

                    // An offer is due every soloAndClassicModeSpecialOfferGap plays across classic
                    // and solo, and only while some skin is still locked. For example, with a gap
                    // of 5, 3 classic plus 2 solo plays equals 5 and qualifies. A total of 0 is
                    // excluded because 0 % gap is also 0.
                    if (!SaveManager.Instance.IsAllSkinsUnlocked() && SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode != 0
                        && (SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode) % GameManager.Instance.gameConfig.soloAndClassicModeSpecialOfferGap == 0)
                        isShowingRewardOffer = true;

                    if (isShowingRewardOffer && AdsManager.Instance.isLoadedRewardVideoAds())
                        UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true);
                }

                // The rate panel opens at most once per install, because the RatePopUpShowed flag
                // changes from 0 to 1. The menu button stays disabled for the first 0.5 s after
                // the rate panel opens.
                if (GameManager.Instance.playCount >= GameManager.Instance.gameConfig.ratePopupShowPlayCount && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    isShowingRatePopup = true;
                    menuButton.interactable = false;
                    UIManager.Instance.ShowPanel(Panel.Type.Rate);
                    DOVirtual.DelayedCall(0.5f, () => menuButton.interactable = true);
                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }
                buttonsRectTransform.DOAnchorPosX(0.0f, 1.0f);
            });
        }
        else
        {
            panelSequence.OnComplete(() =>
            {
                // Walks listedIds from last to first and spawns an item under the slot with the
                // same index. The first eliminatedSnakeCount snakes found from the end are flagged
                // as eliminated. For example, with 8 listed and 2 eliminated, indices 7 and 6 are
                // flagged. An id with no matching snake in snakeList gets no item and does not
                // count toward the eliminated total.
                levelCompletedLeaderboardItemList.Clear();
                int eliminatedCount = 0;
                for (int i = (GameManager.Instance.listedIds.Count - 1); i >= 0; i--)
                {
                    tempSnake = GameManager.Instance.snakeList.Find(x => x.id == GameManager.Instance.listedIds[i]);
                    if (tempSnake != null)
                    {
                        tempObject = PoolManager.Instance.Spawn(GameManager.LevelCompletedLeaderboardItemPoolName, leaderboardPositionArray[i]);
                        tempLeaderboardItem = tempObject.GetComponent<LevelCompletedLeaderboardItem>();
                        levelCompletedLeaderboardItemList.Add(tempLeaderboardItem);
                        if (eliminatedCount < GameManager.Instance.eliminatedSnakeCount)
                        {
                            eliminatedCount += 1;
                            tempLeaderboardItem.SetProperties(tempSnake, i, true);
                        }
                        else
                        {
                            tempLeaderboardItem.SetProperties(tempSnake, i);
                        }
                    }
                }

                // Pops the trophy in, then after a 0.01 s call marks the player's own item. The
                // items spawned just above must exist before Find runs.
                panelSequence = DOTween.Sequence().Append(trophyImage.transform.DOScale(imageScaleUpValue, scaleUpAnimTime))
                    .Join(trophyImage.DOFade(1.0f, scaleUpAnimTime / 2.0f)).Append(trophyImage.transform.DOScale(1.0f, scaleDownAnimTime))
                    .Append(DOVirtual.DelayedCall(0.01f, () => {levelCompletedLeaderboardItemList.Find(x => x.snakeId == GameManager.Instance.player.id)
                    .SetActivePlayerIndicator(true); }));
                
                // The same failure test as in PrepareForAnim. The eliminated text is joined at the
                // indicator call's position: it scales to 1.2 and fades in, then scales back to 1
                // after a 0.3 s delay.
                if (GameManager.Instance.playerPlacement > (GameManager.Instance.listedIds.Count - GameManager.Instance.eliminatedSnakeCount))
                {
                    panelSequence.Join(eliminatedTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime))
                        .Join(eliminatedText.DOFade(1.0f, scaleUpAnimTime / 2.0f))
                        .Join(eliminatedTextRectTransform.DOScale(1.0f, scaleDownAnimTime).SetDelay(scaleUpAnimTime * 3.0f / 2.0f));
                }

                // The follow-up branches by mode and layout. One-level mode checks skin and offer
                // panels, then the rate panel. Next-level rounds check the rate panel, then skin
                // and offer panels. Menu rounds only check for an unlocked skin and then always
                // continue.
                panelSequence.OnComplete(() =>
                {
                    if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
                    {
                        if (GameManager.Instance.GetUnlockedSkin())
                        {
                            GameManager.Instance.CheckAndShowSkinUnlocked(true);
                            isShowingSpecialOfferOrSkinUnlocked = true;
                        }
                        else
                        {
                            bool isShowingRewardOffer = false;

                            if (!SaveManager.Instance.IsAllSkinsUnlocked() && SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode != 0
                                && (SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode) % GameManager.Instance.gameConfig.soloAndClassicModeSpecialOfferGap == 0)
                                isShowingRewardOffer = true;

                            if (isShowingRewardOffer && AdsManager.Instance.isLoadedRewardVideoAds())
                            {
                                isShowingSpecialOfferOrSkinUnlocked = true;
                                UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true);
                            }
                        }

                        if (GameManager.Instance.playCount >= GameManager.Instance.gameConfig.ratePopupShowPlayCount && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                        {
                            isShowingRatePopup = true;
                            menuButton.interactable = false;
                            UIManager.Instance.ShowPanel(Panel.Type.Rate);
                            DOVirtual.DelayedCall(0.5f, () => menuButton.interactable = true);
                            PlayerPrefs.SetInt("RatePopUpShowed", 1);
                        }

                        // ContinuePanelSequence runs here only when no skin-unlock or offer panel
                        // was opened by this callback.
                        if (!isShowingSpecialOfferOrSkinUnlocked)
                            ContinuePanelSequence();
                    }
                    else if (GameManager.Instance.player.isSkippedLevel)
                    {
                        // Once the level reaches ratePopupShowLevel, the rate panel opens on a 1.5
                        // s delay, and the three action buttons stay disabled until it opens.
                        // Because this is an else-if chain, skin and offer checks are skipped in
                        // that round.
                        if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.ratePopupShowLevel && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                        {
                            isShowingRatePopup = true;
                            claimBadgeButton.interactable = false;
                            giveUpButton.interactable = false;
                            nextLevelButton.interactable = false;
                            DOVirtual.DelayedCall(1.5f, () => {
                                claimBadgeButton.interactable = true;
                                giveUpButton.interactable = true;
                                nextLevelButton.interactable = true;
                                UIManager.Instance.ShowPanel(Panel.Type.Rate);
                                });
                            PlayerPrefs.SetInt("RatePopUpShowed", 1);
                        }
                        else if (GameManager.Instance.GetUnlockedSkin())
                        {
                            GameManager.Instance.CheckAndShowSkinUnlocked(true);
                            isShowingSpecialOfferOrSkinUnlocked = true;
                        }
                        else
                        {
                            bool isSpecialOfferLevel = false;
                            // A special offer applies only on the level numbers listed in
                            // specialOfferLevelIdList, only while some skin is still locked, and
                            // only if a reward video is loaded.
                            for (int i = 0; i < GameManager.Instance.gameConfig.specialOfferLevelIdList.Count; i++)
                            {
                                if (GameManager.Instance.currentLevelCount == GameManager.Instance.gameConfig.specialOfferLevelIdList[i] && !SaveManager.Instance.IsAllSkinsUnlocked())
                                {
                                    isSpecialOfferLevel = true;
                                    break;
                                }
                            }

                            if (isSpecialOfferLevel && AdsManager.Instance.isLoadedRewardVideoAds())
                            {
                                isShowingSpecialOfferOrSkinUnlocked = true;
                                UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true);
                            }
                        }

                        if (!isShowingSpecialOfferOrSkinUnlocked)
                            ContinuePanelSequence();
                    }
                    else
                    {
                        if (GameManager.Instance.GetUnlockedSkin())
                            GameManager.Instance.CheckAndShowSkinUnlocked(true);
                        ContinuePanelSequence();
                    }
                });
                // Runs as soon as the next stage is scheduled, while the trophy sequence is still
                // playing.
                GameManager.Instance.CheckEliminatedSnake();
            });
        }
    }

    /// <summary>
    /// Decides whether to show the claim-badge offer, then slides the buttons in, moving the
    /// leaderboard and banner aside first when the badge is shown.
    /// </summary>
    public void ContinuePanelSequence() {
        // In one-level mode only placement 1 sets this flag. In classic mode any non-failing
        // placement from 1 to 3 sets it, for example placement 3.
        bool isFirstPlace = false;
        if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
        {
            if (GameManager.Instance.playerPlacement == 1)
                isFirstPlace = true;
        }
        else if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC)
        {
            if (GameManager.Instance.playerPlacement < 4 && !isFailedOnClassic)
                    isFirstPlace = true;
        }

        // canShowClaimReward flips each time this test passes, so offers alternate. A qualifying
        // win flips false to true and shows "Get It In!". The next passing round flips it back to
        // false and shows "Last Chance!", even for a placement that would not qualify by itself.
        // The flip happens even when no reward video is loaded.
        if (!SaveManager.Instance.IsUnlockedAllBadges() && !isFailedOnClassic && (isFirstPlace || GameManager.Instance.canShowClaimReward))
        {
            GameManager.Instance.canShowClaimReward = !GameManager.Instance.canShowClaimReward;

            if (AdsManager.Instance.isLoadedRewardVideoAds())
            {
                isShowingClaimReward = true;
                claimBadgeRectTransform.gameObject.SetActive(true);  
                // The badge shown is the entry in badgeQuestList at the saved nextBadgeQuestIndex,
                // which must be within the list.
                badgeNameText.text = string.Format("{0} Badge", GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.nextBadgeQuestIndex].badgeName);
                badgeImage.sprite = GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.nextBadgeQuestIndex].badgeUISprite;
            }
            else
                claimBadgeRectTransform.gameObject.SetActive(false);
        }
        else
            claimBadgeRectTransform.gameObject.SetActive(false);

        panelSequence = DOTween.Sequence();
        // While the badge is shown, the leaderboard rises to 735, and the shine and particle image
        // move to their low positions. The banner then drops to its safe-area-adjusted position.
        // Meanwhile the next-level row, the versus icon and the menu button move 2000 units right,
        // clear of the badge.
        if (claimBadgeRectTransform.gameObject.activeSelf)
        {
            panelSequence.Append(leaderboardParentRectTransform.DOAnchorPosY(leaderboardParentLastAnchoredPosY, 1.0f))
                .Join(bannerShineRectTransform.DOAnchorPosY(bannerShineMinAnchoredPosY, 1.0f))
                .Join(particleImageRectTransform.DOAnchorPosY(particleImageMinAnchoredPosY + safeAreaTopPadding, 1.0f))
                .Append(bannerRectTransform.DOAnchorPosY(bannerFirstAnchoredPosY + safeAreaTopPadding, 0.2f)
                    .SetEase(Ease.Linear))
                .Join(nextLevelButtonsContainerRectTransform.DOAnchorPosX(leaderboardAnchoredPosOffset, 1.0f))
                .Join(versusWinsIconRectTransform.DOAnchorPosX(versusWinsIconRectTransform.anchoredPosition.x + leaderboardAnchoredPosOffset, 1.0f))
                .Join(menuButtonRectTransform.DOAnchorPosX(menuButtonRectTransform.anchoredPosition.x + leaderboardAnchoredPosOffset, 1.0f));
        }
        // With the badge shown, this joins at the start of the last join, 1 s in; with an empty
        // sequence, the buttons start sliding at once.
        panelSequence.Join(buttonsRectTransform.DOAnchorPosX(0.0f, 1.0f));

        panelSequence.OnComplete(() =>
        {
            if (isShowingClaimReward)
            {
                // After a 0.5 s delay the shifted widgets come back by 2000 units. The countdown
                // starts only if no rate panel was opened.
                DOTween.Sequence().Append(nextLevelButtonsContainerRectTransform.DOAnchorPosX(0.0f, 1.0f))
                .Join(versusWinsIconRectTransform.DOAnchorPosX(versusWinsIconRectTransform.anchoredPosition.x - leaderboardAnchoredPosOffset, 1.0f))
                .Join(menuButtonRectTransform.DOAnchorPosX(menuButtonRectTransform.anchoredPosition.x - leaderboardAnchoredPosOffset, 1.0f)).SetDelay(0.5f);

                if (!isShowingRatePopup)
                    StartCoroutine(StartTimerForClaimBadge());
            }
        });
    }

    /// <summary>
    /// Runs the badge countdown, then slides the badge off to the left and returns the banner,
    /// leaderboard, shine and particle image to their start positions.
    /// </summary>
    private IEnumerator StartTimerForClaimBadge()
    {
        // canShowClaimReward is false only after ContinuePanelSequence has flipped it from true,
        // so the warning marks the second offer in a row.
        if (!GameManager.Instance.canShowClaimReward)
        {
            timerStaticText.text = "          Last Chance!";
            timerWarningObject.SetActive(true);
        }
        else
        {
            timerStaticText.text = "Get It In!";
            timerWarningObject.SetActive(false);
        }

        // The offer lasts 7.5 s, and the countdown text appears only for the last 5 s, for example
        // 4.96 shows as "5.0s". Time.deltaTime is scaled time, so a zero time scale pauses the
        // countdown.
        float timer = 7.5f;
        while (timer > 0.0f)
        {
            if (timer <= 5.0f)
            {
                timerObject.SetActive(true);
                timerText.text = string.Format("{0:0.0}s", timer);
            }
            timer -= Time.deltaTime;
            yield return null;
        }
        timerObject.SetActive(false);

        DOTween.Sequence().Append(claimBadgeRectTransform.DOAnchorPosX(-leaderboardAnchoredPosOffset, 1.0f))
            .Join(bannerRectTransform.DOAnchorPosY(bannerFirstAnchoredPosY, 0.2f).SetEase(Ease.Linear))
            .Append(leaderboardParentRectTransform.DOAnchorPosY(0.0f, 1.0f))
            .Join(bannerShineRectTransform.DOAnchorPosY(bannerShineMaxAnchoredPosY, 1.0f))
            .Join(particleImageRectTransform.DOAnchorPosY(safeAreaTopPadding, 1.0f));
    }

    /// <summary>
    /// Shows or hides every slot and hides the skull of every slot except index 0.
    /// leaderboardSkullRectTransformArray must be at least as long as leaderboardPositionArray.
    /// </summary>
    public void SetActiveAllLeaderboardPositioItems(bool isActive)
    {
        for (int i = 0; i < leaderboardPositionArray.Length; i++)
        {
            leaderboardPositionArray[i].gameObject.SetActive(isActive);
            if (i != 0)
                leaderboardSkullRectTransformArray[i].gameObject.SetActive(false);
        }
    }
 
    /// <summary>
    /// Hides every slot, then shows the first aliveSnakeCount slots at width 190 when there are 5
    /// or fewer, or 126 otherwise. The height of slot 0 is copied to each shown slot.
    /// aliveSnakeCount must not exceed the number of slots.
    /// </summary>
    public void DisableEmptyLeaderboardPosition(int aliveSnakeCount)
    {
        SetActiveAllLeaderboardPositioItems(false);
        float itemSizeX = inGameLeaderboardItemMinSizeX;
        if (aliveSnakeCount <= 5)
            itemSizeX = inGameLeaderboardItemMaxSizeX;
        tempSizeDelta = leaderboardPositionRectTransformArray[0].sizeDelta;
        tempSizeDelta.x = itemSizeX;
        for (int i = 0; i < aliveSnakeCount; i++)
        {
            leaderboardPositionRectTransformArray[i].sizeDelta = tempSizeDelta;
            leaderboardPositionArray[i].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Returns every tracked item to its pool; the list itself is cleared when the leaderboard is
    /// next rebuilt.
    /// </summary>
    public void DeleteAllLevelCompletedLeaderboardItems()
    {
        for (int i = 0; i < levelCompletedLeaderboardItemList.Count; i++)
        {
            PoolManager.Instance.Despawn(GameManager.LevelCompletedLeaderboardItemPoolName, levelCompletedLeaderboardItemList[i].gameObject);
        }
    }

    /// <summary>
    /// Only the stage now held in panelSequence is stopped. DOTween's Kill does not run its
    /// OnComplete, so any later stages chained from that callback do not start.
    /// </summary>
    private void KillPanelSequence()
    {
        if (panelSequence != null && panelSequence.IsActive())
        {
            panelSequence.Kill();
        }
    }
 }
