using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// In-game HUD: round timers, the name of the snake now last, the countdown before play, the
/// controls hint, the in-game leaderboard slots and the parent of the off-screen snake arrows.
/// </summary>
public class GamePanel : Panel
{
    public GameObject inGameUI;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI classicTimerText;
    public TextMeshProUGUI classicTimerNameText;
    public TextMeshProUGUI respawnTimerText;
    public CanvasGroup controlsInfoCanvasGroup;
    public Transform[] leaderboardPositionArray;
    public Transform snakeArrowIndicators;

    public void SetTimerText(float time)
    {
        timerText.text = TimeToString(time);
    }

    public void SetClassicTimerText(float time)
    {
        classicTimerText.text = TimeToString(time);
    }

    public void SetClassicTimerNameTextAndColor(string snakeName, Color color, int id)
    {
        classicTimerNameText.text = snakeName;
        classicTimerNameText.color = color;
        classicTimerNameText.gameObject.SetActive(true);
    }

    public void SetRespawnTimerText(float time)
    {
        respawnTimerText.text = Mathf.CeilToInt(time).ToString();
    }

    public void ActiveRespawnTimerText(bool isActive)
    {
        respawnTimerText.gameObject.SetActive(isActive);
    }

    public void OpenControlsInfo()
    {
        controlsInfoCanvasGroup.alpha = 0;
        controlsInfoCanvasGroup.gameObject.SetActive(true);

        DOTween.To(() => controlsInfoCanvasGroup.alpha, x => controlsInfoCanvasGroup.alpha = x, 1, 0.2f);
    }

    public void CloseControlsInfo()
    {
        DOTween.To(() => controlsInfoCanvasGroup.alpha, x => controlsInfoCanvasGroup.alpha = x, 0, 0.2f)
            .OnComplete(() =>
            {
                controlsInfoCanvasGroup.gameObject.SetActive(false);
            });
    }

    public void OpenInGameUI()
    {
        // The last snake's name shows once GameManager first sets it in the round.
        classicTimerNameText.gameObject.SetActive(false);
        inGameUI.SetActive(true);
    }

    public void CloseInGameUI()
    {
        inGameUI.SetActive(false);
    }

    public void DisableEmptyLeaderboardPosition(int aliveSnakeCount)
    {
        for (int i = 0; i < leaderboardPositionArray.Length; i++)
        {
            leaderboardPositionArray[i].gameObject.SetActive(i < aliveSnakeCount);
        }
    }

    /// <summary>
    /// Whole seconds left, rounded up, as minutes and seconds: 44.2 shows as "0:45".
    /// </summary>
    private string TimeToString(float time)
    {
        int seconds = Mathf.CeilToInt(Mathf.Max(time, 0f));
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }
}
