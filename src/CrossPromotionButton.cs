/*
 * Shows a sliding, pulsing button for a cross-promotion ad. When a texture arrives, either through
 * the manager's loaded event or already loaded at enable time, it becomes the icon sprite. The
 * button then slides from its start position to y = -22 in half a second, and the icon grows to
 * 1.1 and back every ten seconds. If the ad was already shown, the button is placed at the end
 * position and only the pulse starts. A session count change snaps the button back and stops all
 * of its coroutines.
 */
using DalraVo.TransportLayer;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image appIcon;

    private RectTransform buttonRect;
    bool loaded;

    private WaitForSeconds wfs = new WaitForSeconds(10f);
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    Vector2 startPosition;
    Vector2 endPosition;

    private void Awake()
    {
        buttonRect = (RectTransform)button.transform;
        startPosition = buttonRect.anchoredPosition;
        // Keeps the start x and moves only y; for example, a start of (40, 100) gives an end of
        // (40, -22).
        endPosition = new Vector2(buttonRect.anchoredPosition.x, -22f);
    }

    private void OnEnable()
    {
        // The manager may be null, so both the subscription and the state check are guarded; with
        // no manager the button stays at its start position.
        if(TransportLayer.CrossPromotionManager != null)
        {
            TransportLayer.CrossPromotionManager.OnCrossPromotionLoaded += CrossPromotionHandler_OnCrossPromotionSuccess;
        }
        SessionCounter.OnSessionCountChanged += OnSessionCountChanged;

        if(TransportLayer.CrossPromotionManager != null)
        {
            if(TransportLayer.CrossPromotionManager.IsAdLoaded())
            {
                if (!TransportLayer.CrossPromotionManager.IsAdShowed())
                {
                    buttonRect.anchoredPosition = startPosition;
                    // Applies an ad that loaded before this component was enabled, because the
                    // event subscription would not report it.
                    CrossPromotionHandler_OnCrossPromotionSuccess(TransportLayer.CrossPromotionManager.GetAdTexture());
                }
                else
                {
                    buttonRect.anchoredPosition = endPosition;
                    StartCoroutine(ScaleUpDown());
                }
            }
            else
            {
                buttonRect.anchoredPosition = startPosition;
            }
        }
        else
        {
            buttonRect.anchoredPosition = startPosition;
        }
    }

    private void OnDisable()
    {
        if(TransportLayer.CrossPromotionManager != null)
        {
            TransportLayer.CrossPromotionManager.OnCrossPromotionLoaded -= CrossPromotionHandler_OnCrossPromotionSuccess;
        }
        SessionCounter.OnSessionCountChanged -= OnSessionCountChanged;
    }

    private void Start()
    {
        button.onClick.AddListener(() => TransportLayer.CrossPromotionManager.ShowStorePage(SessionCounter.SessionCount));
    }

    private void CrossPromotionHandler_OnCrossPromotionSuccess(Texture2D resultTexture)
    {
        if (resultTexture != null)
        {
            // The previous texture is destroyed only when a different one replaces it. Reloading
            // the same texture keeps it alive. The previous sprite is always replaced, so it is
            // destroyed.
            if (appIcon.sprite != null && appIcon.sprite.texture != null && appIcon.sprite.texture != resultTexture)
            {
                Destroy(appIcon.sprite.texture);
            }
            if (appIcon.sprite != null)
            {
                Destroy(appIcon.sprite);
            }

            appIcon.sprite = Sprite.Create(resultTexture, new Rect(0, 0, resultTexture.width, resultTexture.height), Vector2.zero);

            // Slide and pulse run side by side; the pulse's first scaling starts after its
            // ten-second wait, well after the half-second slide has ended.
            StartCoroutine(MoveOverSeconds(startPosition, endPosition, .5f));
            StartCoroutine(ScaleUpDown());
        }
        else
        {
            buttonRect.anchoredPosition = startPosition;
        }
    }

    void OnSessionCountChanged()
    {
        buttonRect.anchoredPosition = startPosition;
        // StopAllCoroutines also halts a scale in progress, so the icon can be left at a scale
        // between 1 and 1.1.
        StopAllCoroutines();
    }

    IEnumerator ScaleUpDown()
    {
        while (true)
        {
            yield return wfs;

            // yield return StartCoroutine waits for the nested scale to finish, so growing and
            // shrinking never overlap.
            yield return StartCoroutine(ScaleOverSeconds(1.1f, 0.3f));
            yield return StartCoroutine(ScaleOverSeconds(1f, 0.3f));
        }
    }

    private IEnumerator ScaleOverSeconds(float end, float seconds)
    {
        float elapsedTime = 0;
        float startingScale = appIcon.transform.localScale.x;
        float currentScale = 0;

        while (elapsedTime <= seconds)
        {
            // Interpolates from the scale at the start, not from 1, so a cut-short scale continues
            // smoothly. Example: from 1 to 1.1 over 0.3 s, at 0.15 s the scale is 1.05.
            currentScale = Mathf.Lerp(startingScale, end, elapsedTime / seconds);
            appIcon.transform.localScale = Vector3.one * currentScale;
            elapsedTime += Time.deltaTime;

            yield return wfef;
        }

        // The loop ends once elapsed time passes the duration, so the last fraction may be below
        // 1; this sets the exact target.
        appIcon.transform.localScale = Vector3.one * end;
    }

    private IEnumerator MoveOverSeconds(Vector2 start, Vector2 end, float seconds)
    {
        float elapsedTime = 0;

        while (elapsedTime <= seconds)
        {
            buttonRect.anchoredPosition = Vector2.Lerp(start, end, elapsedTime / seconds);
            elapsedTime += Time.deltaTime;

            yield return wfef;
        }

        buttonRect.anchoredPosition = end;
    }
}
