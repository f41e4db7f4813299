using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour picker of the default skin: button i picks GameManager.snakeProperties[i].
/// </summary>
public class ChangeColor : MonoBehaviour
{
    public Button[] colorButtons;

    private void Awake()
    {
        for (int i = 0; i < colorButtons.Length; i++)
        {
            int colorId = i;
            colorButtons[i].onClick.AddListener(() =>
            {
                SaveManager.Instance.SetDefaultSkinColor(colorId);
                SetDefaultSkin();
                AnalyticUtility.SendEvent("UI_Button_SkinsPanel_ChangeColor", AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "ChangeColor");
            });
        }
    }

    /// <summary>
    /// Each button shows its colour's skin sprite.
    /// </summary>
    public void SetChangeColorImage()
    {
        for (int i = 0; i < colorButtons.Length; i++)
        {
            colorButtons[i].image.sprite = GameManager.Instance.snakeProperties[i].skinControllerSprite;
        }
    }

    /// <summary>
    /// The default skin takes the saved colour and shows its sprite, and the chosen-skin view shows
    /// the selected skin again in case that is the default one.
    /// </summary>
    public void SetDefaultSkin()
    {
        UIManager.Instance.skinsPanel.SetDefaultSkinSnakeProperties();
        GameManager.Instance.defaultSkin.backgroundImage.sprite = GameManager.Instance.defaultSkin.properties.skinControllerSprite;
        UIManager.Instance.mainPanel.SetChooseSkinSnake(GameManager.Instance.skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID));
    }
}
