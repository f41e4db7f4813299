/*
 * Runs the match flow of a snake arena game as a scene singleton. Awake loads save data, the four
 * remote config strings and skin states, then precomputes per-level data. StartGame builds a round
 * for the chosen mode, spawns pooled AI snakes and gives them scoring roles. Update re-ranks the
 * snakes through PrintScores each frame and counts down the round timer, which ends in
 * PrepareNextLevel or StopGame. The sorted listedIds list is the shared state most end-of-round
 * decisions read, its last entry taken as the snake in last place. Ad results arrive as
 * TransportLayer.AdManager events, are queued onto the main thread, and then drive revive, skin,
 * badge and next-level transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AppodealAds.Unity.Api;
using DalraVo;
using DalraVo.TransportLayer;
using DalraVo.TransportLayer.Production;
using DG.Tweening;
using Firebase;
using Firebase.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Only one instance stays active: Awake keeps the first as Instance and, on any later copy,
/// removes this component instead of initializing.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; anything that reads it earlier gets null.
    /// </summary>
    public static GameManager Instance;
    /// <summary>
    /// Keys passed to PoolManager.Instance.Spawn and Despawn; an object must be despawned under the
    /// same name it was spawned with.
    /// </summary>
    public static readonly string BodyPartPoolName = "BodyPart";
    public static readonly string SnakePoolName = "Snake";
    public static readonly string GainScoreTextPoolName = "GainScoreText";
    public static readonly string SnakeArrowIndicatorPoolName = "SnakeArrowIndicator";
    public static readonly string JoinedTextPoolName = "JoinedText";
    public static readonly string InGameLeaderboardItemPoolName = "InGameLeaderboardItem";
    public static readonly string LevelCompletedLeaderboardItemPoolName = "LevelCompletedLeaderboardItem";
    public static readonly string TargetParticlePoolName = "TargetParticle";
    /// <summary>
    /// Shared by all instances and created when the type loads. Awake feeds it the four encrypted
    /// config strings, and UpdateRemoteConfig later copies its parsed data into gameConfig.
    /// </summary>
    public static RemoteConfigManager remoteConfigManager = new RemoteConfigManager();

    /// <summary>
    /// Inspector tuning for every mode. Many initializers below are only defaults, because
    /// UpdateRemoteConfig overwrites those fields from remote data on the first StartGame of the
    /// session.
    /// </summary>
    [Serializable]
    public class GameConfigs
    {
        /// <summary>
        /// One entry per listed elimination round, so entry k - 1 describes round k. A CLASSIC
        /// start reads entries 0 and 1, so the list needs at least two entries.
        /// </summary>
        public List<LevelConfig> levelConfigList;

        //In Game Configs
        public Level[] levels;
        public Level[] freeModeLevels;
        public Level tutorialLevel;
        public float cameraLerpFactor;
        public float rotationSpeedFactorMin;
        public float rotationSpeedFactorMax;
        public float meshFadeOutTime;
        public float respawnCooldown;
        public float freeModeRoundTime = 70;
        public float freeModeExtraTime = 30;
        public float versusModeRoundTime = 50;
        public float bodyGainRatioFactor;
        public float oneLevelModeRoundTime = 70;
        /// <summary>
        /// Min/max pairs passed to the float Random.Range when StartGame rolls each AI's better,
        /// winner and loser score factors for elimination rounds; the oneLevel pairs below serve
        /// one-level mode instead.
        /// </summary>
        public float betterAIMinFactor = 1.8f;
        public float betterAIMaxFactor = 2.2f;
        public float winnerAIMinFactor = 1.25f;
        public float winnerAIMaxFactor = 1.75f;
        public float loserAIMinFactor = 0.6f;
        public float loserAIMaxFactor = 0.9f;
        public float AIRandomScoreMinFactor = 0.5f;
        public float AIRandomScoreMaxFactor = 1f;
        public float AIRandomScoreIntervalMinFactor = 0.1f;
        public float AIRandomScoreIntervalMaxFactor = 0.3f;
        public float AIReviveScoreRate = 0.3f;
        public float AIReviveChance = 0.6f;
        public float loserAIRandomScoreFactor = 0.75f;
        /// <summary>
        /// Bounds for a head-to-head rival's betterAIScoreFactor. Both the low pair and the high
        /// pair are interpolated by the rounds played past versusAIIncreaseStartLevel, and reach
        /// their Max values after totalVersusLevelToReachMaxAI rounds.
        /// </summary>
        public float versusAILowLimitMin = 1.6f;
        public float versusAILowLimitMax = 1.85f;
        public float versusAIHighLimitMin = 2.1f;
        public float versusAIHighLimitMax = 2.6f;
        /// <summary>
        /// Settings for a head-to-head rival's starting score. Tier 1 applies up to
        /// adjustScoreTier1MaxLevel and tier 2 after it; the nonAdjust range is used when
        /// adjustScoreInVersusMode is false. The HEAD_TO_HEAD branch of StartGame traces an
        /// example.
        /// </summary>
        public float adjustScoreTier1Rate = 0.75f;
        public float adjustScoreTier2Rate = 0.4f;
        public float oneLevelBetterAIMinFactor = 1.8f;
        public float oneLevelBetterAIMaxFactor = 2.2f;
        public float oneLevelWinnerAIMinFactor = 1.25f;
        public float oneLevelWinnerAIMaxFactor = 1.75f;
        public float oneLevelLoserAIMinFactor = 0.6f;
        public float oneLevelLoserAIMaxFactor = 0.9f;
        public float multipleTargetsCountFactor;
        public float multipleTargetingAreaFactor;
        public float multipleTargetingStartTime;
        public float maxJoystickSize;
        public int ratePopupShowLevel = 5;
        public int ratePopupShowPlayCount = 5;
        public int totalVersusLevelToReachMaxAI = 15;
        public int versusAIIncreaseStartLevel = 20;
        public int adjustScoreTier1MaxLevel = 20;
        public int adjustScoreTier1Limit = 5000;
        public int adjustScoreTier1Score = -5000;
        public int adjustScoreTier2Limit = 10000;
        public int adjustScoreTier2MinScore = -5000;
        public int adjustScoreTier2MaxScore = 5000;
        public int nonAdjustScoreMin = -5000;
        public int nonAdjustScoreMax = 5000;
        public int oneLevelModePlayerCount = 8;
        public int soloAndClassicModeSpecialOfferGap = 3;
        /// <summary>
        /// ClickedPlayButton uses this as a modulo divisor, so it must be positive; any nonzero
        /// classic play count would throw on zero.
        /// </summary>
        public int classicModeStartBiggerGap = 3;
        /// <summary>
        /// Parts added through player.LevelUp after a rewarded start-bigger ad.
        /// </summary>
        public int startBiggerExtraPart = 7;
        public bool adjustScoreInVersusMode = true;
        public bool isActiveRateMainMenu;
        public bool isVersusModeEnabled = true;
        public string[] tipTextArray;

        //InGame Configs
        public float snakeEatAccelerationFactor = 1.6f;
        public float snakeMinEatSpeedTime = 0.5f;
        public float snakeMaxEatSpeedTime = 2.5f;
        public float snakeAccelerationTime = 0.05f;
        public int maxEatenObjectCountForAcceleration = 5;

        public List<BadgeQuest> badgeQuestList;

        //Ingame Configs
        public float[] bodyGainRatioArray;

        public List<int> specialOfferLevelIdList;
    }

    /// <summary>
    /// One color set per default-skin color id. StartGame hands out these indexes as the color id
    /// for AIs that wear the default skin.
    /// </summary>
    [Serializable]
    public class SnakeProperties
    {
        public Sprite skinControllerSprite;
        public Material snakeMaterial;
        public Material meshColliderMaterial;
        public Material targetEatMaterial;
        public Color leaderboardFrontColor;
        public Color leaderboardBottomColor;
        public Color explosionLightParticle;
        public Color explosionDarkParticle;
    }

    /// <summary>
    /// A level threshold paired with a body gain ratio. InitializeLevels builds one per
    /// bodyGainRatioArray entry for every level at startup.
    /// </summary>
    public class BodyGainRatioPoint
    {
        public int level;
        public float ratio;
    }

    /// <summary>
    /// Per-arena data: the visible fields come from the inspector, and the HideInInspector fields
    /// are filled or derived by InitializeLevels.
    /// </summary>
    [Serializable]
    public class Level
    {
        public string levelName;
        public float firstSpeed;
        public float lastSpeed;
        public float cameraMenuZoom;
        public float minZoom;
        public float maxZoom;
        public float levelUpZoom;
        public float snakeBodyGap;
        public float firstScale;
        public float lastScale;
        public float scoreFactor;
        public float targetParticleFactor;
        public float limitScoreForLoserAI;

        /// <summary>
        /// Per-level step values derived in InitializeLevels; for example firstSpeed 10, lastSpeed
        /// 6 and maxLevel 5 give (10 - 6) / 4 = 1 speed per level.
        /// </summary>
        [HideInInspector] public float movementSpeedDifference;
        [HideInInspector] public float cameraOffsetFactorIncrease;
        [HideInInspector] public float snakeBodyScaleDifference;
        /// <summary>
        /// Total of every Target.eatScore under levelParent and that total divided by the target
        /// count. Only main levels fill these; free-mode levels leave them at zero.
        /// </summary>
        [HideInInspector] public float targetEatScoreMean;
        [HideInInspector] public float totalTargetEatScore;
        public GameObject levelParent;
        public GameObject levelStaticObjectsParent;
        public Transform spawnPointParent;
        public Transform cameraMenuPositionParent;

        /// <summary>
        /// Children of spawnPointParent in sibling order. SetRandomPositionAndRotation indexes them
        /// around the player's point, so a level needs at least one more point than
        /// GetSpawnHumanCount returns.
        /// </summary>
        [HideInInspector] public Transform[] spawnPoints;
        [HideInInspector] public Transform[] cameraMenuPositions;
        [HideInInspector] public Target[] targetArray;
        /// <summary>
        /// Disabled at startup; StartGame enables only the played level's colliders, and
        /// ClearCurrentLevel disables them again.
        /// </summary>
        [HideInInspector] public Collider[] staticObjectsColliderArray;
        public BodyGainRatioPoint[] bodyGainRatioPoints;
        /// <summary>
        /// InitializeLevels divides by maxLevel - 1 and by maxLevel - startLevel, so maxLevel
        /// should exceed both 1 and startLevel.
        /// </summary>
        public int startLevel;
        public int maxLevel;
        /// <summary>
        /// The MeshRenderers on these objects and their children are gathered into
        /// hiddenMeshRendererList. They are enabled while a round is being set up and disabled once
        /// its countdown ends.
        /// </summary>
        public GameObject[] hiddenObjectArray;

        [HideInInspector] public List<MeshRenderer> hiddenMeshRendererList;
        [HideInInspector] public TargetIcon[] targetIconArray;
    }

    [Serializable]
    public class BadgeQuest
    {
        public string badgeName;
        public Sprite badgeUISprite;
        public Sprite badgeInGameSprite;
    }

    /// <summary>
    /// One elimination round's player count and round time, read by StartGame, GetSpawnHumanCount
    /// and GetCurrentLevelRoundTime.
    /// </summary>
    [Serializable]
    public class LevelConfig
    {
        public int playerCount;
        public int limitScoreForLoserAI;
        public float roundTime;
    }

    /// <summary>
    /// PAUSED covers both a paused round and the countdown before one; PauseGame and ResumeGame
    /// only move between PAUSED and the GAME or TUTORIAL states.
    /// </summary>
    public enum GameState
    {
        MENU,
        TUTORIAL,
        GAME,
        TIME_OUT,
        PAUSED
    }

    /// <summary>
    /// StartGame(int) compares against these as ints, so MAIN_MENU is 0 and any other value takes
    /// the next-level path.
    /// </summary>
    public enum WebStart
    {
        MAIN_MENU,
        NEXT_LEVEL
    }

    /// <summary>
    /// CLASSIC spans the listed elimination rounds and the head-to-head rounds after them;
    /// IsVersusMode tells the two apart by currentLevelCount.
    /// </summary>
    public enum GameType
    {
        CLASSIC,
        FREE_MODE,
        ONE_LEVEL_MODE
    }

    /// <summary>
    /// CLASSIC and ONE_LEVEL build a fresh field of AI snakes, HEAD_TO_HEAD spawns a single rival,
    /// FOR_NEXT_LEVEL and FOR_REVIVE reuse the snakes left in snakeList, and FREE_MODE spawns no
    /// AI.
    /// </summary>
    public enum StartGameType
    {
        CLASSIC,
        FOR_NEXT_LEVEL,
        FOR_REVIVE,
        HEAD_TO_HEAD,
        FREE_MODE,
        ONE_LEVEL
    }

    /// <summary>
    /// Values are produced by casting Random.Range(0, 3), so only these three, in this order, can
    /// be drawn. In one-level mode SINGLE marks one better AI and DOUBLE marks two.
    /// </summary>
    public enum BetterAISetting
    {
        NONE,
        SINGLE,
        DOUBLE
    }

    /// <summary>
    /// Remembers the isPopup argument of the latest CheckAndShowSkinUnlocked call.
    /// </summary>
    [HideInInspector] public bool lastSkinUnlockIsPopup = true;
    /// <summary>
    /// Lets the first StartGame of a session copy remote values into gameConfig; later starts keep
    /// the copied values.
    /// </summary>
    private bool isFirstStartGame = true;
    public LayerMask snakeLayer;
    public LayerMask snakeBodyLayer;
    public LayerMask targetLayer;
    public Camera gameCamera;
    public Camera firstSceneCamera;
    public RectTransform canvasRectTransform;
    public GameObject gdprCanvas;
    public GameObject chooseColorObjects;
    public RemoteGameConfig remoteGameConfig;
    public RemoteAIConfig remoteAIConfig;
    public RemoteAIVersusConfig remoteAIVersusConfig;
    public RemoteLevelConfig remoteLevelConfig;
    public Sprite tryAndroidSprite;
    public Sprite watchAdAndroidSprite;
    public Sprite watchAndroidSprite;

    [Header("Configs")] public GameConfigs gameConfig;

    [Space] public Snake player;
    [HideInInspector] public PlayerController playerController;
    [HideInInspector] public List<SnakeArrowIndicator> snakeArrowIndicatorList = new List<SnakeArrowIndicator>();

    [HideInInspector] public List<InGameLeaderboardItem> leaderboardItemList = new List<InGameLeaderboardItem>();

    /// <summary>
    /// Seconds left in the round. Update counts it down only in GAME state and ends the round when
    /// it reaches zero.
    /// </summary>
    [HideInInspector] public float roundTimer;
    /// <summary>
    /// Countdown before play, run by the StartGameTimer coroutines and ReviveForFreeModeStarter.
    /// </summary>
    [HideInInspector] public float respawnTimer;

    private GameObject tempObject;
    /// <summary>
    /// Id source for snakes: the player always takes 0, and AI snakes take 1, 2, … in spawn order.
    /// </summary>
    private int nextId;
    /// <summary>
    /// The player's 1-based place, refreshed by PrintScores on every frame of a running or paused
    /// round.
    /// </summary>
    private int playerRank;
    /// <summary>
    /// Index into gameConfig.levels, or into freeModeLevels in free mode. It is separate from
    /// currentLevelCount, which counts rounds in the current run.
    /// </summary>
    private int currentlevelId = 0;
    /// <summary>
    /// Each AI's failLevelId in snakeList order, copied before the player is inserted at the front
    /// of the list.
    /// </summary>
    public int[] failLevelIds;
    public CameraController cameraController;
    public SnakeProperties[] snakeProperties;
    /// <summary>
    /// Shuffled snakeProperties indexes for AIs on the default skin; UnlockSkin puts the player's
    /// default color back into it.
    /// </summary>
    private List<int> avaliableSnakePropertiesIndexList;

    [HideInInspector] public List<SkinController> skinsList;
    [HideInInspector] public List<SkinController> adSkinsList;
    /// <summary>
    /// Shuffled skins still free for AI snakes in the current run. StartGame fills it and
    /// UnlockSkin keeps it in step with newly unlocked skins.
    /// </summary>
    private List<SkinController> avaliableSkinList;
    [HideInInspector] public List<Snake> snakeList;
    /// <summary>
    /// Parallel lists rebuilt and sorted by PrintScores, best score first. The last listedIds entry
    /// is read throughout as the snake in last place.
    /// </summary>
    [HideInInspector] public List<int> listedIds = new List<int>();
    [HideInInspector] public List<int> listedScores = new List<int>();
    [HideInInspector] public List<string> listedNames = new List<string>();
    [HideInInspector] public List<string> scoreStringList = new List<string>();
    /// <summary>
    /// Copy of playerRank taken at the moment a timed round ends.
    /// </summary>
    [HideInInspector] public int playerPlacement;
    [HideInInspector] public int lastEarnedBadgeIndex;
    /// <summary>
    /// 1-based round number within a run. CLASSIC and ONE_LEVEL starts reset it to 1, and NextLevel
    /// and ReviveForEliminationMode raise it.
    /// </summary>
    [HideInInspector] public int currentLevelCount;
    /// <summary>
    /// Head-to-head wins in a row in this run; CLASSIC and ONE_LEVEL starts reset it.
    /// </summary>
    [HideInInspector] public int tempWinStreak;
    /// <summary>
    /// Persisted count of started games, stored under the PlayCount key.
    /// </summary>
    [HideInInspector] public int playCount;
    /// <summary>
    /// Player score minus the score of the lowest-ranked eliminated AI. CheckEliminatedSnake sets
    /// it and a head-to-head start uses it to size the rival's score.
    /// </summary>
    [HideInInspector] public int lastScoreDifference;
    [HideInInspector] public int equipChanceTotalValue;

    /// <summary>
    /// Number of bottom-ranked snakes that drop out when the current round ends; StartGame derives
    /// it from consecutive round sizes.
    /// </summary>
    [HideInInspector] public int eliminatedSnakeCount;
    [HideInInspector] public bool canShowClaimReward;
    [HideInInspector] public bool canShowEarnedBadge;
    [HideInInspector] public bool isRated;
    [HideInInspector] public bool isFirstPlayForClassicMode;
    /// <summary>
    /// Set after a rewarded try-skin ad so the next StartGame equips trySkin with color 0; GameOver
    /// clears it.
    /// </summary>
    [HideInInspector] public bool isInTrySkinMode;
    [HideInInspector] public SkinController defaultSkin;
    [HideInInspector] public SkinController trySkin;
    [HideInInspector] public SkinController lastOfferSkin;

    [HideInInspector] public List<string> pNames;
    public WaitForSeconds pieceSlideWFS;
    public WaitForSeconds reflectCooldownWFS;

    public GameState gameState;
    public GameType gameType;
    public Shader transparentShader;
    public TutorialLines tutorialLines;
    public TutorialControls tutorialControls;
    public Transform skinsParent;
    public Transform firstSpawnTransform;
    /// <summary>
    /// Works with backButtonPressed: the first back press starts this timer from zero, and a second
    /// press before it reaches backButtonCooldown quits the app.
    /// </summary>
    private float backButtonTimer;
    public string closeToastText;
    public float backButtonCooldown;
    private float tempTimer;
    private bool backButtonPressed;
    private bool isNotificationPermissionShown;
    /// <summary>
    /// Once set during a tier-2 head-to-head start, every later rival in the run gets a random
    /// score offset. CLASSIC and ONE_LEVEL starts clear it.
    /// </summary>
    private bool randomScoreDiffEnabled;
    /// <summary>
    /// One rolled setting per listed round, recreated at each CLASSIC or ONE_LEVEL start.
    /// </summary>
    public BetterAISetting[] betterAISettingsOfLevels;
    /// <summary>
    /// Spawn point index the player took; AI spawn points are chosen around it so none lands on the
    /// player.
    /// </summary>
    private int playerSpawnIndex;

    /// <summary>
    /// Level in play. GetRandomCameraMenuPos also reassigns it as a side effect.
    /// </summary>
    private Level currentLevel;
    private SkinController rivalSkin;
    private Snake tempSnake;
    private Vector3 spawnPosition;
    private Quaternion spawnRotation;
    private SnakeArrowIndicator tempSnakeArrowIndicator;
    private InGameLeaderboardItem tempLeaderboardItem;

    /// <summary>
    /// Scratch values for the selection sort in PrintScores.
    /// </summary>
    private int max, maxIndex;
    private int tempScore;
    private int tempId;
    private string tempName;
    /// <summary>
    /// JNI handles that ShowToast reassigns on every call.
    /// </summary>
    AndroidJavaObject currentActivity;
    AndroidJavaObject context;
    AndroidJavaObject javaString;
    AndroidJavaObject toast;
    AndroidJavaClass UnityPlayer;
    AndroidJavaClass Toast;

    /// <summary>
    /// Each of these four relays runs its handler from the UnityMainThreadDispatcher queue rather
    /// than inside the ad event, so Unity objects and UI are touched only from the main thread.
    /// </summary>
    void HandleRewardedAdShowCall(string unitId, string from, DalraVo.TransportLayer.AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => { AdUtility.HandleRewardedAdShow(unitId, from, result); });
    }

    private void AdManager_OnRewardedAdResultCall(string unitId, string from, DalraVo.TransportLayer.AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => { OnRewardedVideoShowEvent_Handler(from, result); });
    }

    private void OnInterstitialShowEventCall(string unitId, DalraVo.TransportLayer.AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => { OnInterstitialShowEvent_Handler(unitId, result); });
    }

    private void HandleInterstitialAdShowCall(string unitId, DalraVo.TransportLayer.AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => { AdUtility.HandleInterstitialAdShow(unitId, result); });
    }

    /// <summary>
    /// Only the first instance initializes. InitializeLevels must finish here, before Start reads
    /// cameraMenuPositions through GetRandomCameraMenuPos.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Turns vsync off, targets 60 fps and preallocates DOTween capacity for 500 tweeners
            // and 312 sequences.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
            DOTween.SetTweensCapacity(500, 312);

            playerController = player.GetComponent<PlayerController>();
            reflectCooldownWFS = new WaitForSeconds(0.25f);

            // Flags are stored as 0 or 1, and a missing key reads as 0. A first run therefore
            // counts as the first classic play and as not having shown the notification prompt.
            playCount = PlayerPrefs.GetInt("PlayCount", 0);
            isFirstPlayForClassicMode = (PlayerPrefs.GetInt("IsFirstPlayForClassicMode", 0) == 0);
            isNotificationPermissionShown = !(PlayerPrefs.GetInt("IsNotificationPermissionShown", 0) == 0);

            // If the saved quest index points past badgeQuestList, SaveManager is asked to advance
            // it.
            if (SaveManager.Instance.state.nextBadgeQuestIndex >= gameConfig.badgeQuestList.Count)
            {
                SaveManager.Instance.NextBadgeQuest();
            }

            TransportLayer.SocialPlatformManager.AuthenticateCallback +=
                SocialPlatformUtility.SocialPlatformManager_AuthenticateCallback;

            // Each of the four remote strings falls back to its inspector default when the key is
            // missing or empty. The Updated handlers below re-read the key without that fallback.
            if (!RemoteSettings.HasKey(remoteGameConfig.remoteSettingsKey) ||
                string.IsNullOrEmpty(RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey)))
            {
                remoteConfigManager.GameConfigEncryptedString = remoteGameConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.GameConfigEncryptedString =
                    RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey);
            }

            // Besides storing the new string, this handler calls UpdateRateButtonFromRemote, so
            // the main-menu rate button follows an update at once. Other remote values reach
            // gameConfig only through UpdateRemoteConfig.
            RemoteSettings.Updated += () =>
            {
                remoteConfigManager.GameConfigEncryptedString =
                    RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey);
                UpdateRateButtonFromRemote();
            };

            if (!RemoteSettings.HasKey(remoteAIConfig.remoteSettingsKey) ||
                string.IsNullOrEmpty(RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey)))
            {
                remoteConfigManager.AIConfigEncryptedString = remoteAIConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.AIConfigEncryptedString =
                    RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey);
            }

            RemoteSettings.Updated += () =>
            {
                remoteConfigManager.AIConfigEncryptedString =
                    RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey);
            };

            if (!RemoteSettings.HasKey(remoteAIVersusConfig.remoteSettingsKey) ||
                string.IsNullOrEmpty(RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey)))
            {
                remoteConfigManager.AIVersusConfigEncryptedString = remoteAIVersusConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.AIVersusConfigEncryptedString =
                    RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey);
            }

            RemoteSettings.Updated += () =>
            {
                remoteConfigManager.AIVersusConfigEncryptedString =
                    RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey);
            };

            if (!RemoteSettings.HasKey(remoteLevelConfig.remoteSettingsKey) ||
                string.IsNullOrEmpty(RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey)))
            {
                remoteConfigManager.LevelConfigEncryptedString = remoteLevelConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.LevelConfigEncryptedString =
                    RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey);
            }

            RemoteSettings.Updated += () =>
            {
                remoteConfigManager.LevelConfigEncryptedString =
                    RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey);
            };

            // Assigns the Android sprites to the ad buttons of several panels, so
            // UIManager.Instance must already exist when this Awake runs.
            UIManager.Instance.skinsPanel.watchAdButton.image.sprite = watchAdAndroidSprite;
            UIManager.Instance.skinsPanel.tryButton.image.sprite = tryAndroidSprite;
            UIManager.Instance.offerSkinPanel.watchButton.image.sprite = watchAndroidSprite;
            UIManager.Instance.revivePanel.okButton.image.sprite = watchAndroidSprite;
            UIManager.Instance.startBiggerPanel.watchButton.image.sprite = watchAndroidSprite;

            skinsList = new List<SkinController>();
            adSkinsList = new List<SkinController>();
            // Builds skinsList in child order under skinsParent and syncs each skin with its saved
            // status.
            for (int i = 0; i < skinsParent.childCount; i++)
            {
                SkinController skinController = skinsParent.GetChild(i).GetComponent<SkinController>();
                skinsList.Add(skinController);

                SaveState.SkinStatus status =
                    SaveManager.Instance.state.skinStatusList.Find(s => s.UUID == skinsList[i].UUID);
                // A skin missing from the save gets a new status entry, with false passed for the
                // default skin and true for every other skin. A skin already saved takes isLocked
                // from the save.
                if (status == null)
                {
                    //Logic for if player doesn't have it yet
                    if (skinsList[i].isDefaultSkin)
                    {
                        SaveManager.Instance.AddSkinStatus(skinsList[i].UUID, false);
                    }
                    else
                    {
                        SaveManager.Instance.AddSkinStatus(skinsList[i].UUID, true);
                    }
                }
                else
                {
                    //Logic for if saves file has it already
                    skinsList[i].isLocked = status.isLocked;
                }

                // Skins that need ad views to unlock are also collected into adSkinsList.
                if (skinsList[i].watchAdCount > 0)
                {
                    adSkinsList.Add(skinsList[i]);
                }
            }

            // Counts distinct days the game was opened. A negative saved count means no day has
            // been recorded yet; otherwise the count rises only when the stored date is before
            // today, so several launches on one day count once.
            if (SaveManager.Instance.GetGameOpenedDaysCount() < 0)
            {
                SaveManager.Instance.IncreaseGameOpenedDaysCount();
                SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today);
            }
            else if (SaveManager.Instance.GetLastGameOpenedDate().Date < DateTime.Today)
            {
                SaveManager.Instance.IncreaseGameOpenedDaysCount();
                SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today);
            }

            // Badge 0 is unlocked on every launch; GetUnlockedSkin allows for it by subtracting
            // one from the unlocked badge count.
            SaveManager.Instance.UnlockedBadge(0);
            defaultSkin = skinsList.Find(s => s.isDefaultSkin);

            // Falls back to the default skin when the saved selection is empty or names a skin
            // that is no longer under skinsParent.
            if (string.IsNullOrEmpty(SaveManager.Instance.state.selectedSkinUUID) || !skinsList.Exists(s => s.UUID == SaveManager.Instance.state.selectedSkinUUID))
            {
                SaveManager.Instance.SetSelectedSkinUUID(defaultSkin.UUID);
            }

            InitializeLevels();
        }
        else
        {
            // Destroy(this) removes only this component from the duplicate; its GameObject
            // remains.
            Destroy(this);
        }
    }

    private void UpdateRateButtonFromRemote()
    {
        gameConfig.isActiveRateMainMenu = remoteConfigManager.gameConfigData.isActiveRateMainMenu;
        UIManager.Instance.mainPanel.SetActiveRateButton(gameConfig.isActiveRateMainMenu);
    }

    /// <summary>
    /// Copies remote values into gameConfig in groups: the level list, then the game, AI and
    /// AI-versus data. It runs only on the first StartGame, so later remote updates, apart from the
    /// rate button, reach gameConfig only in a new session.
    /// </summary>
    private void UpdateRemoteConfig()
    {
        gameConfig.levelConfigList = remoteConfigManager.levelConfigData.levelConfigList;
        gameConfig.ratePopupShowLevel = remoteConfigManager.gameConfigData.ratePopupShowLevel;
        gameConfig.ratePopupShowPlayCount = remoteConfigManager.gameConfigData.ratePopupShowPlayCount;
        gameConfig.specialOfferLevelIdList = remoteConfigManager.gameConfigData.specialOfferLevelIdList;
        gameConfig.isVersusModeEnabled = remoteConfigManager.gameConfigData.isVersusModeEnabled;
        gameConfig.versusModeRoundTime = remoteConfigManager.gameConfigData.versusModeRoundTime;
        gameConfig.oneLevelModePlayerCount = remoteConfigManager.gameConfigData.oneLevelModePlayerCount;
        gameConfig.oneLevelModeRoundTime = remoteConfigManager.gameConfigData.oneLevelModeRoundTime;
        gameConfig.freeModeRoundTime = remoteConfigManager.gameConfigData.freeModeRoundTime;
        gameConfig.freeModeExtraTime = remoteConfigManager.gameConfigData.freeModeExtraTime;
        gameConfig.soloAndClassicModeSpecialOfferGap = remoteConfigManager.gameConfigData.soloAndClassicModeSpecialOfferGap;
        gameConfig.classicModeStartBiggerGap = remoteConfigManager.gameConfigData.classicModeStartBiggerGap;
        gameConfig.startBiggerExtraPart = remoteConfigManager.gameConfigData.startBiggerExtraPart;

        gameConfig.betterAIMinFactor = remoteConfigManager.AIConfigData.beAIMiFa;
        gameConfig.betterAIMaxFactor = remoteConfigManager.AIConfigData.beAIMaFa;
        gameConfig.winnerAIMinFactor = remoteConfigManager.AIConfigData.wiAIMiFa;
        gameConfig.winnerAIMaxFactor = remoteConfigManager.AIConfigData.wiAIMaFa;
        gameConfig.loserAIMinFactor = remoteConfigManager.AIConfigData.losAIMiFa;
        gameConfig.loserAIMaxFactor = remoteConfigManager.AIConfigData.losAIMaFa;
        gameConfig.AIRandomScoreMinFactor = remoteConfigManager.AIConfigData.AIRnScMiFa;
        gameConfig.AIRandomScoreMaxFactor = remoteConfigManager.AIConfigData.AIRnScMaFa;
        gameConfig.AIRandomScoreIntervalMinFactor = remoteConfigManager.AIConfigData.AIRnScIntMiFa;
        gameConfig.AIRandomScoreIntervalMaxFactor = remoteConfigManager.AIConfigData.AIRnScIntMaFa;
        gameConfig.loserAIRandomScoreFactor = remoteConfigManager.AIConfigData.loAIRnScFa;
        gameConfig.oneLevelBetterAIMinFactor = remoteConfigManager.AIConfigData.OLBeAIMiFa;
        gameConfig.oneLevelBetterAIMaxFactor = remoteConfigManager.AIConfigData.OLBeAIMaFa;
        gameConfig.oneLevelWinnerAIMinFactor = remoteConfigManager.AIConfigData.OLWiAIMiFa;
        gameConfig.oneLevelWinnerAIMaxFactor = remoteConfigManager.AIConfigData.OLWiAIMaFa;
        gameConfig.oneLevelLoserAIMinFactor = remoteConfigManager.AIConfigData.OLLosAIMiFa;
        gameConfig.oneLevelLoserAIMaxFactor = remoteConfigManager.AIConfigData.OLLosAIMaFa;

        gameConfig.versusAILowLimitMin = remoteConfigManager.AIVersusConfigData.vsAILowLiMi;
        gameConfig.versusAILowLimitMax = remoteConfigManager.AIVersusConfigData.vsAILowLiMa;
        gameConfig.versusAIHighLimitMin = remoteConfigManager.AIVersusConfigData.vsAIHiLiMi;
        gameConfig.versusAIHighLimitMax = remoteConfigManager.AIVersusConfigData.vsAIHiLiMa;
        gameConfig.totalVersusLevelToReachMaxAI = remoteConfigManager.AIVersusConfigData.toVsLeToReMaAI;
        gameConfig.versusAIIncreaseStartLevel = remoteConfigManager.AIVersusConfigData.vsAIIncStLe;
        gameConfig.adjustScoreInVersusMode = remoteConfigManager.AIVersusConfigData.ASInVsMo;
        gameConfig.adjustScoreTier1Rate = remoteConfigManager.AIVersusConfigData.ASTi1Ra;
        gameConfig.adjustScoreTier2Rate = remoteConfigManager.AIVersusConfigData.ASTi2Ra;
        gameConfig.adjustScoreTier1MaxLevel = remoteConfigManager.AIVersusConfigData.ASTi1MaLe;
        gameConfig.adjustScoreTier1Limit = remoteConfigManager.AIVersusConfigData.ASTi1Li;
        gameConfig.adjustScoreTier1Score = remoteConfigManager.AIVersusConfigData.ASTi1Sc;
        gameConfig.adjustScoreTier2Limit = remoteConfigManager.AIVersusConfigData.ASTi2Li;
        gameConfig.adjustScoreTier2MinScore = remoteConfigManager.AIVersusConfigData.ASTi2MiSc;
        gameConfig.adjustScoreTier2MaxScore = remoteConfigManager.AIVersusConfigData.ASTi2MaSc;
        gameConfig.nonAdjustScoreMin = remoteConfigManager.AIVersusConfigData.noASMi;
        gameConfig.nonAdjustScoreMax = remoteConfigManager.AIVersusConfigData.noASMa;
    }

    /// <summary>
    /// Returns how many AI snakes to spawn, one fewer than the configured player count. One-level
    /// mode uses oneLevelModePlayerCount unclamped. Other modes clamp the first round's count to
    /// 2..8, so 10 gives 7, 1 gives 1 and 6 gives 5.
    /// </summary>
    public int GetSpawnHumanCount()
    {
        if (gameType == GameType.ONE_LEVEL_MODE)
        {
            return gameConfig.oneLevelModePlayerCount - 1;
        }

        if (gameConfig.levelConfigList[0].playerCount > 8)
        {
            return 7;
        }

        if (gameConfig.levelConfigList[0].playerCount < 2)
        {
            return 1;
        }

        return gameConfig.levelConfigList[0].playerCount - 1;
    }

    /// <summary>
    /// Fills the derived fields of every main level, every free-mode level and the tutorial level.
    /// The blocks repeat the same steps, except that free-mode levels skip the eat-score totals and
    /// the tutorial level fills only the step values and gain points.
    /// </summary>
    private void InitializeLevels()
    {
        for (int ctr = 0; ctr < gameConfig.levels.Length; ctr++)
        {
            gameConfig.levels[ctr].spawnPoints = new Transform[gameConfig.levels[ctr].spawnPointParent.childCount];
            for (int i = 0; i < gameConfig.levels[ctr].spawnPoints.Length; i++)
            {
                gameConfig.levels[ctr].spawnPoints[i] = gameConfig.levels[ctr].spawnPointParent.GetChild(i);
            }

            gameConfig.levels[ctr].cameraMenuPositions =
                new Transform[gameConfig.levels[ctr].cameraMenuPositionParent.childCount];
            for (int i = 0; i < gameConfig.levels[ctr].cameraMenuPositions.Length; i++)
            {
                gameConfig.levels[ctr].cameraMenuPositions[i] =
                    gameConfig.levels[ctr].cameraMenuPositionParent.GetChild(i);
            }

            // Totals eatScore over every Target under levelParent, then averages it over the
            // target count.
            gameConfig.levels[ctr].targetArray = gameConfig.levels[ctr].levelParent.GetComponentsInChildren<Target>();
            for (int i = 0; i < gameConfig.levels[ctr].targetArray.Length; i++)
            {
                gameConfig.levels[ctr].totalTargetEatScore += gameConfig.levels[ctr].targetArray[i].eatScore;
            }

            gameConfig.levels[ctr].targetEatScoreMean =
                gameConfig.levels[ctr].totalTargetEatScore / gameConfig.levels[ctr].targetArray.Length;
            // Speed and scale steps divide by maxLevel - 1 and the zoom step by maxLevel -
            // startLevel. The int divisors are promoted to float by the float numerators.
            gameConfig.levels[ctr].movementSpeedDifference = (gameConfig.levels[ctr].firstSpeed -
                                                              gameConfig.levels[ctr].lastSpeed) /
                                                             (gameConfig.levels[ctr].maxLevel - 1);
            gameConfig.levels[ctr].cameraOffsetFactorIncrease = (gameConfig.levels[ctr].maxZoom -
                                                                 gameConfig.levels[ctr].minZoom) /
                                                                (gameConfig.levels[ctr].maxLevel -
                                                                 gameConfig.levels[ctr].startLevel);
            gameConfig.levels[ctr].snakeBodyScaleDifference = (gameConfig.levels[ctr].firstScale -
                                                               gameConfig.levels[ctr].lastScale) /
                                                              (gameConfig.levels[ctr].maxLevel - 1);

            // Spreads one gain point per bodyGainRatioArray entry over the level range using
            // integer division. With startLevel 1, maxLevel 20 and 4 ratios the step is 19 / 3 =
            // 6, giving levels 7, 13 and 19, and the last point is pinned to 20. A single ratio
            // goes straight to maxLevel, so its zero divisor is never reached.
            gameConfig.levels[ctr].bodyGainRatioPoints = new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];
            for (int i = 0; i < gameConfig.levels[ctr].bodyGainRatioPoints.Length; i++)
            {
                gameConfig.levels[ctr].bodyGainRatioPoints[i] = new BodyGainRatioPoint();
                if (i == gameConfig.levels[ctr].bodyGainRatioPoints.Length - 1)
                {
                    gameConfig.levels[ctr].bodyGainRatioPoints[i].level = gameConfig.levels[ctr].maxLevel;
                }
                else
                {
                    gameConfig.levels[ctr].bodyGainRatioPoints[i].level = gameConfig.levels[ctr].startLevel +
                        (gameConfig.levels[ctr].maxLevel - gameConfig.levels[ctr].startLevel) /
                        (gameConfig.levels[ctr].bodyGainRatioPoints.Length - 1) *
                        (i + 1);
                }

                gameConfig.levels[ctr].bodyGainRatioPoints[i].ratio = gameConfig.bodyGainRatioArray[i];
            }

            // Static colliders start disabled, so only the level StartGame picks can collide.
            gameConfig.levels[ctr].staticObjectsColliderArray =
                gameConfig.levels[ctr].levelStaticObjectsParent.GetComponentsInChildren<Collider>();
            for (int i = 0; i < gameConfig.levels[ctr].staticObjectsColliderArray.Length; i++)
            {
                gameConfig.levels[ctr].staticObjectsColliderArray[i].enabled = false;
            }

            // Gathers renderers both from each hidden object itself and from its children.
            for (int ctr2 = 0; ctr2 < gameConfig.levels[ctr].hiddenObjectArray.Length; ctr2++)
            {
                gameConfig.levels[ctr].hiddenMeshRendererList
                    .AddRange(gameConfig.levels[ctr].hiddenObjectArray[ctr2].GetComponents<MeshRenderer>());
                gameConfig.levels[ctr].hiddenMeshRendererList
                    .AddRange(gameConfig.levels[ctr].hiddenObjectArray[ctr2].GetComponentsInChildren<MeshRenderer>());
            }

            gameConfig.levels[ctr].targetIconArray = gameConfig.levels[ctr].levelParent.GetComponentsInChildren<TargetIcon>();
        }

        for (int ctr = 0; ctr < gameConfig.freeModeLevels.Length; ctr++)
        {
            gameConfig.freeModeLevels[ctr].spawnPoints =
                new Transform[gameConfig.freeModeLevels[ctr].spawnPointParent.childCount];
            for (int i = 0; i < gameConfig.freeModeLevels[ctr].spawnPoints.Length; i++)
            {
                gameConfig.freeModeLevels[ctr].spawnPoints[i] = gameConfig.freeModeLevels[ctr].spawnPointParent.GetChild(i);
            }

            gameConfig.freeModeLevels[ctr].cameraMenuPositions =
                new Transform[gameConfig.freeModeLevels[ctr].cameraMenuPositionParent.childCount];
            for (int i = 0; i < gameConfig.freeModeLevels[ctr].cameraMenuPositions.Length; i++)
            {
                gameConfig.freeModeLevels[ctr].cameraMenuPositions[i] =
                    gameConfig.freeModeLevels[ctr].cameraMenuPositionParent.GetChild(i);
            }

            gameConfig.freeModeLevels[ctr].targetArray =
                gameConfig.freeModeLevels[ctr].levelParent.GetComponentsInChildren<Target>();
            gameConfig.freeModeLevels[ctr].movementSpeedDifference = (gameConfig.freeModeLevels[ctr].firstSpeed -
                                                                      gameConfig.freeModeLevels[ctr].lastSpeed) /
                                                                     (gameConfig.freeModeLevels[ctr].maxLevel - 1);
            gameConfig.freeModeLevels[ctr].cameraOffsetFactorIncrease = (gameConfig.freeModeLevels[ctr].maxZoom -
                                                                         gameConfig.freeModeLevels[ctr].minZoom) /
                                                                        (gameConfig.freeModeLevels[ctr].maxLevel -
                                                                         gameConfig.freeModeLevels[ctr].startLevel);
            gameConfig.freeModeLevels[ctr].snakeBodyScaleDifference = (gameConfig.freeModeLevels[ctr].firstScale -
                gameConfig.freeModeLevels[ctr].lastScale) /
                                                                      (gameConfig.freeModeLevels[ctr].maxLevel - 1);

            gameConfig.freeModeLevels[ctr].bodyGainRatioPoints =
                new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];
            for (int i = 0; i < gameConfig.freeModeLevels[ctr].bodyGainRatioPoints.Length; i++)
            {
                gameConfig.freeModeLevels[ctr].bodyGainRatioPoints[i] = new BodyGainRatioPoint();
                if (i == gameConfig.freeModeLevels[ctr].bodyGainRatioPoints.Length - 1)
                {
                    gameConfig.freeModeLevels[ctr].bodyGainRatioPoints[i].level =
                        gameConfig.freeModeLevels[ctr].maxLevel;
                }
                else
                {
                    gameConfig.freeModeLevels[ctr].bodyGainRatioPoints[i].level = gameConfig.freeModeLevels[ctr]
                        .startLevel + (gameConfig.freeModeLevels[ctr].maxLevel - gameConfig.freeModeLevels[ctr].startLevel)
                        / (gameConfig.freeModeLevels[ctr].bodyGainRatioPoints.Length - 1)
                        * (i + 1);
                }

                gameConfig.freeModeLevels[ctr].bodyGainRatioPoints[i].ratio = gameConfig.bodyGainRatioArray[i];
            }

            gameConfig.freeModeLevels[ctr].staticObjectsColliderArray =
                gameConfig.freeModeLevels[ctr].levelStaticObjectsParent.GetComponentsInChildren<Collider>();
            for (int i = 0; i < gameConfig.freeModeLevels[ctr].staticObjectsColliderArray.Length; i++)
            {
                gameConfig.freeModeLevels[ctr].staticObjectsColliderArray[i].enabled = false;
            }

            for (int ctr2 = 0; ctr2 < gameConfig.freeModeLevels[ctr].hiddenObjectArray.Length; ctr2++)
            {
                gameConfig.freeModeLevels[ctr].hiddenMeshRendererList
                    .AddRange(gameConfig.freeModeLevels[ctr].hiddenObjectArray[ctr2].GetComponents<MeshRenderer>());
                gameConfig.freeModeLevels[ctr].hiddenMeshRendererList.AddRange(
                    gameConfig.freeModeLevels[ctr].hiddenObjectArray[ctr2].GetComponentsInChildren<MeshRenderer>());
            }

            gameConfig.freeModeLevels[ctr].targetIconArray = gameConfig.freeModeLevels[ctr].levelParent.GetComponentsInChildren<TargetIcon>();
        }

        gameConfig.tutorialLevel.movementSpeedDifference = (gameConfig.tutorialLevel.firstSpeed -
                                                            gameConfig.tutorialLevel.lastSpeed) /
                                                           (gameConfig.tutorialLevel.maxLevel - 1);
        gameConfig.tutorialLevel.cameraOffsetFactorIncrease = (gameConfig.tutorialLevel.maxZoom -
                                                               gameConfig.tutorialLevel.minZoom) /
                                                              (gameConfig.tutorialLevel.maxLevel -
                                                               gameConfig.tutorialLevel.startLevel);
        gameConfig.tutorialLevel.snakeBodyScaleDifference = (gameConfig.tutorialLevel.firstScale -
                                                             gameConfig.tutorialLevel.lastScale) /
                                                            (gameConfig.tutorialLevel.maxLevel - 1);

        gameConfig.tutorialLevel.bodyGainRatioPoints = new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];
        for (int i = 0; i < gameConfig.tutorialLevel.bodyGainRatioPoints.Length; i++)
        {
            gameConfig.tutorialLevel.bodyGainRatioPoints[i] = new BodyGainRatioPoint();
            if (i == gameConfig.tutorialLevel.bodyGainRatioPoints.Length - 1)
            {
                gameConfig.tutorialLevel.bodyGainRatioPoints[i].level = gameConfig.tutorialLevel.maxLevel;
            }
            else
            {
                gameConfig.tutorialLevel.bodyGainRatioPoints[i].level = gameConfig.tutorialLevel.startLevel +
                    (gameConfig.tutorialLevel.maxLevel - gameConfig.tutorialLevel.startLevel) /
                    (gameConfig.tutorialLevel.bodyGainRatioPoints.Length - 1) * (i + 1);
            }

            gameConfig.tutorialLevel.bodyGainRatioPoints[i].ratio = gameConfig.bodyGainRatioArray[i];
        }
    }

    /// <summary>
    /// Returns the tutorial level until the tutorial is finished, whatever gameType says. After
    /// that, free mode indexes freeModeLevels and every other type indexes levels by
    /// currentlevelId.
    /// </summary>
    public Level GetCurrentLevel()
    {
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            return gameConfig.tutorialLevel;
        }

        if (gameType == GameType.FREE_MODE)
        {
            return gameConfig.freeModeLevels[currentlevelId];
        }

        if (gameType == GameType.ONE_LEVEL_MODE)
        {
            return gameConfig.levels[currentlevelId];
        }

        return gameConfig.levels[currentlevelId];
    }

    public int GetCurrentLevelId()
    {
        return currentlevelId;
    }

    /// <summary>
    /// Each ad event gets two subscribers: one passes the result to AdUtility and one to this
    /// class's handler. OnDisable removes the same four, so a disabled manager receives no ad
    /// results.
    /// </summary>
    public void OnEnable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent += HandleRewardedAdShowCall;
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnRewardedAdResultCall;
        TransportLayer.AdManager.OnInterstitialShowEvent += OnInterstitialShowEventCall;
        TransportLayer.AdManager.OnInterstitialShowEvent += HandleInterstitialAdShowCall;
    }

    public void OnDisable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= HandleRewardedAdShowCall;
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnRewardedAdResultCall;
        TransportLayer.AdManager.OnInterstitialShowEvent -= OnInterstitialShowEventCall;
        TransportLayer.AdManager.OnInterstitialShowEvent -= HandleInterstitialAdShowCall;
    }

    /// <summary>
    /// Asks the transport layer to set up notifications once, after at least two plays, and
    /// persists that so later sessions skip it.
    /// </summary>
    private void CheckAndInitializeNotification()
    {
        if (!isNotificationPermissionShown && playCount >= 2)
        {
            TransportLayer.Instance.InitializeNotificationManager();
            isNotificationPermissionShown = true;
            PlayerPrefs.SetInt("IsNotificationPermissionShown", 1);
        }
    }

    private void Start()
    {
        if (playCount >= 2 && !isNotificationPermissionShown)
        {
        }

        // Each non-empty line of the nickNames text resource becomes one AI name. pNames must
        // already be a list, and AI names are drawn from it at random, so it needs at least one
        // entry.
        TextAsset textAsset = Resources.Load<TextAsset>("nickNames");
        string[] lines = textAsset.text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        for (int ctr = 0; ctr < lines.Length; ctr++)
        {
            pNames.Add(lines[ctr]);
        }

        // The menu backdrop uses level index 4, so gameConfig.levels needs at least five entries.
        // GetRandomCameraMenuPos also sets currentLevel to that level.
        int menuLevelIndex = 4;
        player.transform.position = GetRandomCameraMenuPos(menuLevelIndex);
        cameraController.ResetZoom(menuLevelIndex);

        isRated = (PlayerPrefs.GetInt("GameRated", 0) != 0);

        UIManager.Instance.skinsPanel.SetDefaultSkinSnakeProperties();
        gameState = GameState.MENU;

        // A finished tutorial opens the main panel. Otherwise the first-scene camera replaces the
        // game camera and moves linearly to a fixed point over 200 seconds behind the first panel.
        if (SaveManager.Instance.state.isTutorialFinished)
        {
            UIManager.Instance.ShowPanel(Panel.Type.Main);
        }
        else
        {
            gameCamera.gameObject.SetActive(false);
            firstSceneCamera.gameObject.SetActive(true);
            firstSceneCamera.transform.DOMove(new Vector3(3625f, 13f, -108f), 200f).SetEase(Ease.Linear);
            UIManager.Instance.ShowPanel(Panel.Type.First);
        }

        // Picks up skins whose unlock conditions were met before this launch.
        CheckAndShowSkinUnlocked(false);
        // Starting the timer at the cooldown means no first back press is pending.
        backButtonTimer = backButtonCooldown;
    }

    /// <summary>
    /// Runs for every interstitial result, whether the ad was shown or not. On the time-out panel
    /// it continues the flow that was waiting on the ad: a new free-mode game, or the next round as
    /// deferred by CloseTimeOutPanelForNextLevel. On any other panel it only checks the
    /// notification prompt.
    /// </summary>
    private void OnInterstitialShowEvent_Handler(string adUnitId, DalraVo.TransportLayer.AdResult adResult)
    {
        UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();
        if (UIManager.Instance.GetCurrentPanelType() == Panel.Type.TimeOut)
        {
            if (gameType == GameType.FREE_MODE)
            {
                StartGame(0, StartGameType.FREE_MODE);
            }
            else
            {
                NextLevel();
            }
        }
        else
        {
            CheckAndInitializeNotification();
        }
    }

    private void Update()
    {
        // Ranks refresh every frame in GAME and PAUSED, so the countdown before a round also shows
        // a live leaderboard.
        if (gameState == GameState.GAME || gameState == GameState.PAUSED)
        {
            PrintScores();
        }

        if (gameState == GameState.GAME)
        {
            if (roundTimer > 0f)
            {
                roundTimer -= Time.deltaTime;
                if (gameType == GameType.FREE_MODE)
                {
                    // Free mode: at time-up the player's free-mode values are saved, then StopGame
                    // runs, the solo score is reported and the device vibrates.
                    if (roundTimer <= 0f)
                    {
                        roundTimer = 0;

                        player.SaveFreeModePlayerValues();
                        player.isSkippedLevel = false;
                        StopGame();

                        SendSocialPlatformEventsForSoloMode();

                        Vibrate();
                    }

                    UIManager.Instance.gamePanel.SetClassicTimerText(roundTimer);
                }
                else
                {
                    // One-level mode: a top-ranked player records a classic win, and the round
                    // always ends through StopGame.
                    if (gameType == GameType.ONE_LEVEL_MODE)
                    {
                        if (roundTimer <= 0f)
                        {
                            roundTimer = 0;
                            playerPlacement = playerRank;

                            if (player.id == listedIds[0])
                            {
                                SaveManager.Instance.AddWinInClassicMode();
                            }

                            player.isSkippedLevel = false;
                            StopGame();

                            SendSocialPlatformEventsForClassicMode();

                            Vibrate();
                        }

                        UIManager.Instance.gamePanel.SetClassicTimerText(roundTimer);
                    }
                    else
                    {
                        // Elimination round: the player advances when placed above the eliminated
                        // slots. With 8 listed snakes and eliminatedSnakeCount 2, places 1 to 6 go
                        // to PrepareNextLevel and places 7 and 8 go to StopGame.
                        if (roundTimer <= 0f)
                        {
                            roundTimer = 0;
                            playerPlacement = playerRank;

                            player.SaveClassicModePlayerValues(currentLevelCount);

                            if (playerPlacement <= listedIds.Count - eliminatedSnakeCount)
                            {
                                player.isSkippedLevel = true;
                                PrepareNextLevel();
                            }
                            else
                            {
                                player.isSkippedLevel = false;
                                StopGame();
                            }

                            SendSocialPlatformEventsForElimination();

                            Vibrate();
                        }

                        // Every half second the timer shows the name of the snake in last place,
                        // falling back to the player when that id isn't in snakeList.
                        tempTimer -= Time.deltaTime;
                        if (tempTimer <= 0f)
                        {
                            tempTimer = 0.5f;
                            tempSnake = snakeList.Find(x => x.id == listedIds[listedIds.Count - 1]);
                            if (tempSnake == null)
                            {
                                tempSnake = player;
                            }

                            UIManager.Instance.gamePanel.SetClassicTimerNameTextAndColor(tempSnake.snakeName,
                                tempSnake.equippedSkin.properties.leaderboardFrontColor, tempSnake.id);
                        }
                    }
                }

                UIManager.Instance.gamePanel.SetTimerText(roundTimer);
            }
        }

        // Escape, which is the Android back button, shows a toast on the first press and quits on
        // a second press within backButtonCooldown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonPressed)
            {
                Application.Quit();
            }
            else
            {
                backButtonPressed = true;
                backButtonTimer = 0f;
                ShowToast(closeToastText);
            }
        }

        // Once the cooldown has passed, the next press counts as a first press again.
        if (backButtonTimer < backButtonCooldown)
        {
            backButtonTimer += Time.deltaTime;
            if (backButtonTimer >= backButtonCooldown)
            {
                backButtonTimer = backButtonCooldown;
                backButtonPressed = false;
            }
        }
    }

    /// <summary>
    /// Reports score, best level and total versus wins to their leaderboards when an elimination
    /// round times out.
    /// </summary>
    private void SendSocialPlatformEventsForElimination()
    {
        TransportLayer.SocialPlatformManager.ReportScore(player.score,
            SocialPlatformUtility.ScoreLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.bestLevel,
            SocialPlatformUtility.MaxLevelLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.totalWinsCount,
            SocialPlatformUtility.VersusWinsLeaderboardID);
    }

    /// <summary>
    /// The best free-mode percentage is scaled by 100 and truncated to a long, so 12.345 is
    /// reported as 1234.
    /// </summary>
    private void SendSocialPlatformEventsForSoloMode()
    {
        TransportLayer.SocialPlatformManager.ReportScore(
            (long) (SaveManager.Instance.state.bestFreeModePercentage * 100f),
            SocialPlatformUtility.SoloPercentageLeaderboardID);
    }

    private void SendSocialPlatformEventsForClassicMode()
    {
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.totalWinsInClassicMode,
            SocialPlatformUtility.ClassicWinsLeaderboardID);
    }

    /// <summary>
    /// PlayerPrefs.Save writes the name out at once; StartGame reads it back under the same key.
    /// </summary>
    public void SavePlayerName(string name)
    {
        player.SetName(name);
        PlayerPrefs.SetString("PlayerName", name);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Switches to the game camera, places the player at the tutorial spawn with the saved skin and
    /// color, hides its name, score and badge, and hands control to tutorialLines before showing
    /// the tutorial panel.
    /// </summary>
    public void StartTutorial()
    {
        firstSceneCamera.gameObject.SetActive(false);
        gameCamera.gameObject.SetActive(true);

        gameState = GameState.TUTORIAL;
        player.SetSnakeSkin(skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID),
            SaveManager.Instance.state.defaultSkinColorId);
        player.transform.parent.position = tutorialLines.spawnPoint.position;
        player.transform.parent.gameObject.SetActive(true);
        player.nameText.gameObject.SetActive(false);
        player.scoreText.gameObject.SetActive(false);
        player.badgeSpriteRenderer.gameObject.SetActive(false);
        tutorialLines.CustomStart();
        tutorialLines.transform.parent.gameObject.SetActive(true);
        UIManager.Instance.ShowPanel(Panel.Type.Tutorial);
    }

    /// <summary>
    /// playMode 1 starts free mode, 2 starts one-level mode, and any other value starts a classic
    /// run. For mode 2 with a rewarded video loaded, the start-bigger offer replaces the direct
    /// start when the classic play count is a nonzero multiple of classicModeStartBiggerGap; with a
    /// gap of 3 that is plays 3, 6, 9 and so on.
    /// </summary>
    public void ClickedPlayButton(string from, int playMode)
    {
        if (playMode == 1)
        {
            StartGame(0, StartGameType.FREE_MODE);
        }
        else if (playMode == 2)
        {
            if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) && SaveManager.Instance.state.playCountForClassic != 0 &&
                SaveManager.Instance.state.playCountForClassic % gameConfig.classicModeStartBiggerGap == 0)
            {
                UIManager.Instance.ShowPanel(Panel.Type.StartBigger);
            }
            else
            {
                StartGame(0, StartGameType.ONE_LEVEL);
            }
        }
        else
        {
            StartGame(0, StartGameType.CLASSIC);
        }
    }

    /// <summary>
    /// WebStart.MAIN_MENU (0) starts a classic run; any other value goes through
    /// CloseTimeOutPanelForNextLevel.
    /// </summary>
    public void StartGame(int webStartInt)
    {
        if (webStartInt == (int) WebStart.MAIN_MENU)
        {
            StartGame(0, StartGameType.CLASSIC);
        }
        else
        {
            CloseTimeOutPanelForNextLevel();
        }
    }

    /// <summary>
    /// Builds a round in stages: set eliminatedSnakeCount, pick the level and reset its targets,
    /// equip and name the player, spawn or reuse opponents with their AI roles, then freeze input,
    /// move the camera and start a countdown coroutine. Calls made while gameState is GAME do
    /// nothing; otherwise the state stays PAUSED until the countdown calls ResumeGame.
    /// </summary>
    public void StartGame(int levelId, StartGameType startGameType)
    {
        if (isFirstStartGame)
        {
            isFirstStartGame = false;
            UpdateRemoteConfig();
        }

        if (gameState != GameState.GAME)
        {
            gameState = GameState.PAUSED;
            UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();
            // The eliminated count is the drop in player count from this round to the next. With
            // round sizes 8, 6 and 4, a CLASSIC start gives 8 - 6 = 2, and FOR_NEXT_LEVEL with
            // currentLevelCount 2 gives 6 - 4 = 2. At or past the last listed round, one snake
            // drops when versus mode is enabled and none otherwise.
            if (startGameType == StartGameType.CLASSIC)
            {
                eliminatedSnakeCount = gameConfig.levelConfigList[0].playerCount -
                                       gameConfig.levelConfigList[1].playerCount;
            }
            else if (startGameType == StartGameType.FOR_NEXT_LEVEL || startGameType == StartGameType.FOR_REVIVE)
            {
                if (currentLevelCount >= gameConfig.levelConfigList.Count)
                {
                    if (gameConfig.isVersusModeEnabled)
                    {
                        eliminatedSnakeCount = 1;
                    }
                    else
                    {
                        eliminatedSnakeCount = 0;
                    }
                }
                else
                {
                    eliminatedSnakeCount = gameConfig.levelConfigList[currentLevelCount - 1].playerCount -
                                           gameConfig.levelConfigList[currentLevelCount].playerCount;
                }
            }
            else if (startGameType == StartGameType.HEAD_TO_HEAD)
            {
                if (gameConfig.isVersusModeEnabled)
                {
                    eliminatedSnakeCount = 1;
                }
                else
                {
                    eliminatedSnakeCount = 0;
                }
            }
            else if (startGameType == StartGameType.ONE_LEVEL)
            {
                eliminatedSnakeCount = 0;
            }

            // Refreshes every leaderboard item still held from the previous round.
            for (int ctr = 0; ctr < leaderboardItemList.Count; ctr++)
            {
                leaderboardItemList[ctr].UpdateBar();
            }

            // Head-to-head arena: draws an index from 0 to 4 and redraws while it equals the last
            // level's index. Targets and hidden renderers of every level are reset before play.
            if (startGameType == StartGameType.HEAD_TO_HEAD)
            {
                gameType = GameType.CLASSIC;
                currentlevelId = gameConfig.levels.Length - 1;
                int randomLevelId = Random.Range(0, 5);
                while (randomLevelId == currentlevelId)
                {
                    randomLevelId = Random.Range(0, 5);
                }

                currentlevelId = randomLevelId;
                currentLevel = gameConfig.levels[currentlevelId];
                for (int i = 0; i < gameConfig.levels.Length; i++)
                {
                    for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
                    {
                        gameConfig.levels[i].targetArray[j].OnGameEnded();
                    }

                    for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
                    {
                        gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
                    }
                }
            }
            else if (startGameType == StartGameType.FREE_MODE)
            {
                // Free mode picks a random free-mode arena. Free-mode targets are reset by
                // RetryFreeMode and GameOver rather than here.
                gameType = GameType.FREE_MODE;
                currentlevelId = Random.Range(0, gameConfig.freeModeLevels.Length);
                currentLevel = gameConfig.freeModeLevels[currentlevelId];
            }
            else if (startGameType == StartGameType.ONE_LEVEL)
            {
                // One-level mode always plays level index 4 and resets only that level's targets
                // and hidden renderers.
                gameType = GameType.ONE_LEVEL_MODE;
                currentlevelId = 4;
                currentLevel = gameConfig.levels[currentlevelId];
                for (int i = 0; i < gameConfig.levels[currentlevelId].targetArray.Length; i++)
                {
                    gameConfig.levels[currentlevelId].targetArray[i].OnGameEnded();
                }

                for (int i = 0; i < gameConfig.levels[currentlevelId].hiddenMeshRendererList.Count; i++)
                {
                    gameConfig.levels[currentlevelId].hiddenMeshRendererList[i].enabled = true;
                }
            }
            else
            {
                // CLASSIC, FOR_NEXT_LEVEL and FOR_REVIVE clamp levelId to the last level, so a run
                // longer than the level array keeps replaying the final arena.
                gameType = GameType.CLASSIC;
                if (levelId >= gameConfig.levels.Length)
                {
                    currentlevelId = gameConfig.levels.Length - 1;
                }
                else
                {
                    currentlevelId = levelId;
                }

                currentLevel = gameConfig.levels[currentlevelId];
                for (int i = 0; i < gameConfig.levels.Length; i++)
                {
                    for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
                    {
                        gameConfig.levels[i].targetArray[j].OnGameEnded();
                    }

                    for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
                    {
                        gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
                    }
                }
            }

            // Only the chosen level's target colliders and static colliders are switched on.
            for (int i = 0; i < currentLevel.targetArray.Length; i++)
            {
                currentLevel.targetArray[i].ActivateColliders();
            }

            for (int i = 0; i < currentLevel.staticObjectsColliderArray.Length; i++)
            {
                currentLevel.staticObjectsColliderArray[i].enabled = true;
            }

            // The player always has id 0; AI ids count up from 1.
            nextId = 0;
            player.id = nextId;
            if (isInTrySkinMode)
            {
                player.SetSnakeSkin(trySkin, 0);
            }
            else
            {
                player.SetSnakeSkin(skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID),
                    SaveManager.Instance.state.defaultSkinColorId);
            }


            // A missing or empty saved name is replaced by a fixed default, which is saved at
            // once.
            if (!PlayerPrefs.HasKey("PlayerName") || string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerName")))
            {
                player.SetName("boas.io");
                PlayerPrefs.SetString("PlayerName", this.player.snakeName);
                PlayerPrefs.Save();
            }
            else
            {
                player.SetName(PlayerPrefs.GetString("PlayerName"));
            }


            player.nameText.gameObject.SetActive(true);
            player.scoreText.gameObject.SetActive(true);

            nextId++;
            // The player spawns at a random point of the level, facing that point's rotation. The
            // first one-level game below overrides this with firstSpawnTransform's sibling index.
            playerSpawnIndex = Random.Range(0, currentLevel.spawnPoints.Length);
            player.transform.parent.position = currentLevel.spawnPoints[playerSpawnIndex].position;
            player.headParent.rotation = currentLevel.spawnPoints[playerSpawnIndex].rotation;

            // Free mode counts a play, puts the player back at the front of snakeList, freezes
            // input and starts the free-mode countdown.
            if (startGameType == StartGameType.FREE_MODE)
            {
                player.transform.parent.gameObject.SetActive(true);
                SetRandomPositionAndRotation(playerSpawnIndex, 0);

                playCount++;
                PlayerPrefs.SetInt("PlayCount", playCount);
                SaveManager.Instance.AddPlayCountForSoloMode();
                snakeList.Insert(0, player);
                playerController.Stop();
                playerController.DisableInput();
                PauseGame();
                UIManager.Instance.gamePanel.CloseInGameUI();
                cameraController.SetOffsetFactor(gameConfig.freeModeLevels[currentlevelId].levelUpZoom);
                cameraController.TweenHorizontalMovement(null);
                cameraController.ChangeZoom(player.currentLevel);
                StartCoroutine(StartGameTimerForFreeMode());
            }
            else
            {
                // The first one-level game after a fresh install spawns the player at the fixed
                // first spawn point instead of a random one.
                if (startGameType == StartGameType.ONE_LEVEL && isFirstPlayForClassicMode && currentLevelCount == 0)
                {
                    playerSpawnIndex = firstSpawnTransform.GetSiblingIndex();
                    player.transform.parent.position = currentLevel.spawnPoints[playerSpawnIndex].position;
                    player.headParent.rotation = currentLevel.spawnPoints[playerSpawnIndex].rotation;
                }

                player.transform.parent.gameObject.SetActive(true);
                if (startGameType == StartGameType.HEAD_TO_HEAD)
                {
                    SetRandomPositionAndRotation(playerSpawnIndex, 0);

                    // The rival comes from the snake pool, placed at the spawn point chosen next
                    // to the player's.
                    tempObject = PoolManager.Instance.Spawn(SnakePoolName, spawnPosition, spawnRotation, null);
                    tempSnake = tempObject.GetComponentInChildren<Snake>();
                    tempSnake.id = nextId;

                    // Traced with the field defaults: in tier 1 (round 20 or earlier),
                    // lastScoreDifference 10000 gives 7500, which exceeds the 5000 limit, so the
                    // rival starts 7500 below the player; 4000 gives 3000, so the rival starts
                    // adjustScoreTier1Score, 5000 below. Tier 2 subtracts 40% of the difference
                    // while that exceeds 10000, then switches to a random offset from an int range
                    // that excludes its max.
                    if (gameConfig.adjustScoreInVersusMode)
                    {
                        if (currentLevelCount <= gameConfig.adjustScoreTier1MaxLevel)
                        {
                            int scoreDiff = (int) (lastScoreDifference * gameConfig.adjustScoreTier1Rate);
                            if (scoreDiff > gameConfig.adjustScoreTier1Limit)
                            {
                                tempSnake.score = player.score - scoreDiff;
                            }
                            else
                            {
                                tempSnake.score = player.score + gameConfig.adjustScoreTier1Score;
                            }
                        }
                        else
                        {
                            if (!randomScoreDiffEnabled)
                            {
                                int scoreDiff = (int) (lastScoreDifference * gameConfig.adjustScoreTier2Rate);
                                if (scoreDiff > gameConfig.adjustScoreTier2Limit)
                                {
                                    tempSnake.score = player.score - scoreDiff;
                                }
                                else
                                {
                                    randomScoreDiffEnabled = true;
                                }
                            }

                            if (randomScoreDiffEnabled)
                            {
                                tempSnake.score = player.score + Random.Range(gameConfig.adjustScoreTier2MinScore,
                                                      gameConfig.adjustScoreTier2MaxScore);
                            }
                        }
                    }
                    else
                    {
                        tempSnake.score =
                            player.score + Random.Range(gameConfig.nonAdjustScoreMin, gameConfig.nonAdjustScoreMax);
                    }

                    tempSnake.UpdateScoreText();
                    tempSnake.SetName(pNames[Random.Range(0, pNames.Count)]);
                    // The rival pool excludes the player's non-default skin and the default skin.
                    // The draw repeats while it matches the saved selection, which in try-skin
                    // mode can differ from the equipped skin.
                    avaliableSkinList = new List<SkinController>(skinsList);

                    if (!player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSkinList.Remove(player.equippedSkin);
                    }

                    if (avaliableSkinList.Contains(defaultSkin))
                    {
                        avaliableSkinList.Remove(defaultSkin);
                    }

                    rivalSkin = avaliableSkinList[Random.Range(0, avaliableSkinList.Count)];

                    while (rivalSkin.UUID == SaveManager.Instance.state.selectedSkinUUID)
                    {
                        rivalSkin = avaliableSkinList[Random.Range(0, avaliableSkinList.Count)];
                    }

                    tempSnake.SetSnakeSkin(rivalSkin, 0);

                    // A fail round far beyond any reachable round keeps the rival from ever
                    // reaching its losing round.
                    tempSnake.enemyBrain.failLevelId = 10000000;

                    // Traced with the defaults (start level 20, 15 rounds to max): round 27 gives
                    // 7 rounds of increase, a low bound of 1.6 + 0.25 / 15 × 7 ≈ 1.717 and a high
                    // bound of 2.1 + 0.5 / 15 × 7 ≈ 2.333, and the factor is drawn between them.
                    // Earlier rounds use versusAILowLimitMin flat.
                    if (currentLevelCount >= gameConfig.versusAIIncreaseStartLevel)
                    {
                        int increasedLevelCount = Mathf.Clamp(currentLevelCount - gameConfig.versusAIIncreaseStartLevel,
                            0, gameConfig.totalVersusLevelToReachMaxAI);

                        float min = gameConfig.versusAILowLimitMin + (gameConfig.versusAILowLimitMax -
                                                                      gameConfig.versusAILowLimitMin) /
                                    gameConfig.totalVersusLevelToReachMaxAI * increasedLevelCount;
                        float max = gameConfig.versusAIHighLimitMin + (gameConfig.versusAIHighLimitMax -
                                                                       gameConfig.versusAIHighLimitMin) /
                                    gameConfig.totalVersusLevelToReachMaxAI * increasedLevelCount;

                        tempSnake.enemyBrain.betterAIScoreFactor = Random.Range(min, max);
                    }
                    else
                    {
                        tempSnake.enemyBrain.betterAIScoreFactor = gameConfig.versusAILowLimitMin;
                    }

                    snakeList.Add(tempSnake);
                    CreateSnakeArrowIndicator(tempSnake);
                    CreateInGameLeaderboardItem(tempSnake, 0);
                }
                else if (startGameType == StartGameType.CLASSIC || startGameType == StartGameType.ONE_LEVEL)
                {
                    // Fresh field: the skin and default color worn by the player are taken out of
                    // the AI pools, then both pools are shuffled in place with Fisher–Yates swaps.
                    avaliableSkinList = new List<SkinController>(skinsList);

                    if (!player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSkinList.Remove(player.equippedSkin);
                    }

                    avaliableSkinList.Remove(defaultSkin);

                    avaliableSnakePropertiesIndexList = new List<int>();

                    for (int i = 0; i < snakeProperties.Length; i++)
                    {
                        avaliableSnakePropertiesIndexList.Add(i);
                    }

                    if (player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSnakePropertiesIndexList.Remove(SaveManager.Instance.state.defaultSkinColorId);
                    }

                    for (int i = 0; i < avaliableSkinList.Count; i++)
                    {
                        SkinController temp = avaliableSkinList[i];
                        int randIndex = Random.Range(i, avaliableSkinList.Count);
                        avaliableSkinList[i] = avaliableSkinList[randIndex];
                        avaliableSkinList[randIndex] = temp;
                    }

                    for (int i = 0; i < avaliableSnakePropertiesIndexList.Count; i++)
                    {
                        int temp = avaliableSnakePropertiesIndexList[i];
                        int randIndex = Random.Range(i, avaliableSnakePropertiesIndexList.Count);
                        avaliableSnakePropertiesIndexList[i] = avaliableSnakePropertiesIndexList[randIndex];
                        avaliableSnakePropertiesIndexList[randIndex] = temp;
                    }

                    // Counts the play in PlayerPrefs and, per mode, in the save.
                    playCount++;
                    PlayerPrefs.SetInt("PlayCount", playCount);

                    if (startGameType == StartGameType.CLASSIC)
                    {
                        SaveManager.Instance.AddPlayCountForElimination();
                    }
                    else if (startGameType == StartGameType.ONE_LEVEL)
                    {
                        SaveManager.Instance.AddPlayCountForClassic();
                    }

                    // A fresh run resets the tier-2 random switch, the win streak and the round
                    // count.
                    randomScoreDiffEnabled = false;
                    tempWinStreak = 0;
                    currentLevelCount = 1;
                    snakeList.Clear();

                    // GetSpawnHumanCount is evaluated on every loop check, and its result depends
                    // on the gameType already set above.
                    for (int i = 0; i < GetSpawnHumanCount(); i++)
                    {
                        SetRandomPositionAndRotation(playerSpawnIndex, i);

                        tempObject = PoolManager.Instance.Spawn(SnakePoolName, spawnPosition, spawnRotation, null);
                        tempSnake = tempObject.GetComponentInChildren<Snake>();
                        tempSnake.id = nextId;

                        // Multiple-targeting chance rises with id: ids 1 and 2 draw from 0 to 0.3,
                        // ids 3 to 8 from 0.3 to 0.7, and later ids from 0.7 to 1.
                        if (nextId <= 2)
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = Random.Range(0.0f, 0.3f);
                        }
                        else if (nextId <= 8)
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = Random.Range(0.3f, 0.7f);
                        }
                        else
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = Random.Range(0.7f, 1f);
                        }

                        tempSnake.SetName(pNames[Random.Range(0, pNames.Count)]);
                        nextId++;
                        // About one AI in four wears the default skin with the next color from the
                        // shuffled pool. That pool never shrinks below one entry, so once it is
                        // down to one, later default-skin AIs repeat that color. Otherwise the AI
                        // takes and removes the next shuffled skin, and falls back to the default
                        // skin when skins run out.
                        int skinRandomChance = Random.Range(0, 100);
                        if (skinRandomChance < 25)
                        {
                            tempSnake.SetSnakeSkin(defaultSkin, avaliableSnakePropertiesIndexList[0]);
                            if (avaliableSnakePropertiesIndexList.Count > 1)
                            {
                                avaliableSnakePropertiesIndexList.RemoveAt(0);
                            }
                        }
                        else if (avaliableSkinList.Count > 0)
                        {
                            tempSnake.SetSnakeSkin(avaliableSkinList[0], 0);
                            avaliableSkinList.RemoveAt(0);
                        }
                        else
                        {
                            tempSnake.SetSnakeSkin(defaultSkin, avaliableSnakePropertiesIndexList[0]);
                            if (avaliableSnakePropertiesIndexList.Count > 1)
                            {
                                avaliableSnakePropertiesIndexList.RemoveAt(0);
                            }
                        }

                        snakeList.Add(tempSnake);
                        CreateSnakeArrowIndicator(tempSnake);
                        CreateInGameLeaderboardItem(tempSnake, i);
                    }

                    // Shuffles the spawned AIs so that id order no longer matches snakeList order,
                    // which the fail-round assignment below walks.
                    for (int i = 0; i < snakeList.Count; i++)
                    {
                        tempSnake = snakeList[i];
                        int randIndex = Random.Range(i, snakeList.Count);
                        snakeList[i] = snakeList[randIndex];
                        snakeList[randIndex] = tempSnake;
                    }

                    // Classic roles: the last one and two snakes of the shuffled list become the
                    // first and second better AI, and failLevelIds records each AI's losing round.
                    if (startGameType == StartGameType.CLASSIC)
                    {
                        failLevelIds = new int[GetSpawnHumanCount()];
                        betterAISettingsOfLevels = new BetterAISetting[gameConfig.levelConfigList.Count];
                        if (GetSpawnHumanCount() > 0)
                        {
                            // Int Random.Range excludes its max, so the draw runs from 2 to (n +
                            // 1) / 2 inclusive; seven AIs give 2 to 4. In the first three sessions
                            // the count is instead the AI count minus the number of listed rounds.
                            int mandatoryGiveUpSnakeCount =
                                Random.Range(2, ((GetSpawnHumanCount() + 1) / 2) + 1); //inclusive min

                            if (SessionCounter.SessionCount <= 3)
                            {
                                mandatoryGiveUpSnakeCount = GetSpawnHumanCount() - gameConfig.levelConfigList.Count;
                            }

                            int eligibleCount = GetSpawnHumanCount() - mandatoryGiveUpSnakeCount;
                            for (int i = 0; i < gameConfig.levelConfigList.Count; i++)
                            {
                                // Each listed round gets a rolled setting of NONE, SINGLE or
                                // DOUBLE.
                                betterAISettingsOfLevels[i] = (BetterAISetting) Random.Range(0, 3);
                                if (i > 0 && betterAISettingsOfLevels[i] == betterAISettingsOfLevels[i - 1])
                                {
                                }
                            }

                            if (GetSpawnHumanCount() > 0)
                            {
                                snakeList[snakeList.Count - 1].enemyBrain.isFirstBetter = true;
                            }

                            if (GetSpawnHumanCount() > 1)
                            {
                                snakeList[snakeList.Count - 2].enemyBrain.isSecondBetter = true;
                            }

                            // Hands out failLevelId, the round at which an AI loses, walking
                            // snakeList from the front. Each round takes a random batch of up to
                            // totalDivided + 1 snakes, and only the first eligibleCount snakes are
                            // eligible. For example 5 eligible snakes and 4 rounds give
                            // totalDivided = 5 / 3 = 1, so each later round takes 0..2 snakes. The
                            // first two rounds, and every round in early sessions, take exactly
                            // one.
                            int startIndex = 0;
                            int lastIndex = eligibleCount - 1;
                            int minBatchSize = 0;
                            int totalDivided = eligibleCount;
                            if (gameConfig.levelConfigList.Count > 1)
                            {
                                totalDivided = eligibleCount / (gameConfig.levelConfigList.Count - 1);
                            }

                            int maxBatchSize = totalDivided + 1;
                            int levelIndex = 0;
                            for (; levelIndex < gameConfig.levelConfigList.Count; levelIndex++)
                            {
                                int levelMinBatchSize;
                                int levelMaxBatchSize;
                                if (SessionCounter.SessionCount <= 3 || levelIndex < 2)
                                {
                                    levelMinBatchSize = 1;
                                    levelMaxBatchSize = 1;
                                }
                                else
                                {
                                    levelMinBatchSize = minBatchSize;
                                    levelMaxBatchSize = maxBatchSize;
                                }

                                int batchSize = Random.Range(levelMinBatchSize, levelMaxBatchSize + 1);
                                if (batchSize > 0)
                                {
                                    for (int j = startIndex, lastJ = startIndex + batchSize - 1; j <= lastJ; j++)
                                    {
                                        if (j > lastIndex || startIndex >= snakeList.Count)
                                        {
                                            break;
                                        }

                                        snakeList[startIndex].enemyBrain.failLevelId = levelIndex;
                                        startIndex++;
                                    }

                                    eligibleCount -= batchSize;
                                }
                            }

                            // Eligible snakes the batches did not reach get giveUpLevelId. After
                            // the loop levelIndex equals the number of listed rounds, so that
                            // value is always the round count.
                            if (eligibleCount > 0)
                            {
                                for (int i = startIndex; i <= lastIndex; i++)
                                {
                                    int giveUpLevelId = gameConfig.levelConfigList.Count - 2;
                                    if (giveUpLevelId < levelIndex)
                                    {
                                        giveUpLevelId = levelIndex;
                                    }

                                    if (i < snakeList.Count)
                                    {
                                        snakeList[i].enemyBrain.failLevelId = giveUpLevelId;
                                    }

                                    startIndex++;
                                }
                            }

                            // Snakes past the eligible range also get the round count as their
                            // fail round.
                            for (int i = startIndex; i < snakeList.Count; i++)
                            {
                                snakeList[i].enemyBrain.failLevelId = gameConfig.levelConfigList.Count;
                            }

                            // Each AI gets fresh loser, winner and better score factors from the
                            // classic ranges.
                            for (int i = 0; i < snakeList.Count; i++)
                            {
                                failLevelIds[i] = snakeList[i].enemyBrain.failLevelId;
                                snakeList[i].enemyBrain.loserAIScoreFactor =
                                    Random.Range(gameConfig.loserAIMinFactor, gameConfig.loserAIMaxFactor);
                                snakeList[i].enemyBrain.winnerAIScoreFactor =
                                    Random.Range(gameConfig.winnerAIMinFactor, gameConfig.winnerAIMaxFactor);
                                snakeList[i].enemyBrain.betterAIScoreFactor =
                                    Random.Range(gameConfig.betterAIMinFactor, gameConfig.betterAIMaxFactor);
                            }
                        }
                    }
                    else if (startGameType == StartGameType.ONE_LEVEL)
                    {
                        // One-level roles: every AI first gets a fail round far beyond any round.
                        // The rolled setting then marks zero, one or two better AIs at the front
                        // of snakeList, and the single snake right after them gets fail round 0.
                        failLevelIds = new int[GetSpawnHumanCount()];
                        betterAISettingsOfLevels = new BetterAISetting[1];

                        for (int i = 0; i < snakeList.Count; i++)
                        {
                            snakeList[i].enemyBrain.failLevelId = 1000000;
                        }

                        int betterSnakeCount = 0;

                        betterAISettingsOfLevels[0] = (BetterAISetting) Random.Range(0, 3);
                        if (GetSpawnHumanCount() > 0 && betterAISettingsOfLevels[0] != BetterAISetting.NONE)
                        {
                            snakeList[0].enemyBrain.isFirstBetter = true;
                            betterSnakeCount++;
                        }

                        if (GetSpawnHumanCount() > 1 && betterAISettingsOfLevels[0] == BetterAISetting.DOUBLE)
                        {
                            snakeList[1].enemyBrain.isSecondBetter = true;
                            betterSnakeCount++;
                        }

                        int loserCount = 1;
                        for (int j = betterSnakeCount, i = 0; i < loserCount; j++, i++)
                        {
                            if (j < snakeList.Count)
                            {
                                snakeList[j].enemyBrain.failLevelId = 0;
                            }
                        }

                        for (int i = 0; i < snakeList.Count; i++)
                        {
                            failLevelIds[i] = snakeList[i].enemyBrain.failLevelId;
                            snakeList[i].enemyBrain.loserAIScoreFactor = Random.Range(
                                gameConfig.oneLevelLoserAIMinFactor, gameConfig.oneLevelLoserAIMaxFactor);
                            snakeList[i].enemyBrain.winnerAIScoreFactor = Random.Range(
                                gameConfig.oneLevelWinnerAIMinFactor, gameConfig.oneLevelWinnerAIMaxFactor);
                            snakeList[i].enemyBrain.betterAIScoreFactor = Random.Range(
                                gameConfig.oneLevelBetterAIMinFactor, gameConfig.oneLevelBetterAIMaxFactor);
                        }
                    }

                    // The player joins at the front of snakeList only after the AI roles are
                    // assigned, and its leaderboard item takes the last position slot.
                    snakeList.Insert(0, player);
                    CreateInGameLeaderboardItem(player,
                        UIManager.Instance.gamePanel.leaderboardPositionArray.Length - 1);
                }
                else
                {
                    // FOR_NEXT_LEVEL and FOR_REVIVE reuse snakeList: each AI that wasn't
                    // eliminated gets new classic factors and is reactivated at a spawn point
                    // chosen from its list index.
                    for (int i = 0; i < snakeList.Count; i++)
                    {
                        if (snakeList[i].id != player.id && snakeList[i].dieReason != Snake.DieReason.ELIMINATED)
                        {
                            snakeList[i].enemyBrain.loserAIScoreFactor =
                                Random.Range(gameConfig.loserAIMinFactor, gameConfig.loserAIMaxFactor);
                            snakeList[i].enemyBrain.winnerAIScoreFactor =
                                Random.Range(gameConfig.winnerAIMinFactor, gameConfig.winnerAIMaxFactor);
                            snakeList[i].enemyBrain.betterAIScoreFactor =
                                Random.Range(gameConfig.betterAIMinFactor, gameConfig.betterAIMaxFactor);

                            SetRandomPositionAndRotation(playerSpawnIndex, i);
                            snakeList[i].transform.parent.localPosition = spawnPosition;
                            snakeList[i].transform.parent.localRotation = spawnRotation;
                            snakeList[i].transform.parent.gameObject.SetActive(true);
                        }
                    }
                }

                // Moves every leaderboard item back to its idle parent; positions beyond
                // snakeList's count are disabled.
                for (int i = 0; i < leaderboardItemList.Count; i++)
                {
                    leaderboardItemList[i].SetParentToIdleLeaderboard();
                }

                UIManager.Instance.gamePanel.DisableEmptyLeaderboardPosition(snakeList.Count);
                playerController.Stop();
                playerController.DisableInput();
                PauseGame();
                UIManager.Instance.gamePanel.CloseInGameUI();
                // Zoom comes from gameConfig.levels here; the tutorial lines are hidden when the
                // horizontal camera tween completes.
                cameraController.SetOffsetFactor(gameConfig.levels[currentlevelId].levelUpZoom);
                cameraController.TweenHorizontalMovement(() =>
                {
                    tutorialLines.transform.parent.gameObject.SetActive(false);
                });
                // Marks the first classic play as used and logs the round start under an event
                // name that contains the round number.
                isFirstPlayForClassicMode = false;
                PlayerPrefs.SetInt("IsFirstPlayForClassicMode", 1);
                AnalyticUtility.SendEvent(string.Format("GD_Player_Level{0}", currentLevelCount),
                    DalraVo.TransportLayer.AnalyticPlatform.Appodeal);
                AnalyticUtility.LogGD_PlayerEvent(string.Format("Level{0}", currentLevelCount));
                AppTrackingAnalyticUtility.LevelEvent(currentLevelCount);
                cameraController.ChangeZoom(player.currentLevel);
                StartCoroutine(StartGameTimerForClassic());
            }
        }
    }

    /// <summary>
    /// Spawns a pooled indicator under the game panel, resets its scale, records it in
    /// snakeArrowIndicatorList so GameOver can despawn it, and binds it to the snake.
    /// </summary>
    private void CreateSnakeArrowIndicator(Snake snake)
    {
        tempObject = PoolManager.Instance.Spawn(SnakeArrowIndicatorPoolName,
            UIManager.Instance.gamePanel.snakeArrowIndicators);
        tempObject.transform.localScale = Vector3.one;
        tempSnakeArrowIndicator = tempObject.GetComponent<SnakeArrowIndicator>();
        snakeArrowIndicatorList.Add(tempSnakeArrowIndicator);
        tempSnakeArrowIndicator.SetSnake(snake);
    }

    /// <summary>
    /// index selects the leaderboard slot: AIs take slots from 0 upward, and the player takes the
    /// last slot.
    /// </summary>
    private void CreateInGameLeaderboardItem(Snake snake, int index)
    {
        tempObject = PoolManager.Instance.Spawn(InGameLeaderboardItemPoolName,
            UIManager.Instance.gamePanel.leaderboardPositionArray[index]);
        tempObject.transform.localScale = Vector3.one;
        tempLeaderboardItem = tempObject.GetComponent<InGameLeaderboardItem>();
        leaderboardItemList.Add(tempLeaderboardItem);
        tempLeaderboardItem.SetSnake(snake);
    }

    /// <summary>
    /// Picks the spawn point for the AI numbered iteration while keeping the player's point free,
    /// and writes spawnPosition and spawnRotation. With the player at point 0, AIs take points 1,
    /// 2, 3 and so on. At the last point, AI 0 takes the point before it and AI k takes k - 1.
    /// Between those, AIs numbered below the player's index keep their number and the rest shift up
    /// one, so index 3 yields 0, 1, 2, 4, 5.
    /// </summary>
    private void SetRandomPositionAndRotation(int index, int iteration)
    {
        if (index == 0)
        {
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[1].position;
                spawnRotation = currentLevel.spawnPoints[1].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration + 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration + 1].rotation;
            }
        }
        else if (index == currentLevel.spawnPoints.Length - 1)
        {
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[currentLevel.spawnPoints.Length - 2].position;
                spawnRotation = currentLevel.spawnPoints[currentLevel.spawnPoints.Length - 2].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration - 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration - 1].rotation;
            }
        }
        else if (index >= GetSpawnHumanCount())
        {
            // Player index at or past the AI count but not last: AIs 0 and 1 take the neighbors on
            // either side, and AI k from 2 on takes k - 2. With 10 points, 7 AIs and the player at
            // 8, that gives 7, 9, 0, 1, 2, 3, 4.
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[index - 1].position;
                spawnRotation = currentLevel.spawnPoints[index - 1].rotation;
            }
            else if (iteration == 1)
            {
                spawnPosition = currentLevel.spawnPoints[index + 1].position;
                spawnRotation = currentLevel.spawnPoints[index + 1].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration - 2].position;
                spawnRotation = currentLevel.spawnPoints[iteration - 2].rotation;
            }
        }
        else
        {
            if (iteration < index)
            {
                spawnPosition = currentLevel.spawnPoints[iteration].position;
                spawnRotation = currentLevel.spawnPoints[iteration].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration + 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration + 1].rotation;
            }
        }
    }

    /// <summary>
    /// Free and one-level modes use fixed times. Classic uses versusModeRoundTime past the listed
    /// rounds, and otherwise the roundTime of entry currentLevelCount - 1, so round 1 reads entry
    /// 0.
    /// </summary>
    public float GetCurrentLevelRoundTime()
    {
        float roundTime;
        if (gameType == GameType.FREE_MODE)
        {
            roundTime = gameConfig.freeModeRoundTime;
        }
        else if (gameType == GameType.ONE_LEVEL_MODE)
        {
            roundTime = gameConfig.oneLevelModeRoundTime;
        }
        else
        {
            if (IsVersusMode())
            {
                roundTime = gameConfig.versusModeRoundTime;
            }
            else
            {
                roundTime = gameConfig.levelConfigList[currentLevelCount - 1].roundTime;
            }
        }

        return roundTime;
    }

    /// <summary>
    /// True once a classic run has passed every listed round; with three listed rounds, round 4 is
    /// the first versus round.
    /// </summary>
    public bool IsVersusMode()
    {
        return (gameType == GameType.CLASSIC && currentLevelCount > gameConfig.levelConfigList.Count);
    }

    /// <summary>
    /// Shows the game panel and a countdown whose text updates each frame. When it ends, input is
    /// enabled, Deactivate(3f) is called on each target icon, the state resumes to GAME and the
    /// level's hidden renderers are disabled. StopGame's StopAllCoroutines cancels it
    /// mid-countdown.
    /// </summary>
    public IEnumerator StartGameTimerForClassic()
    {
        roundTimer = GetCurrentLevelRoundTime();
        // Delays the first last-place name update in Update until 5.5 seconds after play resumes.
        tempTimer = 5.5f;
        UIManager.Instance.ShowPanel(Panel.Type.Game);
        UIManager.Instance.gamePanel.OpenControlsInfo();
        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);
        respawnTimer = gameConfig.respawnCooldown;
        while (respawnTimer > 0f)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();
        UIManager.Instance.gamePanel.OpenInGameUI();
        playerController.EnableInput();
        player.isSkippedLevel = false;

        for (int ctr = 0; ctr < currentLevel.targetIconArray.Length; ctr++)
        {
            currentLevel.targetIconArray[ctr].Deactivate(3f);
        }

        ResumeGame(GameState.GAME);

        for (int i = 0; i < currentLevel.hiddenMeshRendererList.Count; i++)
        {
            currentLevel.hiddenMeshRendererList[i].enabled = false;
        }
    }

    /// <summary>
    /// The same countdown as the classic one, but it reads free-mode level data and starts the
    /// round at freeModeRoundTime.
    /// </summary>
    public IEnumerator StartGameTimerForFreeMode()
    {
        roundTimer = gameConfig.freeModeRoundTime;
        UIManager.Instance.ShowPanel(Panel.Type.Game);
        UIManager.Instance.gamePanel.OpenControlsInfo();
        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);
        respawnTimer = gameConfig.respawnCooldown;
        while (respawnTimer > 0f)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();
        UIManager.Instance.gamePanel.OpenInGameUI();
        playerController.EnableInput();
        player.isSkippedLevel = false;

        for (int ctr = 0; ctr < gameConfig.freeModeLevels[currentlevelId].targetIconArray.Length; ctr++)
        {
            gameConfig.freeModeLevels[currentlevelId].targetIconArray[ctr].Deactivate(3f);
        }

        ResumeGame(GameState.GAME);

        for (int i = 0; i < gameConfig.freeModeLevels[currentlevelId].hiddenMeshRendererList.Count; i++)
        {
            gameConfig.freeModeLevels[currentlevelId].hiddenMeshRendererList[i].enabled = false;
        }
    }

    /// <summary>
    /// Free-mode revive: flags isStartingFromRevive, sets the round time to freeModeExtraTime, runs
    /// the same countdown, then sends the player forward before resuming.
    /// </summary>
    private IEnumerator ReviveForFreeModeStarter()
    {
        player.isStartingFromRevive = true;
        UIManager.Instance.gamePanel.CloseInGameUI();
        roundTimer = gameConfig.freeModeExtraTime;
        UIManager.Instance.ShowPanel(Panel.Type.Game);
        UIManager.Instance.gamePanel.OpenControlsInfo();
        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);
        respawnTimer = gameConfig.respawnCooldown;
        while (respawnTimer > 0f)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();
        UIManager.Instance.gamePanel.OpenInGameUI();
        playerController.EnableInput();
        playerController.GoForward();
        player.isSkippedLevel = false;
        ResumeGame(GameState.GAME);
    }

    /// <summary>
    /// Counts the snakes in snakeList whose isDead flag is false.
    /// </summary>
    private int AlivePlayerCount()
    {
        int aliveCount = 0;
        for (int i = 0; i < snakeList.Count; i++)
        {
            if (!snakeList[i].isDead)
            {
                aliveCount++;
            }
        }

        return aliveCount;
    }

    /// <summary>
    /// Also sets currentLevel to the given level. Returns Vector3.zero when the level has no camera
    /// menu positions; the index draw yields 0 in that case.
    /// </summary>
    public Vector3 GetRandomCameraMenuPos(int level)
    {
        currentLevel = gameConfig.levels[level];
        int index = Random.Range(0, gameConfig.levels[level].cameraMenuPositions.Length);
        if (currentLevel.cameraMenuPositions.Length > 0)
        {
            return currentLevel.cameraMenuPositions[index].position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Uses freeModeLevels in free mode and gameConfig.levels for every other type, even while the
    /// tutorial is unfinished.
    /// </summary>
    public Transform GetRandomSpawnPointFromCurrentLevel()
    {
        if (gameType == GameType.FREE_MODE)
        {
            return gameConfig.freeModeLevels[currentlevelId]
                .spawnPoints[Random.Range(0, gameConfig.freeModeLevels[currentlevelId].spawnPoints.Length)];
        }

        return gameConfig.levels[currentlevelId]
            .spawnPoints[Random.Range(0, gameConfig.levels[currentlevelId].spawnPoints.Length)];
    }

    /// <summary>
    /// Each dead statistic is sent twice: once through SendEvent and once through LogGD_PlayerEvent
    /// with a category and parameter name.
    /// </summary>
    public void SendDeadEventsForElimination()
    {
        AnalyticUtility.SendEvent(string.Format("GD_Player_Dead_Level{0}", currentLevelCount));
        AnalyticUtility.SendEvent("GD_Player_Dead_Level", currentLevelCount);
        AnalyticUtility.LogGD_PlayerEvent("Dead", "Level", currentLevelCount);
        AnalyticUtility.SendEvent("GD_Player_Dead_Score", player.score);
        AnalyticUtility.LogGD_PlayerEvent("Dead", "Score", player.score);
    }

    public void SendDeadEventsForOneLevelMode()
    {
        AnalyticUtility.SendEvent("GD_Player_Classic_Rank", playerRank);
        AnalyticUtility.LogGD_PlayerEvent("Classic", "Rank", playerRank);
    }

    public void SendDeadEventsForSoloMode()
    {
        // The free-mode percentage is truncated to an int for both events.
        AnalyticUtility.SendEvent("GD_Player_Solo_Score", (int) player.totalFreeModePercentage);
        AnalyticUtility.LogGD_PlayerEvent("Solo", "Score", (int) player.totalFreeModePercentage);
    }

    #region RateButton

    /// <summary>
    /// Opens the store page for this app's identifier, persists GameRated so Start treats the game
    /// as rated on the next launch, and leaves the current panel only when showNativePopup is true.
    /// </summary>
    public void RateGame(bool showNativePopup)
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;
        if (showNativePopup)
        {
            UIManager.Instance.ReturnToPreviousPanel();
        }
    }

    /// <summary>
    /// Clears isRated only in memory; the saved GameRated key is left as it is.
    /// </summary>
    public void CloseRatePopup()
    {
        isRated = false;
        UIManager.Instance.ReturnToPreviousPanel();
    }

    #endregion

    #region SkinPanel

    /// <summary>
    /// Unlocks at most one skin per call: the first qualifying one in skinsList order. With such a
    /// skin, it shows the unlock panel unless that panel is already on top, unlocks the skin and
    /// refreshes the menu selections. Without one, it closes a showing unlock panel and resumes the
    /// flow that was waiting on it.
    /// </summary>
    public void CheckAndShowSkinUnlocked(bool isPopup)
    {
        SkinController unlockedSkinController = GetUnlockedSkin();
        if (unlockedSkinController)
        {
            UIManager.Instance.skinUnlockPanel.SetSkin(unlockedSkinController);
            if (UIManager.Instance.GetTopPanelOrPopupType() != Panel.Type.SkinUnlock)
            {
                UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, isPopup);
            }

            UnlockSkin(unlockedSkinController);
            UIManager.Instance.mainPanel.SetChooseSkinSnake(unlockedSkinController);
            UIManager.Instance.skinsPanel.SetSelectedSkinOnUI();
        }
        else
        {
            UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;
            if (UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.SkinUnlock)
            {
                UIManager.Instance.ReturnToPreviousPanel();
            }

            // The flow resumes with the time-out sequence outside free mode; when no panel is on
            // top, it goes to the next classic round or to GameOver.
            if (UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.TimeOut && gameType != GameType.FREE_MODE)
            {
                UIManager.Instance.timeOutPanel.ContinuePanelSequence();
            }
            else if (UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.Empty)
            {
                if (gameType == GameType.CLASSIC)
                {
                    NextLevel();
                }
                else
                {
                    GameOver(true);
                }
            }
        }

        lastSkinUnlockIsPopup = isPopup;
    }

    /// <summary>
    /// Keeps the AI pools in step with a newly unlocked skin. The player's current look goes back
    /// into the pools and the new skin is taken out; if an AI already wears it, that AI is
    /// reskinned with the first pool entry. The pools stay null until a start fills them.
    /// </summary>
    private void UnlockSkin(SkinController skinController)
    {
        if (player.equippedSkin != null)
        {
            if (player.equippedSkin.isDefaultSkin)
            {
                if (avaliableSnakePropertiesIndexList != null &&
                    !avaliableSnakePropertiesIndexList.Contains(SaveManager.Instance.state.defaultSkinColorId))
                {
                    avaliableSnakePropertiesIndexList.Add(SaveManager.Instance.state.defaultSkinColorId);
                }
            }
            else if (avaliableSkinList != null && !avaliableSkinList.Contains(player.equippedSkin))
            {
                avaliableSkinList.Add(player.equippedSkin);
            }
        }

        if (avaliableSkinList != null)
        {
            if (avaliableSkinList.Contains(skinController))
            {
                avaliableSkinList.Remove(skinController);
            }
            else
            {
                tempSnake = snakeList.Find(x => x.equippedSkin.UUID == skinController.UUID);
                if (tempSnake != null)
                {
                    if (avaliableSkinList[0].isDefaultSkin)
                    {
                        tempSnake.SetSnakeSkin(avaliableSkinList[0], avaliableSnakePropertiesIndexList[0]);
                        avaliableSnakePropertiesIndexList.RemoveAt(0);
                    }
                    else
                    {
                        tempSnake.SetSnakeSkin(avaliableSkinList[0], 0);
                        avaliableSkinList.RemoveAt(0);
                    }
                }
            }
        }

        skinController.UnlockSkin();
    }

    /// <summary>
    /// Unlocks every ad-gated skin whose saved watch count has reached its requirement, without
    /// showing the unlock panel.
    /// </summary>
    public void checkUnlockSkin()
    {
        foreach (SkinController skinController in skinsList)
        {
            if (SaveManager.Instance.GetSkinWatchAdCount(skinController.UUID) >= skinController.watchAdCount &&
                skinController.watchAdCount > 0)
            {
                skinController.UnlockSkin();
            }
        }
    }

    /// <summary>
    /// Waits 1.5 seconds before the popup check; StopGame's StopAllCoroutines cancels a pending
    /// wait.
    /// </summary>
    private IEnumerator CheckAndShowSkinUnlockedCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        CheckAndShowSkinUnlocked(true);
    }

    public void CheckAndShowSkinUnlockedWithLatency()
    {
        StartCoroutine(CheckAndShowSkinUnlockedCoroutine());
    }

    #endregion

    /// <summary>
    /// Ends a round the player survived. A win past the listed rounds raises the streak and the
    /// total wins. Then each snake stops: the player is always NEXT_LEVEL, the last-ranked AI is
    /// ELIMINATED and the rest are NEXT_LEVEL, and the time-out panel opens.
    /// </summary>
    public void PrepareNextLevel()
    {
        gameState = GameState.PAUSED;

        if (currentLevelCount > gameConfig.levelConfigList.Count)
        {
            tempWinStreak++;
            SaveManager.Instance.AddWinToTotalWins();
            SaveManager.Instance.SetBestWinStreak(tempWinStreak);
        }

        for (int i = snakeList.Count - 1; i >= 0; i--)
        {
            snakeList[i].OnGameStopped();

            if (snakeList[i].id == player.id)
            {
                player.OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
            }
            else if (snakeList[i].id == listedIds[listedIds.Count - 1])
            {
                snakeList[i].OnGameEnded(false, Snake.DieReason.ELIMINATED);
            }
            else
            {
                snakeList[i].OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
            }
        }

        UIManager.Instance.ShowPanel(Panel.Type.TimeOut);
    }

    /// <summary>
    /// Disables the finished level's static colliders and advances the round. It then starts either
    /// the next listed round, with currentlevelId moved up one, or a head-to-head round. Reaching
    /// the last listed round clears isStartingFromRevive, which lets StopGame offer a revive again.
    /// </summary>
    public void NextLevel()
    {
        ClearCurrentLevel();
        currentLevelCount++;

        if (currentLevelCount <= gameConfig.levelConfigList.Count)
        {
            if (currentLevelCount == gameConfig.levelConfigList.Count)
            {
                player.isStartingFromRevive = false;
            }

            currentlevelId++;
            StartGame(currentlevelId, StartGameType.FOR_NEXT_LEVEL);
        }
        else
        {
            StartGame(0, StartGameType.HEAD_TO_HEAD);
        }
    }

    private void ClearCurrentLevel()
    {
        for (int i = 0; i < currentLevel.staticObjectsColliderArray.Length; i++)
        {
            currentLevel.staticObjectsColliderArray[i].enabled = false;
        }
    }

    /// <summary>
    /// Resets every free-mode level's targets and hidden renderers and ends the player's run. It
    /// shows an interstitial when one is loaded, and starts a new free-mode game straight away in
    /// either case.
    /// </summary>
    public void RetryFreeMode()
    {
        player.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < gameConfig.freeModeLevels.Length; i++)
        {
            for (int j = 0; j < gameConfig.freeModeLevels[i].targetArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.freeModeLevels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.freeModeLevels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        player.OnGameEnded(true, Snake.DieReason.GAME_FINISHED);
        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            AdsManager.Instance.showInterstialAds();
            StartGame(0, StartGameType.FREE_MODE);
        }
        else
        {
            StartGame(0, StartGameType.FREE_MODE);
        }
    }

    /// <summary>
    /// Returns to the menu: resets every level's targets and renderers, ends every snake, despawns
    /// all indicators and leaderboard items into their pools and shows the main panel. A loaded and
    /// allowed interstitial is shown behind a LockUI panel that is popped after one second.
    /// </summary>
    public void GameOver(bool resetZoom, bool canShowInterstitial = true)
    {
        gameState = GameState.MENU;
        player.transform.localRotation = Quaternion.identity;
        isInTrySkinMode = false;

        for (int i = 0; i < gameConfig.freeModeLevels.Length; i++)
        {
            for (int j = 0; j < gameConfig.freeModeLevels[i].targetArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.freeModeLevels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.freeModeLevels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        for (int i = 0; i < gameConfig.levels.Length; i++)
        {
            for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
            {
                gameConfig.levels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        for (int i = snakeList.Count - 1; i >= 0; i--)
        {
            snakeList[i].OnGameEnded(resetZoom, Snake.DieReason.GAME_FINISHED);
        }

        for (int ctr = 0; ctr < snakeArrowIndicatorList.Count; ctr++)
        {
            PoolManager.Instance.Despawn(SnakeArrowIndicatorPoolName, snakeArrowIndicatorList[ctr].gameObject);
        }

        snakeArrowIndicatorList.Clear();

        for (int ctr = 0; ctr < leaderboardItemList.Count; ctr++)
        {
            PoolManager.Instance.Despawn(InGameLeaderboardItemPoolName, leaderboardItemList[ctr].gameObject);
        }

        leaderboardItemList.Clear();

        UIManager.Instance.ShowPanel(Panel.Type.Main);
        UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();

        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL) && canShowInterstitial)
        {
            UIManager.Instance.ShowPanel(Panel.Type.LockUI);
            AdsManager.Instance.showInterstialAds();
            UIManager.Instance.ReturnToPreviousPanelWithDelay(1f);
        }
    }

    /// <summary>
    /// Does nothing from the menu. StopAllCoroutines cancels any countdown or delayed skin check
    /// still running. Free mode only freezes the player; other modes end every snake, the
    /// last-ranked one as ELIMINATED, and enter TIME_OUT.
    /// </summary>
    public void StopGame()
    {
        if (gameState == GameState.MENU)
        {
            return;
        }

        StopAllCoroutines();
        if (gameType == GameType.FREE_MODE)
        {
            gameState = GameState.PAUSED;
            playerController.Stop();
            playerController.DisableInput();
        }
        else
        {
            for (int i = snakeList.Count - 1; i >= 0; i--)
            {
                if (snakeList[i].id == listedIds[listedIds.Count - 1])
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.ELIMINATED);
                }
                else
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
                }
            }

            for (int i = 0; i < snakeList.Count; i++)
            {
                snakeList[i].OnGameStopped();
            }

            gameState = GameState.TIME_OUT;
        }

        // A revive is offered only when the player hasn't already revived, a rewarded video is
        // loaded and the mode isn't one-level, and then only before the last listed round or when
        // versus mode is enabled. Otherwise the time-out panel opens.
        if (!player.isStartingFromRevive && Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) &&
            gameType != GameType.ONE_LEVEL_MODE)
        {
            if (currentLevelCount < gameConfig.levelConfigList.Count)
            {
                UIManager.Instance.ShowPanel(Panel.Type.Revive);
            }
            else if (gameConfig.isVersusModeEnabled)
            {
                UIManager.Instance.ShowPanel(Panel.Type.Revive);
            }
            else
            {
                UIManager.Instance.ShowPanel(Panel.Type.TimeOut);
            }
        }
        else
        {
            UIManager.Instance.ShowPanel(Panel.Type.TimeOut);
        }
    }

    /// <summary>
    /// Only GAME or TUTORIAL can become PAUSED; pausing from any other state does nothing.
    /// </summary>
    public void PauseGame()
    {
        if (gameState == GameState.GAME || gameState == GameState.TUTORIAL)
        {
            gameState = GameState.PAUSED;
        }
    }

    public void ResumeGame(GameState gameStateType)
    {
        if (gameState == GameState.PAUSED)
        {
            gameState = gameStateType;
        }
    }

    /// <summary>
    /// Dispatches on the from tag. With a reward: revive continues the run, claimBadge earns the
    /// badge, freeModeRevive starts the extra-time countdown, trySkin plays one level in try mode,
    /// watchAdSkin counts the view, offerSkin unlocks the offered skin and startBigger starts one
    /// level with a bigger player. Any other result takes the path the player would have taken
    /// without the ad.
    /// </summary>
    public void OnRewardedVideoShowEvent_Handler(string from, DalraVo.TransportLayer.AdResult adResult)
    {
        if (adResult == DalraVo.TransportLayer.AdResult.REWARD)
        {
            if (from == "revive")
            {
                ReviveForEliminationMode();
            }
            else if (from == "claimBadge")
            {
                EarnBadge();
            }
            else if (from == "freeModeRevive")
            {
                StartCoroutine(ReviveForFreeModeStarter());
            }
            else if (from == "trySkin")
            {
                isInTrySkinMode = true;
                checkUnlockSkin();
                UIManager.Instance.ReturnToPreviousPanel();
                StartGame(0, StartGameType.ONE_LEVEL);
            }
            else if (from == "watchAdSkin")
            {
                UIManager.Instance.skinsPanel.WatchAd_Handler();
                checkUnlockSkin();
            }
            else if (from == "offerSkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.skinUnlockPanel.SetSkin(lastOfferSkin, true);
                UnlockSkin(lastOfferSkin);
                UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, true);
            }
            else if (from == "startBigger")
            {
                // The round is built first; the player then gains startBiggerExtraPart parts on
                // top of it.
                StartGame(0, StartGameType.ONE_LEVEL);
                player.LevelUp(gameConfig.startBiggerExtraPart);
            }
        }
        else
        {
            if (from == "revive")
            {
                CloseRevive();
            }
            else if (from == "claimBadge")
            {
                if (gameType == GameType.CLASSIC)
                {
                    NextLevel();
                }
                else
                {
                    GameOver(true);
                }
            }
            else if (from == "freeModeRevive")
            {
                CloseRevive();
            }
            else if (from == "trySkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.skinsPanel.ShowVideoFailedText();
            }
            else if (from == "watchAdSkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.skinsPanel.ShowVideoFailedText();
            }
            else if (from == "offerSkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;
                UIManager.Instance.timeOutPanel.ContinuePanelSequence();
            }
            else if (from == "startBigger")
            {
                StartGame(0, StartGameType.ONE_LEVEL);
            }
        }
    }

    /// <summary>
    /// Equips the quest's badge and advances to the next quest before the skin check, so a
    /// badge-gated skin can unlock in the same step.
    /// </summary>
    private void EarnBadge()
    {
        canShowEarnedBadge = true;
        lastEarnedBadgeIndex = SaveManager.Instance.state.nextBadgeQuestIndex;
        SaveManager.Instance.UnlockedBadge(SaveManager.Instance.state.nextBadgeQuestIndex);
        SaveManager.Instance.SetEquippedNextBadge(SaveManager.Instance.state.nextBadgeQuestIndex);
        SaveManager.Instance.NextBadgeQuest();
        canShowClaimReward = false;
        CheckAndShowSkinUnlocked(false);
    }

    public void SkipBadgeQuest()
    {
        SaveManager.Instance.NextBadgeQuest();
    }

    /// <summary>
    /// With an interstitial loaded, the next round waits for OnInterstitialShowEvent_Handler;
    /// otherwise it starts at once.
    /// </summary>
    public void CloseTimeOutPanelForNextLevel()
    {
        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            AdsManager.Instance.showInterstialAds();
        }
        else
        {
            NextLevel();
        }
    }

    /// <summary>
    /// Lets the player continue after losing a round. It removes the eliminated AIs and advances
    /// both level counters. It then ends the last-ranked snake, or the second-to-last when the
    /// player was last, so the player takes a surviving place. Past the listed rounds every other
    /// snake ends too and a head-to-head round starts.
    /// </summary>
    void ReviveForEliminationMode()
    {
        player.isStartingFromRevive = true;
        CheckEliminatedSnake();
        canShowClaimReward = false;
        ClearCurrentLevel();
        currentlevelId++;
        currentLevelCount++;
        player.OnGameEnded(false, Snake.DieReason.REVIVE);
        if (listedIds[listedIds.Count - 1] != player.id)
        {
            snakeList.Find(x => x.id == listedIds[listedIds.Count - 1])
                .OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        }
        else
        {
            snakeList.Find(x => x.id == listedIds[listedIds.Count - 2])
                .OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        }

        if (currentLevelCount <= gameConfig.levelConfigList.Count)
        {
            StartGame(currentlevelId, StartGameType.FOR_REVIVE);
        }
        else
        {
            for (int i = snakeList.Count - 1; i >= 0; i--)
            {
                if (snakeList[i].id != player.id)
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
                }
            }

            StartGame(currentlevelId, StartGameType.HEAD_TO_HEAD);
        }
    }

    public void CloseRevive()
    {
        UIManager.Instance.ShowPanel(Panel.Type.TimeOut);
    }

    /// <summary>
    /// Ends the bottom eliminatedSnakeCount snakes, skipping any with a pController. When none were
    /// due but listed rounds remain, one is treated as eliminated and ended with REVIVE instead of
    /// GAME_FINISHED. The loop handles the last-ranked snake last, so lastScoreDifference ends as
    /// the player's lead over it.
    /// </summary>
    public void CheckEliminatedSnake()
    {
        bool autoSetEliminatedCount = false;
        if (eliminatedSnakeCount == 0 && currentLevelCount < gameConfig.levelConfigList.Count)
        {
            eliminatedSnakeCount = 1;
            autoSetEliminatedCount = true;
        }

        for (int i = eliminatedSnakeCount - 1; i >= 0; i--)
        {
            tempSnake = snakeList.Find(x => x.id == listedIds[listedIds.Count - 1 - i]);
            if (tempSnake != null && tempSnake.pController == null)
            {
                lastScoreDifference = player.score - tempSnake.score;
                if (autoSetEliminatedCount)
                {
                    tempSnake.OnGameEnded(false, Snake.DieReason.REVIVE);
                }
                else
                {
                    tempSnake.OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
                }
            }
        }
    }

    /// <summary>
    /// Shortens a score by the length of its decimal string: 1234 gives 1.23k, 12345 gives 12.3k,
    /// 123456 gives 123.4k, 1234567 gives 1.234M and 12345678 gives 12.34M. Digits are cut rather
    /// than rounded, and strings of any other length come back unchanged.
    /// </summary>
    public string ScoreToString(int score)
    {
        string result = score.ToString();
        if (result.Length == 4)
        {
            result = result.Substring(0, 3);
            result = result.Insert(1, ".") + "k";
        }
        else if (result.Length == 5)
        {
            result = result.Substring(0, 3);
            result = result.Insert(2, ".") + "k";
        }
        else if (result.Length == 6)
        {
            result = result.Substring(0, 4);
            result = result.Insert(3, ".") + "k";
        }
        else if (result.Length == 7)
        {
            result = result.Substring(0, 4);
            result = result.Insert(1, ".") + "M";
        }
        else if (result.Length == 8)
        {
            result = result.Substring(0, 4);
            result = result.Insert(2, ".") + "M";
        }

        return result;
    }

    /// <summary>
    /// Checks locked skins in list order. Each skin is judged by the first of its criteria that is
    /// set, in the order below, and later criteria are ignored; a skin with both bestLevel and
    /// totalWinsCount set depends only on bestLevel.
    /// </summary>
    public SkinController GetUnlockedSkin()
    {
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked)
            {
                bool isUnlocked = false;

                if (skinsList[i].bestLevel > 0)
                {
                    if (SaveManager.Instance.state.bestLevel >= skinsList[i].bestLevel)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].totalWinsCount > 0)
                {
                    if (SaveManager.Instance.state.totalWinsCount >= skinsList[i].totalWinsCount)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].totalWinsInClassicMode > 0)
                {
                    if (SaveManager.Instance.state.totalWinsInClassicMode >= skinsList[i].totalWinsInClassicMode)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].soloModePercentage > 0f)
                {
                    if (SaveManager.Instance.state.bestFreeModePercentage >= skinsList[i].soloModePercentage)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].claimBadgeCount > 0)
                {
                    // The unlocked badge count is reduced by one for the badge 0 that Awake
                    // unlocks, so claimBadgeCount 2 needs three entries.
                    if (SaveManager.Instance.state.unlockedBadgeIndexList.Count - 1 >= skinsList[i].claimBadgeCount)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].gameOpenedDaysCount > 0)
                {
                    if (SaveManager.Instance.GetGameOpenedDaysCount() >= skinsList[i].gameOpenedDaysCount)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].watchAdCount > 0)
                {
                    if (SaveManager.Instance.GetSkinWatchAdCount(skinsList[i].UUID) >= skinsList[i].watchAdCount)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].isFacebookSkin)
                {
                    if (SaveManager.Instance.state.facebookLiked)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].isTwitterSkin)
                {
                    if (SaveManager.Instance.state.twitterFollowed)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].isYoutubeSkin)
                {
                    if (SaveManager.Instance.state.youtubeSubscribed)
                    {
                        isUnlocked = true;
                    }
                }
                else if (skinsList[i].isInstagramSkin)
                {
                    if (SaveManager.Instance.state.instagramFollowed)
                    {
                        isUnlocked = true;
                    }
                }

                if (isUnlocked)
                {
                    return skinsList[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Records the action in the save, opens the page and checks for a newly unlocked skin 1.5
    /// seconds later; the three methods below follow the same steps.
    /// </summary>
    public void LikeFacebook()
    {
        SaveManager.Instance.LikeFacebook();
        Utils.Instance.OpenFacebookPage();
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void FollowTwitter(int fromMenuScreen = 1)
    {
        SaveManager.Instance.FollowTwitter();
        Utils.Instance.OpenTwitterPage();
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void SubscribeYoutube()
    {
        SaveManager.Instance.SubscribeYoutube();
        Utils.Instance.OpenYoutubePage();
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void FollowInstagram()
    {
        SaveManager.Instance.FollowInstagram();
        Utils.Instance.OpenInstagramPage();
        CheckAndShowSkinUnlockedWithLatency();
    }

    /// <summary>
    /// Rebuilds listedScores, listedIds and listedNames from snakeList and selection-sorts the
    /// three together, highest score first. On a tie the player moves ahead, so the player never
    /// ranks below a snake with an equal score.
    /// </summary>
    public void PrintScores()
    {
        listedIds.Clear();
        listedScores.Clear();
        listedNames.Clear();
        for (int i = 0; i < snakeList.Count; i++)
        {
            listedScores.Add(snakeList[i].score);
            listedIds.Add(snakeList[i].id);
            listedNames.Add(snakeList[i].snakeName);
        }

        for (int i = 0; i < listedScores.Count; i++)
        {
            max = listedScores[i];
            maxIndex = i;
            for (int j = i; j < listedScores.Count; j++)
            {
                if (listedScores[j] > max)
                {
                    max = listedScores[j];
                    maxIndex = j;
                }
                else if (listedScores[j] == max)
                {
                    if (listedIds[j] == player.id)
                    {
                        max = player.score;
                        maxIndex = j;
                    }
                }
            }

            tempScore = listedScores[i];
            listedScores[i] = listedScores[maxIndex];
            listedScores[maxIndex] = tempScore;

            tempId = listedIds[i];
            listedIds[i] = listedIds[maxIndex];
            listedIds[maxIndex] = tempId;

            tempName = listedNames[i];
            listedNames[i] = listedNames[maxIndex];
            listedNames[maxIndex] = tempName;
            // playerRank is 1-based.
            if (listedIds[i] == player.id)
            {
                playerRank = i + 1;
            }
        }

        // Puts a dot every three digits from the right: 1234567 gets two inserts, at index 1 and
        // then at index 5, giving 1.234.567.
        scoreStringList.Clear();
        for (int i = 0; i < listedScores.Count; i++)
        {
            scoreStringList.Add(listedScores[i].ToString());
            for (int j = (scoreStringList[i].Length - 1) / 3; j >= 1; j--)
            {
                scoreStringList[i] =
                    scoreStringList[i].Insert(scoreStringList[i].Length - (j * 3), ".");
            }
        }

        // Outside free mode, crowns 1 to 3 go to the top three ids and every other snake loses its
        // crown.
        if (gameType != GameType.FREE_MODE)
        {
            for (int i = 0; i < snakeList.Count; i++)
            {
                if (snakeList[i].id == listedIds[0])
                {
                    snakeList[i].ActivateCrown(1);
                }
                else if (snakeList[i].id == listedIds[1])
                {
                    snakeList[i].ActivateCrown(2);
                }
                else if (snakeList[i].id == listedIds[2])
                {
                    snakeList[i].ActivateCrown(3);
                }
                else
                {
                    snakeList[i].DisableCrown();
                }
            }
        }
    }

    public void Vibrate()
    {
        if (SaveManager.Instance.state.isActiveVibration)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Builds an Android toast through JNI from the current activity's application context and
    /// shows it for the short duration; the Java classes it calls exist only in the Android player.
    /// </summary>
    private void ShowToast(string toastText)
    {
        UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        Toast = new AndroidJavaClass("android.widget.Toast");
        javaString = new AndroidJavaObject("java.lang.String", toastText);
        toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
        toast.Call("show");
    }
}
