/*
 * Mode-selection menu: the three mode buttons call GameManager.ClickedPlayButton with "MainMenu"
 * and an index, then log analytics, and exit returns to the previous panel. OnEnable refills every
 * stat and quest text each time the panel is shown. Best results come from SaveManager's state and
 * quest targets from the game config.
 */
using DalraVo.TransportLayer;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

public class SelectModePanel : Panel
{
    public Button exitButton;
    public Button eliminationButton;
    public Button soloRunButton;
    public Button classicButton;

    public TextMeshProUGUI eliminationLevelText;
    public TextMeshProUGUI eliminationBestScoreText;
    public TextMeshProUGUI soloRunBestPercentageText;
    public TextMeshProUGUI classicWinCountText;
    public TextMeshProUGUI soloRunQuestText;
    public TextMeshProUGUI classicQuestText;

    private void Awake()
    {
        exitButton.onClick.AddListener(() =>
        {
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent("UI_Button_SelectMode_Exit", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Exit");
        });
        
        eliminationButton.onClick.AddListener(() =>
        {
            // Index 0 is sent for elimination, 1 for solo run and 2 for classic; the play call
            // runs before the analytics events.
            GameManager.Instance.ClickedPlayButton("MainMenu", 0);
            AnalyticUtility.SendEvent("UI_Button_SelectMode_Elimination", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Elimination");
        });

        soloRunButton.onClick.AddListener(() =>
        {
            GameManager.Instance.ClickedPlayButton("MainMenu", 1);
            AnalyticUtility.SendEvent("UI_Button_SelectMode_SoloRun", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "SoloRun");
        });

        classicButton.onClick.AddListener(() =>
        {
            GameManager.Instance.ClickedPlayButton("MainMenu", 2);
            AnalyticUtility.SendEvent("UI_Button_SelectMode_Classic", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Classic");
        });
    }

    private void OnEnable()
    {
        eliminationLevelText.text = SaveManager.Instance.state.bestLevel.ToString();
        // The score goes through GameManager.ScoreToString, as on the revive panel.
        eliminationBestScoreText.text = GameManager.Instance.ScoreToString(SaveManager.Instance.state.bestScore);
        // The percent sign leads and one decimal is kept, e.g. 12.34 shows as "%12.3".
        soloRunBestPercentageText.text = string.Format("%{0:0.0}", SaveManager.Instance.state.bestFreeModePercentage);
        classicWinCountText.text = SaveManager.Instance.state.totalWinsInClassicMode.ToString();
        // The cast truncates, so a round time of 59.9 s reads as 59.
        soloRunQuestText.text = string.Format("Destroy %100 of the map in {0} secs!", (int)GameManager.Instance.gameConfig.freeModeRoundTime);
        classicQuestText.text = string.Format("Play a match with {0} players!", GameManager.Instance.gameConfig.oneLevelModePlayerCount);
    }

}
