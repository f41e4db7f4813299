/*
 * Runs the tutorial's UI: the skip button, the scale-and-fade of the eat hint, the finish text and
 * the fading controls hint. Each show method resets its element to hidden before tweening it in.
 * Each hide method turns the object off only when its tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TutorialPanel : Panel
{
    public Button skipTutorialButton;
    public TextMeshProUGUI tutorialEatText;
    public CanvasGroup controlsAnimationCanvasGroup;
    public CanvasGroup controlsAnimationCanvasGroupWeb;
    public Transform tutorialFinishText;
    private Color tempColor;
    private GameObject controlsInfo;

    private CanvasGroup ControlsAnimationCanvasGroup
    {
        get
        {
            return controlsAnimationCanvasGroup;
        }
    }

    private void Awake()
    {
        // Pressing skip ends the tutorial through TutorialLines as skipped.
        skipTutorialButton.onClick.AddListener(() =>
        {
            GameManager.Instance.tutorialLines.FinishTutorial(true);
        });

        // Caches the controls hint's GameObject so the open and close methods can toggle it.
        controlsInfo = ControlsAnimationCanvasGroup.gameObject;
    }

    public void TutorialTextOpenAnim()
    {
        tempColor = tutorialEatText.color;
        tempColor.a = 0;
        tutorialEatText.color = tempColor;
        tutorialEatText.transform.localScale = Vector3.zero;
        tutorialEatText.gameObject.SetActive(true);
        // Scale and fade run together over 0.2 seconds, because Join starts the fade alongside the
        // scale.
        DOTween.Sequence()
        .Append(tutorialEatText.transform.DOScale(1, 0.2f))
        .Join(tutorialEatText.DOFade(1, 0.2f));
    }

    public void TutorialTextCloseAnim()
    {
        DOTween.Sequence()
        .Append(tutorialEatText.transform.DOScale(0, 0.2f))
        .Join(tutorialEatText.DOFade(0, 0.2f)).OnComplete(() =>
        {
            tutorialEatText.gameObject.SetActive(false);
        });
    }

    public void ShowTutorialFinishText()
    {
        // Starts from zero scale so the text grows to full size over half a second.
        tutorialFinishText.localScale = Vector3.zero;
        tutorialFinishText.gameObject.SetActive(true);
        tutorialFinishText.DOScale(1, 0.5f);
    }

    public void HideTutorialFinishText()
    {
        tutorialFinishText.gameObject.SetActive(false);
    }

    public void OpenControlsInfo()
    {
        controlsAnimationCanvasGroup.alpha = 0;
        controlsInfo.SetActive(true);

        DOTween.Sequence()
            .Append(DOTween.To(() => controlsAnimationCanvasGroup.alpha, 
            x => controlsAnimationCanvasGroup.alpha = x, 1, 0.2f))
            ;
    }

    /// <summary>
    /// Fades alpha to 0 over 0.2 seconds and turns the hint off only after the fade, so it stays
    /// visible while fading.
    /// </summary>
    public void CloseControlsInfo()
    {
        DOTween.Sequence()
            .Append(DOTween.To(() => controlsAnimationCanvasGroup.alpha, 
            x => controlsAnimationCanvasGroup.alpha = x, 0, 0.2f)
            .OnComplete(() =>
            {
                controlsInfo.SetActive(false);
            }))
            ;
    }
}
