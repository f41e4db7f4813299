/*
 * Drives the skin selection screen: a horizontal scroll snap pages through GameManager.skinsList,
 * and ViewSkin rebuilds the controls for a skin index, recording that skin in lastViewedSkin. A
 * locked skin shows one unlock route: a social link button, a rewarded-ad counter with cooldown,
 * or a progress readout with a try button. Opening the panel views and selects the saved skin
 * again, and SelectSkin deselects every skin before selecting one. Ad counts and last-ad times are
 * read from and written to SaveManager. Failure messages fade in and out with DOTween sequences.
 */
using System;
using System.Collections;
using DalraVo.TransportLayer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;

public class SkinsPanel : Panel
{
    public HorizontalScrollSnap scrollSnap;

    public ChangeColor changeColor;


    public GameObject descriptionPanel;
    public GameObject changeColorPanel;
    public GameObject watchAdCooldownPanel;
    public GameObject failedToLoad;

    public Button facebookButton;
    public Button twitterButton;
    public Button instagramButton;
    public Button youtubeButton;
    public Button tryButton;
    public Button watchAdButton;
    public Button selectButton;
    public Button exitButton;
    public Button closePanelButton;

    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI progressText;
    public TextMeshProUGUI cooldownText;
    public TextMeshProUGUI videoFailedText;
    public Image failedToLoadImage;

    /// <summary>
    /// Set by ViewSkin and read by the select and try buttons, WatchAd_Handler and Update, so it
    /// must be set before they run; OnEnable does this through SetSelectedSkinOnUI.
    /// </summary>
    [HideInInspector] public SkinController lastViewedSkin;
    private SkinController tempSkinController;

    /// <summary>
    /// Kept so a new view can kill a pulse that is still running before it starts its own.
    /// </summary>
    private Sequence descriptionPanelSequence;
    private Sequence failedToLoadSequence;
    private Color tempColor;


    private void Awake()
    {
        exitButton.onClick.AddListener(() =>
        {
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Exit", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Exit");
        });

        selectButton.onClick.AddListener(() =>
        {
            SelectSkin(lastViewedSkin.UUID);
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Select", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Select");
        });

        facebookButton.onClick.AddListener(() =>
        {
            GameManager.Instance.LikeFacebook();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Facebook", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Facebook");
        });

        twitterButton.onClick.AddListener(() =>
        {
            GameManager.Instance.FollowTwitter(1);
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Twitter", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Twitter");
        });

        instagramButton.onClick.AddListener(() =>
        {
            GameManager.Instance.FollowInstagram();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Instagram", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Instagram");
        });

        youtubeButton.onClick.AddListener(() =>
        {
            GameManager.Instance.SubscribeYoutube();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Youtube", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Youtube");
        });

        tryButton.onClick.AddListener(() =>
        {
            // With a video loaded, stores the viewed skin as GameManager.trySkin and shows the
            // Empty panel before the rewarded video starts. With no video, only the failure banner
            // appears. Analytics are sent in both cases.
            if (AdsManager.Instance.isLoadedRewardVideoAds()) {
                GameManager.Instance.trySkin = lastViewedSkin;
                UIManager.Instance.ShowPanel(Panel.Type.Empty, true, false);
                AdsManager.Instance.showRewardVideo("trySkin");
            }
            else {
                ShowFailedToLoad();
            }
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Try", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Try");
        });

        watchAdButton.onClick.AddListener(() =>
        {
            // Same ad check as Try, but no skin is stored here.
            if (AdsManager.Instance.isLoadedRewardVideoAds()) { 
                UIManager.Instance.ShowPanel(Panel.Type.Empty, true, false);
                AdsManager.Instance.showRewardVideo("watchAdSkin");
            }
            else {
                ShowFailedToLoad();
            }
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_WatchAd", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "WatchAd");
        });

        // Behaves exactly like exitButton, including the analytics event names.
        closePanelButton.onClick.AddListener(() =>
        {
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Exit", AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Exit");
        });
    }

    private void OnEnable()
    {
        // SetSelectedSkinOnUI runs first, so lastViewedSkin is set before the first Update. Any
        // failure text left visible is hidden.
        SetSelectedSkinOnUI();
        changeColor.SetChangeColorImage();
        changeColor.SetDefaultSkin();
        videoFailedText.gameObject.SetActive(false);
        failedToLoad.gameObject.SetActive(false);
        GameManager.Instance.checkUnlockSkin();
    }

    private void Update()
    {
        // Runs only for a locked ad skin while the ad button is hidden, which means the cooldown
        // panel is up; once the cooldown passes, SetWatchAdUI shows the button again and this
        // check stops firing.
        if (lastViewedSkin.isLocked && lastViewedSkin.watchAdCount > 0 && !watchAdButton.gameObject.activeSelf)
        {
            DateTime skinLastAdTimePlusCooldown = SaveManager.Instance.GetSkinLastAdTime(lastViewedSkin.UUID).AddHours(lastViewedSkin.watchAdCooldown);
            if (skinLastAdTimePlusCooldown <= DateTime.Now)
            {
                SetWatchAdUI(lastViewedSkin);
            }
            else
            {
                // Builds a DateTime from the remaining span's ticks so the HH : mm : ss pattern
                // can format it. For example, 1 h 5 min 3 s left shows "01 : 05 : 03". Hours wrap
                // at 24, so 25 h left would show "01".
                cooldownText.text = new DateTime(((skinLastAdTimePlusCooldown - DateTime.Now).Ticks)).ToString("HH : mm : ss");
            }
        }
    }

    public void SetSelectedSkinOnUI()
    {
        // FindIndex returns -1 when the saved UUID matches no skin, and the index then falls back
        // to 0.
        int index = GameManager.Instance.skinsList.FindIndex(s => s.UUID == SaveManager.Instance.state.selectedSkinUUID);

        if (index < 0)
        {
            index = 0;
        }
        scrollSnap.StartingScreen = index;

        ViewSkin(index);
        // Selects the skin at the index, so a fallen-back index selects (and saves) the first skin.
        SelectSkin(GameManager.Instance.skinsList[index].UUID);

        // StartCoroutine needs an active GameObject, so the scroll snap is moved only when the
        // panel is showing.
        if (gameObject.activeSelf)
        {
            StartCoroutine(GoToScreen(index));
        }
    }

    IEnumerator GoToScreen(int skinIndex)
    {
        // Yields one frame, so the page change happens on the next frame and not inside the call
        // that started the coroutine.
        yield return null;
        scrollSnap.GoToScreen(skinIndex);
    }

    public void ViewSkin(int skinIndex)
    {
        // An out-of-range index changes nothing: the controls, lastViewedSkin and skin scales keep
        // their previous state.
        if (0 <= skinIndex && skinIndex < GameManager.Instance.skinsList.Count)
        {
            // Every optional control is hidden first, so each branch below only turns on what its
            // case needs.
            descriptionPanel.SetActive(false);
            progressText.gameObject.SetActive(false);
            changeColorPanel.SetActive(false);
            facebookButton.gameObject.SetActive(false);
            twitterButton.gameObject.SetActive(false);
            instagramButton.gameObject.SetActive(false);
            youtubeButton.gameObject.SetActive(false);
            tryButton.gameObject.SetActive(false);
            watchAdButton.gameObject.SetActive(false);
            selectButton.gameObject.SetActive(false);
            watchAdCooldownPanel.SetActive(false);

            for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
            {
                GameManager.Instance.skinsList[i].DescaleSkinForNonView();
            }

            SkinController skin = GameManager.Instance.skinsList[skinIndex];
            skin.ScaleSkinForView();
            lastViewedSkin = skin;


            // Branch order matters. The default skin is always selectable and offers colour
            // changes. A locked skin shows its unlock route. Any other unlocked skin gets only
            // Select.
            if (skin.isDefaultSkin)
            {
                changeColorPanel.SetActive(true);
                selectButton.gameObject.SetActive(true);
            }
            else if (skin.isLocked)
            {
                descriptionPanel.SetActive(true);
                // Kills the previous pulse, so quick swipes restart it instead of stacking scale
                // tweens. The new pulse shrinks to 0.5 and back to 1, in 0.1 s each.
                if (descriptionPanelSequence != null)
                {
                    if (descriptionPanelSequence.IsActive())
                        descriptionPanelSequence.Kill();
                }

                descriptionPanelSequence = DOTween.Sequence();
                descriptionPanelSequence.Append(descriptionPanel.transform.DOScale(0.5f, 0.1f));
                descriptionPanelSequence.Append(descriptionPanel.transform.DOScale(1f, 0.1f));
                descriptionText.SetText(skin.description);

                // Only the first matching route is shown, in this order: Facebook, Twitter,
                // Instagram, YouTube, rewarded ads, then progress goals.
                if (skin.isFacebookSkin)
                {
                    facebookButton.gameObject.SetActive(true);
                }
                else if (skin.isTwitterSkin)
                {
                    twitterButton.gameObject.SetActive(true);
                }
                else if (skin.isInstagramSkin)
                {
                    instagramButton.gameObject.SetActive(true);
                }
                else if (skin.isYoutubeSkin)
                {
                    youtubeButton.gameObject.SetActive(true);
                }
                else if (skin.watchAdCount > 0)
                {
                    SetWatchAdUI(skin);
                }
                else
                {
                    progressText.gameObject.SetActive(true);
                    tryButton.gameObject.SetActive(true);

                    // The first positive goal field picks the readout. The best-level case shows
                    // only the saved best level, with no target.
                    if (skin.bestLevel > 0)
                    {
                        progressText.SetText("Best:  " + SaveManager.Instance.state.bestLevel);
                    }
                    else if (skin.totalWinsCount > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.totalWinsCount + "/" + skin.totalWinsCount);
                    }
                    else if (skin.claimBadgeCount > 0)
                    {
                        // Shows the size of the unlocked badge list minus one against the goal.
                        // For example, 4 entries and a goal of 5 read "3/5".
                        progressText.SetText((SaveManager.Instance.state.unlockedBadgeIndexList.Count - 1) + "/" + skin.claimBadgeCount);
                    }
                    else if (skin.gameOpenedDaysCount > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.gameOpenedDaysCount + "/" + skin.gameOpenedDaysCount);
                    }
                    else if (skin.totalWinsInClassicMode > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.totalWinsInClassicMode + "/" + skin.totalWinsInClassicMode);
                    }
                    else if (skin.soloModePercentage > 0)
                    {
                        // The % is plain text placed before the value, and the value is rounded to
                        // one decimal. A best of 42.57 reads "Best:  %42.6".
                        progressText.SetText(string.Format("Best:  %{0:0.0}", SaveManager.Instance.state.bestFreeModePercentage));
                    }
                }
            }
            else
            {
                selectButton.gameObject.SetActive(true);
            }
        }

    }

    public void SelectSkin(string skinUUID)
    {
        // Clears the selection on every skin first, so only one ends up selected. skinUUID must
        // exist in skinsList; otherwise Find returns null and the SelectSkin call throws.
        for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
        {
            GameManager.Instance.skinsList[i].DeselectSkin();
        }

        GameManager.Instance.skinsList.Find(x => x.UUID == skinUUID).SelectSkin();
    }

    public void SetWatchAdUI(SkinController viewedSkin)
    {
        // Both ad controls are hidden first, so exactly one of them ends up shown. Update treats a
        // hidden watchAdButton as the cooldown state.
        watchAdCooldownPanel.SetActive(false);
        watchAdButton.gameObject.SetActive(false);

        progressText.gameObject.SetActive(true);
        // Reads as watched/required, for example "2/5".
        progressText.SetText(SaveManager.Instance.GetSkinWatchAdCount(viewedSkin.UUID) + "/" + viewedSkin.watchAdCount);

        // The cooldown counts in hours from the last watched ad. For example, a last ad at 10:00
        // with watchAdCooldown 4 brings the button back at 14:00.
        DateTime skinLastAdTimePlusCooldown = SaveManager.Instance.GetSkinLastAdTime(viewedSkin.UUID).AddHours(viewedSkin.watchAdCooldown);
        if (skinLastAdTimePlusCooldown <= DateTime.Now)
        {
            watchAdButton.gameObject.SetActive(true);
        }
        else
        {
            watchAdCooldownPanel.SetActive(true);
            cooldownText.text = new DateTime(((skinLastAdTimePlusCooldown - DateTime.Now).Ticks)).ToString("HH : mm : ss");
        }
    }

    public void WatchAd_Handler()
    {
        // Counts one more watched ad for the viewed skin and stamps now as its last ad time, which
        // starts a fresh cooldown. When watchAdCooldown is above zero, the redraw below shows the
        // cooldown panel instead of the button.
        UIManager.Instance.ReturnToPreviousPanel();
        SaveManager.Instance.SetSkinWatchAdCount(lastViewedSkin.UUID, SaveManager.Instance.GetSkinWatchAdCount(lastViewedSkin.UUID) + 1);
        SaveManager.Instance.SetSkinLastAdTime(lastViewedSkin.UUID, DateTime.Now);
        SetWatchAdUI(lastViewedSkin);
    }

    public void SetDefaultSkinSnakeProperties()
    {
        // Assumes skinsList holds a default skin and defaultSkinColorId is a valid index into
        // snakeProperties. The matching properties entry is assigned to that skin.
        tempSkinController = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin);
        tempSkinController.properties = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId];
    }

    public void ShowVideoFailedText()
    {
        // A zero-duration fade sets alpha to 0, so the sequence below fades the text in from
        // transparent.
        videoFailedText.DOFade(0f, 0f);
        videoFailedText.gameObject.SetActive(true);
        Sequence videoFailedSequence = DOTween.Sequence();
        // Fades in over 0.3 s, holds for 3 s and fades out over 0.3 s. The text is deactivated
        // about 3.6 s after the call.
        videoFailedSequence.Append(videoFailedText.DOFade(1f, 0.3f));
        videoFailedSequence.Append(videoFailedText.DOFade(0f, 0.3f).SetDelay(3f)).OnComplete(() =>
        {
            videoFailedText.gameObject.SetActive(false);
        });
    }

    public void ShowFailedToLoad()
    {
        // A running banner sequence is killed, so a repeated failure restarts the fade instead of
        // two sequences setting alpha at once.
        if (failedToLoadSequence != null)
        {
            if (failedToLoadSequence.IsActive())
                failedToLoadSequence.Kill();
        }
        // Only alpha is zeroed; the image keeps its colour.
        tempColor = failedToLoadImage.color;
        tempColor.a = 0f;
        failedToLoadImage.color = tempColor;
        failedToLoad.SetActive(true);
        failedToLoadSequence = DOTween.Sequence();
        // The banner is visible for about 2.1 s in total: 0.3 s fading in, a 1.5 s hold and 0.3 s
        // fading out.
        failedToLoadSequence.Append(failedToLoadImage.DOFade(1f, 0.3f));
        failedToLoadSequence.Append(failedToLoadImage.DOFade(0f, 0.3f).SetDelay(1.5f)).OnComplete(() =>
        {
            failedToLoad.SetActive(false);
        });
    }
}
