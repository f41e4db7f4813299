/*
 * Keeps one instance that switches the game's UI panels and tracks back navigation.
 * topPanelOrPopup is whatever is on top, currentPanel is the latest full screen under any popup,
 * and previousPanels is a stack that ReturnToPreviousPanel pops to go back. ShowPanel pushes the
 * outgoing top and hides it unless a popup is opening over a screen. It then raises OpenedPanel
 * with the new top's type. SelectPanel maps each type to its assigned panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    public delegate void OpenPanelDelegate(Panel.Type panelType);
    public OpenPanelDelegate OpenedPanel;

    public MainPanel mainPanel;
    public TimeOutPanel timeOutPanel;
    public GamePanel gamePanel;
    public RatePanel ratePanel;
    public FirstPanel firstPanel;
    public TutorialPanel tutorialPanel;
    public RevivePanel revivePanel;
    public SkinsPanel skinsPanel;
    public SkinUnlockPanel skinUnlockPanel;
    public OfferSkinPanel offerSkinPanel;
    public SelectModePanel selectModePanel;
    public StartBiggerPanel startBiggerPanel;
    public Panel screenshotPanel;
    public Panel connectionLostPanel;
    public Panel lockUIPanel;
    public Panel emptyPanel;

    private Panel topPanelOrPopup;
    private Stack<Panel> previousPanels;
    private Panel currentPanel;
    private Panel lastShownPanel;

    /// <summary>
    /// Scratch fields shared by several methods; SelectPanel also writes tempPanel, so its value
    /// only matters right after a call.
    /// </summary>
    private Panel tempPanel;
    private Stack<Panel> tempStack;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance removes only this component, leaving Instance on the first.
            Destroy(this);
        }

        previousPanels = new Stack<Panel>();
    }

    public Panel.Type GetTopPanelOrPopupType()
    {
        if (topPanelOrPopup != null)
        {
            return topPanelOrPopup.panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    public Panel.Type GetCurrentPanelType()
    {
        if (currentPanel != null)
        {
            return currentPanel.panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    public Panel.Type GetLastPanelType()
    {
        if (lastShownPanel != null)
        {
            return lastShownPanel.panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    /// <summary>
    /// The stack's top is the panel that ReturnToPreviousPanel would show next.
    /// </summary>
    public Panel.Type GetFirstPreviousPanelType()
    {
        if (previousPanels.Count > 0)
        {
            return previousPanels.Peek().panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    public void ShowPanel(Panel.Type panelType, bool isPopup = false, bool removePreviousPanels = false)
    {
        if (removePreviousPanels)
        {
            previousPanels.Clear();
        }

        tempPanel = SelectPanel(panelType);

        if (tempPanel.isAlwaysPopup)
        {
            tempPanel.isCurrentlyPopup = true;
        }
        else
        {
            tempPanel.isCurrentlyPopup = isPopup;
        }

        // With no screen yet, the first panel shown becomes a screen even if a popup was asked
        // for.
        if (currentPanel == null)
        {
            tempPanel.isCurrentlyPopup = false;
        }

        // Popups never become currentPanel, so currentPanel stays the screen underneath. A new
        // screen replacing a popup hides that screen too.
        if (!tempPanel.isCurrentlyPopup)
        {
            if (topPanelOrPopup != null && topPanelOrPopup.isCurrentlyPopup && currentPanel != tempPanel)
            {
                currentPanel.gameObject.SetActive(false);
            }
            currentPanel = tempPanel;
        }

        // Example: with Main as the screen, showing Rate as a popup keeps Main active underneath,
        // pushes Main and makes Rate the top. Showing Game after that hides Main through the
        // branch above, then hides Rate and pushes it.
        if (topPanelOrPopup != null)
        {
            if (topPanelOrPopup.isCurrentlyPopup || !tempPanel.isCurrentlyPopup)
            {
                topPanelOrPopup.gameObject.SetActive(false);
            }

            // When the stack was cleared, the outgoing panel is not pushed, so back navigation
            // from here starts empty.
            if (!removePreviousPanels)
            {
                previousPanels.Push(topPanelOrPopup);
            }

            // The filter image is switched off with the outgoing top and on with the new one.
            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(false);
            }
        }

        lastShownPanel = topPanelOrPopup;
        topPanelOrPopup = tempPanel;
        topPanelOrPopup.gameObject.SetActive(true);

        if (topPanelOrPopup.filterImage != null)
        {
            topPanelOrPopup.filterImage.SetActive(true);
        }

        if (OpenedPanel != null)
        {
            OpenedPanel(topPanelOrPopup.panelType);
        }
    }

    /// <summary>
    /// Queues a panel for back navigation without showing it; with an empty stack it is forced to
    /// be a screen, so the bottom entry can become currentPanel when reached.
    /// </summary>
    public void AddToPreviousPanels(Panel.Type panelType, bool isPopup = false, bool removePreviousPanels = false)
    {
        if (removePreviousPanels)
        {
            previousPanels.Clear();
        }

        tempPanel = SelectPanel(panelType);

        if (tempPanel.isAlwaysPopup)
        {
            tempPanel.isCurrentlyPopup = true;
        }
        else
        {
            tempPanel.isCurrentlyPopup = isPopup;
        }

        if (previousPanels.Count == 0)
        {
            tempPanel.isCurrentlyPopup = false;
        }

        previousPanels.Push(tempPanel);
    }

    /// <summary>
    /// Removes every entry of the given type; popping into tempStack and pushing back reverses the
    /// order twice, so the rest keep their original order.
    /// </summary>
    public void RemoveFromPreviousPanels(Panel.Type panelTypeToRemove)
    {
        if (tempStack == null)
        {
            tempStack = new Stack<Panel>();
        }
        else
        {
            tempStack.Clear();
        }

        while(previousPanels.Count > 0)
        {
            tempPanel = previousPanels.Pop();

            if(tempPanel.panelType != panelTypeToRemove)
            {
                tempStack.Push(tempPanel);
            }
        }

        while(tempStack.Count > 0)
        {
            previousPanels.Push(tempStack.Pop());
        }
    }

    public Panel.Type ReturnToPreviousPanel()
    {
        // With an empty stack nothing changes and None is returned.
        if (previousPanels.Count > 0)
        {
            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(false);
            }

            lastShownPanel = topPanelOrPopup;
            topPanelOrPopup.gameObject.SetActive(false);
            topPanelOrPopup = previousPanels.Pop();
            topPanelOrPopup.gameObject.SetActive(true);

            // Returning to a popup leaves currentPanel on the screen beneath it.
            if (!topPanelOrPopup.isCurrentlyPopup)
            {
                currentPanel = topPanelOrPopup;
            }

            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(true);
            }

            if (OpenedPanel != null)
            {
                OpenedPanel(topPanelOrPopup.panelType);
            }

            return topPanelOrPopup.panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    /// <summary>
    /// The returned type is peeked at call time; if the stack changes during the delay, the panel
    /// finally shown can differ.
    /// </summary>
    public Panel.Type ReturnToPreviousPanelWithDelay (float delay)
    {
        StartCoroutine(ReturnToPreviousPanelCoroutine(delay));

        if (previousPanels.Count > 0)
        {
            return previousPanels.Peek().panelType;
        }
        else
        {
            return Panel.Type.None;
        }
    }

    private IEnumerator ReturnToPreviousPanelCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        ReturnToPreviousPanel();
    }

    private Panel SelectPanel(Panel.Type panelType)
    {
        switch (panelType)
        {
            case Panel.Type.Game:
                tempPanel = gamePanel;
                break;
            case Panel.Type.TimeOut:
                tempPanel = timeOutPanel;
                break;
            case Panel.Type.Main:
                tempPanel = mainPanel;
                break;
            case Panel.Type.Tutorial:
                tempPanel = tutorialPanel;
                break;
            case Panel.Type.Rate:
                tempPanel = ratePanel;
                break;
            case Panel.Type.Revive:
                tempPanel = revivePanel;
                break;
            case Panel.Type.Screenshot:
                tempPanel = screenshotPanel;
                break;
            case Panel.Type.Skins:
                tempPanel = skinsPanel;
                break;
            case Panel.Type.SkinUnlock:
                tempPanel = skinUnlockPanel;
                break;
            case Panel.Type.ConnectionLost:
                tempPanel = connectionLostPanel;
                break;
            case Panel.Type.LockUI:
                tempPanel = lockUIPanel;
                break;
            case Panel.Type.Empty:
                tempPanel = emptyPanel;
                break;
            case Panel.Type.First:
                tempPanel = firstPanel;
                break;
            case Panel.Type.OfferSkin:
                tempPanel = offerSkinPanel;
                break;
            case Panel.Type.SelectModeSelect:
                tempPanel = selectModePanel;
                break;
            case Panel.Type.StartBigger:
                tempPanel = startBiggerPanel;
                break;
            // Any unlisted type, including None, falls back to the main panel.
            default:
                tempPanel = mainPanel;
                break;
        }

        return tempPanel;
    }
}
