using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bar of the in-game leaderboard: its snake's rank, name and score in the snake skin's
/// leaderboard colours, sitting in the GamePanel slot of that rank. The ranking is GameManager's
/// listedIds, which PrintScores rebuilds every frame while a round runs or is paused.
/// </summary>
public class InGameLeaderboardItem : MonoBehaviour
{
    public GameObject bar;
    public Image frontImage;
    public Image bottomImage;
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI scoreText;
    public GameObject playerIndicator;

    private Snake snake;

    public void SetSnake(Snake snake)
    {
        this.snake = snake;
        UpdateBar();
    }

    private void LateUpdate()
    {
        if (snake != null && (GameManager.Instance.gameState == GameManager.GameState.GAME ||
                              GameManager.Instance.gameState == GameManager.GameState.PAUSED))
        {
            UpdateBar();
        }
    }

    public void UpdateBar()
    {
        frontImage.color = snake.equippedSkin.properties.leaderboardFrontColor;
        bottomImage.color = snake.equippedSkin.properties.leaderboardBottomColor;
        playerIndicator.SetActive(snake.pController != null);

        int index = GameManager.Instance.listedIds.IndexOf(snake.id);
        Show(index, index < 0 ? null : GameManager.Instance.listedNames[index],
            index < 0 ? null : GameManager.Instance.scoreStringList[index]);
    }

    /// <summary>
    /// Before a round the bar waits in the slot of its snake's place in snakeList; bars of snakes
    /// no longer listed are hidden.
    /// </summary>
    public void SetParentToIdleLeaderboard()
    {
        Show(GameManager.Instance.snakeList.IndexOf(snake), snake.snakeName, snake.score.ToString());
    }

    private void Show(int index, string snakeName, string scoreString)
    {
        if (index < 0 || snake.isDead || IsReplaced())
        {
            bar.SetActive(false);
            return;
        }

        bar.SetActive(true);
        SetParent(index);
        rankText.text = (index + 1).ToString();
        nameText.text = snakeName;
        scoreText.text = scoreString;
    }

    private void SetParent(int slotIndex)
    {
        Transform[] slots = UIManager.Instance.gamePanel.leaderboardPositionArray;
        if (slotIndex < slots.Length && transform.parent != slots[slotIndex])
        {
            transform.SetParent(slots[slotIndex], false);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// A pooled snake handed to a later bar (a new rival of a follow-up round) belongs to that bar;
    /// this older one stays hidden.
    /// </summary>
    private bool IsReplaced()
    {
        int ownIndex = GameManager.Instance.leaderboardItemList.IndexOf(this);
        for (int i = ownIndex + 1; i < GameManager.Instance.leaderboardItemList.Count; i++)
        {
            if (GameManager.Instance.leaderboardItemList[i].snake == snake)
            {
                return true;
            }
        }

        return false;
    }
}
