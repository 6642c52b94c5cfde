// Stand-in for NGUI's UIGrid and UITable (NGUI is not here): they place their children in cells, at Start and when repositionNow is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool hideInactive;
	public bool repositionNow;
	public Comparison<Transform> onCustomSort;

	/// <summary>The children to place, in their sorted order.</summary>
	public List<Transform> GetChildList()
	{
		var list = transform.children.Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	/// <summary>Cell i of a line of maxPerLine (0: one line), lines going right or down.</summary>
	public void Reposition()
	{
		var list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -line * cellHeight, 0f)
				: new Vector3(line * cellWidth, -along * cellHeight, 0f);
		}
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
