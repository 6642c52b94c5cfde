using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a place of the screen that collectable items fly to, such as the header's gems.
/// </summary>
public class GetWorldPosition : MonoBehaviour
{
	public enum Objects
	{
		Custom,
		Gems,
	}

	public Objects obj;

	static readonly List<GetWorldPosition> shown = new List<GetWorldPosition>();

	void OnEnable()
	{
		shown.Add(this);
	}

	void OnDisable()
	{
		shown.Remove(this);
	}

	/// <summary>
	/// The shown place marked so, or null.
	/// </summary>
	public static Transform Find(Objects obj)
	{
		GetWorldPosition mark = shown.Find(m => m.obj == obj);
		return mark ? mark.transform : null;
	}
}
