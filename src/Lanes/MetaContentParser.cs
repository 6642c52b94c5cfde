using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Common;

namespace Lanes
{
	/// <summary>
	/// The metagame content, read from one TSV text (see Common.TSV) whose tables are named after
	/// the fields below. In a table, the first column is the key of the row and the header names
	/// the fields of the row class that the cells fill. A cell holds a number, a date, a word, an
	/// enum name (flags joined by ","), a list ("a,b,c"), the id of a bundle for a bundle field,
	/// or records: "field=value,field=value" each, joined by ";" (an empty cell is no record).
	/// </summary>
	public class MetaContentParser
	{
		[System.Diagnostics.DebuggerDisplay("{id}")]
		public class BossFight
		{
			public string id;
			public string boss;
			public int round;
			public int level;
			public int bossBaseHp;
			public string bossReward;	// key in bundles
			public string scene;
			public string cinematic;
		}

		/// <summary>
		/// The version of a downloadable asset bundle, by its lower-cased name.
		/// </summary>
		public class AssetBundleInfo
		{
			public int version;
		}

		/// <summary>
		/// A stage of a quest of the quests table, in order: its text and the one condition that completes it (a match event, how many of it one match needs, the modes).
		/// </summary>
		public class QuestStageRow
		{
			public string quest;
			public string text;
			public string trigger;
			public string repeat_str;
			public EGameModeUtils.Flags modes;
		}

		public Dictionary<string, string> globals = new Dictionary<string, string>();
		public Dictionary<string, ServiceMessages.Bundle> bundles = new Dictionary<string, ServiceMessages.Bundle>();
		public Dictionary<string, SKU> skus = new Dictionary<string, SKU>();
		public Dictionary<string, RankStar> rankStars = new Dictionary<string, RankStar>();
		public Dictionary<string, BossFight> bossFights = new Dictionary<string, BossFight>();
		public Dictionary<string, ShopOffers> shopOffers = new Dictionary<string, ShopOffers>();
		public Dictionary<string, UnitData> unitsData = new Dictionary<string, UnitData>();
		public Dictionary<string, Box> boxes = new Dictionary<string, Box>();
		public Dictionary<string, ShopItem> shop = new Dictionary<string, ShopItem>();
		public Dictionary<string, XPEntry> xp = new Dictionary<string, XPEntry>();
		public Dictionary<string, CountryFlag> countryFlags = new Dictionary<string, CountryFlag>();
		public List<UnlockOrderRow> unlockOrder = new List<UnlockOrderRow>();
		public Dictionary<string, AssetBundleInfo> assetBundles = new Dictionary<string, AssetBundleInfo>();
		public Dictionary<string, Model.Quest> quests = new Dictionary<string, Model.Quest>();
		public List<QuestStageRow> questStages = new List<QuestStageRow>();
		public Dictionary<string, GuaranteedBox> guaranteedBoxes = new Dictionary<string, GuaranteedBox>();
		public Dictionary<string, Model.Achievement> achievements = new Dictionary<string, Model.Achievement>();
		// The campaign's battles in order: the name of each.
		public Dictionary<string, string> campaign = new Dictionary<string, string>();

		public Globals Globals { get; private set; }

		public MetaContentParser(string tsv)
		{
			Globals = new Globals(this);
			Fill(this, tsv, bundles);
			foreach (QuestStageRow row in questStages)
			{
				quests[row.quest].stages.Add(new Model.Quest.Stage {
					text = row.text,
					conditions = { new Model.Condition { trigger = row.trigger, repeat_str = row.repeat_str, modes = row.modes } }
				});
			}
		}

		/// <summary>
		/// Fills each table field of target (a dictionary by key, or a list) from the table of the
		/// same name; bundle fields are looked up in the given bundles, which are filled first.
		/// </summary>
		internal static void Fill(object target, string tsv, Dictionary<string, ServiceMessages.Bundle> bundles)
		{
			var headers = new Dictionary<string, List<string>>();
			var tables = TSV.Parse(tsv, headers);
			var fields = target.GetType().GetFields().OrderBy(f => f.GetValue(target) != bundles);
			foreach (FieldInfo field in fields)
			{
				object rows;
				if (tables.TryGetValue(field.Name, out rows))
				{
					Load(field.GetValue(target), (List<object>)rows, headers[field.Name], bundles);
				}
			}
		}

		static void Load(object table, List<object> rows, List<string> header, Dictionary<string, ServiceMessages.Bundle> bundles)
		{
			Type rowType = table.GetType().GetGenericArguments().Last();
			foreach (List<object> cells in rows)
			{
				string key = cells[0].ToString();
				object row = rowType == typeof(string) ? cells[1] : Activator.CreateInstance(rowType);
				for (int i = 0; i < header.Count && rowType != typeof(string); i++)
				{
					FieldInfo field = rowType.GetField(header[i]);
					if (field != null)
					{
						field.SetValue(row, Parse(cells[i].ToString(), field.FieldType, bundles));
					}
				}
				if (table is IDictionary)
				{
					((IDictionary)table).Add(key, row);
				}
				else
				{
					((IList)table).Add(row);
				}
			}
		}

		static object Parse(string cell, Type type, Dictionary<string, ServiceMessages.Bundle> bundles)
		{
			if (type == typeof(string))
			{
				return cell;
			}
			if (type == typeof(ServiceMessages.Bundle))
			{
				return cell.Length == 0 ? null : bundles[cell];
			}
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = cell.Split(itemType.IsClass && itemType != typeof(string) ? ';' : ',')
					.Where(item => item.Length > 0).Select(item => Parse(item.Trim(), itemType, bundles)).ToList();
				IList list = type.IsArray ? (IList)Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
				}
				return list;
			}
			if (type.IsClass)
			{
				if (cell.Length == 0)
				{
					return null;
				}
				object record = Activator.CreateInstance(type);
				foreach (string pair in cell.Split(','))
				{
					string[] parts = pair.Split('=');
					FieldInfo field = type.GetField(parts[0].Trim());
					field.SetValue(record, Parse(parts[1].Trim(), field.FieldType, bundles));
				}
				return record;
			}
			if (cell.Length == 0)
			{
				return Activator.CreateInstance(type);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, cell, true);
			}
			if (type == typeof(bool))
			{
				return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse(cell, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
		}
	}
}
