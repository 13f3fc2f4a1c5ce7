// Stand-in for the Unity engine (UnityEngine.GameObject): a named object holding components and a
// transform, active or not; activation and reparenting run the life-cycle messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroyOnLoad;
		readonly Transform m_Transform;

		public int layer;
		/// <summary>
		/// Any string is accepted, whereas Unity throws when the tag being set is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			// Every object gets a RectTransform here, whereas Unity gives a new game object a
			// plain Transform unless a RectTransform is added.
			m_Transform = new RectTransform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			PlayerLoop.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf || m_IsAsset) return false;
				var p = m_Transform.m_Parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			PlayerLoop.ChangeHierarchy(this, () => m_ActiveSelf = value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			// Every object already has a RectTransform, so asking for one hands that back.
			if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			Cloner.FillSerializedDefaults(c);
			m_Components.Add(c);
			PlayerLoop.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in m_Transform.m_Children.ToArray())
				foreach (var g in child.gameObject.SelfAndDescendants(includeInactive))
					yield return g;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		/// <summary>Calls the named method on every behaviour of the object that has one; an error if none has.</summary>
		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (var c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || !PlayerLoop.HasMethod(c, methodName)) continue;
				received = true;
				PlayerLoop.SendMessage(c, methodName);
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		/// <summary>
		/// An active object by name, or by path from a root ("Canvas/Bot") when the name holds a '/'.
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				var first = path.Split('/')[0];
				foreach (var root in PlayerLoop.SceneObjects().Where(g => g.transform.parent == null && g.name == first))
				{
					var t = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
