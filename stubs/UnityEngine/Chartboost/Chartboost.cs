// Stand-in for the Chartboost SDK (ChartboostSDK): no network. Caching an interstitial or a
// rewarded video for a location succeeds at once; showing one uses it up (with auto-caching on, a
// fresh one is cached straight away), then a rewarded video raises didCompleteRewardedVideo. Showing with nothing cached does nothing. A new
// run of the app (UnityHost.Reset) finds nothing cached and no listeners.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	/// <summary>A named place in the game where an ad shows; one instance per name.</summary>
	public sealed class CBLocation
	{
		static readonly Dictionary<string, CBLocation> s_Locations = new Dictionary<string, CBLocation>();

		public static readonly CBLocation Default = locationFromName("Default");
		public static readonly CBLocation HomeScreen = locationFromName("Home Screen");
		public static readonly CBLocation GameScreen = locationFromName("Game Screen");
		public static readonly CBLocation LevelComplete = locationFromName("Level Complete");

		readonly string m_Name;

		CBLocation(string name) { m_Name = name; }

		/// <summary>The location of that name, made on first use; null gives Default.</summary>
		public static CBLocation locationFromName(string name)
		{
			if (name == null) return Default;
			CBLocation location;
			if (!s_Locations.TryGetValue(name, out location))
				s_Locations[name] = location = new CBLocation(name);
			return location;
		}

		public override string ToString() { return m_Name; }
	}

	public sealed class CBMediation
	{
		public static readonly CBMediation AdMob = new CBMediation("AdMob");

		readonly string m_Name;

		CBMediation(string name) { m_Name = name; }

		public override string ToString() { return m_Name; }
	}

	public static class Chartboost
	{
		/// <summary>What a completed rewarded video reports as its reward.</summary>
		public const int RewardAmount = 1;

		static readonly HashSet<CBLocation> s_Interstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> s_RewardedVideos = new HashSet<CBLocation>();
		static bool s_AutoCacheAds;

		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		static Chartboost()
		{
			UnityHost.Restarting += () =>
			{
				s_Interstitials.Clear();
				s_RewardedVideos.Clear();
				s_AutoCacheAds = false;
				didCompleteRewardedVideo = null;
			};
		}

		public static void setAutoCacheAds(bool autoCacheAds) { s_AutoCacheAds = autoCacheAds; }

		public static void setMediation(CBMediation mediator, string version)
		{
			Debug.Log("[chartboost] mediation " + mediator + " " + version);
		}

		public static bool hasInterstitial(CBLocation location) { return s_Interstitials.Contains(location); }

		public static void cacheInterstitial(CBLocation location) { s_Interstitials.Add(location); }

		public static void showInterstitial(CBLocation location)
		{
			if (!s_Interstitials.Contains(location)) return;
			if (!s_AutoCacheAds) s_Interstitials.Remove(location);
			Debug.Log("[chartboost] interstitial shown at " + location);
		}

		public static bool hasRewardedVideo(CBLocation location) { return s_RewardedVideos.Contains(location); }

		public static void cacheRewardedVideo(CBLocation location) { s_RewardedVideos.Add(location); }

		public static void showRewardedVideo(CBLocation location)
		{
			if (!s_RewardedVideos.Contains(location)) return;
			if (!s_AutoCacheAds) s_RewardedVideos.Remove(location);
			Debug.Log("[chartboost] rewarded video shown at " + location);
			didCompleteRewardedVideo?.Invoke(location, RewardAmount);
		}
	}
}
