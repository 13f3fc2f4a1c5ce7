// Stand-in for the AppLovin Unity plug-in (the global AppLovin class): no network. Preloading an
// interstitial for a zone, or loading the rewarded video, succeeds at once. Events go, as the
// plug-in sends them, as a string to onAppLovinEventReceived on the game object named by
// SetUnityAdListener: LOADEDINTER and LOADEDREWARDED on a load; DISPLAYEDINTER then HIDDENINTER
// when an interstitial is shown; DISPLAYEDREWARDED, REWARDAPPROVEDINFO then HIDDENREWARDED when
// the rewarded video is shown. Showing what is not loaded does nothing. A new run of the app
// (UnityHost.Reset) finds nothing loaded and no listener.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
	// A null zone is the default zone.
	const string DefaultZone = "";

	static readonly HashSet<string> s_Interstitials = new HashSet<string>();
	static readonly HashSet<string> s_RewardedVideos = new HashSet<string>();
	static string s_ListenerName;

	static AppLovin()
	{
		UnityHost.Restarting += () =>
		{
			s_Interstitials.Clear();
			s_RewardedVideos.Clear();
			s_ListenerName = null;
		};
	}

	public static void SetSdkKey(string sdkKey) { }

	public static void InitializeSdk() { Debug.Log("[applovin] initialised"); }

	public static void SetUnityAdListener(string gameObjectToNotify) { s_ListenerName = gameObjectToNotify; }

	public static bool HasPreloadedInterstitial(string zoneId = null) { return s_Interstitials.Contains(zoneId ?? DefaultZone); }

	public static void PreloadInterstitial(string zoneId = null)
	{
		s_Interstitials.Add(zoneId ?? DefaultZone);
		Notify("LOADEDINTER");
	}

	public static void ShowInterstitialForZoneId(string zoneId)
	{
		if (!s_Interstitials.Remove(zoneId ?? DefaultZone)) return;
		Debug.Log("[applovin] interstitial shown for zone " + zoneId);
		Notify("DISPLAYEDINTER");
		Notify("HIDDENINTER");
	}

	public static bool IsIncentInterstitialReady(string zoneId = null) { return s_RewardedVideos.Contains(zoneId ?? DefaultZone); }

	public static void LoadRewardedInterstitial(string zoneId = null)
	{
		s_RewardedVideos.Add(zoneId ?? DefaultZone);
		Notify("LOADEDREWARDED");
	}

	public static void ShowRewardedInterstitial(string zoneId = null)
	{
		if (!s_RewardedVideos.Remove(zoneId ?? DefaultZone)) return;
		Debug.Log("[applovin] rewarded video shown");
		Notify("DISPLAYEDREWARDED");
		Notify("REWARDAPPROVEDINFO");
		Notify("HIDDENREWARDED");
	}

	/// <summary>Calls onAppLovinEventReceived(ev) on each component of the listener object, if it is there.</summary>
	static void Notify(string ev)
	{
		if (string.IsNullOrEmpty(s_ListenerName)) return;
		var listener = GameObject.Find(s_ListenerName);
		if (listener == null) return;
		foreach (var component in listener.GetComponents<Component>())
			PlayerLoop.SendMessage(component, "onAppLovinEventReceived", ev);
	}
}
