using System.Collections.Generic;
using System.Linq;
using Lanes;
using ServiceMessages;

/// <summary>
/// Builds the configs of battles.
/// </summary>
public static class BattleConfigurator
{
	public static BattleConfig CreateConfig(IEnumerable<PlayerProfileData> players, MetaContentParser content)
	{
		return new BattleConfig { players = players.ToList(), content = content };
	}
}
