using System;
using UnityEngine;

namespace InGame.Utils
{
	public static class MathUtils
	{
		public static float Sqr(float value)
		{
			return value * value;
		}

		/// <summary>
		/// The points where two circles meet: 0 when they do not (or are the same circle), 1 when
		/// they touch (i0 == i1), else 2.
		/// </summary>
		public static int FindCircleCircleIntersections(float cx0, float cy0, float r0, float cx1, float cy1, float r1, out Vector2 i0, out Vector2 i1)
		{
			i0 = i1 = Vector2.zero;
			float dx = cx1 - cx0, dy = cy1 - cy0;
			float d = (float)Math.Sqrt(dx * dx + dy * dy);
			if (d > r0 + r1 || d < Math.Abs(r0 - r1) || d == 0)
			{
				return 0;
			}
			float a = (r0 * r0 - r1 * r1 + d * d) / (2 * d);
			float h = (float)Math.Sqrt(Math.Max(0, r0 * r0 - a * a));
			float mx = cx0 + a * dx / d, my = cy0 + a * dy / d;
			i0 = new Vector2(mx + h * dy / d, my - h * dx / d);
			i1 = new Vector2(mx - h * dy / d, my + h * dx / d);
			return h == 0 ? 1 : 2;
		}
	}
}
