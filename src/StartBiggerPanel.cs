/*
 * Offers to start the next run bigger in return for a rewarded video. When the panel is enabled,
 * the background pops in. Only then do a yoyo beat on the snakes icon and a 7.5 s fill countdown
 * start. The close button appears after one second. Closing, or letting the countdown run out,
 * returns to the previous panel and starts a one-level game at index 0. Watching kills the tweens,
 * shows the empty panel and asks AdsManager for the "startBigger" reward video. The three stored
 * tweens let either button stop the animations before they call Close.
 */
using System;
using DalraVo.TransportLayer;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartBiggerPanel : Panel
{
    public UnityEngine.UI.Button closeButton;
    public UnityEngine.UI.Button watchButton;
    public Transform backgroundTransform;
    public Transform snakesParent;
    public Image snakesImage;

    /// <summary>
    /// Kept so KillStartBiggerCountdownTweens can stop them; without this, a countdown could expire
    /// after a button press and call Close a second time.
    /// </summary>
    private Tweener startBiggerCountdownTween;
    private Tweener startBiggerSnakesBeatTween;
    private Tweener startBiggerPopInTween;

    void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            KillStartBiggerCountdownTweens();
            Close();
            AnalyticUtility.SendEvent("UI_Button_StartBiggerPanel_Close", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("StartBiggerPanel", "Close");
        });
        watchButton.onClick.AddListener(() =>
        {
            KillStartBiggerCountdownTweens();
            // The empty panel takes the screen while the reward video plays.
            UIManager.Instance.ShowPanel(Panel.Type.Empty);
            AdsManager.Instance.showRewardVideo("startBigger");
            AnalyticUtility.SendEvent("UI_Button_StartBiggerPanel_Watch", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("StartBiggerPanel", "Watch");
        });
    }

    void OnEnable()
    {
        // Shrinks the background to zero each time, so the pop-in plays on every opening.
        backgroundTransform.localScale = Vector3.zero;
        closeButton.gameObject.SetActive(false);
        // The close button is hidden for the first second. This delayed call is not stored, so the
        // buttons cannot stop it.
        DOVirtual.DelayedCall(1, () =>
        {
            closeButton.gameObject.SetActive(true);
        });
        // The countdown only starts after the 0.3 s pop-in, which itself waits 0.1 s; watching
        // during the pop-in kills it, so no countdown starts under the ad.
        startBiggerPopInTween = backgroundTransform.DOScale(1, 0.3f).SetDelay(0.1f).OnComplete(() =>
        {
            StartStartBiggerButtonAnim();
        });
    }

    private void Close()
    {
        // Returns to the previous panel, then starts the game with type ONE_LEVEL and index 0.
        UIManager.Instance.ReturnToPreviousPanel();
        GameManager.Instance.StartGame(0, GameManager.StartGameType.ONE_LEVEL);
    }

    private void StartStartBiggerButtonAnim()
    {
        snakesParent.localScale = Vector3.one;
        snakesImage.fillAmount = 1f;

        // Loops forever between scale 1 and 1.1, every 0.4 s each way, so it runs until killed.
        startBiggerSnakesBeatTween = snakesParent.DOScale(1.1f, 0.4f).SetLoops(-1, LoopType.Yoyo);
        // Empties linearly from 1 to 0 over 7.5 s; at 3.75 s the image is half full.
        startBiggerCountdownTween = snakesImage.DOFillAmount(0, 7.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            AnalyticUtility.SendEvent("UI_Button_StartBiggerPanel_Expired", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("StartBiggerPanel", "Expired");
            // The beat loop never finishes by itself, so it is killed here before closing.
            startBiggerSnakesBeatTween.Kill();
            Close();
        });
    }

    private void KillStartBiggerCountdownTweens()
    {
        // Each tween may still be null, if the pop-in has not finished, or already done, so only
        // live tweens are killed.
        if (startBiggerPopInTween != null && startBiggerPopInTween.IsActive())
        {
            startBiggerPopInTween.Kill();
        }
        if (startBiggerCountdownTween != null && startBiggerCountdownTween.IsActive())
        {
            startBiggerCountdownTween.Kill();
        }
        if (startBiggerSnakesBeatTween != null && startBiggerSnakesBeatTween.IsActive())
        {
            startBiggerSnakesBeatTween.Kill();
        }
    }
}
