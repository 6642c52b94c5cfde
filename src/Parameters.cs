using System.Collections.Generic;

/// <summary>
/// The values of a Messenger event, by name.
/// </summary>
public class Parameters : Dictionary<string, string>
{
	/// <summary>
	/// The value of key as a bool ("true" or "1"); def when it is missing.
	/// </summary>
	public bool ParseBool(string key, bool def)
	{
		string value;
		return TryGetValue(key, out value) ? value == "1" || value.ToLower() == "true" : def;
	}
}
