using System;
using System.Collections.Generic;
using System.Linq;

namespace InGame.Utils
{
	/// <summary>
	/// Text helpers.
	/// </summary>
	public static class TextUtils
	{
		/// <summary>
		/// open + the selected texts joined by separator + close, e.g. "(3,5)".
		/// </summary>
		public static string FormatConvert<T>(IEnumerable<T> list, Func<T, string> select, string open, string close, string separator)
		{
			return open + string.Join(separator, list.Select(select)) + close;
		}
	}
}
