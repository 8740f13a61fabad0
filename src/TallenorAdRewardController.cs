/*
 * Singleton MonoBehaviour that connects the game to the PSDK: it subscribes to PSDK events,
 * fetches the rewarded-ad, location, analytics and AppsFlyer services, and wraps rewarded videos,
 * interstitials, the moreApps shelf, the session-start popup and analytics logging. InitAdReward
 * has to run first, since it registers the handlers, sets up the PSDK and caches
 * GameMainController, which the rewarded-video path uses. A rewarded video is a coroutine that
 * polls mIsAdsClosed every frame; that flag and mShouldReward are set by the close-result handler
 * or by the failure paths of ShowRewardedAd. Location callbacks update public flags and UI camera
 * input. A resume into a new session or a restart shows the session-start popup unless ads are
 * removed.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using TabTale.Plugins.PSDK;

using RenreRia.GlobalCommon;

public class TallenorAdRewardController : MonoBehaviour
{
    /// <summary>
    /// This flag and the next are set true by OnLocationLoaded and false by OnLocationFailed, for
    /// moreApps and sessionStart respectively; showSessionStartCoro also clears the sessionStart
    /// flag.
    /// </summary>
    public bool IsAppShelfLocationSucceed = false;
    public bool IsSessionStartLocationSucceed = false;
    /// <summary>
    /// Set true when the sceneTransitions interstitial closes; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool mInterstitialEnd = false;
    private static TallenorAdRewardController mTallenorAdRewardController;

    private IPsdkRewardedAds         _rewardedAdsService;
    private IPsdkLocationManagerService _locationManager;

    private bool                        _logMgrVisible = false;
	private IPsdkAnalytics             analyticsService;
    private IPsdkAppsFlyer appFlyerService;

    /// <summary>
    /// Static so the static app-shelf sound handlers can reach it; it is assigned in InitAdReward,
    /// so those handlers depend on that call having run.
    /// </summary>
    private static AudioSource _as = null;

    #region ad rewared

    private GameMainController mGameMainController;

    /// <summary>
    /// PlayRewardVideo polls mIsAdsClosed and reads mShouldReward as the outcome once it turns
    /// true.
    /// </summary>
    private bool mIsAdsClosed;
    private bool mShouldReward;

    /// <summary>
    /// Set while PlayRewardVideo runs, so that overlapping calls are turned away.
    /// </summary>
    private bool mIsAdPlaying;

    public Action OnAdsRefreshEvent;

    #endregion // ad reward

    public static TallenorAdRewardController SharedController
    {
		
        get
        {
            if (  mTallenorAdRewardController==null)
            {   
                // Created lazily on first access, so this getter does not return null.
                mTallenorAdRewardController = new GameObject("TallenorAdRewardController").AddComponent<TallenorAdRewardController>();
            }
            return mTallenorAdRewardController;
        }
    }

    public void InitAdReward()
    {
        // Because the getter creates an instance when none exists, a component not obtained
        // through SharedController fails this check; only that component is destroyed, and the
        // lazily created one is kept.
        if (SharedController != null && SharedController != this )
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);

        #region ad reward


        // Clears any stale close or reward result before the first video.
        ResetAdsStatus();

        mGameMainController = GameMainController.SharedController;

        _as = GetComponent<AudioSource>();
        if(_as == null) 
        {
            _as = gameObject.AddComponent<AudioSource>();
        }

        // These three handlers only log. The close-result event is subscribed per show in
        // ShowRewardedAd, not here.
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent += adWillShow;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent += adIsNotReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent += adIsReady;

        #endregion // ad reward

		PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady                 += OnPsdkReady;

        PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent       += OnLocationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent       += OnLocationFailed;
        PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent                += OnShown;
        PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent               += OnClosed;
        PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent  += OnConfigurationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent  += onPsdkResumeEvent;

        
        // Services are fetched only when Setup returns true. Otherwise they stay null, and the
        // wrappers below either fetch them lazily or return early.
        if (PSDKMgr.Instance.Setup(null, null))
        {
            _rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService();
            _locationManager    = PSDKMgr.Instance.GetLocationManagerService();
            appFlyerService = PSDKMgr.Instance.GetAppsFlyerService();
            analyticsService = PSDKMgr.Instance.GetAnalyticsService(true);
            if(analyticsService == null)
            {
                Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
                // Returning here skips the lifecycle configuration below. OnPsdkReady repeats the
                // analytics lookup later.
                return;
            }

            IPsdkAppLifeCycleManager appLifeCycleManager = PSDKMgr.Instance.GetAppLifecycleManager();
            if(appLifeCycleManager != null)
            {
                appLifeCycleManager.SetConfigParams(300, 3600, 10);
            }
        }

    }

    public IPsdkAppsFlyer AppFlyerService
    {
        get { return appFlyerService; }
    }


    private void OnPsdkReady()
    {
        // Unsubscribes first, so this handler runs once per registration.
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady                 -= OnPsdkReady;
        
        analyticsService = PSDKMgr.Instance.GetAnalyticsService(true);
		if(analyticsService == null)
		{
			Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
    }

    public void RefreshAdsEvent()
    {
        if (OnAdsRefreshEvent != null)
        {
            OnAdsRefreshEvent();
        }
    }

    #region app lifescale event

    static void appShelfOnPlaySound(AudioClip ac)
    {
        // _as is null until InitAdReward has run.
        _as.clip = ac;
        _as.Play();
    }

    static void appShelfOnStartAnimationEnded()
    {
        Debug.Log("appShelfOnStartAnimationEnded");
        _as.Stop();
    }

    #endregion

    #region analytic functions

    /// <summary>
    /// Every analytics wrapper does nothing while analyticsService is null, that is, before Setup
    /// or OnPsdkReady has obtained it.
    /// </summary>
    public void ActivitiesNumberCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountNotWithPara");
        if (analyticsService == null)
            return;
        analyticsService.LogEvent(pEvent, null);
    }
    
    public void ActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountNotWithPara");
        if (analyticsService == null)
            return;
        // The third argument true starts a timed event, which EndActivitiesTimeCountNotWithPara
        // closes with EndLogEvent.
        analyticsService.LogEvent(pEvent, null, true);
    }
    
    public void EndActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountNotWithPara");
        if (analyticsService == null)
            return;
        analyticsService.EndLogEvent(pEvent);
    }
    
    public void ActivitiesNumberCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountWithPara");
        if (analyticsService == null)
            return;
        analyticsService.LogEvent(pEvent, pPara);
    }
    
    public void ActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountWithPara");
        if (analyticsService == null)
            return;
        // Starts a timed event with parameters; EndActivitiesTimeCount closes it.
        analyticsService.LogEvent(pEvent, pPara, true);
    }
    
    public void EndActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountWithPara");
        if (analyticsService == null)
            return;
        analyticsService.EndLogEvent(pEvent, pPara);
    }

    /// <summary>
    /// Logs an untimed event, starts a timed one, waits two seconds of scaled time and then ends
    /// it.
    /// </summary>
    private IEnumerator analyticsEventsTestCoro(IPsdkAnalytics analyticsService)
    {
		analyticsService.LogEvent("firstNoneTimedEvent", new Dictionary<string, string> {{"firstParam", "firstValue" }, { "secondParam", "secondValue" }  },false);
		analyticsService.LogEvent("timedEvent"         , new Dictionary<string, string> {{"waiting"   , "2 seconds"},{ "secondParam", "secondValue" } },true);
		yield return new WaitForSeconds (2);
		analyticsService.EndLogEvent("timedEvent"      , new Dictionary<string, string> {{"waited"    , "2 seconds"} , { "secondParam", "secondValue" } });
    } 
    #endregion

	#region ad reward

	/// <summary>
	/// If a video is already in progress, the coroutine ends at once and pEndAction is not invoked.
	/// Otherwise it saves the music setting, shows the ad, waits for the close, restores music and
	/// reports mShouldReward. When the show fails, ShowRewardedAd sets the flags synchronously, so
	/// the loop exits on its first check with a result of false.
	/// </summary>
	public IEnumerator PlayRewardVideo(Action<bool> pEndAction)
    {
        if (mIsAdPlaying)
        {
            yield break;
        }
        mIsAdPlaying = true;

        bool result = false;

        bool isMusicOn = mGameMainController.MusicIsOn;
        this.ShowRewardedAd();
        // Ends only when the close-result event or a failure path sets mIsAdsClosed; if neither
        // happens, this loop keeps waiting.
        while (false == mIsAdsClosed)
        {
            yield return new WaitForEndOfFrame();
        }
        /*  resume music.    */
        mGameMainController.MusicIsOn = isMusicOn;

        result = mShouldReward;

        mIsAdPlaying = false;
        Debug.LogWarning("PlayRewardVideo_end");
        if (pEndAction != null)
        {
            pEndAction(result);
        }
    }
    
    /// <summary>
    /// Determines whether this instance is ad ready.
    /// </summary>
    /// <returns><c>true</c> if this instance is ad ready; otherwise, <c>false</c>.</returns>
    public bool IsAdReady()
    {
        if (_rewardedAdsService == null) {
            Debug.Log("Null -- appShelf");
            return false;
        }
        return _rewardedAdsService.IsAdReady();
    }
    
    /// <summary>
    /// Determines whether this instance is ad playing.
    /// </summary>
    /// <returns><c>true</c> if this instance is ad playing; otherwise, <c>false</c>.</returns>
    public bool IsAdPlaying()
    {
        if(_rewardedAdsService == null) {
            Debug.Log("Null -- RewardedAds");
            return false;
        }
        return _rewardedAdsService.IsAdPlaying();
    }
    
    /// <summary>
    /// Unsubscribes after handling, so each show delivers one result.
    /// </summary>
    private void OnRewardedVideoClosedWithResult(bool shouldReward)
    {
        mIsAdsClosed = true;
        Debug.Log("DemoRewardedAds::adDidClose ! " + shouldReward);
        if (shouldReward)
        {
            adShouldReward();
        }
        else
        {
            adShouldNotReward();
        }
        
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedVideoClosedWithResult;
    }
    
    private void ShowRewardedAd()
    {
        // The service is fetched again on every show, and the flags are reset so an earlier result
        // cannot carry over into this one.
        _rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService();
        
        ResetAdsStatus();

        if(_rewardedAdsService == null)
        {
            adShouldNotReward();
            return;
        }
        
        if(!_rewardedAdsService.IsAdReady())
        {

            adShouldNotReward();
            return;
        }
        
        // Subscribed before ShowAd so a close reported during the call is not missed, and removed
        // again if ShowAd returns false.
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedVideoClosedWithResult;
        if(!_rewardedAdsService.ShowAd())
        {
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedVideoClosedWithResult;
            adShouldNotReward();
            return;
        }
        
        Debug.LogWarning("PlayRewardVideo_start");
        // Music is muted only after a successful show; PlayRewardVideo restores the saved value.
        mGameMainController.MusicIsOn = false;
    }
    
	private void adIsReady() {
		Debug.Log("DemoRewardedAds::adIsReady !");
	}

	private void adIsNotReady() {
		Debug.Log("DemoRewardedAds::adIsNotReady !");
	}

	private void adWillShow() {
		Debug.Log("DemoRewardedAds::adWillShow !");
	}

	private void adShouldReward() {

        // Also clears mIsAdPlaying, so a new PlayRewardVideo call is accepted from this point on.
        mIsAdsClosed = true;
        mIsAdPlaying = false;
        mShouldReward = true;
        Debug.Log("DemoRewardedAds::adShouldReward !");
        
	}

	private void adShouldNotReward() {
        mIsAdsClosed = true;
        mIsAdPlaying = false;
        mShouldReward = false;
        Debug.Log("DemoRewardedAds::adShouldNotReward !");
	}

    private void ResetAdsStatus()
    {
        // Leaves mIsAdPlaying untouched; only the result flags are cleared.
        mIsAdsClosed = false;
        mShouldReward = false;
    }

	#endregion // ad reward

    #region cocopromation

    private void OnApplicationPause(bool pauseStatus)
    { 
        if (Application.platform == RuntimePlatform.Android) {
            return;
        }
    }
    #endregion // cocopromation

    #region app shelf


    #region Cocopromotion

    public void AppShelfClose()
    {
        Debug.LogWarning("Close app shelf");

        if(_locationManager != null)
        {
        }
        else
        {
            Debug.LogError("app shelf ==== null");
        }
    }

    /// <summary>
    /// Fetches the location manager lazily and shows moreApps only when the manager reports it
    /// ready.
    /// </summary>
    public void AppShelfShow()
    {

        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }

        if (_locationManager == null)
        {
            Debug.LogError("app shelf ----- null");
            return;
        }

        if (_locationManager.IsLocationReady("moreApps"))
        {
            Debug.LogWarning("show app shelf !!!");
            _locationManager.Show("moreApps");
        }
        else
        {
            Debug.LogWarning("AppShelf " + "pLocation moreApps" + "not ready !!!");
        }

    }

    public bool InterstitialShow()
    {
        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }

        if ( _locationManager==null)
        {
            Debug.LogError("location manager ----- null");
            return false;
        }

        // A Show result of 0 counts as not shown; any other value returns true.
        if (_locationManager.Show("sceneTransitions") == 0L)
        {
            Debug.LogWarning("Interstitial " + "pLocation sceneTransitions " + "not ready !!!");
            return false;
        }
		
		return true;
    }

    /// <summary>
    /// Shows any named location with no readiness check and ignores the Show result.
    /// </summary>
    public void Show(string location)
    {
        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }
        
        _locationManager.Show(location);
    }

    /// <summary>
    /// Unlike the show helpers, this does not fetch the manager, so it returns false until
    /// InitAdReward or a show call has set it.
    /// </summary>
    public bool AppShelfLocationIsReady()
    {
        if (_locationManager == null)
        {
            Debug.LogError("Null -- appShelf");
            return false;
        }

        Debug.Log("AppShelf::IsLocationReady: moreApps");
        return _locationManager.IsLocationReady("moreApps");
    }

    public void OnLocationLoaded(string location, long attributes)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationLoaded " + location);
        if (location == "sessionStart")
        {
            IsSessionStartLocationSucceed = true;
        }

        if (location == "moreApps")
        {
            IsAppShelfLocationSucceed = true;
        }
    }
    
    public void OnLocationFailed(string location, string message)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationFailed " + location + ", msg:" + message);
        if (location == "sessionStart")
        {
            IsSessionStartLocationSucceed = false;
        }
        
        if (location == "moreApps")
        {
            IsAppShelfLocationSucceed = false;
        }
        
        // The sceneTransitions failure is only logged, with the current game time.
        if (location == "sceneTransitions")
        {
            Debug.Log( message + " failed " + Time.time);
            
        }
    }
    
    public void OnShown(string location, long attributes)
    {
        _logMgrVisible = true;
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnShown " + location);
    }
    
    /// <summary>
    /// The closed location decides the follow-up: sceneTransitions and sessionStart have their own
    /// branches below, and other locations only reset the visibility flag.
    /// </summary>
    public void OnClosed(string location, long attributes)
    {
        _logMgrVisible = false;
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnClosed " + location);

        if (location=="sceneTransitions")
        {
			mInterstitialEnd = true;
			Debug.Log(attributes +" closed "+Time.time);
			// A close at game time 100 s stores 160. The return skips the sessionStart branch.
			GameData.SharedData.mInterstitialsFinishedTime = Time.time + 60;
			return;
		}
        
        if(location=="sessionStart")
        {
            // Re-enables touch and mouse on every UICamera, which undoes the lock that
            // showSessionStartCoro applies while the popup is shown.
            UICamera[] uiCameras = FindObjectsOfType<UICamera>();
            
            foreach (UICamera rayCasterObject in uiCameras)
            {
                
                rayCasterObject.useTouch = true;
                rayCasterObject.useMouse = true;
            }
        }
    }
    
    public void OnConfigurationLoaded()
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnConfigurationLoaded ");
    }

    #endregion // Cocopromotion

    #region ue add

    /// <summary>
    /// Holds callbacks from every showPopUp call made while a run is in progress; all of them run,
    /// and the list is cleared, when that run ends.
    /// </summary>
    List<Action> _finishDelegates = new List<Action>();
    /* Session start popup indicator.   */
    private bool _showSessionStartCoroInProgress = false;

    public void showPopUp(Action finishDelegate = null)
    {
        StartCoroutine(showSessionStartCoro(finishDelegate));
    }

    private IEnumerator showSessionStartCoro(Action finishDelegate)
    {
        long showResult = 0L;
        // A call that arrives during a run only queues its delegate, so the popup is attempted
        // once and every caller is still called back.
        if (_showSessionStartCoroInProgress)
        {
            if (finishDelegate != null)
            {
                _finishDelegates.Add(finishDelegate);
            }
            yield break;
        }
        _showSessionStartCoroInProgress = true;
        if (finishDelegate != null)
        {
            _finishDelegates.Add(finishDelegate);
        }

        // Waits one frame before asking the location manager to show.
        yield return new WaitForEndOfFrame();

        IPsdkLocationManagerService locationManager = PSDKMgr.Instance.GetLocationManagerService();
        // Retries about every half second for up to 35 seconds while a connectivity check
        // succeeds; a failed check, or no location service, ends the loop at once with time -1.
        float time = locationManager != null ? 35 : -1;
        while (locationManager != null && (showResult = locationManager.Show("sessionStart")) == 0L && time > 0)
        {
            Debug.Log("sessionStart location not ready " + showResult);

            WWW www = new WWW("http://connectivity-check.example/availability-test");
            yield return www;

            if (www.error != null)
            {
                time = -1;
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                time -= 0.5f; 
            }
            www.Dispose();
            
        }
        // time stays positive only if Show returned nonzero before the budget ran out. For
        // example, success on the third try leaves 35 − 0.5 − 0.5 = 34; seventy failed tries leave
        // 0, and input is then not locked.
        if (time > 0)
        {
            IsSessionStartLocationSucceed = false;
            UICamera[] uiCameras = FindObjectsOfType<UICamera>();

            foreach (UICamera rayCasterObject in uiCameras)
            {
                rayCasterObject.useTouch = false;
                rayCasterObject.useMouse = false;
            }
        }

        // Runs whether or not the popup was shown.
        foreach (Action item in _finishDelegates)
        {
            item();
        }
        _finishDelegates.Clear();

        // Cleared only after the delegates run, so a showPopUp call made from inside a delegate is
        // queued and then cleared without running.
        _showSessionStartCoroInProgress = false;
    }

    /// <summary>
    /// Calls AppIsReady on every resume; only a new session or an app restart, with ads not
    /// removed, shows the session-start popup.
    /// </summary>
    private void onPsdkResumeEvent(AppLifeCycleResumeState rs){
        Debug.Log ("PSDK resumed with state: " + rs.ToString());
			PSDKMgr.Instance.AppIsReady();
			
        Debug.LogWarning ("PSDK resumed with state1: " + rs.ToString());
			if (rs == AppLifeCycleResumeState.ALCRS_NEW_SESSION || rs == AppLifeCycleResumeState.ALCRS_RESTART_APP) {
            Debug.LogWarning("PSDK resumed with state2: " + rs.ToString());
            if (!GameData.SharedData.AdsIsRemoved)
            {
                Debug.LogWarning("PSDK resumed with state3: " + rs.ToString());
                showPopUp();
            }
			}
    }
    
    #endregion // ue add

    #endregion // app shelf
}
