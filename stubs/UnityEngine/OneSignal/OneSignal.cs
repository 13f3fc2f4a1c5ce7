// Stand-in for the OneSignal push-notification SDK: the init builder takes the app id and the
// opened-notification handler and logs the init; no push ever arrives here, so the handler is
// never called.
using UnityEngine;

/// <summary>What the SDK hands the opened-notification handler.</summary>
public class OSNotificationOpenedResult { }

public static class OneSignal
{
	public enum OSInFocusDisplayOption { InAppAlert, Notification }

	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	/// <summary>How a notification that arrives while the app is in front is shown.</summary>
	public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

	public sealed class UnityBuilder
	{
		internal string appId;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { return this; }

		public void EndInit()
		{
			Debug.Log("[onesignal] initialised for app " + appId);
		}
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		return new UnityBuilder { appId = appID };
	}
}
