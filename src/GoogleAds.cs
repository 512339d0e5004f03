/*
 * Keeps a rewarded video ad loaded and reports how each showing ends. Tick requests an ad whenever
 * the _nextload time passes, and the ad events move that time: opening stops loading, while
 * failing and closing schedule the next try. The reward amount arrives before the ad closes and is
 * passed to the success callback on close.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleAds : AdOffers
{
    private RewardBasedVideoAd _gvideo;
    private int _reward;
    private float _nextload;
    private const float DEFAULT_DELAY = 10.0f;
    private float _loadDelay = DEFAULT_DELAY;

    public GoogleAds()
    {
    }

    public override void Initialize(string userid, SSTools.CallbackArg onAvailabilityChanged = null)
    {
        base.Initialize(userid, onAvailabilityChanged);

        // Handlers are attached only on the first call, so calling Initialize again does not
        // subscribe them twice. The first load is tried ten seconds later.
        if (_gvideo == null)
        {
            _gvideo = RewardBasedVideoAd.Instance;
            _gvideo.OnAdClosed += _gvideo_OnAdClosed;
            _gvideo.OnAdRewarded += _gvideo_OnAdRewarded;
            _gvideo.OnAdFailedToLoad += _gvideo_OnAdFailedToLoad;
            _gvideo.OnAdOpening += _gvideo_OnAdOpening;

            _nextload = Time.time + _loadDelay;
        }

    }

    private void _gvideo_OnAdOpening(object sender, EventArgs e)
    {
        Debug.Log("GoogleAds OnAdOpening");

        // Zero stops Tick from loading while the ad is on screen.
        _nextload = 0.0f;
    }

    private void _gvideo_OnAdFailedToLoad( object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("GoogleAds OnAdFailedToLoad");

        if (_onVideoFailed != null)
            _onVideoFailed();

        _nextload = Time.time + _loadDelay;
    }

    private void _gvideo_OnAdRewarded(object sender, Reward e)
    {
        Debug.Log("GoogleAds OnAdRewarded");


        _reward = Convert.ToInt32(e.Amount);
    }

    private void RequestVideoAd()
    {
        AdRequest request = new AdRequest.Builder().Build();

        _gvideo.LoadAd(request, "ca-app-pub-0000000000000000/0000000000");

    }

    private void _gvideo_OnAdClosed(object sender, EventArgs e)
    {
        Debug.Log("GoogleAds OnAdClosed");


        if (_onVideoSuccess != null)
            _onVideoSuccess(_reward);

        _loadDelay = DEFAULT_DELAY;
        _nextload = Time.time + _loadDelay;

        // Reset so that a later showing that gives no reward reports 0.
        _reward = 0;
    }

    public override bool IsVideoReady()
    {
        return _gvideo.IsLoaded();
    }

    public override void ShowVideo(SSTools.CallbackArg success, SSTools.Callback fail)
    {
        base.ShowVideo(success, fail);

        if( _gvideo.IsLoaded())
            _gvideo.Show();

    }

    public override string GetProviderId()
    {
        return "GOOGLE";
    }

    public override void Tick()
    {
        base.Tick();
        if(_nextload > 0 && _nextload < Time.time)
        {
            _nextload = Time.time + _loadDelay;
            // The delay doubles after each attempt until it reaches 240 or more: 10, 20, 40, 80,
            // 160, then 320. It stays at 320 until an ad closes and resets it to 10.
            if (_loadDelay < (60 * 4))
                _loadDelay *= 2.0f;
            if ( ! _gvideo.IsLoaded())
            {
                RequestVideoAd();
            }
        }

    }
}
