using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// The player's heroes. The profile lists every hero it knows, a locked one at level 0.
	/// </summary>
	public static class Unit
	{
		/// <summary>
		/// The player's hero of that name, or null when the profile does not list it; with create,
		/// such a hero is added, locked.
		/// </summary>
		public static ServiceMessages.Unit FindUnit(string name, PlayerProfileData profile, bool create)
		{
			ServiceMessages.Unit unit = profile.units.Find(u => u.name == name);
			if (unit == null && create)
			{
				unit = new ServiceMessages.Unit { name = name };
				profile.units.Add(unit);
			}
			return unit;
		}

		/// <summary>
		/// A locked hero goes to level 1; an unlocked one keeps its level.
		/// </summary>
		public static void UnlockUnit(string name, PlayerProfileData profile, MetaContentParser content)
		{
			ServiceMessages.Unit unit = FindUnit(name, profile, true);
			if (unit.level == 0)
			{
				unit.level = 1;
			}
		}

		/// <summary>
		/// The highest level a hero reaches: the content's UNIT_MAX_LEVEL_&lt;RARITY&gt; for its rarity.
		/// </summary>
		public static int MaxLevel(string name, MetaContentParser content)
		{
			return content.Globals.GetInt("UNIT_MAX_LEVEL_" + content.unitsData[name].rarity.ToString().ToUpper());
		}
	}
}
