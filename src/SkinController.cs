using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skin of the skin browser, a child of GameManager.skinsParent: its look, how it is unlocked
/// (only the first non-zero criterion counts, in GameManager.GetUnlockedSkin's order) and its
/// selected and viewed marks.
/// </summary>
public class SkinController : MonoBehaviour
{
    public string UUID;
    public bool isDefaultSkin;
    // Set in the scene: true for every skin but the default one. Known skins take their saved
    // state in GameManager.Awake.
    public bool isLocked;

    [Header("Unlock")]
    public int bestLevel;
    public int totalWinsCount;
    public int totalWinsInClassicMode;
    public float soloModePercentage;
    public int claimBadgeCount;
    public int gameOpenedDaysCount;
    public int watchAdCount;
    // Hours between two watched ads.
    public float watchAdCooldown;
    public bool isFacebookSkin;
    public bool isTwitterSkin;
    public bool isYoutubeSkin;
    public bool isInstagramSkin;

    [Header("Texts")]
    public string description;
    public string unlockedInfo;

    [Header("Look")]
    public GameManager.SnakeProperties properties;
    public Mesh cubeMesh;
    public Image backgroundImage;
    public GameObject selectedObject;

    private float viewScale = 1f;
    private float nonViewScale = 0.7f;

    public void UnlockSkin()
    {
        isLocked = false;
        SaveManager.Instance.SetSkinIsLocked(UUID, false);
    }

    public void SelectSkin()
    {
        SaveManager.Instance.SetSelectedSkinUUID(UUID);
        selectedObject.SetActive(true);
    }

    public void DeselectSkin()
    {
        selectedObject.SetActive(false);
    }

    public void ScaleSkinForView()
    {
        transform.localScale = Vector3.one * viewScale;
    }

    public void DescaleSkinForNonView()
    {
        transform.localScale = Vector3.one * nonViewScale;
    }
}
