// Stand-in for the Unity engine's web requests and asset bundles: WWW does real HTTP on a worker
// thread and is done on a later frame (its progress is the bytes read so far over the length); a
// coroutine waits on it with `yield return`. An asset bundle here is the downloaded file itself: loading it makes the scenes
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
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool m_Done;
		volatile float m_Progress;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			this.url = url;
			Get(url, read => m_Progress = read).ContinueWith(t =>
			{
				(m_Bytes, m_Error) = t.Result;
				m_Done = true;
			});
		}

		/// <summary>progress hears the bytes read so far over the length as they come, where the reply gives its length.</summary>
		static async Task<(byte[] body, string error)> Get(string url, Action<float> progress)
		{
			try
			{
				using (var timeout = new CancellationTokenSource(s_Client.Timeout))
				using (var response = await s_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
				using (var stream = await response.Content.ReadAsStreamAsync(timeout.Token).ConfigureAwait(false))
				{
					var body = new MemoryStream();
					var buffer = new byte[16384];
					long length = response.Content.Headers.ContentLength ?? 0;
					for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length, timeout.Token).ConfigureAwait(false)) > 0;)
					{
						body.Write(buffer, 0, n);
						if (length > 0) progress((float)body.Length / length);
					}
					return (body.ToArray(), response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				return (new byte[0], e.GetBaseException().Message);
			}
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

		/// <summary>Nothing decodes the image here: the texture keeps its size.</summary>
		public void LoadImageIntoTexture(Texture2D texture) { }

		public void Dispose() { }
	}

	/// <summary>A bundle is a text file: one scene name a line, or "manifest".</summary>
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

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var request = new AssetBundleRequest { asset = isManifest && type == typeof(AssetBundleManifest) ? new AssetBundleManifest() : null };
			request.Finish();
			return request;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleManifest : Object { }
}

namespace UnityEngine.Networking
{
	/// <summary>Kept for the project's `using UnityEngine.Networking;`; nothing calls it.</summary>
	public class UnityWebRequest { }
}
