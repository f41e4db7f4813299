/*
 * Manages banner, interstitial and rewarded video ads through the MoPub Android plugin, keeping
 * one AdRequestData record per ad unit id. A request coroutine sets a unit's status from NONE to
 * REQUESTING, and the SDK callbacks subscribed by Initialize move it on to FILLED, NO_FILL or
 * ERROR. Interstitial and rewarded requests run a retry loop on the container MonoBehaviour that
 * waits for connectivity and a configured interval, and it repeats until the unit is FILLED.
 * Banners have no loop and get their status only from callbacks. Showing an ad resets its unit to
 * NONE, and outcomes reach callers through the two show events. Initialize, Setup and
 * SetStatus(true) must all run before requests have any effect.
 */
namespace DalraVo.TransportLayer.Production
{
  using UnityEngine;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  public class MoPubAdManager : IMoPubAdManager
  {
    /// <summary>
    /// This MonoBehaviour hosts every request coroutine, and every StartCoroutine and StopCoroutine
    /// call goes through it. It is set only by an Initialize call that actually starts the SDK, so
    /// request and restart methods need that call to have happened first.
    /// </summary>
    private MonoBehaviour container = null;
    /// <summary>
    /// This one-second wait object is cached and reused by both request loops while the device is
    /// offline, so polling does not allocate a new yield object each second.
    /// </summary>
    private WaitForSeconds wf1sec = new WaitForSeconds(1);

    #region Members
    // ##### BANNER ######
    private Dictionary<string, AdRequestData> bannerAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
    /// <summary>
    /// Holds one flag per banner unit saying whether it counts as visible. The flag starts true and
    /// goes back to true on destroy and on load failure. Only ShowBanner or HideBanner change it,
    /// and only while the unit is FILLED.
    /// </summary>
    private Dictionary<string, bool> bannerAdUnitShownMapping = new Dictionary<string, bool>();

    // ##### INTERSTITIAL ######
    private Dictionary<string, AdRequestData> interstitialAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
    /// <summary>
    /// Seconds to wait before each interstitial attempt, indexed by attempt number and clamped to
    /// the last entry. With the default single zero, every attempt fires as soon as the device is
    /// online.
    /// </summary>
    private int[] interstitialRequestIntervals = new int[] { 0 };
    public event Action<string, AdResult> OnInterstitialShowEvent;

    // ##### REWARDED VIDEO ######
    private Dictionary<string, AdRequestData> rewardedAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
    /// <summary>
    /// Holds the outcome of the rewarded video playing on each unit. Play callbacks set it to ERROR
    /// or REWARD; it is read and reset to NONE when the video closes.
    /// </summary>
    private Dictionary<string, AdResult> rewardedAdUnitResultMapping = new Dictionary<string, AdResult>();
    private int[] rewardedRequestIntervals = new int[] { 0 };
    public event Action<string, string, AdResult> OnRewardedVideoShowEvent;
    private Coroutine requestRewardedAdRoutine = null;
    private bool rewardedAdRequesting = false;
    /// <summary>
    /// Holds the caller's label for where the rewarded video was shown from. One field is shared by
    /// all rewarded units: ShowRewardedVideo sets it, and every later OnRewardedVideoShowEvent
    /// reports it until the next show overwrites it.
    /// </summary>
    private string rewardedShowFrom = null;
    #endregion

    /// <summary>
    /// Master switch set by SetStatus. It starts false, and while it is false, requests, banner
    /// creation, showing and readiness checks either do nothing or report not ready.
    /// </summary>
    private bool isEnabled = false;
    /// <summary>
    /// Guards SubscribeEvents so the handlers are attached to the static SDK events only once; a
    /// second subscription would run every handler twice per callback.
    /// </summary>
    private bool eventsSubscribed = false;

    #region Core
    /// <summary>
    /// Does nothing if the SDK is already initialized or the id is null; in those cases the
    /// container stays unset. Otherwise it starts SDK initialization with that id, stores the
    /// coroutine host and subscribes the callbacks.
    /// </summary>
    public void Initialize(MonoBehaviour container, string anyAdUnitId)
    {
      if (!MoPubAndroid.IsSdkInitialized)
      {
        if (anyAdUnitId != null)
        {
          MoPubAndroid.InitializeSdk(anyAdUnitId);
          this.container = container;
          if (!this.eventsSubscribed)
          {
            this.SubscribeEvents();
          }

          this.Log("Initialize Mopub");
        }
        else
        {
          Debug.LogWarning("AnyAdUnitId is null");
        }
      }
      else
      {
        Debug.LogWarning("Mopub already initialized");
      }
    }

    /// <summary>
    /// Attaches the handlers to the SDK's static events. After a request is sent, these callbacks
    /// are what move a unit out of REQUESTING, so the request loops and readiness checks depend on
    /// them.
    /// </summary>
    private void SubscribeEvents()
    {
      this.eventsSubscribed = true;

      // SDK INIT
      MoPubManager.OnSdkInitializedEvent += this.OnSdkInitializedEvent;

      // BANNER EVENTS
      MoPubManager.OnAdLoadedEvent += this.OnAdLoadedEvent;
      MoPubManager.OnAdFailedEvent += this.OnAdFailedEvent;
      MoPubManager.OnAdClickedEvent += this.OnAdClickedEvent;
      MoPubManager.OnAdExpandedEvent += this.OnAdExpandedEvent;
      MoPubManager.OnAdCollapsedEvent += this.OnAdCollapsedEvent;

      // INTERSTITIAL EVENTS
      MoPubManager.OnInterstitialLoadedEvent += this.OnInterstitialLoadedEvent;
      MoPubManager.OnInterstitialFailedEvent += this.OnInterstitialFailedEvent;
      MoPubManager.OnInterstitialShownEvent += this.OnInterstitialShownEvent;
      MoPubManager.OnInterstitialClickedEvent += this.OnInterstitialClickedEvent;
      MoPubManager.OnInterstitialDismissedEvent += this.OnInterstitialDismissedEvent;
      MoPubManager.OnInterstitialExpiredEvent += this.OnInterstitialExpiredEvent;

      // REWARDED VIDEO EVENTS
      MoPubManager.OnRewardedVideoLoadedEvent += this.OnRewardedVideoLoadedEvent;
      MoPubManager.OnRewardedVideoFailedEvent += this.OnRewardedVideoFailedEvent;
      MoPubManager.OnRewardedVideoExpiredEvent += this.OnRewardedVideoExpiredEvent;
      MoPubManager.OnRewardedVideoShownEvent += this.OnRewardedVideoShownEvent;
      MoPubManager.OnRewardedVideoClickedEvent += this.OnRewardedVideoClickedEvent;
      MoPubManager.OnRewardedVideoFailedToPlayEvent += this.OnRewardedVideoFailedToPlayEvent;
      MoPubManager.OnRewardedVideoReceivedRewardEvent += this.OnRewardedVideoReceivedRewardEvent;
      MoPubManager.OnRewardedVideoClosedEvent += this.OnRewardedVideoClosedEvent;
      MoPubManager.OnRewardedVideoLeavingApplicationEvent += this.OnRewardedVideoLeavingApplicationEvent;
    }

    public bool IsSdkInitialized()
    {
      return MoPubAndroid.IsSdkInitialized;
    }

    public void EnableLocationSupport(bool shouldUseLocation)
    {
      MoPubAndroid.EnableLocationSupport(shouldUseLocation);
    }

    public void ReportApplicationOpen(string iTunesAppId = null)
    {
      MoPubAndroid.ReportApplicationOpen(iTunesAppId);
    }

    public string GetSdkName()
    {
      return MoPub.SdkName;
    }

    /// <summary>
    /// Only flips the gate. It neither starts nor stops a request loop that is already running.
    /// </summary>
    public void SetStatus(bool enabled)
    {
      this.isEnabled = enabled;
    }

    /// <summary>
    /// Stops every loop and returns all units to NONE. Units stay registered, so they can be
    /// requested again straight away.
    /// </summary>
    public void Restart()
    {
      this.RestartInterstitial();
      this.RestartRewardedVideo();
      this.RestartBanner();
    }

    public void RestartInterstitial()
    {
      // Each loop is stopped before its handle is cleared. A stopped routine never reaches the
      // line where it clears its own handle, so this method clears the handle and resets the
      // status itself.
      foreach (var item in interstitialAdUnitRequestMapping)
      {
        if (item.Value.requestRoutine != null)
        {
          this.container.StopCoroutine(item.Value.requestRoutine);
        }

        item.Value.requestRoutine = null;
        item.Value.requestStatus = AdRequestStatus.NONE;
        this.DestroyInterstitialAd(item.Key);
      }
    }

    public void RestartRewardedVideo()
    {
      // Same reset as for interstitials but without any SDK call, so the next request routine sees
      // NONE and sends a fresh request.
      foreach (var item in rewardedAdUnitRequestMapping)
      {
        if (item.Value.requestRoutine != null)
        {
          this.container.StopCoroutine(item.Value.requestRoutine);
        }

        item.Value.requestRoutine = null;
        item.Value.requestStatus = AdRequestStatus.NONE;
      }
    }

    public void RestartBanner()
    {
      foreach (var item in bannerAdUnitRequestMapping)
      {
        if (item.Value.requestRoutine != null)
        {
          this.container.StopCoroutine(item.Value.requestRoutine);
        }

        // Sets the status to NONE and the shown flag to true, but keeps the unit registered.
        this.DestroyBanner(item.Key);
      }
    }

    public void SendAnalyticEvent(string eventName)
    {
      try
      {
        // Adds a suffix and sends the event to three analytics platforms; for example,
        // "AD_INT_START" becomes "AD_INT_START_Mopub". Exceptions are caught so that an analytics
        // failure does not interrupt ad handling.
        var customEventName = string.Format("{0}_{1}", eventName, "Mopub");
        TransportLayer.AnalyticManager.SendEvent(customEventName, new AnalyticPlatform[] { AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook });
      }
      catch (System.Exception)
      {
        Debug.Log("Send Analytic exception - AdManager");
      }
    }
    #endregion

    #region Banner
    /// <summary>
    /// Loads the SDK banner plugins, then registers each new id with status NONE and shown flag
    /// true. Ids already present are skipped, and a null array does nothing.
    /// </summary>
    public void SetupBanner(string[] bannerAdUnits)
    {
      if (bannerAdUnits != null)
      {
        MoPubAndroid.LoadBannerPluginsForAdUnits(bannerAdUnits);
        foreach (string adUnit in bannerAdUnits)
        {
          if (!bannerAdUnitRequestMapping.ContainsKey(adUnit))
          {
            bannerAdUnitRequestMapping.Add(adUnit, new AdRequestData(AdRequestStatus.NONE));
            bannerAdUnitShownMapping.Add(adUnit, true);
          }
        }
      }
    }

    /// <summary>
    /// Only asks the SDK to create the banner. The status stays NONE until OnAdLoadedEvent or
    /// OnAdFailedEvent reports back. Unregistered ids are ignored, and so is every call while the
    /// manager is disabled.
    /// </summary>
    public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
    {
      if (this.isEnabled && bannerAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        // The cast maps by numeric value, so the members of this AdPosition must line up with the
        // SDK's AdPosition members.
        MoPubAndroid.CreateBanner(adUnitId, (MoPubBase.AdPosition)position);
      }
    }

    public bool IsBannerReady(string adUnitId)
    {
      AdRequestData request;
      // A banner is ready only after the load callback has set FILLED; unknown ids give false.
      return bannerAdUnitRequestMapping.TryGetValue(adUnitId, out request) && request.requestStatus == AdRequestStatus.FILLED;
    }

    public bool IsBannerShown(string adUnitId)
    {
      // Readiness is checked first, which also makes sure the id is a registered key before the
      // indexer reads its flag.
      return this.IsBannerReady(adUnitId) && bannerAdUnitShownMapping[adUnitId];
    }

    /// <summary>
    /// Calls the SDK whenever the manager is enabled, even before the banner has loaded. The shown
    /// flag changes only once the banner is FILLED.
    /// </summary>
    public void ShowBanner(string adUnitId)
    {
      if (this.isEnabled)
      {
        MoPubAndroid.ShowBanner(adUnitId, true);
        if (this.IsBannerReady(adUnitId))
        {
          bannerAdUnitShownMapping[adUnitId] = true;
        }
      }
    }

    /// <summary>
    /// Unlike ShowBanner, this has no enabled check, so banners can still be hidden after
    /// SetStatus(false).
    /// </summary>
    public void HideBanner(string adUnitId)
    {
      MoPubAndroid.ShowBanner(adUnitId, false);
      if (this.IsBannerReady(adUnitId))
      {
        bannerAdUnitShownMapping[adUnitId] = false;
      }
    }

    public void RefreshBanner(string adUnitId, string keywords)
    {
      MoPubAndroid.RefreshBanner(adUnitId, keywords, string.Empty);
    }

    /// <summary>
    /// The SDK destroy call is made only once a load or failure callback has moved the status off
    /// NONE.
    /// </summary>
    public void DestroyBanner(string adUnitId)
    {
      AdRequestData request;
      if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out request))
      {
        if (request.requestStatus != AdRequestStatus.NONE)
        {
          MoPubAndroid.DestroyBanner(adUnitId);
        }

        request.requestStatus = AdRequestStatus.NONE;
      }

      if (this.bannerAdUnitShownMapping.ContainsKey(adUnitId))
      {
        this.bannerAdUnitShownMapping[adUnitId] = true;
      }
    }

    /// <summary>
    /// Unlike Restart, this also removes every banner unit. IsBannerEnabled then returns false, and
    /// banner calls ignore those ids until EnableBanner or SetupBanner adds them back.
    /// </summary>
    public void DisableBanner()
    {
      this.RestartBanner();
      this.bannerAdUnitRequestMapping.Clear();
      this.bannerAdUnitShownMapping.Clear();
    }

    /// <summary>
    /// Re-registers banner ids after DisableBanner without loading SDK plugins; ids already present
    /// keep their state.
    /// </summary>
    public void EnableBanner(string[] bannerAdUnits)
    {
      if (bannerAdUnits != null)
      {
        foreach (string adUnit in bannerAdUnits)
        {
          if (!bannerAdUnitRequestMapping.ContainsKey(adUnit))
          {
            bannerAdUnitRequestMapping.Add(adUnit, new AdRequestData(AdRequestStatus.NONE));
            bannerAdUnitShownMapping.Add(adUnit, true);
          }
        }
      }
    }

    /// <summary>
    /// True while at least one banner unit is registered.
    /// </summary>
    public bool IsBannerEnabled()
    {
      return this.bannerAdUnitRequestMapping.Count > 0;
    }
    #endregion

    #region Interstitial
    /// <summary>
    /// Works like SetupBanner: it loads the SDK plugins, then registers each new id with status
    /// NONE.
    /// </summary>
    public void SetupInterstitial(string[] interstitialAdUnits)
    {
      if (interstitialAdUnits != null)
      {
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialAdUnits);
        foreach (string adUnit in interstitialAdUnits)
        {
          if (!interstitialAdUnitRequestMapping.ContainsKey(adUnit))
          {
            interstitialAdUnitRequestMapping.Add(adUnit, new AdRequestData(AdRequestStatus.NONE));
          }
        }
      }
    }

    /// <summary>
    /// Replaces the wait table. A running loop reads the table again on its next attempt.
    /// </summary>
    public void SetInterstitialParameters(int[] requestWaitIntervals)
    {
      this.interstitialRequestIntervals = requestWaitIntervals;
    }

    public void RequestInterstitialAd(string adUnitId)
    {
      // Only one loop runs per unit: the unit is skipped while its routine is non-null, and the
      // routine clears that field itself when it exits. StartCoroutine runs the routine up to its
      // first yield, so a routine that ended there (the unit not REQUESTING) leaves no handle.
      if (this.isEnabled && interstitialAdUnitRequestMapping.ContainsKey(adUnitId) && interstitialAdUnitRequestMapping[adUnitId].requestRoutine == null)
      {
        Coroutine routine = this.container.StartCoroutine(this.RequestInterstitialRoutine(adUnitId));
        interstitialAdUnitRequestMapping[adUnitId].requestRoutine = interstitialAdUnitRequestMapping[adUnitId].requestStatus == AdRequestStatus.REQUESTING ? routine : null;
      }
    }

    /// <summary>
    /// Shows the ad only when the manager is enabled and the unit is FILLED. After the attempt,
    /// whether it threw or not, the loop is stopped and the status reset to NONE, so the next
    /// RequestInterstitialAd sends a new request. A thrown exception raises OnInterstitialShowEvent
    /// with ERROR at once; a normal close is reported later by OnInterstitialDismissedEvent.
    /// </summary>
    public void ShowInterstitialAd(string adUnitId)
    {
      if (this.IsInterstitialReady(adUnitId))
      {
        try
        {
          MoPubAndroid.ShowInterstitialAd(adUnitId);
          SendAnalyticEvent(AdAnalyticEvents.AD_INT_START.ToString());
        }
        catch (Exception ex)
        {
          Debug.LogWarningFormat("MopubAdManager - {0}", new object[] { ex.Message });
          if (this.OnInterstitialShowEvent != null)
          {
            this.OnInterstitialShowEvent(adUnitId, AdResult.ERROR);
          }
        }

        AdRequestData request;
        if (this.interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out request))
        {
          if (request.requestRoutine != null)
          {
            this.container.StopCoroutine(request.requestRoutine);
          }

          request.requestRoutine = null;
          request.requestStatus = AdRequestStatus.NONE;
        }

        this.Log("InterstitialStart");
      }
    }

    public bool IsInterstitialReady(string adUnitId)
    {
      AdRequestData request;
      // Needs the manager enabled, the id registered, and a load callback that has set FILLED.
      return this.isEnabled && interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out request) && request.requestStatus == AdRequestStatus.FILLED;
    }

    /// <summary>
    /// Stops the unit's loop and resets it to NONE without calling the SDK; unknown ids are
    /// ignored.
    /// </summary>
    public void DestroyInterstitialAd(string adUnitId)
    {
      AdRequestData request;
      if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out request))
      {
        if (request.requestRoutine != null)
        {
          this.container.StopCoroutine(request.requestRoutine);
        }

        request.requestRoutine = null;
        request.requestStatus = AdRequestStatus.NONE;
      }
    }

    /// <summary>
    /// Restarts all interstitial units and then removes them, so requests for those ids do nothing
    /// until the ids are registered again.
    /// </summary>
    public void DisableInterstitialAd()
    {
      this.RestartInterstitial();
      this.interstitialAdUnitRequestMapping.Clear();
    }

    /// <summary>
    /// Registers ids without loading SDK plugins; ids already present keep their status and
    /// routine.
    /// </summary>
    public void EnableInterstitialAd(string[] interstitialAdUnits)
    {
      if (interstitialAdUnits != null)
      {
        foreach (string adUnit in interstitialAdUnits)
        {
          if (!interstitialAdUnitRequestMapping.ContainsKey(adUnit))
          {
            interstitialAdUnitRequestMapping.Add(adUnit, new AdRequestData(AdRequestStatus.NONE));
          }
        }
      }
    }

    public bool IsInterstitialEnabled()
    {
      return this.interstitialAdUnitRequestMapping.Count > 0;
    }

    /// <summary>
    /// Runs the retry loop for one interstitial unit. It starts only from NONE, or from FILLED when
    /// IsInterstitialReady is false, which with FILLED means the manager is disabled. In any other
    /// state it just logs and exits, so a unit left in NO_FILL or ERROR is requested again only
    /// after a restart, destroy, show or expiry resets it to NONE.
    /// </summary>
    private IEnumerator RequestInterstitialRoutine(string adUnitId, int intervalIndex = 0)
    {
      this.Log("Interstitial request routine enter");
      AdRequestData adRequestData;
      if (this.interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
      {
        if (adRequestData.requestStatus == AdRequestStatus.NONE || (adRequestData.requestStatus == AdRequestStatus.FILLED && !this.IsInterstitialReady(adUnitId)))
        {
          this.Log("Interstitial request start");

          // Clamping keeps a start index that is past the end on the last entry instead of running
          // off the table.
          if (intervalIndex >= interstitialRequestIntervals.Length)
          {
            intervalIndex = interstitialRequestIntervals.Length - 1;
          }
          do
          {
            // The status is set before the first yield, so the caller's check right after
            // StartCoroutine sees REQUESTING and keeps the routine handle.
            this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
            // Polls once a second while the device reports no network reachability.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
              yield return this.wf1sec;
            }

            // Waits this attempt's interval. For example, with a table of {0, 5, 30}, attempts
            // wait 0, 5 and 30 seconds, and then 30 seconds for every later attempt.
            yield return new WaitForSeconds(interstitialRequestIntervals[intervalIndex]);

            try
            {
              MoPubAndroid.RequestInterstitialAd(adUnitId, string.Empty, string.Empty);
              this.Log("Interstitial ad requested");
            }
            catch (Exception ex)
            {
              Debug.LogWarningFormat("MopubAdManager - {0}", new object[] { ex.Message });
              // Marking ERROR here ends the WaitUntil below at once, so a request that threw is
              // retried after the next interval instead of waiting on a callback.
              this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
            }

            intervalIndex += 1;
            if (intervalIndex >= interstitialRequestIntervals.Length)
            {
              intervalIndex = interstitialRequestIntervals.Length - 1;
            }

            // Resumes once a callback moves the status off REQUESTING. FILLED ends the loop;
            // NO_FILL or ERROR start another attempt with the next interval.
            yield return new WaitUntil(() => this.interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);
          }
          while (this.interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
        }
        else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
        {
          this.Log("Interstitial already requesting");
        }
        else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
        {
          this.Log("Interstitial already loaded");
        }
        else
        {
          this.Log("Interstitial request couldn't start because requestStatus : " + adRequestData.requestStatus);
        }

        // Runs only when the routine ends on its own. It frees the unit so the next
        // RequestInterstitialAd can start a new loop.
        this.interstitialAdUnitRequestMapping[adUnitId].requestRoutine = null;
      }
      else
      {
        this.Log(string.Format("AdUnitId not found : {0}", adUnitId));
      }

      this.Log("Interstitial request routine exit");
      yield break;
    }
    #endregion

    #region Rewarded Video
    /// <summary>
    /// Loads the SDK plugins, then registers each new id with request status NONE and result NONE.
    /// Ids already present are skipped.
    /// </summary>
    public void SetupRewardedVideo(string[] rewardedAdUnits)
    {
      if (rewardedAdUnits != null)
      {
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedAdUnits);
        foreach (string adUnit in rewardedAdUnits)
        {
          if (!rewardedAdUnitRequestMapping.ContainsKey(adUnit))
          {
            rewardedAdUnitRequestMapping.Add(adUnit, new AdRequestData(AdRequestStatus.NONE));
            rewardedAdUnitResultMapping.Add(adUnit, AdResult.NONE);
          }
        }
      }
    }

    /// <summary>
    /// Rich media units use the rewarded video tables, loops and events.
    /// </summary>
    public void SetupRichMedia(string[] richMediaAdUnits)
    {
      this.SetupRewardedVideo(richMediaAdUnits);
    }

    public void SetRewardedVideoParameters(int[] requestWaitIntervals)
    {
      this.rewardedRequestIntervals = requestWaitIntervals;
    }

    /// <summary>
    /// Uses the same start rule as RequestInterstitialAd, with the enabled check done first.
    /// </summary>
    public void RequestRewardedVideo(string adUnitId)
    {
      if (!this.isEnabled)
      {
        return;
      }

      // As for interstitials, a routine that ended before its first yield leaves no handle.
      if (this.rewardedAdUnitRequestMapping.ContainsKey(adUnitId) && this.rewardedAdUnitRequestMapping[adUnitId].requestRoutine == null)
      {
        Coroutine routine = this.container.StartCoroutine(this.RequestRewardedAdRoutine(adUnitId));
        this.rewardedAdUnitRequestMapping[adUnitId].requestRoutine = this.rewardedAdUnitRequestMapping[adUnitId].requestStatus == AdRequestStatus.REQUESTING ? routine : null;
      }
    }

    /// <summary>
    /// Asks the SDK directly instead of reading the stored status. Returns false when the manager
    /// is disabled or the SDK call throws.
    /// </summary>
    public bool HasRewardedVideo(string adUnitId)
    {
      if (!this.isEnabled)
      {
        return false;
      }

      try
      {
        return MoPubAndroid.HasRewardedVideo(adUnitId);
      }
      catch (Exception ex)
      {
        Debug.LogWarningFormat("MopubAdManager - {0}", new object[] { ex.Message });
      }

      return false;
    }

    /// <summary>
    /// Copies the SDK reward array into the program's own Reward type, keeping each amount and
    /// label.
    /// </summary>
    public List<Reward> GetAvailableRewards(string adUnitId)
    {
      List<Reward> rewardList = new List<Reward>();
      MoPubBase.Reward[] availableRewards = MoPubAndroid.GetAvailableRewards(adUnitId);
      for (int i = 0; i < availableRewards.Length; i++)
        {
          rewardList.Add(new Reward { Amount = availableRewards[i].Amount, Label = availableRewards[i].Label });
        }
      return rewardList;
    }

    /// <summary>
    /// Converts the reward back to the SDK reward type before selecting it.
    /// </summary>
    public void SelectReward(string adUnitId, Reward selectedReward)
    {
      MoPubAndroid.SelectReward(adUnitId, new MoPubBase.Reward { Amount = selectedReward.Amount, Label = selectedReward.Label });
    }

    /// <summary>
    /// Shows the video only if the SDK reports one loaded, not based on the stored status. The
    /// source label is stored first so the close handler, or the catch below, can report it. As
    /// with interstitials, the unit's loop is stopped and the status reset to NONE after the
    /// attempt; the result arrives later through OnRewardedVideoClosedEvent.
    /// </summary>
    public void ShowRewardedVideo(string adUnitId, string from)
    {
      if (this.HasRewardedVideo(adUnitId))
      {
        this.rewardedShowFrom = from;
        try
        {
          MoPubAndroid.ShowRewardedVideo(adUnitId, null);
          SendAnalyticEvent(AdAnalyticEvents.AD_REW_START.ToString());
        }
        catch (Exception ex)
        {
          Debug.LogWarningFormat("MopubAdManager - {0}", new object[] { ex.Message });
          if (this.OnRewardedVideoShowEvent != null)
          {
            this.OnRewardedVideoShowEvent(adUnitId, this.rewardedShowFrom, AdResult.ERROR);
          }
        }

        AdRequestData request;
        if (this.rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out request))
        {
          if (request.requestRoutine != null)
          {
            this.container.StopCoroutine(request.requestRoutine);
          }

          request.requestRoutine = null;
          request.requestStatus = AdRequestStatus.NONE;
        }

        this.Log("RewardedStart");
      }
    }

    /// <summary>
    /// Works like RequestInterstitialRoutine but uses the rewarded tables. Its restart check from
    /// FILLED asks the SDK through HasRewardedVideo, so a FILLED unit whose video the SDK no longer
    /// reports is requested again.
    /// </summary>
    private IEnumerator RequestRewardedAdRoutine(string adUnitId, int intervalIndex = 0)
    {
      this.Log("Rewarded request routine enter");
      AdRequestData adRequestData;
      if (this.rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
      {
        if (adRequestData.requestStatus == AdRequestStatus.NONE || (adRequestData.requestStatus == AdRequestStatus.FILLED && !this.HasRewardedVideo(adUnitId)))
        {
          this.Log("Rewarded request start");

          if (intervalIndex >= rewardedRequestIntervals.Length)
          {
            intervalIndex = rewardedRequestIntervals.Length - 1;
          }

          do
          {
            this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
              yield return this.wf1sec;
            }
            yield return new WaitForSeconds(rewardedRequestIntervals[intervalIndex]);

            try
            {
              MoPubAndroid.RequestRewardedVideo(adUnitId, null, null, null, 99999, 99999, null);
              this.Log("Rewarded ad requested");
            }
            catch (Exception ex)
            {
              Debug.LogWarningFormat("MopubAdManager - {0}", new object[] { ex.Message });
              this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
            }

            intervalIndex += 1;
            if (intervalIndex >= rewardedRequestIntervals.Length)
            {
              intervalIndex = rewardedRequestIntervals.Length - 1;
            }

            yield return new WaitUntil(() => this.rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);
          }
          while (this.rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.FILLED);
        }
        else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
        {
          this.Log("Rewarded already requesting");
        }
        else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
        {
          this.Log("Rewarded already loaded");
        }
        else
        {
          this.Log("Rewarded request couldn't start because requestStatus : " + adRequestData.requestStatus);
        }

        // As in the interstitial routine, this is skipped when the loop is stopped from outside.
        this.rewardedAdUnitRequestMapping[adUnitId].requestRoutine = null;
      }
      else
      {
        this.Log(string.Format("AdUnitId not found : {0}", adUnitId));
      }

      this.Log("Rewarded request routine exit");
      yield break;
    }
    #endregion

    #region Event Handlers
    // SDK INIT
    private void OnSdkInitializedEvent(string adUnitId)
    {
      this.Log(string.Format("OnSdkInitializedEvent: {0}", adUnitId));
    }

    // BANNER EVENTS
    private void OnAdLoadedEvent(string adUnitId, float height)
    {
      this.Log(string.Format("OnAdLoadedEvent: {0} height: {1}", adUnitId, height));

      // Only registered banners are updated. The analytics name joins the event and the status,
      // for example "AD_BANNER_REQ_FILLED", before SendAnalyticEvent adds its suffix.
      if (this.bannerAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        this.bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.FILLED));
      }
    }

    private void OnAdFailedEvent(string adUnitId, string error)
    {
      this.Log(string.Format("OnAdFailedEvent {0} load banner {1}", adUnitId, error));

      if (this.bannerAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        error = error.ToLower();
        // The failure text is lower-cased and matched by substring. A message containing "No ads
        // found" in any case gives NO_FILL; any other text gives ERROR.
        if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
        {
          this.bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.NO_FILL));
        }
        else
        {
          this.bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.ERROR));
        }
      }

      // The shown flag goes back to true, the same default a freshly registered unit has.
      if (this.bannerAdUnitShownMapping.ContainsKey(adUnitId))
      {
        this.bannerAdUnitShownMapping[adUnitId] = true;
      }
    }

    private void OnAdClickedEvent(string adUnitId)
    {
      this.Log(string.Format("OnAdClickedEvent: {0}", adUnitId));
    }

    private void OnAdExpandedEvent(string adUnitId)
    {
      this.Log(string.Format("OnAdExpandedEvent: {0}", adUnitId));
    }

    private void OnAdCollapsedEvent(string adUnitId)
    {
      this.Log(string.Format("OnAdCollapsedEvent: {0}", adUnitId));
    }

    // INTERSTITIAL EVENTS
    private void OnInterstitialLoadedEvent(string adUnitId)
    {
      this.Log(string.Format("OnInterstitialLoadedEvent {0}", adUnitId));

      // Setting FILLED ends the request loop's wait and stops its retries.
      if (this.interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.FILLED));
      }
    }

    private void OnInterstitialFailedEvent(string adUnitId, string error)
    {
      this.Log(string.Format("OnInterstitialFailedEvent {0} load interstitial {1}", adUnitId, error));

      if (this.interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        error = error.ToLower();
        // Uses the same no-fill text rule as banners. Either outcome wakes the waiting loop, which
        // then retries.
        if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
        {
          this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.NO_FILL));
        }
        else
        {
          this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.ERROR));
        }
      }
    }

    private void OnInterstitialShownEvent(string adUnitId)
    {
      this.Log(string.Format("OnInterstitialShownEvent: {0}", adUnitId));
    }

    private void OnInterstitialClickedEvent(string adUnitId)
    {
      this.Log(string.Format("OnInterstitialClickedEvent: {0}", adUnitId));
    }

    /// <summary>
    /// This is the normal end of a shown interstitial, reported to listeners as CLOSE. The status
    /// is not changed, because ShowInterstitialAd already reset the unit.
    /// </summary>
    private void OnInterstitialDismissedEvent(string adUnitId)
    {
      this.Log(string.Format("OnInterstitialDismissedEvent: {0}", adUnitId));
      SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW.ToString(), AdResult.CLOSE));
      if (OnInterstitialShowEvent != null)
      {
        OnInterstitialShowEvent(adUnitId, AdResult.CLOSE);
      }
    }

    /// <summary>
    /// Resetting to NONE makes IsInterstitialReady return false and lets a later
    /// RequestInterstitialAd start a new request.
    /// </summary>
    private void OnInterstitialExpiredEvent(string adUnitId)
    {
      this.Log(string.Format("OnInterstitialExpiredEvent: {0}", adUnitId));
      if (this.interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        this.interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
      }
    }

    // REWARDED VIDEO EVENTS
    private void OnRewardedVideoLoadedEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoLoadedEvent: {0}", adUnitId));

      // Setting FILLED ends the rewarded loop, as it does for interstitials.
      if (this.rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.FILLED));
      }
    }

    private void OnRewardedVideoFailedEvent(string adUnitId, string error)
    {
      this.Log(string.Format("OnRewardedVideoFailedEvent {0} load rewarded video {1}", adUnitId, error));

      if (this.rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        error = error.ToLower();
        // Uses the same no-fill text rule as banners and interstitials.
        if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
        {
          this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.NO_FILL));
        }
        else
        {
          this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
          SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.ERROR));
        }
      }
    }

    /// <summary>
    /// Resetting to NONE lets the next RequestRewardedVideo start a new request.
    /// </summary>
    private void OnRewardedVideoExpiredEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoExpiredEvent: {0}", adUnitId));
      if (this.rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
      {
        this.rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
      }
    }

    private void OnRewardedVideoShownEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoShownEvent: {0}", adUnitId));
    }

    private void OnRewardedVideoClickedEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoClickedEvent: {0}", adUnitId));
    }

    /// <summary>
    /// Records ERROR for the close handler instead of reporting it at once.
    /// </summary>
    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
      this.Log(string.Format("OnRewardedVideoFailedToPlayEvent {0} play rewarded video {1}", adUnitId, error));

      if (this.rewardedAdUnitResultMapping.ContainsKey(adUnitId))
      {
        this.rewardedAdUnitResultMapping[adUnitId] = AdResult.ERROR;
      }
    }

    /// <summary>
    /// Records REWARD; the label and amount are only logged and are not passed on.
    /// </summary>
    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
      this.Log(string.Format("OnRewardedVideoReceivedRewardEvent for ad unit id {0} - currency: {1} - amount: {2}", adUnitId, label, amount));

      if (this.rewardedAdUnitResultMapping.ContainsKey(adUnitId))
      {
        this.rewardedAdUnitResultMapping[adUnitId] = AdResult.REWARD;
      }
    }

    /// <summary>
    /// Reports the outcome recorded during playback: ERROR, REWARD, or CLOSE when neither callback
    /// came. If both came, the one that arrived last wins. Analytics and the event are sent only
    /// when a listener is attached, but the result is always reset to NONE so it cannot carry over
    /// to the next show.
    /// </summary>
    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoClosedEvent: {0}", adUnitId));

      if (this.rewardedAdUnitResultMapping.ContainsKey(adUnitId))
      {
        var result = this.rewardedAdUnitResultMapping[adUnitId];
        if (this.OnRewardedVideoShowEvent != null)
        {
          if (result == AdResult.ERROR)
          {
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.ERROR));
            this.OnRewardedVideoShowEvent(adUnitId, this.rewardedShowFrom, AdResult.ERROR);
          }
          else if (result == AdResult.REWARD)
          {
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.REWARD));
            this.OnRewardedVideoShowEvent(adUnitId, this.rewardedShowFrom, AdResult.REWARD);
          }
          else
          {
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.CLOSE));
            this.OnRewardedVideoShowEvent(adUnitId, this.rewardedShowFrom, AdResult.CLOSE);
          }
        }

        this.rewardedAdUnitResultMapping[adUnitId] = AdResult.NONE;
      }
    }

    private void OnRewardedVideoLeavingApplicationEvent(string adUnitId)
    {
      this.Log(string.Format("OnRewardedVideoLeavingApplicationEvent: {0}", adUnitId));
    }
    #endregion

    private void Log(string log)
    {
    }
  }
}
