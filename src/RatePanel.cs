/*
 * Rate popup: each button clears the time-out panel's isShowingRatePopup flag, passes the choice
 * to GameManager (RateGame(true) or CloseRatePopup), and logs the tap to Firebase and the UI
 * button log.
 */
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

public class RatePanel : Panel
{
    public Button rateButton;
    public Button closeButton;

    /// <summary>
    /// Listeners are added once in Awake, so they persist as the panel is shown and hidden again.
    /// </summary>
    private void Awake()
    {
        rateButton.onClick.AddListener(() =>
        {
            UIManager.Instance.timeOutPanel.isShowingRatePopup = false;
            GameManager.Instance.RateGame(true);
            AnalyticUtility.SendEvent("UI_Button_RatePopup_Rate", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("RatePopup", "Rate");
        });

        closeButton.onClick.AddListener(() =>
        {
            UIManager.Instance.timeOutPanel.isShowingRatePopup = false;
            GameManager.Instance.CloseRatePopup();
            AnalyticUtility.SendEvent("UI_Button_RatePopup_Close", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("RatePopup", "Close");
        });
    }
}
