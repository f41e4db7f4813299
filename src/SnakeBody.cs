/*
 * Moves one segment of a snake along a chain. Each gap period the segment eases from startPosition
 * to targetPosition, the spot of the segment ahead, or of the snake itself for the first segment.
 * SetBodyPart finds the snake through the parent's first child and sets order, scale, skin and
 * ghost state. SetTargetPos starts a new gap by taking the current position as the start and
 * choosing the next target. CustomFixedUpdate interpolates using the snake's currentGapTime and
 * counts finished gaps, to turn on the collider or, for a fake segment, remove it.
 */
using UnityEngine;

public class SnakeBody : MonoBehaviour
{
    /// <summary>
    /// True only for order 0; that segment follows the snake's own transform instead of another
    /// segment.
    /// </summary>
    private bool isHead;
    private bool isFakeBodyPart;
    public MeshRenderer skinCubeRenderer;
    public MeshFilter thisMeshFilter;
    public Snake mySnake;
    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public BoxCollider thisCollider;
    public float health;
    public float maxHealth;
    public int myOrder;
    public Vector3 movementVelocity;
    public Vector3 startPosition;
    public Vector3 targetPosition;

    /// <summary>
    /// Counts finished gap periods, not physics steps; it is compared with gapDelayCount.
    /// </summary>
    private int fixedUpdateCount;
    /// <summary>
    /// Time built up toward the snake's gapOverTime, using the delta time passed into
    /// CustomFixedUpdate.
    /// </summary>
    private float gapTime;
    private int gapDelayCount;


    void Awake()
    {
        thisCollider = GetComponent<BoxCollider>();
        thisTransform = transform;
    }

    public void SetMeshAndMaterial(Mesh cubeMesh, Material cubeMaterial)
    {
        thisMeshFilter.mesh = cubeMesh;
        skinCubeRenderer.material = cubeMaterial;
    }

    public void SetBodyPart(int orderIndex, int gapDelayCount, bool isFakeBodyPart, bool isNew = true)
    {
        // The snake is taken from the first sibling under the same parent, so segments must share
        // a parent whose child 0 holds the Snake.
        mySnake = thisTransform.parent.GetChild(0).GetComponent<Snake>();
        // The collider stays off until the segment has waited out its gapDelayCount gaps, so a new
        // segment does not collide at spawn.
        thisCollider.enabled = false;
        // Both counters restart here, so the gap delay is counted from this call.
        fixedUpdateCount = 0;
        gapTime = 0;
        this.isFakeBodyPart = isFakeBodyPart;

        startPosition = thisTransform.localPosition;

        myOrder = orderIndex;
        this.gapDelayCount = gapDelayCount;
        if (myOrder == 0)
        {
            isHead = true;
        }
        else
        {
            isHead = false;
        }

        if (isHead)
        {
            targetPosition = mySnake.thisTransform.localPosition;
        }
        else
        {
            // Needs the segment ahead to be in bodyParts already at index myOrder - 1.
            targetPosition = mySnake.bodyParts[myOrder - 1].thisTransform.localPosition;
        }

        SetScale();

        // With no equipped skin, the current mesh and material are kept.
        if (mySnake.equippedSkin != null)
        {
            thisMeshFilter.mesh = mySnake.equippedSkin.cubeMesh;
            skinCubeRenderer.material = mySnake.snakeMaterial;
        }

        // A ghost segment starts hidden and as a trigger; CustomFixedUpdate turns the renderer
        // back on once the gap delay has passed.
        if (mySnake.isGhost)
        {
            skinCubeRenderer.enabled = false;
            thisCollider.isTrigger = true;
        }
    }

    public void SetScale()
    {
        // Shrinks by one step per level past the tier's start. With firstScale 1, startLevel 3,
        // currentLevel 5 and a step of 0.05, the scale is 1 - 2 × 0.05 = 0.9.
        float scale = mySnake.tempLevel.firstScale - (mySnake.currentLevel - mySnake.tempLevel.startLevel) * mySnake.tempLevel.snakeBodyScaleDifference;

        thisTransform.localScale = Vector3.one * scale;
        // Keeps x and z but matches the snake's height, so segments of a resized snake stay level
        // with it.
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, mySnake.thisTransform.localPosition.y, thisTransform.localPosition.z);
    }

    public void SetGhostScale()
    {
        thisTransform.localScale = mySnake.thisTransform.localScale;
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, mySnake.thisTransform.localPosition.y, thisTransform.localPosition.z);
    }

    public void CustomFixedUpdate(float snakeDeltaTime)
    {
        // Ghost segments keep moving in any state; other segments move only during GAME or
        // TUTORIAL.
        if (mySnake.isGhost || GameManager.Instance.gameState == GameManager.GameState.GAME || GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            gapTime += snakeDeltaTime;

            if (gapTime > mySnake.gapOverTime)
            {
                // Resets to this step's delta rather than 0, so the step that closed the gap also
                // counts toward the next one.
                gapTime = snakeDeltaTime;

                if (isFakeBodyPart)
                {
                    // A fake segment removes itself once it has lived gapDelayCount gaps.
                    if (fixedUpdateCount >= gapDelayCount)
                    {
                        mySnake.RemoveBodyPart(gameObject, myOrder);
                    }
                }
                else if (fixedUpdateCount >= gapDelayCount + 1)
                {
                    if (mySnake.isGhost && !skinCubeRenderer.enabled)
                    {
                        skinCubeRenderer.enabled = true;
                    }
                    if (!thisCollider.enabled)
                    {
                        thisCollider.enabled = true;
                    }
                }

                fixedUpdateCount++;
            }

            if (isFakeBodyPart)
            {
                // A fake segment eases from wherever it is now toward the point the segment ahead
                // started from this gap.
                thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition, mySnake.bodyParts[myOrder - 1].startPosition, mySnake.currentGapTime / mySnake.gapOverTime);
            }
            else
            {
                // The fraction comes from the snake's shared gap clock, so all segments move in
                // step; 0.05 of a 0.1 gap puts this segment halfway.
                thisTransform.localPosition = Vector3.Lerp(startPosition, targetPosition, mySnake.currentGapTime / mySnake.gapOverTime);
            }

            // Rotation is updated only while some camera sees the renderer; otherwise the segment
            // keeps its last facing.
            if (skinCubeRenderer.isVisible)
            {
                if (isHead)
                {
                    thisTransform.LookAt(mySnake.thisTransform);
                }
                else
                {
                    thisTransform.LookAt(mySnake.bodyParts[myOrder - 1].thisTransform);
                }
            }

        }
    }

    /// <summary>
    /// Begins a new gap. A normal segment aims at the predecessor's startPosition, so it trails one
    /// gap behind. The result depends on call order: if the predecessor was already re-aimed this
    /// round, its startPosition is where it is now.
    /// </summary>
    public void SetTargetPos()
    {
        startPosition = thisTransform.localPosition;

        if (isFakeBodyPart)
        {
            targetPosition = mySnake.bodyParts[myOrder - 1].thisTransform.localPosition;
        }
        else if (isHead)
        {
            targetPosition = mySnake.thisTransform.localPosition;
        }
        else
        {
            targetPosition = mySnake.bodyParts[myOrder - 1].startPosition;
        }
    }

    /// <summary>
    /// Only the collider is turned off; the renderer and motion are left as they are.
    /// </summary>
    public void FadeOut()
    {
        thisCollider.enabled = false;
    }
}
