// Stand-in for GoogleMobileAds.Api (Google Mobile Ads plug-in, legacy API), as the game calls it. Every request
// succeeds at once: BannerView.LoadAd raises OnAdLoaded inside the call; RewardBasedVideoAd.LoadAd makes the
// video loaded, and Show raises OnAdOpening, OnAdRewarded (an amount of 1) and OnAdClosed inside the call.
// Nothing is drawn; the request's keywords, gender and extras are not kept.
using System;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
		}
	}

	public enum AdPosition
	{
		Top
	}

	public enum Gender
	{
		Male
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword)
			{
				return this;
			}

			public Builder SetGender(Gender gender)
			{
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class Reward : EventArgs
	{
		public double Amount { get; set; }
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}

		public void Destroy()
		{
			OnAdLoaded = null;
			OnAdClosed = null;
			OnAdFailedToLoad = null;
		}
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd _instance;
		bool _loaded;

		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		// Every load succeeds, so this is never raised.
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad
		{
			add { }
			remove { }
		}

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (_instance == null)
					_instance = new RewardBasedVideoAd();
				return _instance;
			}
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			_loaded = true;
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
			if (!_loaded)
				return;
			_loaded = false;
			if (OnAdOpening != null)
				OnAdOpening(this, EventArgs.Empty);
			if (OnAdRewarded != null)
				OnAdRewarded(this, new Reward { Amount = 1 });
			if (OnAdClosed != null)
				OnAdClosed(this, EventArgs.Empty);
		}
	}
}
