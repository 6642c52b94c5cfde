// Stand-in for NGUI's NGUITools and NGUIMath (NGUI is not here): helpers on the hierarchy; AddChild instantiates under a parent.
using System;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of prefab under parent (it keeps the prefab's local position).</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return (GameObject)Clone.Copy(prefab, parent.transform);
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		var c = go.GetComponent<T>();
		return c ? c : go.AddComponent<T>();
	}

	/// <summary>Takes the children out of the hierarchy at once; they are destroyed at the end of the frame.</summary>
	public static void DestroyChildren(this Transform t)
	{
		foreach (Transform child in t) Destroy(child.gameObject);
	}

	/// <summary>A GameObject leaves its parent at once; the object is destroyed at the end of the frame.</summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		var go = obj as GameObject;
		if (go) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static GameObject GetRoot(GameObject go) { return go.transform.root.gameObject; }

	/// <summary>The first enabled camera whose culling mask holds the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		return EngineHost.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Camera>())
			.FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << layer)) != 0);
	}
}

public static class NGUIMath
{
	/// <summary>Moves from towards to, the faster the stronger the spring.</summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, 1f - (float)Math.Exp(-strength * deltaTime));
	}
}
