// Stand-in for the Android local-notification plug-in (LocalNotification): there is no device to
// notify, so a scheduled notification goes into the Pending list, where a test can read it. A new
// notification replaces a pending one with the same id, as the device's alarm does, and
// ClearNotifications empties the list.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	/// <summary>One scheduled notification: its id, delay and title.</summary>
	public sealed class Notification
	{
		public int id;
		public long delayMs;
		public string title;
	}

	/// <summary>The notifications scheduled and not cleared, in the order they were scheduled.</summary>
	public static readonly List<Notification> Pending = new List<Notification>();

	public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
		bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
	{
		Pending.RemoveAll(n => n.id == id);
		Pending.Add(new Notification { id = id, delayMs = delayMs, title = title });
		Debug.Log("[notification] " + id + " in " + delayMs + " ms: " + title + " - " + message);
	}

	public static void ClearNotifications()
	{
		Pending.Clear();
	}
}
