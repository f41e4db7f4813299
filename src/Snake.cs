using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A snake in the arena: the head that moves and eats, its body parts, its score and its look.
/// It sits on the first child of a snake root; the body parts are further children of that root
/// and, like the head, move in the root's local space. The player, the AI snakes from the "Snake"
/// pool and the tutorial's ghost guide all use it.
/// </summary>
public class Snake : MonoBehaviour
{
    public enum DieReason
    {
        NEXT_LEVEL,
        ELIMINATED,
        GAME_FINISHED,
        REVIVE
    }

    // GameManager.Start shows the menu over this arena, and the player returns to it.
    private const int MenuLevelIndex = 4;
    // How long the ghost shows its target eaten before it starts over.
    private const float GhostEatenShowTime = 1f;

    public TMP_Text nameText;
    public TMP_Text scoreText;
    public SpriteRenderer badgeSpriteRenderer;
    public Transform headParent;
    public bool isGhost;
    [SerializeField] private MeshRenderer headRenderer;
    [SerializeField] private MeshFilter headMeshFilter;
    // Gold, silver and bronze crowns, in that order.
    [SerializeField] private GameObject[] crownObjects;

    [HideInInspector] public int id;
    [HideInInspector] public string snakeName;
    [HideInInspector] public int score;
    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public SkinController equippedSkin;
    [HideInInspector] public Material snakeMaterial;
    [HideInInspector] public PlayerController pController;
    [HideInInspector] public EnemyBrain enemyBrain;
    [HideInInspector] public int currentLevel;
    [System.NonSerialized] public GameManager.Level tempLevel;
    [System.NonSerialized] public List<SnakeBody> bodyParts = new List<SnakeBody>();
    [HideInInspector] public float gapOverTime;
    [HideInInspector] public float currentGapTime;
    [HideInInspector] public float totalFreeModePercentage;
    [HideInInspector] public bool isSkippedLevel;
    [HideInInspector] public bool isStartingFromRevive;
    [HideInInspector] public bool isDead;
    [HideInInspector] public DieReason dieReason;

    private GameManager.SnakeProperties skinProperties;
    private Transform rootTransform;
    private bool isStopped;
    private bool isInPool;
    private float bodyGainProgress;
    private float speedMultiplier = 1f;
    private float eatSpeedTimer;
    private int eatenCountForAcceleration;
    private int eatenObjectCount;
    private float eatenTargetScore;
    private float totalTargetScore;

    private readonly List<Collider> reflectedColliders = new List<Collider>();

    private Target ghostTarget;
    private bool isGhostTargetShownEaten;
    private float ghostEatenTimer;

    void Awake()
    {
        EnsureInit();
    }

    /// <summary>
    /// Some callers reach the snake before its first activation (the player's name and skin are
    /// set while its root is still inactive), so the references are taken on first use.
    /// </summary>
    private void EnsureInit()
    {
        if (rootTransform == null)
        {
            thisTransform = transform;
            rootTransform = thisTransform.parent;
            pController = GetComponent<PlayerController>();
            enemyBrain = GetComponent<EnemyBrain>();
        }
    }

    /// <summary>
    /// The root is activated for each round (StartTutorial, StartGame, the pool), after its place
    /// and heading are set, so a round starts here.
    /// </summary>
    void OnEnable()
    {
        EnsureInit();
        if (isGhost)
        {
            if (ghostTarget != null)
            {
                RestartGhostLoop();
            }

            return;
        }

        if (isInPool)
        {
            ResetForReuse();
        }

        StartRound();
    }

    private void StartRound()
    {
        tempLevel = GameManager.Instance.GetCurrentLevel();
        currentLevel = tempLevel.startLevel;
        isDead = false;
        isStopped = false;
        reflectedColliders.Clear();
        dieReason = DieReason.NEXT_LEVEL;

        thisTransform.localPosition = Vector3.zero;
        if (pController == null)
        {
            // An AI's heading comes from its root, which GameManager turns to the spawn point.
            headParent.localRotation = Quaternion.identity;
        }

        speedMultiplier = 1f;
        eatSpeedTimer = 0f;
        eatenCountForAcceleration = 0;
        bodyGainProgress = 0f;
        eatenObjectCount = 0;
        eatenTargetScore = 0f;
        totalFreeModePercentage = 0f;
        totalTargetScore = 0f;
        for (int i = 0; i < tempLevel.targetArray.Length; i++)
        {
            totalTargetScore += tempLevel.targetArray[i].eatScore;
        }

        gapOverTime = tempLevel.snakeBodyGap;
        currentGapTime = 0f;
        ClearBody();
        ApplyScale();
        BuildBody(currentLevel);
        UpdateScoreText();

        if (pController != null)
        {
            GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
            badgeSpriteRenderer.sprite =
                gameConfig.badgeQuestList[SaveManager.Instance.state.equippedBadgeIndex].badgeInGameSprite;
            badgeSpriteRenderer.gameObject.SetActive(true);
            RemoveLeftoverSnakes();
            GameManager.Instance.cameraController.ChangeZoom(currentLevel);
        }
        else
        {
            if (badgeSpriteRenderer != null)
            {
                badgeSpriteRenderer.gameObject.SetActive(false);
            }

            if (enemyBrain != null)
            {
                enemyBrain.OnRoundStarted();
            }
        }
    }

    /// <summary>
    /// When the player's round starts, snakes eliminated in the last round leave for good, and a
    /// head-to-head duel starts with the player alone (its rival is spawned after this).
    /// </summary>
    private void RemoveLeftoverSnakes()
    {
        List<Snake> snakeList = GameManager.Instance.snakeList;
        bool isVersusMode = GameManager.Instance.IsVersusMode();
        for (int i = snakeList.Count - 1; i >= 0; i--)
        {
            if (snakeList[i] != this && (isVersusMode || snakeList[i].dieReason == DieReason.ELIMINATED))
            {
                snakeList[i].OnGameEnded(false, DieReason.GAME_FINISHED);
            }
        }
    }

    /// <summary>
    /// A snake taken again from the pool starts as a new rival.
    /// </summary>
    private void ResetForReuse()
    {
        isInPool = false;
        score = 0;
        isDead = false;
        isSkippedLevel = false;
        isStartingFromRevive = false;
        DisableCrown();
        if (enemyBrain != null)
        {
            enemyBrain.isFirstBetter = false;
            enemyBrain.isSecondBetter = false;
        }
    }

    void FixedUpdate()
    {
        float snakeDeltaTime = Time.deltaTime;
        if (isGhost)
        {
            GhostFixedUpdate(snakeDeltaTime);
            return;
        }

        if (isStopped || !IsPlayState() || (pController != null && !pController.isGoingForward))
        {
            return;
        }

        UpdateEatAcceleration(snakeDeltaTime);
        Move(snakeDeltaTime);
    }

    private static bool IsPlayState()
    {
        return GameManager.Instance.gameState == GameManager.GameState.GAME ||
               GameManager.Instance.gameState == GameManager.GameState.TUTORIAL;
    }

    /// <summary>
    /// Moves the head along headParent's forward and lets the body follow: at every gap boundary
    /// each part takes the place the part ahead (or the head) held.
    /// </summary>
    private void Move(float snakeDeltaTime)
    {
        thisTransform.localPosition += GetLocalHeading() * GetSpeed() * snakeDeltaTime;

        currentGapTime += snakeDeltaTime;
        if (currentGapTime > gapOverTime)
        {
            currentGapTime = snakeDeltaTime;
            for (int i = 0; i < bodyParts.Count; i++)
            {
                bodyParts[i].SetTargetPos();
            }
        }

        // Backwards, because a part may remove itself.
        for (int i = bodyParts.Count - 1; i >= 0; i--)
        {
            bodyParts[i].CustomFixedUpdate(snakeDeltaTime);
        }
    }

    private Vector3 GetLocalHeading()
    {
        Vector3 heading = rootTransform.InverseTransformDirection(headParent.forward);
        heading.y = 0f;
        return heading.normalized;
    }

    private float GetSpeed()
    {
        return (tempLevel.firstSpeed - (currentLevel - tempLevel.startLevel) * tempLevel.movementSpeedDifference) *
               speedMultiplier;
    }

    private float GetScale()
    {
        return tempLevel.firstScale - (currentLevel - tempLevel.startLevel) * tempLevel.snakeBodyScaleDifference;
    }

    /// <summary>
    /// Turns the head toward a direction on the ground; the rotation factor is a share of the
    /// remaining turn per second. Right after turning back off a wall the head holds its course.
    /// </summary>
    public void SteerTowards(Vector3 direction, float rotationSpeedFactor, float deltaTime)
    {
        direction.y = 0f;
        if (reflectedColliders.Count > 0 || direction.sqrMagnitude < 0.000001f)
        {
            return;
        }

        headParent.rotation = Quaternion.Slerp(headParent.rotation, Quaternion.LookRotation(direction),
            rotationSpeedFactor * deltaTime);
    }

    /// <summary>
    /// Each eaten object speeds the snake up for a while; eating again while fast makes the spell
    /// longer, up to maxEatenObjectCountForAcceleration objects.
    /// </summary>
    private void UpdateEatAcceleration(float snakeDeltaTime)
    {
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        float targetMultiplier = 1f;
        if (eatSpeedTimer > 0f)
        {
            eatSpeedTimer -= snakeDeltaTime;
            targetMultiplier = gameConfig.snakeEatAccelerationFactor;
        }
        else
        {
            eatenCountForAcceleration = 0;
        }

        float step = Mathf.Abs(gameConfig.snakeEatAccelerationFactor - 1f);
        if (gameConfig.snakeAccelerationTime > 0f)
        {
            step = step / gameConfig.snakeAccelerationTime * snakeDeltaTime;
        }

        speedMultiplier = Mathf.MoveTowards(speedMultiplier, targetMultiplier, step);
    }

    private void StartEatAcceleration()
    {
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        eatenCountForAcceleration =
            Mathf.Min(eatenCountForAcceleration + 1, gameConfig.maxEatenObjectCountForAcceleration);
        float share = 1f;
        if (gameConfig.maxEatenObjectCountForAcceleration > 1)
        {
            share = (eatenCountForAcceleration - 1) / (float) (gameConfig.maxEatenObjectCountForAcceleration - 1);
        }

        eatSpeedTimer = Mathf.Lerp(gameConfig.snakeMinEatSpeedTime, gameConfig.snakeMaxEatSpeedTime, share);
    }

    void OnTriggerEnter(Collider other)
    {
        if (isGhost || isStopped || !IsPlayState())
        {
            return;
        }

        if (System.Array.IndexOf(tempLevel.staticObjectsColliderArray, other) >= 0)
        {
            ReflectFrom(other);
            return;
        }

        Target target = other.GetComponent<Target>();
        if (target == null)
        {
            target = other.GetComponentInParent<Target>();
        }

        if (target == null || target.isEaten)
        {
            return;
        }

        Eat(target);
    }

    private void Eat(Target target)
    {
        target.Despawn(skinProperties, IsOnScreen(target.transform.position));
        eatenObjectCount++;
        eatenTargetScore += target.eatScore;
        if (totalTargetScore > 0f)
        {
            totalFreeModePercentage = eatenTargetScore / totalTargetScore * 100f;
        }

        int points = (int) (target.eatScore * tempLevel.scoreFactor);
        if (enemyBrain != null)
        {
            points = enemyBrain.LimitScoreGain(points);
        }

        GainScore(points);
        StartEatAcceleration();
    }

    /// <summary>
    /// A static object of the arena (a wall) turns the head back off its face, each object at most
    /// once per reflectCooldownWFS, and the head holds that course until then; the face is the
    /// side of its bounds the head came in from.
    /// </summary>
    private void ReflectFrom(Collider other)
    {
        if (reflectedColliders.Contains(other))
        {
            return;
        }

        Bounds bounds = other.bounds;
        Vector3 offset = headParent.position - bounds.center;
        Vector3 normal = Mathf.Abs(offset.x) * bounds.extents.z > Mathf.Abs(offset.z) * bounds.extents.x
            ? new Vector3(Mathf.Sign(offset.x), 0f, 0f)
            : new Vector3(0f, 0f, Mathf.Sign(offset.z));
        Vector3 heading = headParent.forward;
        heading.y = 0f;
        float into = Vector3.Dot(heading, normal);
        if (into < 0f)
        {
            headParent.rotation = Quaternion.LookRotation(heading - 2f * into * normal);
            StartCoroutine(ReflectCooldown(other));
        }
    }

    private System.Collections.IEnumerator ReflectCooldown(Collider other)
    {
        reflectedColliders.Add(other);
        yield return GameManager.Instance.reflectCooldownWFS;
        reflectedColliders.Remove(other);
    }

    private static bool IsOnScreen(Vector3 position)
    {
        Vector3 viewportPoint = GameManager.Instance.gameCamera.WorldToViewportPoint(position);
        return viewportPoint.z > 0f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f &&
               viewportPoint.y <= 1f;
    }

    /// <summary>
    /// Adds score and grows the body by it, as eating does.
    /// </summary>
    public void GainScore(int points)
    {
        if (points <= 0)
        {
            return;
        }

        score += points;
        UpdateScoreText();
        if (tempLevel.scoreFactor > 0f)
        {
            Grow(points / tempLevel.scoreFactor);
        }
    }

    /// <summary>
    /// Eaten score (before the level's scoreFactor) turns into body parts at the ratio of the
    /// first gain point above the current level, times bodyGainRatioFactor.
    /// </summary>
    private void Grow(float eatScore)
    {
        float ratio = 0f;
        for (int i = 0; i < tempLevel.bodyGainRatioPoints.Length; i++)
        {
            if (currentLevel < tempLevel.bodyGainRatioPoints[i].level)
            {
                ratio = tempLevel.bodyGainRatioPoints[i].ratio;
                break;
            }
        }

        bodyGainProgress += eatScore * ratio * GameManager.Instance.gameConfig.bodyGainRatioFactor;
        int parts = Mathf.FloorToInt(bodyGainProgress);
        if (parts > 0)
        {
            bodyGainProgress -= parts;
            LevelUp(parts);
        }
    }

    /// <summary>
    /// One level is one body part; new parts start at the tail and come out one gap after
    /// another. The level stops at maxLevel.
    /// </summary>
    public void LevelUp(int parts)
    {
        int added = 0;
        while (added < parts && currentLevel < tempLevel.maxLevel)
        {
            currentLevel++;
            Vector3 tailPosition = bodyParts.Count > 0
                ? bodyParts[bodyParts.Count - 1].startPosition
                : thisTransform.localPosition;
            AddBodyPart(tailPosition, added);
            added++;
        }

        if (added == 0)
        {
            return;
        }

        ApplyScale();
        if (pController != null)
        {
            GameManager.Instance.cameraController.ChangeZoom(currentLevel);
        }
    }

    private void ApplyScale()
    {
        if (isGhost)
        {
            thisTransform.localScale = GameManager.Instance.player.transform.localScale;
            for (int i = 0; i < bodyParts.Count; i++)
            {
                bodyParts[i].SetGhostScale();
            }

            return;
        }

        thisTransform.localScale = Vector3.one * GetScale();
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].SetScale();
        }
    }

    /// <summary>
    /// Lays the body out behind the head, one gap's travel apart.
    /// </summary>
    private void BuildBody(int count)
    {
        Vector3 step = -GetLocalHeading() * GetSpeed() * gapOverTime;
        for (int i = 0; i < count; i++)
        {
            AddBodyPart(thisTransform.localPosition + step * (i + 1), 0);
        }
    }

    private void AddBodyPart(Vector3 localPosition, int gapDelayCount)
    {
        GameObject part = PoolManager.Instance.Spawn(GameManager.BodyPartPoolName, rootTransform);
        part.transform.localPosition = localPosition;
        part.transform.localRotation = Quaternion.identity;
        SnakeBody snakeBody = part.GetComponent<SnakeBody>();
        if (!isGhost)
        {
            // A part the ghost used last is hidden and a trigger.
            snakeBody.skinCubeRenderer.enabled = true;
            snakeBody.thisCollider.isTrigger = false;
        }

        bodyParts.Add(snakeBody);
        snakeBody.SetBodyPart(bodyParts.Count - 1, gapDelayCount, false);
        if (isGhost)
        {
            snakeBody.SetGhostScale();
        }
    }

    public void RemoveBodyPart(GameObject part, int order)
    {
        PoolManager.Instance.Despawn(GameManager.BodyPartPoolName, part);
        bodyParts.RemoveAt(order);
        for (int i = order; i < bodyParts.Count; i++)
        {
            bodyParts[i].myOrder = i;
        }
    }

    private void ClearBody()
    {
        for (int i = bodyParts.Count - 1; i >= 0; i--)
        {
            PoolManager.Instance.Despawn(GameManager.BodyPartPoolName, bodyParts[i].gameObject);
        }

        bodyParts.Clear();
    }

    public void SetName(string name)
    {
        snakeName = name;
        nameText.text = name;
    }

    public void UpdateScoreText()
    {
        scoreText.text = GameManager.Instance.ScoreToString(score);
    }

    /// <summary>
    /// The default skin is worn in one of GameManager.snakeProperties' colours; other skins bring
    /// their own properties.
    /// </summary>
    public void SetSnakeSkin(SkinController skin, int colorIndex)
    {
        EnsureInit();
        equippedSkin = skin;
        skinProperties = skin.isDefaultSkin ? GameManager.Instance.snakeProperties[colorIndex] : skin.properties;
        snakeMaterial = skinProperties.snakeMaterial;

        if (headRenderer != null)
        {
            headRenderer.material = snakeMaterial;
        }

        if (headMeshFilter != null)
        {
            headMeshFilter.mesh = skin.cubeMesh;
        }

        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].SetMeshAndMaterial(skin.cubeMesh, snakeMaterial);
        }
    }

    public void ActivateCrown(int rank)
    {
        for (int i = 0; i < crownObjects.Length; i++)
        {
            crownObjects[i].SetActive(i == rank - 1);
        }
    }

    public void DisableCrown()
    {
        for (int i = 0; i < crownObjects.Length; i++)
        {
            crownObjects[i].SetActive(false);
        }
    }

    public void SaveFreeModePlayerValues()
    {
        SaveManager.Instance.SetBestFreeModePercentage(totalFreeModePercentage);
        SaveManager.Instance.SetLastFreeModePercentage(totalFreeModePercentage);
    }

    public void SaveClassicModePlayerValues(int levelCount)
    {
        SaveManager.Instance.SetBestScore(score);
        SaveManager.Instance.SetLastScore(score);
        SaveManager.Instance.SetBestLevel(levelCount);
        SaveManager.Instance.SetBestEatenObjectCountInLevel(eatenObjectCount, GameManager.Instance.GetCurrentLevelId());
    }

    public void OnGameStopped()
    {
        isStopped = true;
    }

    /// <summary>
    /// Every snake leaves the arena at a round's end. AIs moving on (NEXT_LEVEL, or a REVIVE that
    /// comes off) wait inactive in snakeList for the next StartGame; eliminated ones wait there
    /// dead for the time-out leaderboard; finished ones go back to the pool. The player keeps its
    /// score through a run, goes back to its menu state and leaves snakeList when the run is
    /// finished.
    /// </summary>
    public void OnGameEnded(bool resetZoom, DieReason reason)
    {
        EnsureInit();
        dieReason = reason;
        isStopped = true;
        ClearBody();

        if (pController != null)
        {
            pController.Stop();
            pController.DisableInput();
            if (reason == DieReason.ELIMINATED)
            {
                isDead = true;
            }
            else if (reason == DieReason.GAME_FINISHED)
            {
                score = 0;
                isStartingFromRevive = false;
                DisableCrown();
                GameManager.Instance.snakeList.Remove(this);
            }

            rootTransform.gameObject.SetActive(false);
            if (resetZoom)
            {
                thisTransform.position = GameManager.Instance.GetRandomCameraMenuPos(MenuLevelIndex);
                GameManager.Instance.cameraController.ResetZoom(MenuLevelIndex);
            }

            return;
        }

        if (reason == DieReason.REVIVE)
        {
            GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
            if (Random.value < gameConfig.AIReviveChance)
            {
                score = (int) (score * gameConfig.AIReviveScoreRate);
                UpdateScoreText();
            }
            else
            {
                reason = DieReason.GAME_FINISHED;
            }
        }

        if (reason == DieReason.GAME_FINISHED)
        {
            isDead = true;
            isInPool = true;
            DisableCrown();
            GameManager.Instance.snakeList.Remove(this);
            // Its arrow goes back to the pool with it, so a snake taken again gets one new arrow.
            SnakeArrowIndicator arrow = GameManager.Instance.snakeArrowIndicatorList.Find(x => x.mySnake == this);
            if (arrow != null)
            {
                GameManager.Instance.snakeArrowIndicatorList.Remove(arrow);
                PoolManager.Instance.Despawn(GameManager.SnakeArrowIndicatorPoolName, arrow.gameObject);
            }

            PoolManager.Instance.Despawn(GameManager.SnakePoolName, rootTransform.gameObject);
            return;
        }

        if (reason == DieReason.ELIMINATED)
        {
            isDead = true;
        }

        rootTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// The ghost guide heads from the player's place to the tutorial's current target, shows it
    /// eaten for a moment, restores it and starts over. Each start and each finish of that loop
    /// counts in TutorialLines.loopStartFinishCounter, which lets a touch resume the tutorial.
    /// </summary>
    public void SetGhostTarget(Target target)
    {
        EnsureInit();
        if (ghostTarget != null && isGhostTargetShownEaten && !ghostTarget.isEaten)
        {
            ghostTarget.ResetForGhost();
        }

        ghostTarget = target;
        if (gameObject.activeInHierarchy)
        {
            RestartGhostLoop();
        }
    }

    private void RestartGhostLoop()
    {
        Snake player = GameManager.Instance.player;
        tempLevel = GameManager.Instance.GetCurrentLevel();
        currentLevel = tempLevel.startLevel;
        isGhostTargetShownEaten = false;
        ghostEatenTimer = 0f;
        speedMultiplier = 1f;

        rootTransform.position = player.transform.position;
        rootTransform.rotation = Quaternion.identity;
        thisTransform.localPosition = Vector3.zero;
        headParent.rotation = player.headParent.rotation;

        gapOverTime = tempLevel.snakeBodyGap;
        currentGapTime = 0f;
        ClearBody();
        ApplyScale();
        BuildBody(currentLevel);
        GameManager.Instance.tutorialLines.loopStartFinishCounter++;
    }

    private void GhostFixedUpdate(float snakeDeltaTime)
    {
        if (ghostTarget == null)
        {
            return;
        }

        if (isGhostTargetShownEaten)
        {
            ghostEatenTimer -= snakeDeltaTime;
            if (ghostEatenTimer <= 0f)
            {
                if (!ghostTarget.isEaten)
                {
                    ghostTarget.ResetForGhost();
                }

                GameManager.Instance.tutorialLines.loopStartFinishCounter++;
                RestartGhostLoop();
            }

            return;
        }

        Vector3 toTarget = ghostTarget.transform.position - thisTransform.position;
        toTarget.y = 0f;
        SteerTowards(toTarget, GameManager.Instance.gameConfig.rotationSpeedFactorMax, snakeDeltaTime);
        Move(snakeDeltaTime);

        if (toTarget.magnitude <= GetGhostReach())
        {
            if (!ghostTarget.isEaten)
            {
                ghostTarget.EatWithGhost();
            }

            isGhostTargetShownEaten = true;
            ghostEatenTimer = GhostEatenShowTime;
        }
    }

    private float GetGhostReach()
    {
        Vector3 extents = ghostTarget.meshRenderer.bounds.extents;
        return Mathf.Max(extents.x, extents.z) + thisTransform.localScale.x * 0.5f;
    }
}
