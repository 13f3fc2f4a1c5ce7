// Stand-in for the Unity engine's serializer as Instantiate uses it: a deep copy of a game object,
// its children and its components' serialized fields (public or [SerializeField]), references
// inside the copied hierarchy pointing at their copies; and the defaults that Unity's serializer
// gives a new component (empty arrays and lists, new serializable objects, "" for strings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (IsSerializable(f.FieldType)) list.Add(f);
				}
			}
			return s_Fields[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			return t.IsSerializable || t.Namespace == "UnityEngine";
		}

		internal static void FillSerializedDefaults(object target)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (!typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(t));
			}
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>();
			GameObject copy = null;
			PlayerLoop.Build(() =>
			{
				copy = CreateTree(sourceGo, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, pair.Value, map);
				copy.name = sourceGo.name + "(Clone)";
				var t = copy.transform;
				if (parent != null) t.SetParent(parent, worldSpace);
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
			});
			return map[original];
		}

		static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			foreach (var c in source.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c is Transform) { map[c] = go.transform; continue; }
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = go;
				go.m_Components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in source.transform.m_Children)
			{
				var cc = CreateTree(child.gameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			foreach (var c in go.m_Components) if (!(c is Transform)) PlayerLoop.ComponentAdded(c);
			return go;
		}

		static Object CloneAsset(Object original)
		{
			// A shallow copy: lists, arrays and serializable objects held in the asset's fields
			// stay shared with the original, whereas Unity's Instantiate gives the copy new ones
			// built from the serialized data.
			var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			// A null stays null in the copy, whereas Unity's serializer never leaves a serialized
			// string, array, list or serializable class null after a copy and gives it an empty or
			// new value.
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is string || type.IsPrimitive || type.IsEnum) return value;
			if (value is Array array)
			{
				var et = type.GetElementType() ?? value.GetType().GetElementType();
				var copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				var et = type.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in list) copy.Add(CopyValue(item, et, map));
				return copy;
			}
			var vt = value.GetType();
			if (vt.IsValueType && vt.Namespace == "UnityEngine") return value;
			// A serializable class without a parameterless constructor is shared with the original
			// here, whereas Unity's serializer builds a separate copy without needing such a
			// constructor.
			var instance = vt.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(vt) : value;
			if (ReferenceEquals(instance, value)) return value;
			CopyFields(value, instance, map);
			return instance;
		}
	}
}
