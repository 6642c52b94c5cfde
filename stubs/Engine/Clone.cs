// Stand-in for Unity's Instantiate (Unity is not here): copies a hierarchy, its public and [SerializeField] fields, and remaps references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Clone
	{
		/// <summary>The copy of original: under parent, or a scene root; active copies get Awake and OnEnable.</summary>
		internal static Object Copy(Object original, Transform parent)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (!go) return original.CloneMembers();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = Tree(go, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component) Fields(pair.Key, pair.Value, map);
			copy.name = go.name + "(Clone)";
			copy.isPrefab = true;
			if (parent) copy.transform.SetParent(parent, false);
			copy.isPrefab = false;
			if (!parent)
			{
				EngineHost.roots.Add(copy);
				if (copy.activeInHierarchy) EngineHost.ActivationChanged(copy, true);
			}
			return (Object)map[original];
		}

		static GameObject Tree(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var c in src.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = dst;
				dst.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
			{
				var t = Tree(child.gameObject, map).transform;
				t.parentTransform = dst.transform;
				dst.transform.children.Add(t);
			}
			return dst;
		}

		/// <summary>Copies the fields Unity serializes: public or [SerializeField], not readonly or [NonSerialized].</summary>
		static void Fields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v;
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Value(f.GetValue(src), map, out v))
						f.SetValue(dst, v);
				}
		}

		/// <summary>The value for the copy: objects of the copied hierarchy are remapped, lists and [Serializable]
		/// classes copied; false for what Unity does not serialize (the copy keeps its own value).</summary>
		static bool Value(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			var type = v.GetType();
			if (v is Object)
			{
				object mapped;
				if (map.TryGetValue(v, out mapped)) result = mapped;
				return true;
			}
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var items = (IList)v;
				var list = type.IsArray ? Array.CreateInstance(type.GetElementType(), items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					object item;
					Value(items[i], map, out item);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				result = list;
				return true;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || (type.Namespace ?? "").StartsWith("System")) return false;
			bool constructible = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			result = constructible ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			Fields(v, result, map);
			return true;
		}
	}
}
