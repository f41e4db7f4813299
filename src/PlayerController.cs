using UnityEngine;

/// <summary>
/// The player's steering, on the player's Snake: while input is on, a touch makes the snake go
/// forward and dragging from the press point turns it toward the drag's direction on the ground,
/// faster the further the drag, up to maxJoystickSize.
/// </summary>
public class PlayerController : MonoBehaviour
{
    private Snake snake;
    private bool isInputEnabled;
    private bool isPressed;
    private Vector2 pressPosition;

    public bool isGoingForward { get; private set; }

    void Awake()
    {
        snake = GetComponent<Snake>();
    }

    public void EnableInput()
    {
        isInputEnabled = true;
        // A finger already down counts as a touch and steers from where it is now.
        isPressed = Input.GetMouseButton(0);
        pressPosition = Input.mousePosition;
        if (isPressed)
        {
            GoForward();
        }
    }

    public void DisableInput()
    {
        isInputEnabled = false;
        isPressed = false;
    }

    public void Stop()
    {
        isGoingForward = false;
    }

    public void GoForward()
    {
        isGoingForward = true;
    }

    void Update()
    {
        if (!isInputEnabled || (GameManager.Instance.gameState != GameManager.GameState.GAME &&
                                GameManager.Instance.gameState != GameManager.GameState.TUTORIAL))
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            isPressed = true;
            pressPosition = Input.mousePosition;
            GoForward();
        }
        else if (!Input.GetMouseButton(0))
        {
            isPressed = false;
        }

        if (isPressed)
        {
            Steer();
        }
    }

    private void Steer()
    {
        GameManager.GameConfigs gameConfig = GameManager.Instance.gameConfig;
        Vector2 mousePosition = Input.mousePosition;
        Vector2 drag = mousePosition - pressPosition;
        float maxJoystickSize = gameConfig.maxJoystickSize;
        if (maxJoystickSize > 0f && drag.magnitude > maxJoystickSize)
        {
            // The press point follows the finger so the drag never exceeds the joystick size.
            drag = drag.normalized * maxJoystickSize;
            pressPosition = mousePosition - drag;
        }

        if (drag.sqrMagnitude <= 0f)
        {
            return;
        }

        // Screen right and up become the camera's right and forward on the ground.
        Transform cameraTransform = GameManager.Instance.gameCamera.transform;
        Vector3 right = Vector3.ProjectOnPlane(cameraTransform.right, Vector3.up).normalized;
        Vector3 forward = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up);
        if (forward.sqrMagnitude < 0.000001f)
        {
            forward = Vector3.ProjectOnPlane(cameraTransform.up, Vector3.up);
        }

        Vector3 direction = right * drag.x + forward.normalized * drag.y;
        float dragShare = maxJoystickSize > 0f ? drag.magnitude / maxJoystickSize : 1f;
        float rotationSpeedFactor = Mathf.Lerp(gameConfig.rotationSpeedFactorMin, gameConfig.rotationSpeedFactorMax,
            dragShare);
        snake.SteerTowards(direction, rotationSpeedFactor, Time.deltaTime);
    }
}
