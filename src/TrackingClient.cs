/*
 * Turns each analytics call into a text line: the event name followed by its arguments in
 * parentheses. The line is appended to the public Events list and written through
 * UnityEngine.Debug.Log. Tests read Events to check what was tracked, as the battle tests do for a
 * battle_event.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stand-in for the analytics service (not rebuilt): each event is logged and kept in Events.
/// </summary>
public static class TrackingClient
{
	/// <summary>
	/// Grows with every tracked call; nothing here clears it.
	/// </summary>
	public static readonly List<string> Events = new List<string>();

	static void Track(string name, params object[] values)
	{
		// A dictionary argument prints as space-separated key=value pairs, and other values use
		// their default string form. A null prints empty, as string.Join does, so
		// trackCustomEvent("e", {a=1}) gives "e(a=1, )".
		string text = name + "(" + string.Join(", ", values.Select(v => v is Dictionary<string, string>
			? string.Join(" ", ((Dictionary<string, string>)v).Select(p => p.Key + "=" + p.Value)) : v)) + ")";
		Events.Add(text);
		UnityEngine.Debug.Log("[Tracking] " + text);
	}

	public static void trackCustomEvent(string name, Dictionary<string, string> parameters, Dictionary<string, string> eventParameters = null)
	{
		Track(name, parameters, eventParameters);
	}

	public static void trackGetCurrency(string currency, int amount, string source, string sourceId)
	{
		Track("get_currency", currency, amount, source, sourceId);
	}

	public static void trackSpendCurrency(string currency, int amount, string source, string sourceId)
	{
		Track("spend_currency", currency, amount, source, sourceId);
	}

	public static void trackReward(ServiceMessages.Bundle bundle, string source, string sourceId)
	{
		Track("reward", bundle.id, source, sourceId);
	}

	public static void trackRevenueEvent(float amount, string currency, Dictionary<string, string> parameters)
	{
		Track("revenue", amount, currency, parameters);
	}

	public static void trackSkipTimer(System.TimeSpan timeLeft, string key, string id, int cost)
	{
		Track("skip_timer", timeLeft, key, id, cost);
	}

	/// <summary>
	/// Unlike the other trackers, this one takes its event name from the caller.
	/// </summary>
	public static void trackClans(string name, string clanId, Model.Clans.Access access, int members, int capacity)
	{
		Track(name, clanId, access, members, capacity);
	}
}
