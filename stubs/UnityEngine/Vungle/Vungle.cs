// Stand-in for the Vungle SDK for Unity (the global Vungle class): no network. init raises
// onInitializeEvent; loading a placement succeeds at once and raises adPlayableEvent(true);
// playing a loaded placement uses it up and raises onAdStartedEvent, onAdFinishedEvent (a
// completed view) and adPlayableEvent(false). Playing what is not loaded does nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>How a played ad ended.</summary>
public class AdFinishedEventArgs : EventArgs
{
	public bool WasCallToActionClicked { get; set; }
	public bool IsCompletedView { get; set; }
}

public static class Vungle
{
	static readonly HashSet<string> s_Loaded = new HashSet<string>();

	public static event Action onInitializeEvent;
	public static event Action<string> onAdStartedEvent;
	public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
	public static event Action<string, bool> adPlayableEvent;
	public static event Action<string> onLogEvent;

	public static void init(string appId, string[] placements)
	{
		onLogEvent?.Invoke("init " + appId + " with " + placements.Length + " placements");
		onInitializeEvent?.Invoke();
	}

	public static void loadAd(string placementID)
	{
		s_Loaded.Add(placementID);
		adPlayableEvent?.Invoke(placementID, true);
	}

	public static bool isAdvertAvailable(string placementID) { return s_Loaded.Contains(placementID); }

	public static void playAd(string placementID)
	{
		if (!s_Loaded.Remove(placementID)) return;
		Debug.Log("[vungle] ad played: " + placementID);
		onAdStartedEvent?.Invoke(placementID);
		onAdFinishedEvent?.Invoke(placementID, new AdFinishedEventArgs { IsCompletedView = true });
		adPlayableEvent?.Invoke(placementID, false);
	}
}
