using System.Collections.Generic;

namespace Persistence
{
	/// <summary>
	/// A stored list of strings, read back by position.
	/// </summary>
	public class DatabaseArray
	{
		List<string> values = new List<string>();

		public void Add(string value)
		{
			values.Add(value);
		}

		public int Count()
		{
			return values.Count;
		}

		public string GetString(int index)
		{
			return values[index];
		}
	}
}
