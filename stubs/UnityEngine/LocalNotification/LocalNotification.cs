// Stand-in for the Android local-notification plug-in (LocalNotification): there is no device to
// notify, so a scheduled notification goes into the Pending list, where a test can read it. A new
// notification replaces a pending one with the same id, as the device's alarm does, and
// ClearNotifications empties the list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public static class LocalNotification
{
	/// <summary>One scheduled notification, as it was asked for.</summary>
	public sealed class Notification
	{
		public int id;
		public long delayMs;
		public string title;
		public string message;
		public Color32 bgColor;
		public bool sound;
		public bool vibrate;
		public bool lights;
		public string bigIcon;
		/// <summary>When it would show: the time of the call plus delayMs.</summary>
		public DateTime dueUtc;
	}

	static readonly List<Notification> s_Pending = new List<Notification>();
	static readonly ReadOnlyCollection<Notification> s_PendingView = s_Pending.AsReadOnly();

	/// <summary>The notifications scheduled and not cleared, in the order they were scheduled.</summary>
	public static IReadOnlyList<Notification> Pending { get { return s_PendingView; } }

	public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
		bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
	{
		s_Pending.RemoveAll(n => n.id == id);
		s_Pending.Add(new Notification
		{
			id = id,
			delayMs = delayMs,
			title = title,
			message = message,
			bgColor = bgColor,
			sound = sound,
			vibrate = vibrate,
			lights = lights,
			bigIcon = bigIcon,
			dueUtc = DateTime.UtcNow.AddMilliseconds(delayMs),
		});
		Debug.Log("[notification] " + id + " in " + delayMs + " ms: " + title + " - " + message);
	}

	public static void ClearNotifications()
	{
		s_Pending.Clear();
	}
}
