// Stand-in for Unity's player loop (Unity is not here): the host runs frames, registers scenes and Resources paths; messages go by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// What the host (a test or the start program) calls in place of Unity: build objects (inactive, set
	/// their fields, then SetActive(true)), make prefabs, register scene builders and Resources paths, run
	/// frames. Input and Screen values are set on Input and Screen directly.
	/// </summary>
	public static class EngineHost
	{
		public const float DefaultDeltaTime = 1f / 30f;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static float fixedTimeLeft;

		/// <summary>The URLs Application.OpenURL was asked to open, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>SceneManager.LoadScene(name) clears the scene (but DontDestroyOnLoad objects) and calls build.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Resources.Load(path) returns asset; a GameObject becomes a prefab.</summary>
		public static void RegisterResource(string path, Object asset)
		{
			var go = asset as GameObject;
			if (go && !go.isPrefab) Prefab(go);
			resources[path] = asset;
		}

		/// <summary>Turns a built object into a prefab asset: out of the scene, active itself, never sent messages.
		/// Instantiate (and NGUITools.AddChild) copy it into the scene.</summary>
		public static GameObject Prefab(GameObject go)
		{
			if (go.activeInHierarchy) ActivationChanged(go, false);
			go.isPrefab = true;
			go.active = true;
			roots.Remove(go);
			return go;
		}

		/// <summary>One frame: Start, FixedUpdate (every Time.fixedDeltaTime), Update, coroutines, LateUpdate,
		/// end-of-frame coroutines, then the destructions and scene loads asked for.</summary>
		public static void Frame(float deltaTime = DefaultDeltaTime)
		{
			Time.frameCount++;
			Time.time += deltaTime;
			Time.deltaTime = deltaTime;
			var all = SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (var b in all.Where(b => !b.started))
				if (Live(b))
				{
					b.started = true;
					var routine = Call(b, "Start") as IEnumerator;
					if (routine != null) b.StartCoroutine(routine);
				}
			Time.deltaTime = Time.fixedDeltaTime;
			for (fixedTimeLeft += deltaTime; fixedTimeLeft >= Time.fixedDeltaTime; fixedTimeLeft -= Time.fixedDeltaTime)
				Send(all, "FixedUpdate");
			Time.deltaTime = deltaTime;
			Send(all, "Update");
			foreach (var c in coroutines.ToList())
				if (c.Ready) c.Step();
			Send(all, "LateUpdate");
			foreach (var c in coroutines.Where(c => c.endOfFrame && !c.done).ToList())
			{
				c.endOfFrame = false;
				c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			foreach (var load in sceneLoads.ToList())
			{
				if (load.Value != null && !load.Value.allowSceneActivation) { load.Value.progress = 0.9f; continue; }
				sceneLoads.Remove(load);
				foreach (var go in roots.Where(go => !go.keepOnLoad).ToList()) DestroyNow(go);
				scenes[load.Key]();
				if (load.Value != null) { load.Value.progress = 1f; load.Value.isDone = true; }
			}
		}

		/// <summary>Runs frames of deltaTime, no faster than the clock (as a device would: WWW downloads and
		/// DateTime.Now move on too), until condition holds; false if it still does not after timeoutSeconds.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float deltaTime = DefaultDeltaTime)
		{
			var clock = Stopwatch.StartNew();
			for (int frames = 1; !condition(); frames++)
			{
				if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
				Frame(deltaTime);
				double ahead = frames * deltaTime - clock.Elapsed.TotalSeconds;
				if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			return true;
		}

		/// <summary>Empties the scene and every registration, and sets time, PlayerPrefs, Input, Screen, the platform and the store back.</summary>
		public static void Reset()
		{
			foreach (var go in roots.ToList()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			sceneLoads.Clear();
			scenes.Clear();
			resources.Clear();
			OpenedURLs.Clear();
			PlayerPrefs.DeleteAll();
			Time.time = Time.deltaTime = fixedTimeLeft = 0f;
			Time.frameCount = 0;
			Input.mousePosition = Vector3.zero;
			Application.platform = RuntimePlatform.Android;
			Screen.width = 1280;
			Screen.height = 720;
			Purchasing.StoreHost.Reset();
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return roots.ToList().SelectMany(r => r.transform.Tree()).Select(t => t.gameObject);
		}

		static bool Live(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

		static void Send(List<MonoBehaviour> all, string message)
		{
			foreach (var b in all)
				if (b.started && Live(b)) Call(b, message);
		}

		/// <summary>Calls the method of that name (any access, with no parameter or with value) if the behaviour has one.</summary>
		internal static object Call(MonoBehaviour b, string name, object value = null)
		{
			var key = b.GetType().FullName + "." + name + (value == null ? "" : "/1");
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= (value == null ? 0 : 1))
						.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				methods[key] = m;
			}
			if (m == null) return null;
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// <summary>Awake (once) and OnEnable for a component that has just become active.</summary>
		internal static void Wake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (Live(b)) Enabled(b, true);
		}

		/// <summary>OnEnable or OnDisable, unless it was the last of the two called.</summary>
		internal static void Enabled(MonoBehaviour b, bool on)
		{
			if (b.onEnabled == on) return;
			b.onEnabled = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		/// <summary>Messages for the objects under go that became active (Awake, OnEnable) or inactive (OnDisable).</summary>
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (var c in ActiveTree(go).SelectMany(g => g.components).ToList())
			{
				if (nowActive)
				{
					if (c && c.gameObject.activeInHierarchy) Wake(c);
					continue;
				}
				var b = c as MonoBehaviour;
				if (b == null) continue;
				if (b.awoken && b.enabled) Enabled(b, false);
				StopCoroutines(b);
			}
		}

		static IEnumerable<GameObject> ActiveTree(GameObject go)
		{
			return new[] { go }.Concat(go.transform.children.ToList().Where(t => t.gameObject.activeSelf).SelectMany(t => ActiveTree(t.gameObject)));
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)b)) c.Stop();
		}

		/// <summary>OnDisable and OnDestroy, then the object (with its children) or component is gone.</summary>
		internal static void DestroyNow(Object o)
		{
			if (!o || o is Transform) return;
			var go = o as GameObject;
			var c = o as Component;
			var behaviours = go ? go.GetComponentsInChildren<MonoBehaviour>(true).ToList() : new List<MonoBehaviour>();
			if (go && go.activeInHierarchy) ActivationChanged(go, false);
			var b = o as MonoBehaviour;
			if (b)
			{
				behaviours.Add(b);
				if (b.awoken && Live(b)) Enabled(b, false);
			}
			foreach (var x in behaviours)
			{
				StopCoroutines(x);
				if (x.awoken) Call(x, "OnDestroy");
			}
			if (go)
			{
				if (go.transform.parent) go.transform.parent.children.Remove(go.transform); else roots.Remove(go);
				foreach (var t in go.transform.Tree())
				{
					t.gameObject.destroyed = true;
					foreach (var x in t.gameObject.components) x.destroyed = true;
				}
			}
			else if (c) c.gameObject.components.Remove(c);
			o.destroyed = true;
		}
	}
}
