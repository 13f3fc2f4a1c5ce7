// Stand-in for the Unity engine's web requests and asset bundles: WWW and UnityWebRequest do
// real HTTP on a worker thread and are done on a later frame (WWW's progress is the bytes read
// so far over the length); a coroutine waits on them with `yield return`. An asset bundle here is the downloaded file itself: loading it makes the scenes
// it names loadable by name, as in Unity; the scenes' content comes from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal static class Http
	{
		internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>progress, if given, hears the bytes read so far over the length as they come, where the reply gives its length.</summary>
		internal static async Task<(byte[] body, long code, string error)> Get(string url, Action<float> progress = null)
		{
			try
			{
				using (var timeout = new CancellationTokenSource(Client.Timeout))
				using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
				using (var stream = await response.Content.ReadAsStreamAsync(timeout.Token).ConfigureAwait(false))
				{
					var body = new MemoryStream();
					var buffer = new byte[16384];
					long length = response.Content.Headers.ContentLength ?? 0;
					for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length, timeout.Token).ConfigureAwait(false)) > 0;)
					{
						body.Write(buffer, 0, n);
						if (length > 0) progress?.Invoke((float)body.Length / length);
					}
					return (body.ToArray(), (long)response.StatusCode,
						response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				return (new byte[0], 0, e.GetBaseException().Message);
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		volatile bool m_Done;
		volatile float m_Progress;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			this.url = url;
			Http.Get(url, read => m_Progress = read).ContinueWith(t =>
			{
				(m_Bytes, _, m_Error) = t.Result;
				m_Done = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public override bool keepWaiting { get { return !m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get { return m_Done && m_Error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null; }
		}

		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

		public void Dispose() { }
	}

	/// <summary>
	/// A bundle is a text file: one scene name a line, or "manifest" followed by bundle names with
	/// the bundles each depends on ("name: dep1 dep2").
	/// </summary>
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
		readonly string[] m_Lines;

		AssetBundle(string[] lines) { m_Lines = lines; }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var lines = Encoding.UTF8.GetString(binary).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			var bundle = new AssetBundle(lines);
			s_Loaded.Add(bundle);
			return bundle;
		}

		internal static bool HoldsScene(string sceneName)
		{
			foreach (var b in s_Loaded)
				if (!b.m_Destroyed && !b.isManifest && Array.IndexOf(b.m_Lines, sceneName) >= 0) return true;
			return false;
		}

		bool isManifest { get { return m_Lines.Length > 0 && m_Lines[0].Trim() == "manifest"; } }

		public bool isStreamedSceneAssetBundle { get { return !isManifest; } }

		public string[] GetAllScenePaths() { return isManifest ? new string[0] : m_Lines; }

		public Object LoadAsset(string name, Type type)
		{
			if (isManifest && type == typeof(AssetBundleManifest)) return new AssetBundleManifest(m_Lines);
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
			request.Finish();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_Loaded.Remove(this);
			m_Destroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

		internal AssetBundleManifest(string[] lines)
		{
			for (int i = 1; i < lines.Length; i++)
			{
				var parts = lines[i].Split(':');
				m_Dependencies[parts[0].Trim()] = parts.Length > 1
					? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
					: new string[0];
			}
		}

		public string[] GetAllAssetBundles() { return new List<string>(m_Dependencies.Keys).ToArray(); }

		public string[] GetAllDependencies(string assetBundleName)
		{
			return m_Dependencies.TryGetValue(assetBundleName, out var d) ? d : new string[0];
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_Data = new byte[0];

		public byte[] data { get { return m_Data; } }
		public string text { get { return Encoding.UTF8.GetString(m_Data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public string url { get; private set; }
		public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get { return isDone && error != null && responseCode == 0; } }
		public bool isHttpError { get { return responseCode >= 400; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

		/// <summary>The operation is done on the first frame after the reply has come in.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			var context = PlayerLoop.s_Context;
			Http.Get(url).ContinueWith(t => context.Post(_ =>
			{
				(downloadHandler.m_Data, responseCode, error) = t.Result;
				isDone = true;
				op.Finish();
			}, null));
			return op;
		}

		public void Dispose() { }
	}
}
