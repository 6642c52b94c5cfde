using UnityEngine;

/// <summary>
/// Builds scene objects as a scene holds them: inactive while their fields are set.
/// </summary>
static class Ui
{
	/// <summary>
	/// A new inactive object (under parent, when given) with a component T.
	/// </summary>
	public static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform);
			go.SetActive(true);
		}
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A prefab with a component T.
	/// </summary>
	public static T Prefab<T>(string name) where T : Component
	{
		var component = Make<T>(name);
		EngineHost.Prefab(component.gameObject);
		return component;
	}
}
