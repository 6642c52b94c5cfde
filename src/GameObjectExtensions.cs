using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// The first object named name under go, at any depth (depth first), or null.
	/// </summary>
	public static GameObject GetChildByName(this GameObject go, string name)
	{
		foreach (Transform child in go.transform)
		{
			var found = child.name == name ? child.gameObject : child.gameObject.GetChildByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
