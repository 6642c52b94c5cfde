using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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

		/// <summary>
		/// The 0-based position of the first element that matches, or -1 when none does.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> match)
		{
			int index = 0;
			foreach (T item in source)
			{
				if (match(item))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// The element at index, the index held within the sequence: below 0 gives the first
		/// element, past the end the last. An empty sequence throws.
		/// </summary>
		public static T ElementAtChecked<T>(this IEnumerable<T> source, int index)
		{
			List<T> items = source.ToList();
			return items[Math.Max(0, Math.Min(index, items.Count - 1))];
		}

		/// <summary>
		/// The text without any of the given characters.
		/// </summary>
		public static string RemoveChars(this string text, params char[] chars)
		{
			return new string(text.Where(c => Array.IndexOf(chars, c) < 0).ToArray());
		}

		/// <summary>
		/// A copy of the elements, which later changes to the source do not reach.
		/// </summary>
		public static IEnumerable<T> Clone<T>(this IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		/// <summary>
		/// The transform's children, in order.
		/// </summary>
		public static IEnumerable<Transform> Children(this Transform transform)
		{
			return transform.Cast<Transform>();
		}

		/// <summary>
		/// A sequence of the one item.
		/// </summary>
		public static IEnumerable<T> AsSingleElement<T>(this T item)
		{
			return new[] { item };
		}

		/// <summary>
		/// A countdown text, as the screens show one (DateTimeTools.countDownDHMS).
		/// </summary>
		public static string Format(this TimeSpan time)
		{
			return DateTimeTools.countDownDHMS(time);
		}
	}
}
