/*
 * Restarts the paused tutorial snake when this UI element is touched or dragged. Both handlers
 * need the game paused, the tutorial unfinished and TutorialLines' loop counter at least 1.
 * StartSnake then resumes play in tutorial state, and gives back control only after the camera
 * unfocus completes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class TutorialControls : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameManager.Instance.gameState == GameManager.GameState.PAUSED && !SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.tutorialLines.loopStartFinishCounter >= 1 && GameManager.Instance.tutorialLines.isFirstDown)
        {
            StartSnake();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // A drag counts only once the pointer is more than 150 screen units from where it was held
        // when the new target was focused, so a finger still down from the last move does not
        // restart at once.
        if (Vector2.Distance(eventData.position, GameManager.Instance.tutorialLines.stoppedDragPosition) > 150 && GameManager.Instance.gameState == GameManager.GameState.PAUSED && !SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.tutorialLines.loopStartFinishCounter >= 1)
        {
            StartSnake();
        }
    }

    public void StartSnake()
    {
        GameManager.Instance.ResumeGame(GameManager.GameState.TUTORIAL);
        // Clearing the flag stops another pointer-down from calling StartSnake until TutorialLines
        // sets it back.
        GameManager.Instance.tutorialLines.isFirstDown = false;

        // Input, forward motion and closing the controls hint all wait for the camera callback, so
        // the snake does not move while the camera is still leaving the target.
        GameManager.Instance.cameraController.DisableFocus(() =>
        {
            GameManager.Instance.playerController.EnableInput();
            GameManager.Instance.playerController.GoForward();
            UIManager.Instance.tutorialPanel.CloseControlsInfo();
        });
    }
}
