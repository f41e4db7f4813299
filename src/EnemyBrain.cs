using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An AI snake's mind: it steers to the nearest uneaten targets of the arena (sometimes a chain of
/// several close ones) and keeps what it eats times its role factor for the round: its better
/// factor when flagged better (and in head-to-head duels), so it leads a player eating as much;
/// its loser factor in the round whose index is its failLevelId; else one over its winner factor,
/// so it trails. Every AIRandomScoreInterval share of the round time it also gains an
/// AIRandomScore share of the level's targetEatScoreMean (times loserAIRandomScoreFactor for the
/// loser). The loser's round gain stops at the round's limitScoreForLoserAI and keeps it under
/// every other rival still playing, so it ranks below them and is eliminated unless the player
/// ranks lower.
/// </summary>
public class EnemyBrain : MonoBehaviour
{
    // Seconds after which a target not reached is given up for another.
    private const float MaxChaseTime = 4f;
    // How close an AI must come to a spawn point it wanders to when no target is left.
    private const float WanderReachDistance = 2f;

    [HideInInspector] public int failLevelId;
    [HideInInspector] public float multipleTargetingChance;
    [HideInInspector] public float loserAIScoreFactor;
    [HideInInspector] public float winnerAIScoreFactor;
    [HideInInspector] public float betterAIScoreFactor;
    [HideInInspector] public bool isFirstBetter;
    [HideInInspector] public bool isSecondBetter;

    private Snake snake;
    private readonly List<Target> targetQueue = new List<Target>();
    private Target ignoredTarget;
    private Transform wanderPoint;
    private float chaseTimer;
    private float roundElapsedTime;
    private float scoreTimer;
    private float rotationSpeedFactor;
    private int roundStartScore;
    private bool isRoundPrepared;

    void Awake()
    {
        snake = GetComponent<Snake>();
    }

    /// <summary>
    /// Called by the snake when its round starts; the score plan is set at the round's first
    /// playing frame, after GameManager has handed out the roles.
    /// </summary>
    public void OnRoundStarted()
    {
        targetQueue.Clear();
        ignoredTarget = null;
        wanderPoint = null;
        chaseTimer = 0f;
        roundElapsedTime = 0f;
        isRoundPrepared = false;
        rotationSpeedFactor = Random.Range(GameManager.Instance.gameConfig.rotationSpeedFactorMin,
            GameManager.Instance.gameConfig.rotationSpeedFactorMax);
    }

    void Update()
    {
        if (GameManager.Instance.gameState != GameManager.GameState.GAME || snake.isDead)
        {
            return;
        }

        if (!isRoundPrepared)
        {
            PrepareRound();
        }

        roundElapsedTime += Time.deltaTime;
        Steer();

        scoreTimer -= Time.deltaTime;
        if (scoreTimer <= 0f)
        {
            scoreTimer = NextScoreInterval();
            GainRandomScore();
        }
    }

    private void PrepareRound()
    {
        roundStartScore = snake.score;
        isRoundPrepared = true;
        if (IsLoser())
        {
            // A score carried from earlier rounds is brought under the other rivals'.
            snake.score = Mathf.Max(0, Mathf.Min(snake.score, GetLoserMaxScore()));
            snake.UpdateScoreText();
            roundStartScore = snake.score;
        }

        scoreTimer = NextScoreInterval();
    }

    private float NextScoreInterval()
    {
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        return Random.Range(gameConfig.AIRandomScoreIntervalMinFactor, gameConfig.AIRandomScoreIntervalMaxFactor) *
               GameManager.Instance.GetCurrentLevelRoundTime();
    }

    private bool IsLoser()
    {
        return !GameManager.Instance.IsVersusMode() && failLevelId == GameManager.Instance.currentLevelCount - 1;
    }

    private bool IsBetter()
    {
        if (GameManager.Instance.IsVersusMode())
        {
            return true;
        }

        int round = GameManager.Instance.currentLevelCount - 1;
        GameManager.BetterAISetting[] settings = GameManager.Instance.betterAISettingsOfLevels;
        if (round < 0 || round >= settings.Length)
        {
            return false;
        }

        return (isFirstBetter && settings[round] != GameManager.BetterAISetting.NONE) ||
               (isSecondBetter && settings[round] == GameManager.BetterAISetting.DOUBLE);
    }

    private float GetRoleFactor()
    {
        return IsLoser() ? loserAIScoreFactor : IsBetter() ? betterAIScoreFactor : 1f / winnerAIScoreFactor;
    }

    /// <summary>
    /// The highest score the loser may reach this round: its round start plus the round's
    /// limitScoreForLoserAI (when set), and one under every other rival still playing.
    /// </summary>
    private int GetLoserMaxScore()
    {
        GameManager gameManager = GameManager.Instance;
        int maxScore = int.MaxValue;
        float limit = gameManager.GetCurrentLevel().limitScoreForLoserAI;
        if (gameManager.gameType == GameManager.GameType.CLASSIC && gameManager.currentLevelCount >= 1 &&
            gameManager.currentLevelCount <= gameManager.gameConfig.levelConfigList.Count)
        {
            limit = gameManager.gameConfig.levelConfigList[gameManager.currentLevelCount - 1].limitScoreForLoserAI;
        }

        if (limit > 0f)
        {
            maxScore = roundStartScore + (int) limit;
        }

        List<Snake> snakeList = gameManager.snakeList;
        for (int i = 0; i < snakeList.Count; i++)
        {
            Snake other = snakeList[i];
            if (other != snake && other.enemyBrain != null && !other.isDead && !other.enemyBrain.IsLoser())
            {
                maxScore = Mathf.Min(maxScore, other.score - 1);
            }
        }

        return maxScore;
    }

    private int CapGain(int gain)
    {
        if (!IsLoser())
        {
            return gain;
        }

        return Mathf.Clamp(GetLoserMaxScore() - snake.score, 0, gain);
    }

    /// <summary>
    /// The score an eaten object's points add: times the role factor, capped for the loser.
    /// </summary>
    public int LimitScoreGain(int gain)
    {
        if (!isRoundPrepared)
        {
            PrepareRound();
        }

        return CapGain((int) (gain * GetRoleFactor()));
    }

    private void GainRandomScore()
    {
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        float gain = Random.Range(gameConfig.AIRandomScoreMinFactor, gameConfig.AIRandomScoreMaxFactor) *
                     GameManager.Instance.GetCurrentLevel().targetEatScoreMean;
        if (IsLoser())
        {
            gain *= gameConfig.loserAIRandomScoreFactor;
        }

        snake.GainScore(CapGain((int) gain));
    }

    private void Steer()
    {
        while (targetQueue.Count > 0 && targetQueue[0].isEaten)
        {
            targetQueue.RemoveAt(0);
            chaseTimer = 0f;
        }

        if (targetQueue.Count == 0)
        {
            ChooseTargets();
        }

        Vector3 destination;
        if (targetQueue.Count > 0)
        {
            chaseTimer += Time.deltaTime;
            if (chaseTimer > MaxChaseTime)
            {
                ignoredTarget = targetQueue[0];
                targetQueue.Clear();
                chaseTimer = 0f;
                return;
            }

            destination = targetQueue[0].transform.position;
        }
        else
        {
            Transform[] spawnPoints = GameManager.Instance.GetCurrentLevel().spawnPoints;
            if (spawnPoints.Length == 0)
            {
                return;
            }

            if (wanderPoint == null ||
                Vector3.Distance(wanderPoint.position, snake.thisTransform.position) < WanderReachDistance)
            {
                wanderPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
            }

            destination = wanderPoint.position;
        }

        snake.SteerTowards(destination - snake.thisTransform.position, rotationSpeedFactor, Time.deltaTime);
    }

    /// <summary>
    /// The nearest uneaten target; after multipleTargetingStartTime, with multipleTargetingChance,
    /// also the targets nearest after it, up to multipleTargetsCountFactor times the snake's level,
    /// within multipleTargetingAreaFactor times its scale of the first.
    /// </summary>
    private void ChooseTargets()
    {
        Target[] targets = GameManager.Instance.GetCurrentLevel().targetArray;
        Target first = FindNearest(targets, snake.thisTransform.position, Vector3.zero, float.MaxValue);
        if (first == null)
        {
            first = FindNearest(targets, snake.thisTransform.position, Vector3.zero, float.MaxValue, true);
        }

        if (first == null)
        {
            return;
        }

        targetQueue.Add(first);
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        if (roundElapsedTime < gameConfig.multipleTargetingStartTime || Random.value >= multipleTargetingChance)
        {
            return;
        }

        int count = Mathf.RoundToInt(gameConfig.multipleTargetsCountFactor * snake.currentLevel);
        float area = gameConfig.multipleTargetingAreaFactor * snake.thisTransform.localScale.x;
        while (targetQueue.Count < count)
        {
            Target next = FindNearest(targets, targetQueue[targetQueue.Count - 1].transform.position,
                first.transform.position, area);
            if (next == null)
            {
                break;
            }

            targetQueue.Add(next);
        }
    }

    private Target FindNearest(Target[] targets, Vector3 from, Vector3 areaCenter, float areaRadius,
        bool includeIgnored = false)
    {
        Target nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < targets.Length; i++)
        {
            Target target = targets[i];
            if (target.isEaten || targetQueue.Contains(target) || (!includeIgnored && target == ignoredTarget))
            {
                continue;
            }

            Vector3 position = target.transform.position;
            if (areaRadius < float.MaxValue && Vector3.Distance(position, areaCenter) > areaRadius)
            {
                continue;
            }

            float distance = (position - from).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = target;
            }
        }

        return nearest;
    }
}
