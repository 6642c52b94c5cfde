// Stand-in for Advanced FPS Counter (a third-party Unity asset, not here): the counter's object in
// the scene, with the members the scripts call.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
	public class AFPSCounter : MonoBehaviour
	{
		/// <summary>
		/// The counter in the scene; null when there is none.
		/// </summary>
		public static AFPSCounter Instance { get; private set; }

		/// <summary>
		/// Adds a counter to the scene, on an object of its own.
		/// </summary>
		public static AFPSCounter AddToScene()
		{
			return new GameObject("Advanced FPS Counter").AddComponent<AFPSCounter>();
		}

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
