using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Special offer: a random locked skin for a rewarded video.
/// </summary>
public class OfferSkinPanel : Panel
{
    public Button watchButton;
    public Button closeButton;

    private void Awake()
    {
        watchButton.onClick.AddListener(() =>
        {
            // The empty panel replaces this one as a popup over the time-out panel while the ad
            // plays, so the result returns to the time-out panel as it was left.
            UIManager.Instance.ReturnToPreviousPanel();
            UIManager.Instance.ShowPanel(Panel.Type.Empty, true);
            AdsManager.Instance.showRewardVideo("offerSkin");
            AnalyticUtility.SendEvent("UI_Button_OfferSkin_Watch", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("OfferSkin", "Watch");
        });

        closeButton.onClick.AddListener(() =>
        {
            GameManager.Instance.chooseColorObjects.SetActive(false);
            UIManager.Instance.ReturnToPreviousPanel();
            UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;
            UIManager.Instance.timeOutPanel.ContinuePanelSequence();
            AnalyticUtility.SendEvent("UI_Button_OfferSkin_Close", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("OfferSkin", "Close");
        });
    }

    private void OnEnable()
    {
        GameManager.Instance.lastOfferSkin = SaveManager.Instance.GetRandomLockedSkinController();

        if (GameManager.Instance.lastOfferSkin)
        {
            GameManager.Instance.chooseColorObjects.SetActive(true);
            UIManager.Instance.mainPanel.chooseSkin.SetSnake(GameManager.Instance.lastOfferSkin);
        }
    }
}
