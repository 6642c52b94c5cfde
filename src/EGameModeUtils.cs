using System;

/// <summary>
/// Game modes as flags, so a quest condition can hold several (Model.Condition.modes).
/// </summary>
public static class EGameModeUtils
{
	[Flags]
	public enum Flags
	{
		Tutorial = 1 << 0,
		Ranked = 1 << 1,
		Casual = 1 << 2
	}
}
