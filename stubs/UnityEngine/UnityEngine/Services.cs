// Stand-in for the Unity engine's static services: Time, Input (nothing is pressed), Debug (to
// standard output), Application, Screen, SystemInfo, PlayerPrefs (kept in a file under
// Application.persistentDataPath), Resources (files under a Resources folder beside the program)
// and immediate-mode GUI as no-ops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		/// <summary>
		/// Game time moves only by the step the host passes each frame, never by the clock, unlike
		/// Unity's time.
		/// </summary>
		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			frameCount = 0;
		}
	}

	public enum KeyCode { None = 0, Escape = 27, B = 98, G = 103, R = 114, T = 116 }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Current = new HashSet<KeyCode>();

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) s_Held.Add(key); else s_Held.Remove(key);
		}

		internal static void BeginFrame()
		{
			s_Previous.Clear();
			s_Previous.UnionWith(s_Current);
			s_Current.Clear();
			s_Current.UnionWith(s_Held);
		}

		public static bool GetKey(KeyCode key) { return s_Current.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Current.Contains(key) && !s_Previous.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Current.Contains(key) && s_Previous.Contains(key); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(LogType type, string text)
		{
			Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
			Application.RaiseLog(text, type);
		}

		public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>
		/// The stack trace given to listeners is always empty, and an exception's text is its full
		/// ToString, whereas Unity passes the exception's type and message with the stack trace
		/// apart.
		/// </summary>
		internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

		static string s_PersistentDataPath;

		/// <summary>Set by the host (CASINO_DATA_PATH), else a folder under the user's local data.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					var p = Environment.GetEnvironmentVariable("CASINO_DATA_PATH");
					if (string.IsNullOrEmpty(p))
						p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Casino");
					Directory.CreateDirectory(p);
					s_PersistentDataPath = p;
				}
				return s_PersistentDataPath;
			}
		}

		/// <summary>
		/// This is the program's own folder, not the game's data folder as in Unity.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>
		/// Fixed unless the host sets it, whereas Unity reads the version from the player settings.
		/// </summary>
		public static string version { get; internal set; } = "1.0";

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get { return PlayerLoop.s_ActiveScene; } }

		/// <summary>The scene is loaded at the start of the next frame.</summary>
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }

		/// <summary>
		/// Only logs the address, whereas Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[engine] open url: " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size unless the host sets it, whereas Unity reports the real screen.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}

	public static class SystemInfo
	{
		/// <summary>Stable per machine: a hash of the machine and user names.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				var bytes = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(bytes).ToLowerInvariant();
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		/// <summary>Forgets what is in memory, so the next read comes from the file, as after a restart.</summary>
		internal static void Reload() { s_Values = null; }

		/// <summary>Kept in memory until Save, or until the player quits, as in Unity.</summary>
		public static void SetString(string key, string value) { Values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void DeleteAll() { Values.Clear(); }

		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	/// <summary>Loads text assets from the Resources folder beside the program; anything else the tree does not ship is null.</summary>
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			var dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			return null;
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	/// <summary>Immediate-mode GUI draws nothing here.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = PlayerLoop.s_ActiveScene }; }

		/// <summary>A scene of a bundle that is not loaded can't be loaded, as in Unity.</summary>
		static bool CanLoad(string name)
		{
			if (!PlayerLoop.s_BundledScenes.Contains(name) || AssetBundle.HoldsScene(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because the AssetBundle has not been loaded.");
			return false;
		}

		public static void LoadScene(string name)
		{
			if (!CanLoad(name)) return;
			PlayerLoop.s_PendingScene = name;
			PlayerLoop.s_PendingSceneOp = null;
		}

		public static AsyncOperation LoadSceneAsync(string name)
		{
			if (!CanLoad(name)) return null;
			var op = new AsyncOperation { m_Progress = 0.9f };
			PlayerLoop.s_PendingScene = name;
			PlayerLoop.s_PendingSceneOp = op;
			return op;
		}
	}
}
