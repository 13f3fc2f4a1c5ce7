// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api, AdMob): no network. Loading an
// ad succeeds at once; showing an interstitial uses it up; showing a rewarded video uses it up
// and raises OnAdOpening, OnAdStarted and OnAdRewarded, in that order. Showing with nothing
// loaded does nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	/// <summary>What a rewarded video grants.</summary>
	public class Reward : EventArgs { }

	public class InterstitialAd
	{
		readonly string m_AdUnitId;
		bool m_Loaded;

		public InterstitialAd(string adUnitId) { m_AdUnitId = adUnitId; }

		public bool IsLoaded() { return m_Loaded; }

		public void LoadAd(AdRequest request) { m_Loaded = true; }

		public void Show()
		{
			if (!m_Loaded) return;
			m_Loaded = false;
			Debug.Log("[admob] interstitial shown: " + m_AdUnitId);
		}
	}

	public class RewardBasedVideoAd
	{
		static readonly RewardBasedVideoAd s_Instance = new RewardBasedVideoAd();
		bool m_Loaded;

		public static RewardBasedVideoAd Instance { get { return s_Instance; } }

		public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable CS0067 // loading never fails here
		public event EventHandler<EventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		RewardBasedVideoAd() { }

		public bool IsLoaded() { return m_Loaded; }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			m_Loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!m_Loaded) return;
			m_Loaded = false;
			Debug.Log("[admob] rewarded video shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward());
		}
	}
}
