/*
 * Shows the reveal for a newly unlocked skin. SetSkin copies the skin's background and picks
 * either the offer banner or the info banner with its text. OnEnable grows the content from zero
 * scale and starts the banner shine, which Update turns every frame. The OK button switches off
 * the particle and chooseColorObjects that opening and SetSkin switched on, then calls
 * GameManager.CheckAndShowSkinUnlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using DalraVo.TransportLayer;

public class SkinUnlockPanel : Panel
{
    public Image backgroundImage;
    public Button okButton;
    public GameObject particleImage;
    public GameObject bannerImage;
    public GameObject bannerForInfoImage;
    public GameObject tickImage;
    public RectTransform bannerShineRectTransform;
    public RectTransform parentTransform;
    public TextMeshProUGUI infoText;

    private float shineSpeed;
    private float scaleUpAnimTime = 0.2f;
    private float shineMaxSpeed = -50f;
    private float shineMinSpeed = -5f;

    private void Awake()
    {
        okButton.onClick.AddListener(() =>
        {
            particleImage.SetActive(false);
            GameManager.Instance.chooseColorObjects.SetActive(false);
            UIManager.Instance.timeOutPanel.CloseCurrentParticle();
            GameManager.Instance.CheckAndShowSkinUnlocked(GameManager.Instance.lastSkinUnlockIsPopup);

            AnalyticUtility.SendEvent("UI_Button_SkinUnlocked_Continue", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinUnlocked", "Continue");
        });
    }

    private void OnEnable()
    {
        bannerShineRectTransform.localScale = Vector2.zero;
        parentTransform.localScale = Vector3.zero;
        UIManager.Instance.timeOutPanel.OpenParticle(TimeOutPanel.ParticleType.Star);
        particleImage.SetActive(true);
        tickImage.SetActive(false);
        // OK stays disabled until the scale-in below finishes at about 0.4 s (a 0.1 s delay plus
        // 0.3 s on the joined tween); the tick appears 0.3 s after that.
        okButton.interactable = false;

        DOTween.Sequence()
            .Append(bannerShineRectTransform.DOScale(1f, 0.3f))
            .Join(parentTransform.DOScale(1f, 0.3f).SetDelay(0.1f))
            .OnComplete(() => {
                okButton.interactable = true;
                DOVirtual.DelayedCall(0.3f, () => {
                    tickImage.SetActive(true);
                });
            });

        // The shine starts at 50 degrees per second. The second sequence then eases shineSpeed to
        // 5 over 0.3 s, starting after the sequence's own 1/3 s delay plus the tween's 0.2 s
        // delay.
        shineSpeed = shineMaxSpeed;
        DOTween.Sequence()
            .Append(bannerShineRectTransform.DOScale(1f, scaleUpAnimTime * 2).SetDelay(1f))
            .Join(DOTween.To(() => shineSpeed, x => shineSpeed = x, shineMinSpeed, 0.3f).SetDelay(0.2f))
            .SetDelay(1f / 3f);
    }

    private void Update()
    {
        // Turns the shine about its own position on the z axis, scaled by frame time, so
        // shineSpeed is in degrees per second.
        bannerShineRectTransform.RotateAround(bannerShineRectTransform.position, Vector3.forward, shineSpeed * Time.deltaTime);
    }

    public void SetSkin(SkinController skin, bool isOffer = false) {
        backgroundImage.sprite = skin.backgroundImage.sprite;
        backgroundImage.color = skin.backgroundImage.color;
        
        GameManager.Instance.chooseColorObjects.SetActive(true);
        UIManager.Instance.mainPanel.chooseSkin.SetSnake(skin);
        // The offer path leaves infoText as it was; only the non-offer path sets and shows it.
        if (isOffer) {
            bannerForInfoImage.gameObject.SetActive(false);
            bannerImage.gameObject.SetActive(true);
        }
        else {
            bannerImage.gameObject.SetActive(false);
            bannerForInfoImage.gameObject.SetActive(true);
            infoText.gameObject.SetActive(true);
            infoText.SetText(skin.unlockedInfo);
        }
    }
}
