// Stand-in for Unity's GameObject (Unity is not here): components, activation with its messages, lookups, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad, isPrefab;
		internal bool active = true;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			tag = "Untagged";
			components.Add(new Transform { gameObject = this });
			if (inScene) EngineHost.roots.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; }
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }

		/// <summary>Active itself and in all its parents, and not a prefab asset.</summary>
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent ? transform.parent.gameObject.activeInHierarchy : !isPrefab); }
		}

		/// <summary>Calls Awake and OnEnable (or OnDisable) on the components whose state changes.</summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!GetComponent(r.type)) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) EngineHost.Wake(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		/// <summary>Components of this object and its descendants, depth first; inactive ones only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		/// <summary>Calls the method of that name on every MonoBehaviour of the object (NGUI sends OnClick this way).</summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (var b in components.OfType<MonoBehaviour>().ToList())
				EngineHost.Call(b, methodName, value);
		}

		/// <summary>The first active object of the scene with that name.</summary>
		public static GameObject Find(string name)
		{
			return EngineHost.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return EngineHost.SceneObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}
	}
}
