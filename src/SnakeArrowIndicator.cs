/*
 * Draws a screen-edge arrow for one snake, with its name and, for the first three entries of
 * GameManager's listedIds, a gold, silver or bronze crown. SetSnake stores the snake, copies its
 * skin colour and name, and lifts the crown above the name. Each frame Update runs CheckAndUpdate,
 * but only in the GAME state while the snake is alive. CheckAndUpdate projects the snake into
 * viewport space and hides the arrow when the snake is on screen. It also hides the arrow when the
 * snake is neither crowned nor near the player. Otherwise SetArrowPositionAndRotation clamps the
 * arrow inside the canvas edges and turns it toward the snake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SnakeArrowIndicator : MonoBehaviour
{
    /// <summary>
    /// Scaled by cameraController.offsetFactor, this gives the world distance within which an
    /// uncrowned snake still gets an arrow; with offsetFactor 2 that is 180 units.
    /// </summary>
    private float viewportOffset = 90;

    public Sprite goldCrownSprite;
    public Sprite silverCrownSprite;
    public Sprite bronzeCrownSprite;
    [HideInInspector] public Snake mySnake;

    private TextMeshProUGUI snakeNameText;
    private RectTransform thisRectTransform;
    private RectTransform crownRectTransform;
    private Vector2 tempViewportPoint;
    private Vector2 tempAnchoredPosition;
    private Image thisImage;
    private Image crownImage;
    private float viewportArrowOffset;
    private float angleToCamera;
    private Vector3 tempAnchoredPos;

    void Awake()
    {
        thisRectTransform = GetComponent<RectTransform>();
        thisImage = GetComponent<Image>();
        snakeNameText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        crownImage = transform.GetChild(1).GetComponent<Image>();
        crownRectTransform = crownImage.GetComponent<RectTransform>();

        // Margin in canvas units kept between the arrow and each canvas edge: half the arrow's
        // width plus 20, so a 100-wide arrow gives 70.
        viewportArrowOffset = thisRectTransform.sizeDelta.x / 2 + 20;

        thisRectTransform.localScale = Vector3.one;
    }

    void OnEnable()
    {
        // Starts hidden, so nothing shows until CheckAndUpdate decides the snake needs an arrow.
        SetActive(false);
    }

    void Update()
    {
        // In any other state, or once the snake is dead, the arrow, name and crown are hidden.
        if (GameManager.Instance.gameState == GameManager.GameState.GAME && !mySnake.isDead)
        {
            CheckAndUpdate();
        }
        else
        {
            SetActive(false);
        }
    }

    private void CheckAndUpdate()
    {
        // Viewport coordinates run from 0 to 1 across the visible screen on each axis.
        tempViewportPoint = GameManager.Instance.gameCamera.WorldToViewportPoint(mySnake.transform.position);

        // Angle, in the camera's z-y plane, between up and the direction from the snake to the
        // camera; it is compared with the camera's pitch to tell whether the snake lies behind the
        // camera.
        angleToCamera = Vector2.SignedAngle(new Vector2(
               GameManager.Instance.gameCamera.transform.position.z - mySnake.transform.position.z,
               GameManager.Instance.gameCamera.transform.position.y - mySnake.transform.position.y),
               Vector2.up);

        // A point behind the camera projects mirrored through the screen centre, so flipping both
        // axes puts the arrow on the snake's real side; for example, 0.2 becomes 0.8.
        if (angleToCamera > GameManager.Instance.gameCamera.transform.eulerAngles.x)
        {
            tempViewportPoint.x = 1 - tempViewportPoint.x;
            tempViewportPoint.y = 1 - tempViewportPoint.y;
        }

        // Only a point strictly inside 0..1 on both axes counts as visible; a value of exactly 0
        // or 1 still gets an arrow.
        if (tempViewportPoint.x > 0 && tempViewportPoint.x < 1 && tempViewportPoint.y > 0 && tempViewportPoint.y < 1)
        {
            SetActive(false);
        }
        else if (mySnake.id == GameManager.Instance.listedIds[0] || mySnake.id == GameManager.Instance.listedIds[1] || mySnake.id == GameManager.Instance.listedIds[2]
               || Vector3.Distance(GameManager.Instance.player.transform.position, mySnake.transform.position) <= GameManager.Instance.cameraController.offsetFactor * viewportOffset)
        {
            // listedIds needs at least three entries for these lookups. Ranked snakes get their
            // crown wherever they are, while snakes that are only near the player get an arrow
            // with no crown.
            if (mySnake.id == GameManager.Instance.listedIds[0])
            {
                ActivateCrown(goldCrownSprite);
            }
            else if (mySnake.id == GameManager.Instance.listedIds[1])
            {
                ActivateCrown(silverCrownSprite);
            }
            else if (mySnake.id == GameManager.Instance.listedIds[2])
            {
                ActivateCrown(bronzeCrownSprite);
            }
            else
            {
                DisableCrown();
            }

            // Shows the arrow first, so that it is visible when it is placed and turned below.
            SetActive(true);
            SetArrowPositionAndRotation();
        }
        else
        {
            SetActive(false);
        }
    }

    private void SetArrowPositionAndRotation()
    {
        // The margin is turned into a viewport fraction before the comparison. On a 1080-wide
        // canvas with a margin of 70, the cutoff is about 0.065: x 0.02 clamps to 70, x 1.3 clamps
        // to 1010 and x 0.5 maps to 540. Multiplying viewport by canvas size treats the anchored
        // position as an offset from the lower-left corner.
        if (tempViewportPoint.x < viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.x)
        {
            tempAnchoredPosition.x = viewportArrowOffset;
        }
        else if (tempViewportPoint.x > 1 - viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.x)
        {
            tempAnchoredPosition.x = GameManager.Instance.canvasRectTransform.sizeDelta.x - viewportArrowOffset;
        }
        else
        {
            tempAnchoredPosition.x = tempViewportPoint.x * GameManager.Instance.canvasRectTransform.sizeDelta.x;
        }

        // Same clamping on the vertical axis, using the canvas height.
        if (tempViewportPoint.y < viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.y)
        {
            tempAnchoredPosition.y = viewportArrowOffset;
        }
        else if (tempViewportPoint.y > 1 - viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.y)
        {
            tempAnchoredPosition.y = GameManager.Instance.canvasRectTransform.sizeDelta.y - viewportArrowOffset;
        }
        else
        {
            tempAnchoredPosition.y = tempViewportPoint.y * GameManager.Instance.canvasRectTransform.sizeDelta.y;
        }

        thisRectTransform.anchoredPosition = tempAnchoredPosition;
        // Angle from the screen centre (0.5, 0.5) to the flipped or unflipped viewport point, so
        // the arrow points outward at the snake. A point at (1.2, 0.5) gives 0°, and (0.5, -0.3)
        // gives -90°.
        thisRectTransform.localRotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, tempViewportPoint - Vector2.one / 2f));
    }

    /// <summary>
    /// Must run before the first Update, which reads mySnake every frame. The arrow and name take
    /// the colour of the skin's targetEatMaterial.
    /// </summary>
    public void SetSnake(Snake snake)
    {
        this.mySnake = snake;

        thisImage.color = mySnake.equippedSkin.properties.targetEatMaterial.color;
        snakeNameText.text = mySnake.snakeName;
        snakeNameText.color = thisImage.color;

        tempAnchoredPos = crownRectTransform.anchoredPosition;
        float tempOffset = 0;
        // Adds 20 per character in the first half of the name, so the offset is 20 × (Length / 2)
        // with integer division. For "Viper", 5 / 2 = 2 gives 40; with a 60-wide crown the crown
        // sits at y = 40 + 30 + 15 = 85.
        foreach (char item in mySnake.snakeName.Substring(0, mySnake.snakeName.Length / 2))
        {
            tempOffset += 20;
        }
        tempAnchoredPos.y = tempOffset + crownRectTransform.sizeDelta.x / 2 + 15;

        crownRectTransform.anchoredPosition = tempAnchoredPos;
    }

    /// <summary>
    /// Writes enabled only when it differs. Hiding also turns the crown off, but showing leaves the
    /// crown to ActivateCrown and DisableCrown, so an uncrowned snake stays crownless.
    /// </summary>
    private void SetActive(bool isActive)
    {
        if (thisImage.enabled != isActive)
        {
            thisImage.enabled = isActive;
        }
        if (snakeNameText.enabled != isActive)
        {
            snakeNameText.enabled = isActive;
        }
        if (isActive == false && crownImage.enabled == true)
        {
            crownImage.enabled = false;
        }
    }

    /// <summary>
    /// Turns the crown on if needed and swaps in the rank's sprite, so a snake whose rank changes
    /// shows the new crown on the next frame.
    /// </summary>
    private void ActivateCrown(Sprite sprite)
    {
        if (crownImage.enabled == false)
        {
            crownImage.enabled = true;
        }

        crownImage.sprite = sprite;
    }

    private void DisableCrown()
    {
        if (crownImage.enabled == true)
        {
            crownImage.enabled = false;
        }
    }
}
