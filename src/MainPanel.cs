/*
 * Sets up the main menu's buttons once in Awake: each handler opens a panel or calls a GameManager
 * action, then sends a Firebase event and a UI button log. OnEnable refreshes the view from
 * SaveManager's state every time the panel shows. That covers the chosen skin, the rate button's
 * visibility from gameConfig, the social button and the vibration toggle. The social button acts
 * on socialButtonNextId and then reads it again, so the icon changes as soon as the called action
 * changes the saved id.
 */
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu: play, skins, rate, the next social network to follow, the vibration toggle and the
/// chosen skin.
/// </summary>
public class MainPanel : Panel
{
    public Button playButton;
    public Button skinsButton;
    public Button rateButton;
    public Button socialButton;
    public Toggle vibrationToggle;
    public ChooseSkin chooseSkin;

    // One icon per network, indexed like SaveState.socialButtonNextId: 0 Facebook, 1 Twitter,
    // 2 Youtube, 3 Instagram.
    public GameObject[] socialIcons;

    /// <summary>
    /// Listeners are added in Awake rather than OnEnable, so reopening the panel does not stack
    /// duplicate handlers.
    /// </summary>
    private void Awake()
    {
        playButton.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowPanel(Panel.Type.SelectModeSelect);
            AnalyticUtility.SendEvent("UI_Button_MainMenu_Play", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Play");
        });

        skinsButton.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowPanel(Panel.Type.Skins);
            AnalyticUtility.SendEvent("UI_Button_MainMenu_Skins", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Skins");
        });

        rateButton.onClick.AddListener(() =>
        {
            GameManager.Instance.RateGame(false);
            AnalyticUtility.SendEvent("UI_Button_MainMenu_Rate", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Rate");
        });

        socialButton.onClick.AddListener(() =>
        {
            // An id outside 0 to 3 matches no case: nothing opens and nothing is logged, but the
            // button is still refreshed below.
            switch (SaveManager.Instance.state.socialButtonNextId)
            {
                case 0:
                    GameManager.Instance.LikeFacebook();
                    AnalyticUtility.SendEvent("UI_Button_MainMenu_Facebook", AnalyticPlatform.Firebase);
                    AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Facebook");
                    break;
                case 1:
                    GameManager.Instance.FollowTwitter();
                    AnalyticUtility.SendEvent("UI_Button_MainMenu_Twitter", AnalyticPlatform.Firebase);
                    AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Twitter");
                    break;
                case 2:
                    GameManager.Instance.SubscribeYoutube();
                    AnalyticUtility.SendEvent("UI_Button_MainMenu_Youtube", AnalyticPlatform.Firebase);
                    AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Youtube");
                    break;
                case 3:
                    GameManager.Instance.FollowInstagram();
                    AnalyticUtility.SendEvent("UI_Button_MainMenu_Instagram", AnalyticPlatform.Firebase);
                    AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Instagram");
                    break;
            }

            // Refreshed after the action, so the button shows the next network, or hides once all
            // are followed, as soon as the saved state changes.
            SetSocialButton();
        });

        // Only fires on user changes, since OnEnable sets the toggle without notify.
        vibrationToggle.onValueChanged.AddListener((isOn) =>
        {
            SaveManager.Instance.SetActiveVibration(isOn);
            AnalyticUtility.SendEvent("UI_Button_MainMenu_Vibration", AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Vibration");
        });
    }

    private void OnEnable()
    {
        // Find returns null when no skin matches the saved UUID, and that null goes to
        // ChooseSkin.SetSnake as is.
        SetChooseSkinSnake(GameManager.Instance.skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID));
        // Read on every enable, so a changed gameConfig takes effect the next time the menu opens.
        SetActiveRateButton(GameManager.Instance.gameConfig.isActiveRateMainMenu);
        SetSocialButton();
        // Without notify, so showing the saved setting does not save it again.
        vibrationToggle.SetIsOnWithoutNotify(SaveManager.Instance.state.isActiveVibration);
    }

    public void SetActiveRateButton(bool isActive)
    {
        rateButton.gameObject.SetActive(isActive);
    }

    public void SetChooseSkinSnake(SkinController skin)
    {
        chooseSkin.SetSnake(skin);
    }

    /// <summary>
    /// Shows the icon of the next network to follow, or hides the button once all are followed.
    /// </summary>
    private void SetSocialButton()
    {
        socialButton.gameObject.SetActive(!SaveManager.Instance.IsAllSocialNetworksFollowed());

        // Exactly one icon is active when the id is in range; an id outside the array leaves every
        // icon hidden.
        for (int i = 0; i < socialIcons.Length; i++)
        {
            socialIcons[i].SetActive(i == SaveManager.Instance.state.socialButtonNextId);
        }
    }
}
