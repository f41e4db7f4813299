/*
 * Runs a scripted tutorial in which the snake must eat the targets in targetArray in order, while
 * a ghost snake shows each one. CustomStart sets up the first target, the bobbing indicator and a
 * delayed skip button. Update then moves to the next target in each frame where the current one is
 * eaten. When the head enters this trigger the game pauses, and TutorialControls resumes it using
 * isFirstDown, stoppedDragPosition and loopStartFinishCounter as shared state. Eating the last
 * target or pressing skip calls FinishTutorial, which saves, logs analytics and starts the real
 * game a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DalraVo.TransportLayer;
using DG.Tweening;
using TMPro;

public class TutorialLines : MonoBehaviour
{
    private const string FINISHED_TUTORIAL_KEY = "FinishedTutorial";

    private List<GameObject> lineObjects;

    public Transform spawnPoint;
    public Transform targetIndicator;
    public MeshCollider meshCollider;
    public GameObject skipButton;
    public Target[] targetArray;
    public GameObject ghost;
    public Animator ghostAnimator;

    [HideInInspector]
    public Collider pauseCollider;
    [HideInInspector]
    public Target currentTarget;

    private Tweener targetIndicatorTween;
    private Tween skipButtonTween;
    private int currentTargetIndex = 0;
    [HideInInspector]
    public int loopStartFinishCounter;
    [HideInInspector]
    public bool isStarted;
    [HideInInspector]
    public bool isFirstDown = true;
    [HideInInspector]
    public Vector2 stoppedDragPosition;
    private bool firstTargetEaten = false;
    private Snake ghostSnake;
    /// <summary>
    /// Seconds spent in the started tutorial, summed in Update; saved only when the tutorial is
    /// completed, not when skipped.
    /// </summary>
    private float tutorialTime;

    private void OnEnable()
    {
        isStarted = false;
        targetIndicator.gameObject.SetActive(false);
    }

    public void CustomStart()
    {
        pauseCollider = GetComponent<Collider>();
        pauseCollider.enabled = true;
        currentTargetIndex = 0;
        ghostSnake = ghostAnimator.GetComponent<Snake>();
        currentTarget = targetArray[currentTargetIndex];
        ghostSnake.SetGhostTarget(currentTarget);
        lineObjects = new List<GameObject>();

        // Collects every child except the last one, in index order.
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            lineObjects.Add(transform.GetChild(i).gameObject);
        }

        // Killing the earlier tween keeps a repeated CustomStart from leaving two loops moving the
        // indicator.
        if (targetIndicatorTween != null)
        {
            targetIndicatorTween.Kill(false);
        }

        if (GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            // Places the indicator one unit above the target's mesh height; a mesh 2 units tall
            // puts it at local y 3, and the relative yoyo tween then bobs it between 3 and 4 every
            // half second.
            targetIndicator.localPosition = new Vector3(currentTarget.transform.localPosition.x,
            currentTarget.meshRenderer.bounds.size.y + 1, currentTarget.transform.localPosition.z);

            targetIndicatorTween = targetIndicator.DOLocalMoveY(1, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
            // The snake is sent forward with input disabled, so the player cannot steer until
            // StartSnake enables input again.
            GameManager.Instance.playerController.GoForward();
            GameManager.Instance.playerController.DisableInput();
            skipButton.SetActive(false);
            // Shows the skip button after 20 seconds; the handle is kept so FinishTutorial can
            // cancel it.
            skipButtonTween = DOVirtual.DelayedCall(20f, () => skipButton.SetActive(true));
        }

        isStarted = true;
    }

    private void Update()
    {
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            if (isStarted)
            {
                tutorialTime += Time.deltaTime;

                // Only one step is taken per frame; if the next target is already eaten, the
                // following frame sees it as eaten and advances again, so eaten targets are passed
                // one per frame.
                if (currentTarget.isEaten)
                {
                    if (currentTargetIndex < targetArray.Length - 1)
                    {
                        if (!firstTargetEaten)
                        {
                            firstTargetEaten = true;
                        }

                        currentTargetIndex++;
                        currentTarget = targetArray[currentTargetIndex];

                        if (!currentTarget.isEaten)
                        {
                            targetIndicatorTween.Kill(false);

                            targetIndicator.localPosition = new Vector3(currentTarget.transform.localPosition.x,
                            currentTarget.meshRenderer.bounds.size.y + 1, currentTarget.transform.localPosition.z);

                            targetIndicatorTween = targetIndicator.DOLocalMoveY(1, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                            GameManager.Instance.cameraController.FocusToPosition(currentTarget.transform.position, 1.3f, null);

                            // If the mouse or touch is still held, its position is stored so
                            // TutorialControls.OnDrag waits for a 150-unit move before restarting.
                            if (Input.GetMouseButton(0))
                            {
                                stoppedDragPosition = Input.mousePosition;
                            }

                            isFirstDown = true;
                        }

                        ghostAnimator.SetTrigger("NextObject");
                        ghostSnake.SetGhostTarget(currentTarget);
                    }
                    else
                    {
                        if (!SaveManager.Instance.state.isTutorialFinished)
                        {
                            ghost.SetActive(false);
                            UIManager.Instance.tutorialPanel.ShowTutorialFinishText();
                            FinishTutorial(false);
                        }
                    }
                }
            }
        }
    }

    private IEnumerator StartGameCoroutine()
    {
        yield return new WaitForSeconds(1f);

        StartGame();
    }

    private void StartGame()
    {
        UIManager.Instance.tutorialPanel.HideTutorialFinishText();
        // Ends the tutorial run as finished before starting level 0 in one-level mode.
        GameManager.Instance.player.OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        GameManager.Instance.StartGame(0, GameManager.StartGameType.ONE_LEVEL);
    }

    public void FinishTutorial(bool skipped)
    {
        // Everything below runs only while the saved state reports the tutorial unfinished.
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            if (skipButtonTween != null)
            {
                skipButtonTween.Kill(false);
            }

            skipButton.SetActive(false);
            SaveManager.Instance.FinishTutorial();
            targetIndicator.gameObject.SetActive(false);
            GameManager.Instance.playerController.DisableInput();
            GameManager.Instance.playerController.Stop();
            GameManager.Instance.player.OnGameStopped();
            GameManager.Instance.PauseGame();
            // Zeroing the counter keeps TutorialControls from resuming the snake once the tutorial
            // is stopped.
            loopStartFinishCounter = 0;
            UIManager.Instance.tutorialPanel.TutorialTextCloseAnim();
            AppTrackingAnalyticUtility.TutorialCompletedEvent();

            // A skip is stored in saved state and analytics; a completion stores tutorialTime
            // instead.
            if (skipped)
            {
                SaveManager.Instance.SkipTutorial();

                AnalyticUtility.SendEvent("GD_Player_Tutorial_Skipped", AnalyticPlatform.GameAnalytics);
                AnalyticUtility.LogGD_PlayerEvent("Tutorial", "Skipped");
            }
            else
            {
                SaveManager.Instance.SetTutorialTime(tutorialTime);

                AnalyticUtility.SendEvent("GD_Player_Tutorial_Completed", AnalyticPlatform.GameAnalytics);
                AnalyticUtility.LogGD_PlayerEvent("Tutorial", "Completed");
            }

            // The real game starts one second later, which leaves time for the finish text and the
            // closing animation.
            StartCoroutine(StartGameCoroutine());
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            // When the head enters this collider, play pauses with the camera on the current
            // target and the ghost showing. The collider is disabled so the pause happens once.
            // The counter is zeroed so TutorialControls waits until it is raised to at least 1.
            if (other.CompareTag("HeadTrigger"))
            {
                GameManager.Instance.cameraController.FocusToPosition(currentTarget.transform.position, 1f, null);
                pauseCollider.enabled = false;
                loopStartFinishCounter = 0;
                GameManager.Instance.playerController.Stop();
                GameManager.Instance.PauseGame();
                ghost.SetActive(true);
                isFirstDown = true;
            }
        }
    }

    /// <summary>
    /// Calls OnDrawMesh on each target not yet eaten and leaves eaten ones as they are.
    /// </summary>
    public void SaveTargetTransforms()
    {
        for (int i = 0; i < targetArray.Length; i++)
        {
            if (!targetArray[i].isEaten)
            {
                targetArray[i].OnDrawMesh();
            }
        }
    }
}
