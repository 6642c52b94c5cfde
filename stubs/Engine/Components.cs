// Stand-in for Unity's built-in components (Unity is not here): camera, colliders, renderers, projector, audio, particles, animator; they hold their state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An orthographic camera: it sees 2 * orthographicSize world units high along its forward axis.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int cullingMask = -1;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return EngineHost.SceneObjects().Where(go => go.tag == "MainCamera" && go.activeInHierarchy).SelectMany(go => go.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); }
		}

		float Height { get { return 2f * orthographicSize; } }
		float Width { get { return Height * Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var d = position - transform.position;
			return new Vector3(Vector3.Dot(d, transform.right) / Width + 0.5f, Vector3.Dot(d, transform.up) / Height + 0.5f, Vector3.Dot(d, transform.forward));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return transform.position + transform.right * ((position.x - 0.5f) * Width) + transform.up * ((position.y - 0.5f) * Height) + transform.forward * position.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f)), transform.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	/// <summary>An axis-aligned box around the object's position (rotation and scale are not applied).</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class Projector : Behaviour
	{
		public Material material;
	}

	public class AudioSource : Behaviour { }

	public class ParticleSystem : Component
	{
		public float time;

		public void Stop() { }

		/// <summary>Moves the particles' time on by t (from zero with restart); the callers simulate no children.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
		}
	}

	public enum AnimatorControllerParameterType { Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public struct AnimatorStateInfo
	{
		public float length, normalizedTime;
	}

	/// <summary>
	/// Keeps the parameters its controller declares (set by the host) and the triggers set on it. A
	/// trigger moves it to the state of that name, which plays its clip of clipLengths (seconds, set
	/// by the host) from then on; a state without a clip has played at once.
	/// </summary>
	public class Animator : Behaviour
	{
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
		public Dictionary<string, float> clipLengths = new Dictionary<string, float>();
		readonly HashSet<int> triggers = new HashSet<int>();
		string state = "";
		float entered;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
			state = name;
			entered = Time.time;
		}
		public void SetTrigger(int id) { triggers.Add(id); }

		/// <summary>Whether the trigger of that name was set.</summary>
		public bool GetBool(string name) { return triggers.Contains(StringToHash(name)); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float length;
			return clipLengths.TryGetValue(state, out length)
				? new AnimatorStateInfo { length = length, normalizedTime = (Time.time - entered) / length }
				: new AnimatorStateInfo { normalizedTime = 1f };
		}
	}
}
