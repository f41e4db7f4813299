/*
 * Builds the reusable object trees for snakes, pool templates and skin pages. Snakes.Build serves
 * the player and the tutorial ghost in GameScene and the SnakeAI pool template here; its two flags
 * pick which controller, physics and trigger parts are added. Pools.Build returns named pools for
 * PoolManager, each name taken from a GameManager constant. Skins.Build fills the skins panel with
 * twelve SkinController pages, each with an unlock rule set by a callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneKit;

namespace Example
{
    /// <summary>A snake: a root whose first child holds the Snake with its head, trigger, texts and crowns.</summary>
    public static class Snakes
    {
        public static Snake Build(Transform root, bool player, bool ghost)
        {
            // The Snake component sits on this child rather than on root, so holders of the root
            // find it one level down.
            GameObject snakeObject = Child(root, "Snake");
            Snake snake = snakeObject.AddComponent<Snake>();
            snake.isGhost = ghost;
            // A player gets a PlayerController, a non-ghost AI gets an EnemyBrain, and a ghost
            // gets neither. Only non-ghosts get the kinematic Rigidbody.
            if (player)
            {
                snakeObject.AddComponent<PlayerController>();
            }
            else if (!ghost)
            {
                snakeObject.AddComponent<EnemyBrain>();
            }
            if (!ghost)
            {
                snakeObject.AddComponent<Rigidbody>().isKinematic = true;
            }

            snake.headParent = Child(snakeObject.transform, "HeadParent").transform;
            // A unit head box half a unit up with no material. Its renderer and filter are handed
            // to Snake through UiScene.Private.
            GameObject head = Box(snake.headParent, "HeadMesh", new Vector3(0f, 0.5f, 0f), Vector3.one, null, false);
            UiScene.Private(snake, "headRenderer", head.GetComponent<MeshRenderer>());
            UiScene.Private(snake, "headMeshFilter", head.GetComponent<MeshFilter>());
            // Only non-ghosts get the tagged HeadTrigger: a 1.2 by 1 by 1.2 trigger box 0.3 ahead
            // of the head parent.
            if (!ghost)
            {
                GameObject trigger = Child(snake.headParent, "HeadTrigger", new Vector3(0f, 0f, 0.3f));
                trigger.tag = "HeadTrigger";
                BoxCollider collider = trigger.AddComponent<BoxCollider>();
                collider.isTrigger = true;
                collider.center = new Vector3(0f, 0.5f, 0f);
                collider.size = new Vector3(1.2f, 1f, 1.2f);
            }

            // Name, score and badge stack above the snake at heights 2.5, 2 and 3.
            snake.nameText = Add<TextMeshPro>(snakeObject.transform, "NameText", new Vector3(0f, 2.5f, 0f));
            snake.scoreText = Add<TextMeshPro>(snakeObject.transform, "ScoreText", new Vector3(0f, 2f, 0f));
            snake.badgeSpriteRenderer = Add<SpriteRenderer>(snakeObject.transform, "Badge", new Vector3(0f, 3f, 0f));
            // Crown index 0 is gold, 1 silver and 2 bronze. All three sit at height 3.5 and start
            // inactive.
            UiScene.Private(snake, "crownObjects", Array(3, i =>
            {
                GameObject crown = Child(snakeObject.transform, new[] { "GoldCrown", "SilverCrown", "BronzeCrown" }[i], new Vector3(0f, 3.5f, 0f));
                crown.AddComponent<SpriteRenderer>().sprite = Blank("crown" + i);
                crown.SetActive(false);
                return crown;
            }));
            return snake;
        }
    }

    /// <summary>The pools' prefabs: inactive templates outside the scene's roots.</summary>
    public static class Pools
    {
        private static PoolManager.Pool Pool(string name, GameObject prefab, int size)
        {
            return new PoolManager.Pool { name = name, prefab = prefab, size = size };
        }

        public static List<PoolManager.Pool> Build()
        {
            // Pool sizes are 100 body parts, 8 snakes, 4 score texts, 2 joined texts, 8 arrows, 8
            // of each leaderboard item and 6 particles.
            List<PoolManager.Pool> pools = new List<PoolManager.Pool>();

            GameObject bodyPart = Prefab("BodyPart");
            bodyPart.AddComponent<MeshFilter>().sharedMesh = CubeMesh;
            bodyPart.AddComponent<MeshRenderer>();
            bodyPart.AddComponent<BoxCollider>();
            // The SnakeBody references the renderer and filter added just above on the same
            // object, so those must be added first.
            SnakeBody body = bodyPart.AddComponent<SnakeBody>();
            body.skinCubeRenderer = bodyPart.GetComponent<MeshRenderer>();
            body.thisMeshFilter = bodyPart.GetComponent<MeshFilter>();
            pools.Add(Pool(GameManager.BodyPartPoolName, bodyPart, 100));

            GameObject snake = Prefab("SnakeAI");
            // The SnakeAI template is built as non-player and non-ghost. Its first child therefore
            // carries EnemyBrain, the Rigidbody and the head trigger.
            Snakes.Build(snake.transform, false, false);
            pools.Add(Pool(GameManager.SnakePoolName, snake, 8));

            GameObject gainScore = Prefab("GainScoreText");
            gainScore.AddComponent<TextMeshPro>();
            pools.Add(Pool(GameManager.GainScoreTextPoolName, gainScore, 4));

            GameObject joined = Prefab("JoinedText", true);
            joined.AddComponent<TextMeshProUGUI>();
            pools.Add(Pool(GameManager.JoinedTextPoolName, joined, 2));

            // The arrow indicator has its own image, a snakeName text and a crown image child,
            // plus the three crown sprites it can show.
            GameObject arrow = Prefab("SnakeArrowIndicator", true);
            arrow.AddComponent<Image>().sprite = Blank("arrow");
            Text(arrow.transform, "snakeName");
            Image(arrow.transform, "crown");
            SnakeArrowIndicator indicator = arrow.AddComponent<SnakeArrowIndicator>();
            indicator.goldCrownSprite = Blank("goldCrown");
            indicator.silverCrownSprite = Blank("silverCrown");
            indicator.bronzeCrownSprite = Blank("bronzeCrown");
            pools.Add(Pool(GameManager.SnakeArrowIndicatorPoolName, arrow, 8));

            GameObject inGame = Prefab("InGameLeaderboardItem", true);
            InGameLeaderboardItem inGameItem = inGame.AddComponent<InGameLeaderboardItem>();
            // Every leaderboard field sits under the bar child, not directly on the item root.
            inGameItem.bar = Ui(inGame.transform, "bar").gameObject;
            inGameItem.bottomImage = Image(inGameItem.bar.transform, "bottomImage");
            inGameItem.frontImage = Image(inGameItem.bar.transform, "frontImage");
            inGameItem.rankText = Text(inGameItem.bar.transform, "rankText");
            inGameItem.nameText = Text(inGameItem.bar.transform, "nameText");
            inGameItem.scoreText = Text(inGameItem.bar.transform, "scoreText");
            inGameItem.playerIndicator = Image(inGameItem.bar.transform, "playerIndicator", false).gameObject;
            pools.Add(Pool(GameManager.InGameLeaderboardItemPoolName, inGame, 8));

            GameObject completed = Prefab("LevelCompletedLeaderboardItem", true);
            LevelCompletedLeaderboardItem completedItem = completed.AddComponent<LevelCompletedLeaderboardItem>();
            completedItem.bottomImage = Image(completed.transform, "bottomImage");
            completedItem.frontImage = Image(completed.transform, "frontImage");
            completedItem.placeText = Text(completed.transform, "placeText");
            completedItem.nameText = Text(completed.transform, "nameText");
            completedItem.scoreText = Text(completed.transform, "scoreText");
            completedItem.playerIndicator = Image(completed.transform, "playerIndicator", false).gameObject;
            pools.Add(Pool(GameManager.LevelCompletedLeaderboardItemPoolName, completed, 8));

            // A ParticleSystem on the root plus a second one on the LightParticle child.
            GameObject particle = Prefab("TargetParticle");
            particle.AddComponent<ParticleSystem>();
            Add<ParticleSystem>(particle.transform, "LightParticle");
            pools.Add(Pool(GameManager.TargetParticlePoolName, particle, 6));
            return pools;
        }
    }

    /// <summary>The skins, one page each of the skins panel's scroll content, covering each unlock kind.</summary>
    public static class Skins
    {
        public static void Build(Transform parent, GameManager.SnakeProperties[] colors)
        {
            // Colors repeat across the twelve skins in the order 0 to 5, then 1 to 5, then 0.
            Skin(parent, "skin-default", colors[0], "Classic", s => s.isDefaultSkin = true);
            Skin(parent, "skin-level", colors[1], "Reach level 3 in elimination", s => s.bestLevel = 3);
            Skin(parent, "skin-wins", colors[2], "Win 2 duels", s => s.totalWinsCount = 2);
            Skin(parent, "skin-classic", colors[3], "Win a classic match", s => s.totalWinsInClassicMode = 1);
            Skin(parent, "skin-solo", colors[4], "Destroy %50 of the map in a solo run", s => s.soloModePercentage = 50f);
            Skin(parent, "skin-badges", colors[5], "Earn a badge", s => s.claimBadgeCount = 1);
            Skin(parent, "skin-days", colors[1], "Play on 3 different days", s => s.gameOpenedDaysCount = 3);
            Skin(parent, "skin-ads", colors[2], "Watch 3 videos", s => { s.watchAdCount = 3; s.watchAdCooldown = 1f; });
            Skin(parent, "skin-facebook", colors[3], "Like us on Facebook", s => s.isFacebookSkin = true);
            Skin(parent, "skin-twitter", colors[4], "Follow us on Twitter", s => s.isTwitterSkin = true);
            Skin(parent, "skin-youtube", colors[5], "Subscribe on Youtube", s => s.isYoutubeSkin = true);
            Skin(parent, "skin-instagram", colors[0], "Follow us on Instagram", s => s.isInstagramSkin = true);
        }

        /// <summary>
        /// The unlock callback runs before isLocked is computed. That order lets the default skin's
        /// flag leave exactly that skin unlocked.
        /// </summary>
        private static void Skin(Transform parent, string uuid, GameManager.SnakeProperties properties, string description, System.Action<SkinController> unlock)
        {
            RectTransform page = Ui(parent, uuid);
            SkinController skin = page.gameObject.AddComponent<SkinController>();
            skin.UUID = uuid;
            unlock(skin);
            skin.isLocked = !skin.isDefaultSkin;
            skin.description = description;
            // For skin-days this gives "Unlocked: Play on 3 different days".
            skin.unlockedInfo = "Unlocked: " + description;
            skin.properties = properties;
            skin.cubeMesh = new Mesh { name = uuid };
            skin.backgroundImage = Image(page, "backgroundImage");
            // leaderboardFrontColor equals the material's own color, as set by
            // GameScene.Properties, so each page shows its snake color.
            skin.backgroundImage.color = properties.leaderboardFrontColor;
            skin.selectedObject = Image(page, "selectedMark", false).gameObject;
        }
    }
}
