/*
 * Serializable settings with defaults for rate popups, special offers, mode toggles, player counts
 * and round times; the list holds the default special-offer level ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig
{
    public bool isActiveRateMainMenu = false;

    public bool isVersusModeEnabled = true;

    public int ratePopupShowLevel = 5;
    public int ratePopupShowPlayCount = 5;
    public int oneLevelModePlayerCount = 8;
    public int soloAndClassicModeSpecialOfferGap = 3;
    public int classicModeStartBiggerGap = 3;

    public int startBiggerExtraPart = 7;
    public float versusModeRoundTime = 50;
    public float freeModeRoundTime = 70;
    public float freeModeExtraTime = 30;
    public float oneLevelModeRoundTime = 70;

    public List<int> specialOfferLevelIdList = new List<int> { 2, 5, 10, 15, 30 };
}
