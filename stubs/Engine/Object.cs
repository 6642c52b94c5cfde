// Stand-in for Unity's Object (Unity is not here): names, copies, end-of-frame destruction, "destroyed equals null".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return this == other as Object && (other == null || other is Object); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>A GameObject (or a component's GameObject) is copied with its hierarchy; other objects are cloned.</summary>
		public static Object Instantiate(Object original) { return Clone.Copy(original, null); }

		/// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj) EngineHost.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>The first component of type T on an active object of the scene.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			return EngineHost.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().FirstOrDefault();
		}

		internal Object CloneMembers()
		{
			var copy = (Object)MemberwiseClone();
			copy.name = name + "(Clone)";
			return copy;
		}
	}
}
