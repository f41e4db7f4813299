/*
 * Wires the first menu: Play starts the tutorial, creates a bottom-center 320x50 banner with the
 * first configured banner ad unit and logs the press to analytics; finishing an edit in the name
 * field saves the entered name through GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DalraVo.TransportLayer;

public class FirstPanel : Panel
{
    public Button playButton;
    public TMP_InputField nameInputField;
    public GameObject title;


    private void Awake()
    {
        playButton.onClick.AddListener(() =>
        {
            GameManager.Instance.StartTutorial();
            TransportLayer.AdManager.CreateBanner(TransportLayer.MoPubAdManagerConfig.BannerAdUnits[0].id, AdPosition.BottomCenter, BannerType.Size320x50);
            AnalyticUtility.SendEvent("UI_Button_FirstMenu_Play", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("FirstMenu", "Play");
        });

        nameInputField.onEndEdit.AddListener(delegate { GameManager.Instance.SavePlayerName(nameInputField.text); });
    }
}
