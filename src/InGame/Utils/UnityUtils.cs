using UnityEngine;

namespace InGame.Utils
{
	/// <summary>
	/// Helpers on engine and NGUI objects.
	/// </summary>
	public static class UnityUtils
	{
		/// <summary>
		/// How far the scroll view is dragged, 0 to 1 on each axis: the values of its scroll bars
		/// (0 on an axis without one).
		/// </summary>
		public static void GetDragAmount(UIScrollView scrollView, out float x, out float y)
		{
			x = scrollView.horizontalScrollBar ? scrollView.horizontalScrollBar.value : 0f;
			y = scrollView.verticalScrollBar ? scrollView.verticalScrollBar.value : 0f;
		}

		/// <summary>
		/// Drags the scroll view back to an amount that GetDragAmount gave, on the axes asked for.
		/// </summary>
		public static void SetDragAmount(UIScrollView scrollView, float x, float y, bool horizontal, bool vertical)
		{
			if (horizontal && scrollView.horizontalScrollBar) scrollView.horizontalScrollBar.value = x;
			if (vertical && scrollView.verticalScrollBar) scrollView.verticalScrollBar.value = y;
		}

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
