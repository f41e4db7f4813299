using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the time-out panel's leaderboard: place, name and score of a snake in its skin's
/// leaderboard colours. An eliminated row lights the skull of its slot.
/// </summary>
public class LevelCompletedLeaderboardItem : MonoBehaviour
{
    public Image frontImage;
    public Image bottomImage;
    public TextMeshProUGUI placeText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI scoreText;
    public GameObject playerIndicator;

    [HideInInspector] public int snakeId;

    /// <summary>
    /// index is the snake's place in GameManager's listedIds, 0 for the first.
    /// </summary>
    public void SetProperties(Snake snake, int index, bool isEliminated = false)
    {
        snakeId = snake.id;
        frontImage.color = snake.equippedSkin.properties.leaderboardFrontColor;
        bottomImage.color = snake.equippedSkin.properties.leaderboardBottomColor;
        placeText.text = (index + 1).ToString();
        nameText.text = snake.snakeName;
        scoreText.text = GameManager.Instance.scoreStringList[index];
        SetActivePlayerIndicator(false);

        if (isEliminated)
        {
            UIManager.Instance.timeOutPanel.leaderboardSkullRectTransformArray[index].gameObject.SetActive(true);
        }
    }

    public void SetActivePlayerIndicator(bool isActive)
    {
        playerIndicator.SetActive(isActive);
    }
}
