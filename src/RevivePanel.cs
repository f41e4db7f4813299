/*
 * Shows a revive offer with a draining heart countdown. Each enable fills the score or completion
 * text by game type, hides the exit button for two seconds, and runs the opening animation
 * together with the countdown. OK requests a rewarded video. Exit, or the countdown running out,
 * fades the panel out and only then calls GameManager.CloseRevive. Both button handlers kill the
 * countdown tweens first, which keeps its expiry callback from closing the panel again.
 */
using DalraVo.TransportLayer;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RevivePanel : Panel
{
    public GameObject classicModeObjects;
    public GameObject freeModeObjects;
    public Button okButton;
    public Button exitButton;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI completionText;
    public TextMeshProUGUI freeModeQuestionText;
    public Transform reviveHeartParent;
    public Transform background;
    public Image reviveHeartImage;

    /// <summary>
    /// Collected once in Awake with GetComponentsInChildren's default, which skips inactive
    /// objects, so graphics that were inactive at that moment are never faded by PanelAnim.
    /// </summary>
    private Image[] imageArray;
    private TextMeshProUGUI[] textArray;
    private Sequence skipLevelHeartbeatSequence;
    private Sequence panelSequence;
    private Tweener skipLevelCountdownTween;
    private Tween exitButtonTween;

    private void Awake()
    {
        okButton.onClick.AddListener(() =>
        {
            KillSkipLevelCountdownTweens();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_SkipLevel", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevel");

            // The empty panel replaces this one before the video is requested; free mode uses the
            // "freeModeRevive" placement name and every other game type uses "revive".
            UIManager.Instance.ShowPanel(Panel.Type.Empty);
            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
            {
                AdsManager.Instance.showRewardVideo("freeModeRevive");
            }
            else
            {
                AdsManager.Instance.showRewardVideo("revive");
            }
        });
        exitButton.onClick.AddListener(() =>
        {
            KillSkipLevelCountdownTweens();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_SkipLevelExit", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevelExit");
            // CloseRevive runs from the fade-out's completion callback, so only after the 0.3 s
            // closing animation ends.
            PanelAnim(false,() => 
            {
                GameManager.Instance.CloseRevive();
            });
        });

        imageArray = GetComponentsInChildren<Image>();
        textArray = GetComponentsInChildren<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        // The panel can be re-enabled while a close animation, the delayed exit reveal or the
        // countdown and heartbeat are still running; killing them all stops old callbacks firing
        // on the new showing.
        if (panelSequence != null && panelSequence.IsActive())
        {
            panelSequence.Kill();
        }
        if (exitButtonTween != null && exitButtonTween.IsActive())
        {
            exitButtonTween.Kill();
        }
        KillSkipLevelCountdownTweens();

        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            // The percent sign is placed before the number and one decimal is kept, so 37.46 shows
            // as "%37.5".
            completionText.text = string.Format("%{0:0.0}", GameManager.Instance.player.totalFreeModePercentage);
            classicModeObjects.SetActive(false);
            freeModeObjects.SetActive(true);
        }
        else
        {
            scoreText.text = GameManager.Instance.ScoreToString(GameManager.Instance.player.score);
            classicModeObjects.SetActive(true);
            freeModeObjects.SetActive(false);
        }

        exitButton.gameObject.SetActive(false);
        // Reveals the exit button after 2 s; the final true makes the call ignore Time.timeScale,
        // so it still fires when the time scale is 0.
        exitButtonTween = DOVirtual.DelayedCall(2f, () =>
        {
            exitButton.gameObject.SetActive(true);
        }, true);

        PanelAnim(true);
        StartSkipLevelButtonAnim();
    }

    /// <summary>
    /// Snaps each collected graphic and the background to the start state, then joins every 0.3 s
    /// tween into one sequence so they run together. Buttons stay non-interactable until it
    /// completes, and Callback runs after they are re-enabled.
    /// </summary>
    private void PanelAnim(bool isOpening, TweenCallback Callback = null)
    {
        // disable event buttons && objects
        okButton.interactable = false;
        exitButton.interactable = false;

        // start tween Sequence
        panelSequence = DOTween.Sequence();

        // opening or closing
        if (isOpening)
        {
            background.localScale = Vector3.zero;

            for (int i = 0; i < imageArray.Length; i++)
            {
                imageArray[i].DOFade(0, 0);
                panelSequence.Join(imageArray[i].DOFade(1, .3f));
            }
            for (int i = 0; i < textArray.Length; i++)
            {
                textArray[i].DOFade(0, 0);
                panelSequence.Join(textArray[i].DOFade(1, .3f));
            }

            panelSequence.Join(background.DOScale(1, .3f));
        }
        else
        {
            background.localScale = Vector3.one;

            for (int i = 0; i < imageArray.Length; i++)
            {
                imageArray[i].DOFade(1, 0);
                panelSequence.Join(imageArray[i].DOFade(0, .3f));
            }
            for (int i = 0; i < textArray.Length; i++)
            {
                textArray[i].DOFade(1, 0);
                panelSequence.Join(textArray[i].DOFade(0, .3f));
            }
            panelSequence.Join(background.DOScale(0, .3f));

        }

        panelSequence.OnComplete(() =>
        {
            // enable event buttons && objects
            okButton.interactable = true;
            exitButton.interactable = true;

            // done
            if (Callback != null)
                Callback.Invoke();
        });
    }

    private void StartSkipLevelButtonAnim()
    {
        reviveHeartParent.localScale = Vector3.one;
        
        reviveHeartImage.fillAmount = 1;

        skipLevelHeartbeatSequence = DOTween.Sequence();
        // Four yoyo loops of 0.125 s make two grow-and-shrink beats after a 0.5 s delay, and
        // SetLoops(-1) on the sequence repeats them until it is killed.
        skipLevelHeartbeatSequence.Append(reviveHeartParent.DOScale(new Vector3(1.2f, 1.2f, 0), 0.125f).SetLoops(4, LoopType.Yoyo).SetDelay(0.5f)).SetLoops(-1);

        // With linear easing the fill falls evenly, e.g. 3 s in it is 1 - 3/7.5 = 0.6; at zero the
        // expiry is logged, the heartbeat stopped and the panel faded out before CloseRevive.
        skipLevelCountdownTween = reviveHeartImage.DOFillAmount(0,7.5f).SetEase(Ease.Linear).OnComplete(() => 
        {
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_SkipLevelExpired", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevelExpired");

            skipLevelHeartbeatSequence.Kill();
            PanelAnim(false,() => 
            {
                GameManager.Instance.CloseRevive();
            });
        });
    }

    private void KillSkipLevelCountdownTweens()
    {
        if (skipLevelCountdownTween != null && skipLevelCountdownTween.IsActive())
        {
            skipLevelCountdownTween.Kill();
        }
        if (skipLevelHeartbeatSequence != null && skipLevelHeartbeatSequence.IsActive())
        {
            skipLevelHeartbeatSequence.Kill();
        }
    }
}
