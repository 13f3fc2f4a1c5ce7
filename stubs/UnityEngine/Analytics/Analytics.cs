// Stand-in for Unity Analytics (UnityEngine.Analytics): a custom event is written to the log as
// one line and reported as sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var text = "[analytics] " + customEventName;
			if (eventData != null)
				foreach (var p in eventData) text += " " + p.Key + "=" + p.Value;
			Debug.Log(text);
			return AnalyticsResult.Ok;
		}
	}
}
