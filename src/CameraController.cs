using DG.Tweening;
using UnityEngine;

/// <summary>
/// The game camera's rig: it follows the player, standing offsetFactor units back along the game
/// camera's view direction, zooms with the player's level, pans into place when a round starts,
/// and can look at a point for the tutorial. After it moves it records the pose of the targets
/// the frame shows, so an eaten target falls from where it was seen.
/// </summary>
public class CameraController : MonoBehaviour
{
    // Length of the pan into a round's play position.
    private const float HorizontalMovementTime = 1f;
    // Length of a zoom change.
    private const float ZoomTime = 0.5f;

    public float offsetFactor;

    private Tween zoomTween;
    private Tween horizontalTween;
    private Tween focusTween;
    private bool isMovingHorizontally;
    private float horizontalBlend;
    private Vector3 horizontalStartPosition;
    private Vector3 focusPosition;
    private float focusBlend;
    private float focusTime;

    public void SetOffsetFactor(float factor)
    {
        KillTween(zoomTween);
        offsetFactor = factor;
    }

    /// <summary>
    /// The menu view of an arena: its menu zoom, straight over the player.
    /// </summary>
    public void ResetZoom(int levelIndex)
    {
        KillTween(zoomTween);
        KillTween(horizontalTween);
        KillTween(focusTween);
        isMovingHorizontally = false;
        focusBlend = 0f;
        offsetFactor = GameManager.Instance.gameConfig.levels[levelIndex].cameraMenuZoom;
        transform.position = GetDesiredPosition();
    }

    /// <summary>
    /// The zoom of a snake level in the played arena: minZoom at startLevel, then
    /// cameraOffsetFactorIncrease per level, up to maxZoom.
    /// </summary>
    public void ChangeZoom(int snakeLevel)
    {
        GameManager.Level level = GameManager.Instance.GetCurrentLevel();
        float zoom = level.minZoom + (snakeLevel - level.startLevel) * level.cameraOffsetFactorIncrease;
        zoom = Mathf.Clamp(zoom, Mathf.Min(level.minZoom, level.maxZoom), Mathf.Max(level.minZoom, level.maxZoom));
        KillTween(zoomTween);
        zoomTween = DOTween.To(() => offsetFactor, x => offsetFactor = x, zoom, ZoomTime);
    }

    /// <summary>
    /// Pans into a round's play position over the player, leaving any tutorial focus.
    /// </summary>
    public void TweenHorizontalMovement(TweenCallback callback)
    {
        KillTween(horizontalTween);
        KillTween(focusTween);
        focusBlend = 0f;
        isMovingHorizontally = true;
        horizontalBlend = 0f;
        horizontalStartPosition = transform.position;
        horizontalTween = DOTween.To(() => horizontalBlend, x => horizontalBlend = x, 1f, HorizontalMovementTime)
            .SetEase(Ease.InOutQuad)
            .OnComplete(() =>
            {
                isMovingHorizontally = false;
                if (callback != null)
                {
                    callback();
                }
            });
    }

    /// <summary>
    /// Turns the view to a point over the given time and holds it there until DisableFocus.
    /// </summary>
    public void FocusToPosition(Vector3 position, float time, TweenCallback callback)
    {
        KillTween(focusTween);
        focusPosition = position;
        focusTime = time;
        focusTween = DOTween.To(() => focusBlend, x => focusBlend = x, 1f, time)
            .SetEase(Ease.InOutQuad)
            .OnComplete(callback);
    }

    /// <summary>
    /// Goes back to following the player, in the time the last focus took.
    /// </summary>
    public void DisableFocus(TweenCallback callback)
    {
        KillTween(focusTween);
        focusTween = DOTween.To(() => focusBlend, x => focusBlend = x, 0f, focusTime)
            .SetEase(Ease.InOutQuad)
            .OnComplete(callback);
    }

    private static void KillTween(Tween tween)
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill();
        }
    }

    private Vector3 GetDesiredPosition()
    {
        Vector3 lookPosition = Vector3.Lerp(GameManager.Instance.player.transform.position, focusPosition, focusBlend);
        return lookPosition - GameManager.Instance.gameCamera.transform.forward * offsetFactor;
    }

    void LateUpdate()
    {
        Vector3 desiredPosition = GetDesiredPosition();
        if (isMovingHorizontally)
        {
            transform.position = Vector3.Lerp(horizontalStartPosition, desiredPosition, horizontalBlend);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, desiredPosition,
                GameManager.Instance.gameConfig.cameraLerpFactor * Time.deltaTime);
        }

        SaveDrawnTargets();
    }

    private void SaveDrawnTargets()
    {
        if (!SaveManager.Instance.state.isTutorialFinished && GameManager.Instance.tutorialLines.isStarted)
        {
            GameManager.Instance.tutorialLines.SaveTargetTransforms();
        }

        Target[] targets = GameManager.Instance.GetCurrentLevel().targetArray;
        for (int i = 0; i < targets.Length; i++)
        {
            if (!targets[i].isEaten && targets[i].meshRenderer != null && targets[i].meshRenderer.isVisible)
            {
                targets[i].OnDrawMesh();
            }
        }
    }
}
