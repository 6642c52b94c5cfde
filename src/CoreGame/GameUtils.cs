using UnityEngine;

namespace CoreGame
{
	/// <summary>
	/// Where the simulation's objects are in the battle scene, and their views.
	/// </summary>
	public static class GameUtils
	{
		/// <summary>
		/// The world distance between the two lanes.
		/// </summary>
		public const float LANE_DISTANCE = 5f;

		/// <summary>
		/// The world point of a lane position: x runs along the lanes (Red's base at 0), y from lane
		/// 0 to lane 1.
		/// </summary>
		public static Vector3 GetPosition(Common.Globals globals, float posx, int lane)
		{
			return new Vector3(posx, lane * LANE_DISTANCE, 0f);
		}

		/// <summary>
		/// The view of the live simulation object with that id, or null.
		/// </summary>
		public static GameObject FindUnityGameObject(int gameObjectId)
		{
			var gameManager = GameManager.Instance;
			GameObject view;
			if (gameManager == null || gameManager.GetSimulation() == null || gameManager.GetSimulation().GetObjectById(gameObjectId) == null
				|| !gameManager.views.TryGetValue(gameObjectId, out view))
			{
				return null;
			}
			return view;
		}
	}
}
