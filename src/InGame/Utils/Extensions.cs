using System;
using System.Collections.Generic;

namespace InGame.Utils
{
	/// <summary>
	/// Extension methods shared by the model and the simulation.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// The element with the smallest key (the first of equals), or default when there is none.
		/// </summary>
		public static T FirstInOrder<T, K>(this IEnumerable<T> source, Func<T, K> key)
		{
			T best = default(T);
			K bestKey = default(K);
			bool found = false;
			foreach (T item in source)
			{
				K itemKey = key(item);
				if (!found || Comparer<K>.Default.Compare(itemKey, bestKey) < 0)
				{
					best = item;
					bestKey = itemKey;
					found = true;
				}
			}
			return best;
		}

		/// <summary>
		/// As above, also giving the smallest key (float.MaxValue when there is no element).
		/// </summary>
		public static T FirstInOrder<T>(this IEnumerable<T> source, Func<T, float> key, out float minKey)
		{
			minKey = float.MaxValue;
			T best = default(T);
			foreach (T item in source)
			{
				float itemKey = key(item);
				if (itemKey < minKey)
				{
					best = item;
					minKey = itemKey;
				}
			}
			return best;
		}
	}
}
