using System.Collections.Generic;

/// <summary>
/// Helpers for analytics events.
/// </summary>
public static class Tracking
{
	/// <summary>
	/// The parameters of an event from key, value, key, value...
	/// </summary>
	public static Dictionary<string, string> Parameters(params string[] keysAndValues)
	{
		var parameters = new Dictionary<string, string>();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			parameters[keysAndValues[i]] = keysAndValues[i + 1];
		}
		return parameters;
	}
}
