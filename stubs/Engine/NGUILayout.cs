// Stand-in for NGUI's UIGrid and UITable (NGUI is not here): they place their children in cells, at Start and when repositionNow is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool repositionNow;
	public Comparison<Transform> onCustomSort;

	/// <summary>The children to place, in their sorted order.</summary>
	public List<Transform> GetChildList()
	{
		var list = transform.children.ToList();
		if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	/// <summary>Child i in cell i of one line, going right or down.</summary>
	public void Reposition()
	{
		var list = GetChildList();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(i * cellWidth, 0f, 0f) : new Vector3(0f, -i * cellHeight, 0f);
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}
}

/// <summary>Laid out like a vertical grid.</summary>
public class UITable : UIGrid
{
	UITable() { arrangement = Arrangement.Vertical; }
}
