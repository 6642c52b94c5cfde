using System.Collections.Generic;

namespace Persistence
{
	/// <summary>
	/// A stored record: named values, each a string or a DatabaseArray.
	/// </summary>
	public class DatabaseObject
	{
		Dictionary<string, object> values = new Dictionary<string, object>();

		public void Set(string key, string value)
		{
			values[key] = value;
		}

		public void Set(string key, DatabaseArray value)
		{
			values[key] = value;
		}

		public string GetString(string key, string def)
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : def;
		}

		/// <summary>
		/// Null when the key is absent.
		/// </summary>
		public DatabaseArray GetArray(string key)
		{
			object value;
			values.TryGetValue(key, out value);
			return value as DatabaseArray;
		}
	}
}
