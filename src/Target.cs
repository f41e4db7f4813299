/*
 * Handles an eatable scene object through a round. Awake stores the start pose, fall depth,
 * rigidbody constraints and opaque materials. If canTransparent is set, it also builds faded
 * copies for Cloak. OnDrawMesh saves the current pose. Despawn marks the object eaten, turns off
 * its colliders and recolours it with the eater's material. If it is visible, it returns to the
 * saved pose, plays a particle burst sized by eatScore, and sinks and tilts before hiding. If it
 * is not visible, it is moved down and hidden at once. OnGameEnded puts back the pose,
 * constraints, materials and renderers.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Target : MonoBehaviour
{
    /// <summary>
    /// Cloak uses transparent materials that Awake builds only when this is set.
    /// </summary>
    public bool canTransparent;
    public float eatScore;
    public bool isTutorialTarget;
    /// <summary>
    /// Seconds the sink takes; the tilt uses half of it.
    /// </summary>
    private float fallAnimTime = 2f;
    private Sequence fallSequence;
    [HideInInspector] public bool isEaten;
    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public MeshRenderer meshRenderer;
    [HideInInspector] public Collider[] colliderArray;
    private MeshRenderer[] childMeshRenderers;
    private Material[] childOpaqueMaterials;
    private Material[] childTransparentMaterials;
    private Material opaqueMaterial;
    private Material transparentMaterial;
    private Vector3 startPosition;
    /// <summary>
    /// Pose saved by OnDrawMesh and put back by Despawn before the fall starts.
    /// </summary>
    private Vector3 lastPosition;
    private Vector3 lastLocalEulerAngles;
    private float fallPositionY;
    private float fallDistance;
    private Quaternion startRotation;
    private Rigidbody rgbd;
    private RigidbodyConstraints rigidbodyConstraintsFirst;
    private RigidbodyConstraints rigidbodyConstraintsLast;

    private ParticleSystem tempParticleSystem;
    private ParticleSystem.MainModule tempMainModule;
    private ParticleSystem.MinMaxCurve tempMinMaxCurve;
    private ParticleSystem.ShapeModule tempShape;

    /// <summary>
    /// Base particle values; Despawn scales each one by powFactor.
    /// </summary>
    private float firstRadius = 0.5f;
    private Vector2 lightParticleFirstSize = new Vector2(0.0806f, 0.2844f);
    private Vector2 darkParticleFirstSize = new Vector2(0.5113f, 0.1532f);
    private Vector2 lightParticleFirstSpeed = new Vector2(3.255f, 3.255f);
    private Vector2 darkParticleFirstSpeed = new Vector2(3.245f, 1.51f);
    void Awake()
    {
        thisTransform = transform;
        rgbd = GetComponent<Rigidbody>();
        meshRenderer = GetComponent<MeshRenderer>();
        colliderArray = GetComponents<Collider>();
        childMeshRenderers = GetComponentsInChildren<MeshRenderer>();

        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        // Sinks by the object's height plus 10, so it ends fully below its start. With a height of
        // 4 and start y 0, fallPositionY is -14.
        fallDistance = meshRenderer.bounds.size.y + 10;
        fallPositionY = startPosition.y - fallDistance;
        rigidbodyConstraintsFirst = rgbd.constraints;
        // Used once eaten: only vertical movement and x/z tilting stay free.
        rigidbodyConstraintsLast = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;

        // Reading renderer.material gives this renderer its own material instance; it is stored so
        // UnCloak, ResetForGhost and OnGameEnded can put it back.
        opaqueMaterial = meshRenderer.material;
        childOpaqueMaterials = new Material[childMeshRenderers.Length];

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childOpaqueMaterials[i] = childMeshRenderers[i].material;
        }

        if (canTransparent)
        {
            // Each faded copy keeps the opaque material's main texture and sets _Alpha to 0.2.
            transparentMaterial = new Material(GameManager.Instance.transparentShader);
            transparentMaterial.SetTexture("_MainTex", opaqueMaterial.GetTexture("_MainTex"));
            transparentMaterial.SetFloat("_Alpha", 0.2f);
            transparentMaterial.enableInstancing = true;

            childTransparentMaterials = new Material[childMeshRenderers.Length];

            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childTransparentMaterials[i] = new Material(GameManager.Instance.transparentShader);
                childTransparentMaterials[i].SetTexture("_MainTex", childOpaqueMaterials[i].GetTexture("_MainTex"));
                childTransparentMaterials[i].SetFloat("_Alpha", 0.2f);
                childTransparentMaterials[i].enableInstancing = true;
            }
        }

        // Colliders of non-tutorial targets start off and wait for ActivateColliders.
        if (!isTutorialTarget)
        {
            DisableColliders();
        }
    }

    /// <summary>
    /// Saves the current local pose for Despawn to restore.
    /// </summary>
    public void OnDrawMesh()
    {
        lastPosition = thisTransform.localPosition;
        lastLocalEulerAngles = thisTransform.localEulerAngles;
    }

    public void OnGameEnded()
    {
        fallSequence.Kill();
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
        // Restores the constraints Awake read, undoing the eaten constraints that Despawn set.
        rgbd.constraints = rigidbodyConstraintsFirst;
        DisableColliders();

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
            childMeshRenderers[i].enabled = true;
        }

        meshRenderer.material = opaqueMaterial;
        meshRenderer.enabled = true;
        isEaten = false;
    }

    public void Cloak()
    {
        meshRenderer.material = transparentMaterial;

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childTransparentMaterials[i];
            childMeshRenderers[i].enabled = true;
        }
    }

    public void UnCloak()
    {
        meshRenderer.material = opaqueMaterial;

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
            childMeshRenderers[i].enabled = true;
        }
    }

    public void Despawn(GameManager.SnakeProperties snakeProperties, bool isVisible = true)
    {
        // Turns the colliders off directly and switches to the eaten constraints before any
        // animation starts.
        isEaten = true;
        rgbd.constraints = rigidbodyConstraintsLast;
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = false;
        }

        // Full animation only when visible, or always for tutorial targets; otherwise the else
        // branch hides it at once.
        if ((isVisible && meshRenderer.isVisible) || isTutorialTarget)
        {
            if (isTutorialTarget)
            {
                // Only the target the tutorial is waiting on stops the player, pauses the game and
                // moves the tutorial panel on.
                if (GameManager.Instance.tutorialLines.currentTarget == this)
                {
                    GameManager.Instance.tutorialLines.pauseCollider.enabled = false;
                    GameManager.Instance.playerController.Stop();
                    GameManager.Instance.PauseGame();
                    UIManager.Instance.tutorialPanel.OpenControlsInfo();
                    UIManager.Instance.tutorialPanel.TutorialTextCloseAnim();
                }
            }

            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childMeshRenderers[i].material = snakeProperties.targetEatMaterial;
            }
            meshRenderer.material = snakeProperties.targetEatMaterial;
            // Back to the pose OnDrawMesh saved, so the fall starts from the last drawn pose.
            thisTransform.localPosition = lastPosition;
            thisTransform.localEulerAngles = lastLocalEulerAngles;

            // If the pool gives no object, the burst is skipped but the fall still plays.
            GameObject tempObject = PoolManager.Instance.Spawn(GameManager.TargetParticlePoolName);
            if (tempObject != null)
            {
                tempObject.transform.position = new Vector3(transform.position.x, GameManager.Instance.player.transform.position.y + GameManager.Instance.player.transform.localScale.y / 4, transform.position.z);

                // powFactor = eatScore × level factor / 20. With eatScore 10 and factor 4 it is 2,
                // so light sizes become 0.1612 to 0.5688, light speed 3.255 × 2 / 5 = 1.302 and
                // radius 0.5 × 2 / 5 = 0.2.
                float powFactor = eatScore * GameManager.Instance.GetCurrentLevel().targetParticleFactor / 20f;

                /* first child */
                tempParticleSystem = tempObject.transform.GetChild(0).GetComponent<ParticleSystem>();

                tempMainModule = tempParticleSystem.main;
                tempMainModule.startColor = snakeProperties.explosionLightParticle;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(lightParticleFirstSize.x * powFactor, lightParticleFirstSize.y * powFactor);
                tempMainModule.startSize = tempMinMaxCurve;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(lightParticleFirstSpeed.x * powFactor / 5, lightParticleFirstSpeed.y * powFactor / 5);
                tempMainModule.startSpeed = tempMinMaxCurve;

                tempShape = tempParticleSystem.shape;
                tempShape.radius = firstRadius * powFactor / 5;

                /* parent */
                tempParticleSystem = tempObject.GetComponent<ParticleSystem>();

                tempMainModule = tempParticleSystem.main;
                tempMainModule.startColor = snakeProperties.explosionDarkParticle;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(darkParticleFirstSize.x * powFactor, darkParticleFirstSize.y * powFactor);
                tempMainModule.startSize = tempMinMaxCurve;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(darkParticleFirstSpeed.x * powFactor / 5, darkParticleFirstSpeed.y * powFactor / 5);
                tempMainModule.startSpeed = tempMinMaxCurve;

                tempShape = tempParticleSystem.shape;
                tempShape.radius = firstRadius * powFactor / 5;

                // Only the parent system is played here.
                tempParticleSystem.Play();

                // The particle object goes back to its pool after 2 s.
                DOVirtual.DelayedCall(2f, () =>
                 {
                     PoolManager.Instance.Despawn(GameManager.TargetParticlePoolName, tempObject);
                 });
            }

            // Sinks to fallPositionY over 2 s. In the first second it tilts to random angles of
            // ±20° on x and z while keeping y. The whole sequence uses an InQuad ease, and all
            // renderers are hidden when it ends.
            fallSequence = DOTween.Sequence()
           .Append(thisTransform.DOLocalMoveY(fallPositionY, fallAnimTime))
           .Join(thisTransform.DOLocalRotate(new Vector3(UnityEngine.Random.Range(-20f, 20f), thisTransform.localEulerAngles.y, UnityEngine.Random.Range(-20f, 20f)), fallAnimTime / 2, RotateMode.Fast))
           .SetEase(Ease.InQuad)
           .OnComplete(() =>
           {
               for (int i = 0; i < childMeshRenderers.Length; i++)
               {
                   childMeshRenderers[i].enabled = false;
               }
               meshRenderer.enabled = false;
           });
        }
        else
        {
            // Jumps straight to the fall depth and hides, with no particles or tween.
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, fallPositionY, thisTransform.localPosition.z);

            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childMeshRenderers[i].enabled = false;
            }
            meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Colours the object with the first snake's eat material without despawning it; ResetForGhost
    /// puts the stored opaque materials back.
    /// </summary>
    public void EatWithGhost()
    {
        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = GameManager.Instance.snakeProperties[0].targetEatMaterial;
        }
        meshRenderer.material = GameManager.Instance.snakeProperties[0].targetEatMaterial;
    }

    public void ResetForGhost()
    {
        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
        }
        meshRenderer.material = opaqueMaterial;
    }

    public void DisableColliders()
    {
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = false;
        }
    }

    public void ActivateColliders()
    {
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = true;
        }
    }
}
