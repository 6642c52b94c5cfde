// Stand-in for Unity's static services (Unity is not here): Time follows the host's frames; Screen, Input and Application.platform hold what the host sets; PlayerPrefs in memory; Debug to standard output; QualitySettings holds the level set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class Input
	{
		/// <summary>The pointer, in pixels from the bottom left of the screen.</summary>
		public static Vector3 mousePosition { get; set; }

		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

		/// <summary>True during the frame after the host's PressKey.</summary>
		public static bool GetKeyDown(KeyCode key) { int frame; return pressed.TryGetValue(key, out frame) && frame == Time.frameCount; }

		/// <summary>The key goes down in the next frame.</summary>
		public static void PressKey(KeyCode key) { pressed[key] = Time.frameCount + 1; }
	}

	public enum KeyCode { Escape = 27 }

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		/// <summary>Recorded in EngineHost.OpenedURLs.</summary>
		public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }
	}

	public static class SystemInfo
	{
		/// <summary>The device's id; the host sets it (one per device it plays).</summary>
		public static string deviceUniqueIdentifier { get; set; } = "device-1";

		/// <summary>The device's memory in MB; the host sets it.</summary>
		public static int systemMemorySize { get; set; } = 4096;
	}

	public static class QualitySettings
	{
		static int level;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}

	public static class Resources
	{
		/// <summary>What EngineHost.RegisterResource put under path, else a blank prefab named after it.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (!EngineHost.resources.TryGetValue(path, out asset))
				EngineHost.RegisterResource(path, asset = new GameObject(path.Split('/').Last(), false) { isPrefab = true });
			return asset;
		}
	}

	public static class LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>A built-in layer, or the next free user layer the first time a name is asked for.</summary>
		public static int NameToLayer(string layerName)
		{
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>The nearest enabled BoxCollider of an active object that the ray enters within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (var box in EngineHost.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<BoxCollider>()).Where(b => b.enabled))
			{
				var c = box.transform.position + box.center;
				float near = 0f, far = maxDistance;
				for (int i = 0; i < 3; i++)
				{
					float min = c[i] - box.size[i] / 2 - ray.origin[i], max = min + box.size[i], d = ray.direction[i];
					if (Math.Abs(d) < 1e-7f) { if (min > 0 || max < 0) far = -1f; continue; }
					near = Math.Max(near, Math.Min(min / d, max / d));
					far = Math.Min(far, Math.Max(min / d, max / d));
				}
				if (near <= far && near < hitInfo.distance)
					hitInfo = new RaycastHit { collider = box, distance = near };
			}
			return hitInfo.collider;
		}
	}
}
