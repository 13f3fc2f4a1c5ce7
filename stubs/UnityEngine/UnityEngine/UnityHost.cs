// Stand-in for the Unity player itself: the host API with which a program or a test plays the
// engine's part. It registers each scene's content, loads the first scene, and runs frames in
// real time or steps them on simulated time, with the main-thread SynchronizationContext drained
// each frame. It also stands in for the player's input: keys, pointer presses and clicks.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class UnityHost
	{
		static bool s_Quit;

		/// <summary>The content of a scene: code that creates its objects; Awake runs once it has returned.</summary>
		public static void RegisterScene(string name, Action content) { PlayerLoop.s_Scenes[name] = content; }

		/// <summary>A scene that ships in an asset bundle: it loads only once a bundle naming it is loaded.</summary>
		public static void RegisterBundledScene(string name, Action content)
		{
			RegisterScene(name, content);
			PlayerLoop.s_BundledScenes.Add(name);
		}

		/// <summary>Loads a scene now, destroying what DontDestroyOnLoad does not keep.</summary>
		public static void LoadScene(string name) { PlayerLoop.LoadScene(name); }

		/// <summary>Creates objects as a scene load does: Awake runs after the whole of build has run.</summary>
		public static void Build(Action build) { PlayerLoop.Build(build); }

		/// <summary>A prefab: an object outside the scene, with no life cycle, for Instantiate to copy.</summary>
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		public static string ActiveScene { get { return PlayerLoop.s_ActiveScene; } }

		/// <summary>One frame whose Time.deltaTime is deltaTime.</summary>
		public static void Step(float deltaTime = 1f / 60f) { PlayerLoop.Frame(deltaTime); }

		/// <summary>Frames on simulated time until seconds have passed in the game.</summary>
		public static void StepSeconds(float seconds, float deltaTime = 1f / 30f)
		{
			float end = Time.time + seconds;
			while (Time.time < end) Step(deltaTime);
		}

		/// <summary>
		/// Frames on simulated time until condition holds, sleeping a little between frames so that
		/// network replies can come in; false if it has not held after timeout real seconds.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, float timeout = 10f, float deltaTime = 1f / 30f)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > timeout) return false;
				Step(deltaTime);
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Frames in real time at about fps a second until Quit is called or keepRunning turns false.</summary>
		public static void Run(Func<bool> keepRunning = null, int fps = 60)
		{
			s_Quit = false;
			var clock = Stopwatch.StartNew();
			double last = 0, frame = 1.0 / fps;
			while (!s_Quit && (keepRunning == null || keepRunning()))
			{
				double now = clock.Elapsed.TotalSeconds;
				Step((float)(now - last));
				last = now;
				double wait = frame - (clock.Elapsed.TotalSeconds - now);
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			PlayerPrefs.Save();
		}

		public static void Quit() { s_Quit = true; }

		/// <summary>Raised by Reset: the plug-ins' stand-ins drop what they hold, as a new run of the app finds them.</summary>
		internal static event Action Restarting;

		/// <summary>Destroys every object and forgets scenes, time and queued work; the stored PlayerPrefs are read again, as after a restart.</summary>
		public static void Reset()
		{
			Restarting?.Invoke();
			PlayerLoop.Reset();
			PlayerPrefs.Reload();
		}

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

		public static void PointerDown(GameObject target) { Pointer(target, EventTriggerType.PointerDown); }

		public static void PointerUp(GameObject target) { Pointer(target, EventTriggerType.PointerUp); }

		/// <summary>A tap: press, release and click, as a finger on a button gives.</summary>
		public static void Click(GameObject target)
		{
			Pointer(target, EventTriggerType.PointerDown);
			Pointer(target, EventTriggerType.PointerUp);
			Pointer(target, EventTriggerType.PointerClick);
		}

		static void Pointer(GameObject target, EventTriggerType type)
		{
			var data = new PointerEventData(EventSystem.current);
			foreach (var handler in target.GetComponents<IEventSystemHandler>())
			{
				if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
				switch (type)
				{
					case EventTriggerType.PointerDown: (handler as IPointerDownHandler)?.OnPointerDown(data); break;
					case EventTriggerType.PointerUp: (handler as IPointerUpHandler)?.OnPointerUp(data); break;
					case EventTriggerType.PointerClick: (handler as IPointerClickHandler)?.OnPointerClick(data); break;
				}
			}
		}
	}
}
