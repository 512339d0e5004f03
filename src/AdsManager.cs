/*
 * Wraps Unity Ads and Google Mobile Ads behind one object. Initialize runs once and starts the
 * Mobile Ads SDK and the GoogleAds helper; after that, Tick must be called regularly so the helper
 * advances and failed banner loads are retried. Rewarded videos use the helper when it has a video
 * ready and otherwise fall back to the Unity "rewardedVideo" placement. Both show paths store the
 * caller's callback in the shared _onCompleted field, which the result handlers later fire. The
 * banner is created on the first ShowBanner call, and once loaded its visibility follows the last
 * value passed to ShowBanner.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager
{
    private BannerView _banner;
    /// <summary>
    /// The last visibility requested through ShowBanner; it is applied once the banner has loaded.
    /// </summary>
    private bool _showBanner;
    private bool _bannerReady;
    /// <summary>
    /// Shared by every show path, so a later show call replaces the callback of an earlier one.
    /// </summary>
    private SSTools.Callback _onCompleted;
    private string _userid;
    /// <summary>
    /// Set to true when a show starts and cleared by the result callbacks.
    /// </summary>
    private bool _adVisible;
    private bool _init;
    /// <summary>
    /// Time at which a failed banner load is retried; 0 means no retry is pending.
    /// </summary>
    private float _bannerReload;
    private GoogleAds _google = new GoogleAds();
    private float _bannerReloadDelay = 10.0f;

    public AdsManager()
    {
    }

    public void SetUser(string id)
    {
        _userid = id;
    }

    public void Initialize()
    {
        if (_init)
        {
            return;
        }

        _init = true;
        Debug.Log("UnityAds: " + Advertisement.version + ", supported=" + Advertisement.isSupported + ", test mode=" + Advertisement.testMode);

        MobileAds.Initialize("YOUR_ADMOB_APP_ID");

        _google.Initialize(_google.GetDefaultUserId());
    }

    private void InitializeVideo(string gameid, bool dev)
    {
        // Load video ad from Unity
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameid, dev);
        }    
    }

    private void InitializeBanner(string gameid, bool dev)
    {
        _banner = new BannerView(gameid, AdSize.Banner, AdPosition.Top);

        // subscribe to required events   
        _banner.OnAdLoaded += HandleBannerLoaded;
        _banner.OnAdClosed += HandleBannerClosed;

        _banner.OnAdFailedToLoad += Banner_OnAdFailedToLoad;

        _banner.LoadAd(createAdRequest());
    }

    private void Banner_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // The wait grows by 10 s after each failure and returns to 10 s once it passes 240. Traced
        // from the start, the waits are 10, 20, …, 240 s. After the 240 s wait the delay becomes
        // 250, so it is reset and the next wait is 10 s again.
        _bannerReload = Time.time + _bannerReloadDelay;
        _bannerReloadDelay += 10;
        if(_bannerReloadDelay > 240)
        {
            _bannerReloadDelay = 10;
        }
    }

    public bool IsRewardedVideoReady()
    {
        // The helper is tried first, and only when it has been initialized; otherwise readiness
        // comes from Unity Ads.
        if(_google.IsInitialized() && _google.IsVideoReady())
        {
            return true;
        }

        return Advertisement.IsReady("rewardedVideo");
    }

    public bool IsVideoReady()
    {
        return Advertisement.IsReady("video");

    }

    public void Tick()
    {
        if (!_init)
        {
            return;
        }

        if(_google != null)
        {
            _google.Tick();
        }

        // A retry fires once its time has passed. The load is repeated only if a banner object
        // still exists and is still wanted.
        if (_bannerReload > 0 && _bannerReload < Time.time)
        {
            _bannerReload = 0;
            if (_showBanner && _banner != null)
            {
                _banner.LoadAd(createAdRequest());
            }
        }
    }

    public bool IsAdVisible()
    {
        return _adVisible;
    }

    public void ShowBanner(bool show)
    {
        _showBanner = show;

        // The first call only creates the banner and starts loading it. HandleBannerLoaded applies
        // _showBanner when the load finishes.
        if (_banner == null)
        {
            InitializeBanner("YOUR_ADMOB_BANNER_ID", Globals.Beta);
        }
        else
        if (_bannerReady)
        {
            if (show)
            {
                _banner.Show();
            }
            else
            {
                _banner.Hide();
            }
        }
    }

    public void UnloadBanner()
    {
        if (_banner == null)
        {
            return;
        }
        if (_bannerReady)
        { 
            _banner.Hide();
        }
        _banner.Destroy();
        // Clearing the banner and its ready flag makes the next ShowBanner create and load a new
        // banner.
        _banner = null;
        _bannerReady = false;
    }

    public void ShowRewardedVideo(SSTools.Callback onCompleted)
    {
        if (_google.IsVideoReady())
        {
            _adVisible = true;
            _onCompleted = onCompleted;
            // The first callback clears the visible flag and runs the stored callback. The second
            // only clears the flag, so the caller's callback is not run on that path.
            _google.ShowVideo((object arg) => { _adVisible = false; if(_onCompleted!=null) { _onCompleted(); } }, ()=> { _adVisible = false; });
        }
        else
        if (!Advertisement.isShowing)
        {
            _onCompleted = onCompleted;

            var options = new ShowOptions { resultCallback = VideoCallback };

            Advertisement.Show("rewardedVideo", options);

            _adVisible = true;
        }

    }

    public void ShowVideo(SSTools.Callback done = null)
    {
        if (!Advertisement.isShowing)
        {

            _onCompleted = done;

            // ReadyCallback runs the callback whatever the result was, unlike the rewarded path.
            var options = new ShowOptions { resultCallback = ReadyCallback };

            Advertisement.Show("video", options);

            _adVisible = true;
        }
    }

  
    public void OnPause(bool pauseStatus)
    {
    }

    private void VideoCallback(ShowResult res)
    {
        _adVisible = false;
        // Only a finished view fires the callback; skipped and failed results just clear the
        // visible flag.
        if (res == ShowResult.Finished)
        {
            if (_onCompleted != null)
            {
                _onCompleted();
            }
        }
    }

    private void ReadyCallback(ShowResult res)
    {
        _adVisible = false;
        if (_onCompleted != null)
        {
            _onCompleted();
        }
    }

    public void HandleBannerLoaded(object sender, EventArgs args)
    {
        // Marks the banner as loaded, which lets later ShowBanner calls show or hide it directly.
        _bannerReady = true;

        if (_showBanner)
        {
            _banner.Show();
        }
        else
        {
            _banner.Hide();
        }
    }

    public void HandleBannerClosed(object sender, EventArgs args)
    {
    }

    private static AdRequest createAdRequest()
    {
        // A new request is built for the first load and for every retry in Tick.
        return new AdRequest.Builder().AddKeyword("game").SetGender(Gender.Male).TagForChildDirectedTreatment(false).AddExtra("color_bg", "000000").Build();
    }
}
