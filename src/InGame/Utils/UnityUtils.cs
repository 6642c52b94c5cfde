using UnityEngine;

namespace InGame.Utils
{
	public static class UnityUtils
	{
		/// <summary>
		/// A new empty object named name under parent, on its layer.
		/// </summary>
		public static GameObject CreateEmptyChild(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.layer = parent.layer;
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
