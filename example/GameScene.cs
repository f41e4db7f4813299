/*
 * Assembles the whole game scene in code and hands its root objects to the engine for activation.
 * A static constructor registers script execution order values once. Build then creates the
 * service, UI, pool, game-manager, arena, camera, tutorial, skin-preview and debug roots, wires
 * each into GameManager and UIManager fields, and finally calls Engine.ActivateScene. Services
 * reads the cross-promotion server's port, so StartCrossPromotionServer must run before Build for
 * the transport layer to get a server URL; otherwise that URL is left empty. One static field
 * holds the server and is shared by the start, stop and Server members.
 */
using System.Collections.Generic;
using CrossPromotionServer;
using DalraVo.TransportLayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using static Example.SceneKit;

namespace Example
{
    /// <summary>
    /// Builds the scene as the Unity scene would hold it (objects, components and their inspector values,
    /// with blank art) and loads it: every root active, Awake in the project's script execution order
    /// (SaveManager, TransportLayer, UIManager before GameManager).
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Number of snake colors, which sizes both the material and SnakeProperties arrays in
        /// Build. Skins.Build reads colors[0] through colors[5], so this must stay at least 6;
        /// Palette has six entries and wraps past them.
        /// </summary>
        public const int ColorCount = 6;

        /// <summary>
        /// Each key becomes the remoteSettingsKey of one remote config in RemoteDefaults.
        /// </summary>
        public static readonly string GameConfigKey = "gameConfig";
        public static readonly string AIConfigKey = "aiConfig";
        public static readonly string AIVersusConfigKey = "aiVersusConfig";
        public static readonly string LevelConfigKey = "levelConfig";

        /// <summary>
        /// The running server, or null when none is started. Start and Stop keep at most one alive
        /// at a time.
        /// </summary>
        private static CrossPromotionServerStandIn server;

        /// <summary>
        /// Runs once, before GameScene is first used. Under Unity's rule that lower values run
        /// earlier, Awake goes SaveManager (-300), SessionCounter (-250), TransportLayer (-200),
        /// UnityMainThreadDispatcher (-190), UIManager (-100), GameManager (-50), then PoolManager
        /// (-40).
        /// </summary>
        static GameScene()
        {
            Engine.ExecutionOrder[typeof(SaveManager)] = -300;
            Engine.ExecutionOrder[typeof(SessionCounter)] = -250;
            Engine.ExecutionOrder[typeof(TransportLayer)] = -200;
            Engine.ExecutionOrder[typeof(UnityMainThreadDispatcher)] = -190;
            Engine.ExecutionOrder[typeof(PoolManager)] = -40;
            Engine.ExecutionOrder[typeof(UIManager)] = -100;
            Engine.ExecutionOrder[typeof(GameManager)] = -50;
        }

        /// <summary>The rounds of elimination before the duels: player count, loser limit and round time.</summary>
        public static List<GameManager.LevelConfig> DefaultRounds()
        {
            // Each call returns a new list. The list stored in GameConfigs and the one serialized
            // as the remote level default therefore share no instances. Player counts fall by one
            // per round, from 8 down to 5.
            return new List<GameManager.LevelConfig>
            {
                new GameManager.LevelConfig { playerCount = 8, limitScoreForLoserAI = 0, roundTime = 40f },
                new GameManager.LevelConfig { playerCount = 7, limitScoreForLoserAI = 0, roundTime = 40f },
                new GameManager.LevelConfig { playerCount = 6, limitScoreForLoserAI = 0, roundTime = 40f },
                new GameManager.LevelConfig { playerCount = 5, limitScoreForLoserAI = 0, roundTime = 40f }
            };
        }

        public static void StartCrossPromotionServer(string campaignDir)
        {
            // Does nothing while a server already runs. The port comes from FreePort, and
            // campaignDir is handed to the server unchanged.
            if (server == null)
            {
                server = new CrossPromotionServerStandIn();
                server.Start(CrossPromotionServerStandIn.FreePort(), campaignDir);
            }
        }

        public static void StopCrossPromotionServer()
        {
            if (server != null)
            {
                server.Stop();
                // Clearing the field lets a later StartCrossPromotionServer create a fresh server.
                server = null;
            }
        }

        public static CrossPromotionServerStandIn Server { get { return server; } }

        public static void Build()
        {
            // Collects every root for the single activation at the end. SaveManager is added
            // first, so roots[0] is its object.
            List<GameObject> roots = new List<GameObject>();

            roots.Add(Root("SaveManager"));
            roots[0].AddComponent<SaveManager>();
            GameObject sessionCounter = Root("SessionCounter");
            sessionCounter.AddComponent<SessionCounter>();
            roots.Add(sessionCounter);
            // Services reads the server field here, so the cross-promotion server must already be
            // started for the transport config to carry its URL.
            roots.Add(Services());

            GameObject canvas = UiScene.BuildCanvas();
            roots.Add(canvas);
            // The canvas built by UiScene carries UIManager. Its tutorial panel, skins panel and
            // main panel are read further down.
            UIManager ui = canvas.GetComponent<UIManager>();

            // Builds one material and one SnakeProperties per color index 0 to 5. Each
            // SnakeProperties reuses the material of the same index.
            Material[] snakeMaterials = Array(ColorCount, i => Material("snake" + i, Palette(i)));
            GameManager.SnakeProperties[] snakeProperties = Array(ColorCount, i => Properties(i, snakeMaterials[i]));

            GameObject pools = Root("PoolManager");
            roots.Add(pools);
            PoolManager poolManager = pools.AddComponent<PoolManager>();
            poolManager.pools = Pools.Build();

            GameObject gameManagerObject = Root("GameManager");
            roots.Add(gameManagerObject);
            GameManager game = gameManagerObject.AddComponent<GameManager>();
            game.snakeProperties = snakeProperties;
            game.gameConfig = Config();
            // Bit masks for layers 8, 9 and 10: 1 << 8 is 256, 1 << 9 is 512 and 1 << 10 is 1024.
            game.snakeLayer = 1 << 8;
            game.snakeBodyLayer = 1 << 9;
            game.targetLayer = 1 << 10;
            game.canvasRectTransform = (RectTransform)canvas.transform;
            game.transparentShader = Shader.Find("Transparent");
            game.closeToastText = "Press back again to exit";
            game.backButtonCooldown = 2f;
            game.tryAndroidSprite = Blank("try");
            game.watchAdAndroidSprite = Blank("watchAd");
            game.watchAndroidSprite = Blank("watch");
            game.gdprCanvas = Root("GdprCanvas", true);
            RemoteDefaults(game);

            // Fills the levels array that Config only sized to WorldScene.ArenaCount. Arenas sit
            // 300 units apart along x, so arena 2 is at x = 600. Each arena gets a menu zoom of 30
            // + 2i, so arena 3 has 36.
            for (int i = 0; i < WorldScene.ArenaCount; i++)
            {
                game.gameConfig.levels[i] = WorldScene.Arena("Arena" + i, new Vector3(i * 300f, 0f, 0f), 6, 10f, i, roots);
                LevelNumbers(game.gameConfig.levels[i], 30f + i * 2f);
            }
            // The one free-mode arena stands at z = 400, off the row of elimination arenas. The
            // tutorial level gets only its numbers here, not an arena.
            game.gameConfig.freeModeLevels[0] = WorldScene.Arena("SoloArena", new Vector3(0f, 0f, 400f), 5, 10f, 0, roots);
            LevelNumbers(game.gameConfig.freeModeLevels[0], 30f);
            LevelNumbers(game.gameConfig.tutorialLevel, 20f);
            // Needs at least five arenas: levels[4] must exist and its spawnPointParent must have
            // a child, or this line throws.
            game.firstSpawnTransform = game.gameConfig.levels[4].spawnPointParent.GetChild(0);

            GameObject cameras = Root("Cameras");
            roots.Add(cameras);
            // The game camera is a child of the rig, tilted 55 degrees down and tagged MainCamera.
            // The first-scene camera hangs under Cameras at (0, 40, -120), tilted 20 degrees, and
            // starts inactive.
            game.cameraController = Add<CameraController>(cameras.transform, "CameraRig");
            game.gameCamera = Add<Camera>(game.cameraController.transform, "GameCamera");
            game.gameCamera.transform.localRotation = Quaternion.Euler(55f, 0f, 0f);
            game.gameCamera.tag = "MainCamera";
            game.firstSceneCamera = Add<Camera>(cameras.transform, "FirstSceneCamera", new Vector3(0f, 40f, -120f));
            game.firstSceneCamera.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
            game.firstSceneCamera.gameObject.SetActive(false);

            GameObject playerRoot = Root("PlayerRoot");
            // Built with player true and ghost false, so this snake gets a PlayerController, a
            // kinematic Rigidbody and a head trigger.
            game.player = Snakes.Build(playerRoot.transform, true, false);

            // Tutorial adds its own root to roots and sets game.tutorialLines; it needs ui for the
            // skip button.
            GameObject tutorial = Tutorial(game, ui, roots);
            game.tutorialControls = Ui<TutorialControls>(ui.tutorialPanel.transform, "tutorialControls");

            // Skin pages go under the skins panel's scroll-snap content, which GameManager also
            // keeps as skinsParent.
            game.skinsParent = ui.skinsPanel.scrollSnap.content;
            Skins.Build(game.skinsParent, snakeProperties);

            GameObject preview = Root("SkinPreview");
            roots.Add(preview);
            ui.mainPanel.chooseSkin = preview.AddComponent<ChooseSkin>();
            // Four preview cubes stand 1.1 units apart along x (0, 1.1, 2.2, 3.3). All of them
            // start with the first color's material.
            ui.mainPanel.chooseSkin.cubeRenderers = Array(4, i =>
                Box(preview.transform, "PreviewCube" + i, new Vector3(i * 1.1f, 0f, 0f), Vector3.one, snakeMaterials[0], false).GetComponent<MeshRenderer>());
            game.chooseColorObjects = Child(preview.transform, "ChooseColorObjects").gameObject;
            game.chooseColorObjects.SetActive(false);

            GameObject debug = DebugCanvas();
            roots.Add(debug);

            // Activation comes last, after every component field above has been assigned.
            Engine.ActivateScene(roots.ToArray());
        }

        private static GameObject Services()
        {
            GameObject services = Root("Services");
            TransportLayer transport = Add<TransportLayer>(services.transform, "TransportLayer");
            transport.moPubAdManagerConfig = new MoPubAdManagerConfig
            {
                InterstitialAdUnits = new List<MoPubAdUnit> { new MoPubAdUnit { id = "interstitial-unit" } },
                RewardedAdUnits = new List<MoPubAdUnit> { new MoPubAdUnit { id = "rewarded-unit" } },
                BannerAdUnits = new List<MoPubAdUnit> { new MoPubAdUnit { id = "banner-unit" } },
                RichMediaAdUnits = new List<MoPubAdUnit>()
            };
            transport.unityAdsManagerConfig = new UnityAdsManagerConfig { gameId = "1000001", interstitialPlacement = "video", rewardedPlacement = "rewardedVideo" };
            transport.appTrackingManagerConfig = new AppTrackingManagerConfig { appToken = "apptoken000", levelEventToken = "lvl000", tutorialCompletedEventToken = "tut000" };
            // Empty when no server is running; otherwise the loopback address with the server's
            // port.
            transport.crossPromotionManagerConfig = new CrossPromotionManagerConfig { serverUrl = server != null ? "http://127.0.0.1:" + server.Port : string.Empty };
            Add<UnityMainThreadDispatcher>(services.transform, "UnityMainThreadDispatcher");
            Add<AdsManager>(services.transform, "AdsManager");
            Utils utils = Add<Utils>(services.transform, "Utils");
            utils.facebookPageUrl = "https://www.facebook.com/snakearena";
            utils.twitterPageUrl = "https://twitter.com/snakearena";
            utils.youtubePageUrl = "https://www.youtube.com/snakearena";
            utils.instagramPageUrl = "https://www.instagram.com/snakearena";
            return services;
        }

        private static Color Palette(int i)
        {
            Color[] colors = { new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.95f), new Color(0.95f, 0.8f, 0.2f), new Color(0.7f, 0.3f, 0.9f), new Color(0.95f, 0.55f, 0.2f) };
            // Indices wrap with i % 6, so index 7 gives the second color, (0.9, 0.3, 0.3).
            return colors[i % colors.Length];
        }

        public static GameManager.SnakeProperties Properties(int i, Material material)
        {
            // Every derived color comes from the material color. For green (0.2, 0.8, 0.3), the
            // leaderboard bottom is (0.12, 0.48, 0.18), the light particle is (0.6, 0.9, 0.65) and
            // the dark particle is (0.1, 0.4, 0.15). The target-eat material keeps the same RGB at
            // alpha 0.6.
            Color c = material.color;
            return new GameManager.SnakeProperties
            {
                skinControllerSprite = Blank("skinColor" + i),
                snakeMaterial = material,
                meshColliderMaterial = Material("meshCollider" + i, c),
                targetEatMaterial = Material("targetEat" + i, new Color(c.r, c.g, c.b, 0.6f)),
                leaderboardFrontColor = c,
                leaderboardBottomColor = Color.Lerp(c, Color.black, 0.4f),
                explosionLightParticle = Color.Lerp(c, Color.white, 0.5f),
                explosionDarkParticle = Color.Lerp(c, Color.black, 0.5f)
            };
        }

        private static GameManager.GameConfigs Config()
        {
            GameManager.GameConfigs config = new GameManager.GameConfigs();
            config.levelConfigList = DefaultRounds();
            // levels and freeModeLevels are only sized here. Build fills their slots with arenas
            // afterwards, so until then every entry is null.
            config.levels = new GameManager.Level[WorldScene.ArenaCount];
            config.freeModeLevels = new GameManager.Level[1];
            config.tutorialLevel = new GameManager.Level { levelName = "Tutorial" };
            config.cameraLerpFactor = 6f;
            config.rotationSpeedFactorMin = 4f;
            config.rotationSpeedFactorMax = 10f;
            config.meshFadeOutTime = 0.5f;
            config.respawnCooldown = 3f;
            config.bodyGainRatioFactor = 0.03f;
            config.bodyGainRatioArray = new[] { 1f, 0.6f, 0.4f, 0.25f };
            config.multipleTargetsCountFactor = 0.5f;
            config.multipleTargetingAreaFactor = 8f;
            config.multipleTargetingStartTime = 5f;
            config.maxJoystickSize = 100f;
            config.tipTextArray = new[] { "Eat big buildings to grow faster!", "The last snake of each round is eliminated!" };
            config.specialOfferLevelIdList = new List<int> { 2, 5, 10, 15, 30 };
            config.badgeQuestList = new List<GameManager.BadgeQuest>();
            // Four badge quests, each with its own UI sprite and in-game sprite named after the
            // badge.
            string[] badges = { "Starter", "Hunter", "Champion", "Legend" };
            foreach (string badge in badges)
            {
                config.badgeQuestList.Add(new GameManager.BadgeQuest { badgeName = badge, badgeUISprite = Blank(badge + "UI"), badgeInGameSprite = Blank(badge + "InGame") });
            }
            return config;
        }

        /// <summary>
        /// Gives every level the same numbers; only cameraMenuZoom differs between calls. Every
        /// level starts at level 4 and caps at 40.
        /// </summary>
        private static void LevelNumbers(GameManager.Level level, float menuZoom)
        {
            level.firstSpeed = 8f;
            level.lastSpeed = 5f;
            level.cameraMenuZoom = menuZoom;
            level.minZoom = 18f;
            level.maxZoom = 35f;
            level.levelUpZoom = 24f;
            level.snakeBodyGap = 0.08f;
            level.firstScale = 1f;
            level.lastScale = 2.5f;
            level.scoreFactor = 10f;
            level.targetParticleFactor = 1f;
            level.limitScoreForLoserAI = 0f;
            level.startLevel = 4;
            level.maxLevel = 40;
        }

        /// <summary>The remote configs' keys and their encoded default JSON, as set in the scene.</summary>
        private static void RemoteDefaults(GameManager game)
        {
            // Each default is a freshly constructed config, serialized with JsonUtility and passed
            // through Helper.Encrypt. The stored default is therefore the encoded text, not plain
            // JSON.
            game.remoteGameConfig = new RemoteGameConfig { remoteSettingsKey = GameConfigKey, defaultSettings = Helper.Encrypt(JsonUtility.ToJson(new GameConfig())) };
            game.remoteAIConfig = new RemoteAIConfig { remoteSettingsKey = AIConfigKey, defaultSettings = Helper.Encrypt(JsonUtility.ToJson(new AIConfig())) };
            game.remoteAIVersusConfig = new RemoteAIVersusConfig { remoteSettingsKey = AIVersusConfigKey, defaultSettings = Helper.Encrypt(JsonUtility.ToJson(new AIVersusConfig())) };
            // The rounds list is wrapped in LevelConfigData because JsonUtility only serializes
            // objects at top level, not a bare list.
            LevelConfigData rounds = new LevelConfigData { levelConfigList = DefaultRounds() };
            game.remoteLevelConfig = new RemoteLevelConfig { remoteSettingsKey = LevelConfigKey, defaultSettings = Helper.Encrypt(JsonUtility.ToJson(rounds)) };
        }

        /// <summary>The tutorial street: the snake runs along +z from the spawn point, crosses the checkpoint and
        /// meets the three targets in a line; the ghost shows the way.</summary>
        private static GameObject Tutorial(GameManager game, UIManager ui, List<GameObject> roots)
        {
            GameObject root = Root("Tutorial");
            // The tutorial stands at x = -300, on the opposite side of the origin from the arenas,
            // which start at x = 0 and run toward +x.
            root.transform.position = new Vector3(-300f, 0f, 0f);
            roots.Add(root);

            TutorialLines lines = Add<TutorialLines>(root.transform, "TutorialLines", new Vector3(0f, 0f, 10f));
            // The checkpoint is a trigger MeshCollider on the lines object. Its mesh sets only
            // bounds, centred 1 unit up and sized 30 by 4 by 1.
            MeshCollider checkpoint = lines.gameObject.AddComponent<MeshCollider>();
            checkpoint.sharedMesh = new Mesh { name = "Checkpoint", bounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(30f, 4f, 1f)) };
            checkpoint.isTrigger = true;
            lines.meshCollider = checkpoint;
            // Three white strips, each 9 long, centred 10 apart at z = 10, 20 and 30 under
            // TutorialLines.
            for (int i = 0; i < 3; i++)
            {
                Box(lines.transform, "Line" + i, new Vector3(0f, 0.01f, 10f + i * 10f), new Vector3(0.3f, 0.02f, 9f), Material("line", Color.white), false);
            }
            Box(lines.transform, "CheckpointMark", Vector3.zero, new Vector3(30f, 0.02f, 0.5f), Material("checkpoint", Color.yellow), false);

            lines.spawnPoint = Child(root.transform, "TutorialSpawn").transform;
            Transform targets = Child(root.transform, "TutorialTargets").transform;
            // The three targets sit at z = 25, 35 and 45 under TutorialTargets. The indicator
            // starts at the first target's local position.
            lines.targetArray = Array(3, i => WorldScene.NewTarget(targets, "TutorialTarget" + i, new Vector3(0f, 1.5f, 25f + i * 10f), new Vector3(3f, 3f, 3f), 20f, true));
            GameObject indicator = Child(targets, "TargetIndicator", lines.targetArray[0].transform.localPosition);
            indicator.AddComponent<SpriteRenderer>().sprite = Blank("indicator");
            lines.targetIndicator = indicator.transform;
            lines.skipButton = ui.tutorialPanel.skipTutorialButton.gameObject;

            // The ghost root starts inactive. Its snake is built as a ghost, so it has no brain,
            // controller, Rigidbody or head trigger, only the Animator added below.
            GameObject ghost = Child(root.transform, "Ghost");
            ghost.SetActive(false);
            Snake ghostSnake = Snakes.Build(ghost.transform, false, true);
            lines.ghost = ghost;
            lines.ghostAnimator = ghostSnake.gameObject.AddComponent<Animator>();
            game.tutorialLines = lines;
            return root;
        }

        /// <summary>The config debug panel: show/hide, hierarchy and inspector to the front, save, load and defaults.</summary>
        private static GameObject DebugCanvas()
        {
            // Only the save, load and default buttons get listeners here. The show, hide,
            // hierarchy, inspector and configs buttons and both runtime panels are handed to
            // ConfigManager as fields.
            GameObject canvas = Root("DebugCanvas", true);
            canvas.AddComponent<Canvas>();
            ConfigManager config = canvas.AddComponent<ConfigManager>();
            config.showConfigButton = Button(canvas.transform, "showConfigButton");
            config.hideConfigButton = Button(canvas.transform, "hideConfigButton", false);
            config.runtimePanels = Ui(canvas.transform, "runtimePanels", false).gameObject;
            Transform panels = config.runtimePanels.transform;
            config.runtimeHierarchy = Ui<RuntimeInspectorNamespace.RuntimeHierarchy>(panels, "runtimeHierarchy");
            config.runtimeInspector = Ui<RuntimeInspectorNamespace.RuntimeInspector>(panels, "runtimeInspector");
            config.hierarchyButton = Button(panels, "hierarchyButton");
            config.inspectorButton = Button(panels, "inspectorButton");
            config.configsButton = Button(panels, "configsButton");
            Button(panels, "saveConfigButton").onClick.AddListener(config.SaveConfigs);
            Button(panels, "loadConfigButton").onClick.AddListener(config.LoadConfigs);
            Button(panels, "defaultConfigButton").onClick.AddListener(config.LoadDefaultComponentFields);
            return canvas;
        }
    }
}
