// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in and social calls with no
// network. Nothing here initialises the SDK, so FB.IsInitialized stays false; app events are
// written to the log, and logins, requests and shares call back at once with a result that says
// they were cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface IAppRequestResult : IResult { }

	public interface IAppInviteResult : IResult { }

	public interface IShareResult : IResult { }

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }
	}

	/// <summary>The answer every request gets here: cancelled, as there is no Facebook to ask.</summary>
	sealed class CancelledResult : IAppRequestResult, IAppInviteResult, IShareResult, ILoginResult
	{
		readonly string m_Call;

		internal CancelledResult(string call) { m_Call = call; }

		public string Error { get { return null; } }

		public bool Cancelled { get { return true; } }

		public string RawResult { get { return "{\"cancelled\":true}"; } }

		public AccessToken AccessToken { get { return null; } }

		public override string ToString() { return m_Call + ": cancelled (no Facebook in the stand-in)"; }
	}

	public static class FB
	{
		/// <summary>Always false: the stand-in is never initialised.</summary>
		public static bool IsInitialized { get { return false; } }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			var text = "[facebook] app event " + logEvent;
			if (valueToSum.HasValue) text += " value " + valueToSum.Value;
			if (parameters != null)
				foreach (var p in parameters) text += " " + p.Key + "=" + p.Value;
			Debug.Log(text);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("[facebook] login");
			callback?.Invoke(new CancelledResult("LogInWithReadPermissions"));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("[facebook] app request: " + message);
			callback?.Invoke(new CancelledResult("AppRequest"));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
			Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("[facebook] share link: " + contentURL);
			callback?.Invoke(new CancelledResult("ShareLink"));
		}
	}
}
