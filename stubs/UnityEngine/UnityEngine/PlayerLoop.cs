// Stand-in for the Unity engine's player loop: the live objects, the life-cycle messages (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, deferred destruction,
// scene loading and the main-thread SynchronizationContext. The host drives it through UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_PendingStart = new List<Component>();
		static readonly List<(Object obj, float at)> s_PendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static List<Component> s_DeferredAwake;
		internal static string s_PendingScene;
		internal static AsyncOperation s_PendingSceneOp;
		internal static string s_ActiveScene = "";
		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static readonly HashSet<string> s_BundledScenes = new HashSet<string>();
		internal static readonly MainThreadContext s_Context = new MainThreadContext();

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToArray();
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			if (s_Methods.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
				if (m != null) break;
			}
			return s_Methods[key] = m;
		}

		internal static bool HasMethod(Component c, string name) { return FindMethod(c.GetType(), name) != null; }

		/// <summary>Calls a message method by name if the component has one; exceptions are logged, as Unity does.</summary>
		internal static void SendMessage(Component c, string name)
		{
			var m = FindMethod(c.GetType(), name);
			if (m == null) return;
			try
			{
				var r = m.Invoke(c, null);
				if (r is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void SendMessage(Component c, string name, object arg)
		{
			var type = c.GetType();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
				if (m == null) continue;
				try { m.Invoke(c, new[] { arg }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
		}

		static void Awaken(Component c)
		{
			if (c.m_Awoken || c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			c.m_Awoken = true;
			SendMessage(c, "Awake");
			if (c is Behaviour b && b.enabled && c.IsLive) SendMessage(c, "OnEnable");
			if (c is MonoBehaviour) s_PendingStart.Add(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (s_DeferredAwake != null) s_DeferredAwake.Add(c);
			else Awaken(c);
		}

		/// <summary>Creates objects as a scene load does: Awake runs after the whole build.</summary>
		internal static void Build(Action build)
		{
			var outer = s_DeferredAwake;
			s_DeferredAwake = new List<Component>();
			try
			{
				build();
			}
			finally
			{
				var list = s_DeferredAwake;
				s_DeferredAwake = outer;
				foreach (var c in list) ComponentAdded(c);
			}
		}

		/// <summary>Applies a change of activation or parent and sends OnEnable/OnDisable (and a first Awake) to what it turned on or off.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			var before = go.SelfAndDescendants(true).Select(g => (g, g.activeInHierarchy)).ToArray();
			change();
			foreach (var (g, was) in before)
			{
				bool now = g.activeInHierarchy;
				if (was == now) continue;
				foreach (var c in g.m_Components.ToArray())
				{
					if (now)
					{
						if (!c.m_Awoken)
						{
							if (s_DeferredAwake == null) Awaken(c);
						}
						else if (c is Behaviour b && b.enabled) SendMessage(c, "OnEnable");
					}
					else
					{
						if (c.m_Awoken && c is Behaviour b && b.enabled) SendMessage(c, "OnDisable");
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, active);
				go.m_Destroyed = true;
				var p = go.transform.m_Parent;
				if (p != null) p.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
			}
			else if (obj is Transform t)
			{
				// Destroying a Transform here destroys its whole game object, whereas Unity
				// refuses to destroy a Transform and logs an error.
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c, c.m_GameObject.activeInHierarchy);
				c.m_GameObject.m_Components.Remove(c);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed) return;
			if (active && c.m_Awoken && c is Behaviour b && b.enabled) SendMessage(c, "OnDisable");
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			if (c.m_Awoken) SendMessage(c, "OnDestroy");
			c.m_Destroyed = true;
		}

		/// <summary>Destroys every root object that DontDestroyOnLoad does not keep, then builds the named scene.</summary>
		internal static void LoadScene(string name)
		{
			foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.m_DontDestroyOnLoad))
				DestroyNow(go);
			s_ActiveScene = name;
			Debug.Log("[engine] scene loaded: " + name);
			// A name with no registered content still becomes the active scene, left empty,
			// whereas Unity logs an error for a scene that is not in the build and loads nothing.
			if (s_Scenes.TryGetValue(name, out var content)) Build(content);
		}

		static void RunStarts()
		{
			while (true)
			{
				var ready = s_PendingStart.Where(c => c.m_Destroyed || (c is Behaviour b && b.isActiveAndEnabled)).ToArray();
				if (ready.Length == 0) return;
				foreach (var c in ready)
				{
					s_PendingStart.Remove(c);
					if (c.m_Destroyed || c.m_Started) continue;
					c.m_Started = true;
					SendMessage(c, "Start");
				}
			}
		}

		static void ForEachLive(string message)
		{
			foreach (var go in SceneObjects())
				foreach (var c in go.m_Components.ToArray())
					if (c.m_Started && c is Behaviour b && b.isActiveAndEnabled) SendMessage(c, message);
		}

		internal static void Frame(float deltaTime)
		{
			var previous = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				if (s_PendingScene != null)
				{
					var name = s_PendingScene;
					var op = s_PendingSceneOp;
					s_PendingScene = null;
					s_PendingSceneOp = null;
					LoadScene(name);
					op?.Finish();
				}
				s_Context.Drain();
				RunStarts();
				ForEachLive("Update");
				foreach (var go in SceneObjects())
					foreach (var c in go.m_Components.ToArray())
						if (c is MonoBehaviour mb)
							foreach (var co in mb.m_Coroutines.ToArray())
								if (!co.m_Done && co.IsReady && mb.IsLive) co.Advance();
				ForEachLive("LateUpdate");
				foreach (var d in s_PendingDestroy.ToArray())
				{
					if (d.at > Time.time) continue;
					s_PendingDestroy.Remove(d);
					DestroyNow(d.obj);
				}
			}
			finally
			{
				System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		internal static void Reset()
		{
			foreach (var go in s_Objects.ToArray()) DestroyNow(go);
			s_Objects.Clear();
			s_PendingStart.Clear();
			s_PendingDestroy.Clear();
			s_Scenes.Clear();
			s_BundledScenes.Clear();
			s_PendingScene = null;
			s_PendingSceneOp = null;
			s_ActiveScene = "";
			s_Context.Clear();
			Time.Reset();
		}
	}

	/// <summary>Unity's main-thread context: what other threads post runs on the next frame.</summary>
	internal sealed class MainThreadContext : System.Threading.SynchronizationContext
	{
		readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> m_Queue =
			new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();

		public override void Post(System.Threading.SendOrPostCallback d, object state) { m_Queue.Enqueue((d, state)); }

		/// <summary>
		/// Send runs the callback at once on whatever thread calls it, whereas Unity's main-thread
		/// context, called from another thread, queues the callback and waits for the main thread
		/// to run it.
		/// </summary>
		public override void Send(System.Threading.SendOrPostCallback d, object state) { d(state); }

		public override System.Threading.SynchronizationContext CreateCopy() { return this; }

		internal void Drain()
		{
			int n = m_Queue.Count;
			while (n-- > 0 && m_Queue.TryDequeue(out var item))
			{
				try { item.Item1(item.Item2); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal void Clear() { while (m_Queue.TryDequeue(out _)) { } }
	}
}
