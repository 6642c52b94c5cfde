using System.Collections.Generic;
using System.Linq;
using Common;
using Messages;

/// <summary>
/// The battle content (src/Content/content.tsv): what the simulation builds for each unit id,
/// and the simulation globals. Load fills both.
/// </summary>
public static class CoreContent
{
	/// <summary>
	/// The tables of the file, filled by Lanes.MetaContentParser.Fill: globals (key, value); units
	/// (id, type, bonus, active and automatic power ids); stats (a units row's stats, by the same
	/// id); powers (by power id); bonuses (the bonuses of a match, by key: the unit, the second of
	/// the match the server announces it, and where it appears).
	/// </summary>
	public class Tables
	{
		public class UnitRow
		{
			public GameObjectType type;
			public string bonus;
			public string active;
			public string automatic;
		}

		public class BonusRow
		{
			public string unit;
			public float time;
			public int lane;
			public float posx;
		}

		public Dictionary<string, string> globals = new Dictionary<string, string>();
		public Dictionary<string, UnitRow> units = new Dictionary<string, UnitRow>();
		public Dictionary<string, UnitStats> stats = new Dictionary<string, UnitStats>();
		public Dictionary<string, UnitPower> powers = new Dictionary<string, UnitPower>();
		public Dictionary<string, BonusRow> bonuses = new Dictionary<string, BonusRow>();
	}

	public static Dictionary<string, UnitDescription> Units = new Dictionary<string, UnitDescription>();

	/// <summary>
	/// The powers by id, the depths of a chain among them.
	/// </summary>
	public static Dictionary<string, UnitPower> Powers = new Dictionary<string, UnitPower>();

	public static Common.Globals Globals;

	public static Dictionary<string, Tables.BonusRow> Bonuses = new Dictionary<string, Tables.BonusRow>();

	public static void Load(string tsv)
	{
		var tables = new Tables();
		Lanes.MetaContentParser.Fill(tables, tsv, new Dictionary<string, ServiceMessages.Bundle>());
		Globals = new Common.Globals(tables.globals);
		Bonuses = tables.bonuses;
		Powers = tables.powers;
		Units = tables.units.ToDictionary(row => row.Key, row => new UnitDescription {
			type = row.Value.type,
			bonus = row.Value.bonus,
			stats = tables.stats[row.Key],
			active = row.Value.active.Length == 0 ? null : tables.powers[row.Value.active],
			automatic = row.Value.automatic.Length == 0 ? null : tables.powers[row.Value.automatic]
		});
	}
}
