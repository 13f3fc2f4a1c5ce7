// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in and social calls with no
// network. Init makes it ready at once; a login signs in this machine's stand-in account (an id
// derived from the device, a new token); app events, requests and shares are written to the log,
// kept in FB.Sent, and call back at once as done.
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
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
		public DateTime ExpirationTime { get; internal set; }
	}

	/// <summary>The answer every call gets here: done.</summary>
	sealed class Result : IAppRequestResult, IAppInviteResult, IShareResult, ILoginResult
	{
		readonly string m_Call;

		internal Result(string call, AccessToken token = null)
		{
			m_Call = call;
			AccessToken = token;
		}

		public string Error { get { return null; } }

		public bool Cancelled { get { return false; } }

		public AccessToken AccessToken { get; private set; }

		public override string ToString() { return m_Call + ": done"; }
	}

	public static class FB
	{
		static bool s_Initialized;

		/// <summary>What the game asked Facebook to send: app requests and shared links.</summary>
		public static readonly List<string> Sent = new List<string>();

		public static bool IsInitialized { get { return s_Initialized; } }

		public static void Init() { s_Initialized = true; }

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
			var token = new AccessToken
			{
				UserId = "fb" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12),
				TokenString = Guid.NewGuid().ToString("N"),
				ExpirationTime = DateTime.UtcNow.AddDays(60),
			};
			Debug.Log("[facebook] login: " + token.UserId);
			callback?.Invoke(new Result("LogInWithReadPermissions", token));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Send("app request: " + message);
			callback?.Invoke(new Result("AppRequest"));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
			Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Send("share link: " + contentURL + " " + contentDescription);
			callback?.Invoke(new Result("ShareLink"));
		}

		static void Send(string what)
		{
			Debug.Log("[facebook] " + what);
			Sent.Add(what);
		}
	}
}
