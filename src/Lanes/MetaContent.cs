using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using Common;

namespace Lanes
{
	/// <summary>
	/// 	class to get some globals
	/// </summary>
	public class Globals
	{
		public const string MetaContentFile = "metagamecontent.tsv.gz";
		public const string ContentFile = "content.tsv.gz";
		public const string LocalizationFile = "localization.tsv.gz";

		/// <summary>
		/// URL forms start with a slash so they can be appended to a base address; the Local forms
		/// add the Content folder.
		/// </summary>
		public const string MetaContentURL = "/metagamecontent.tsv.gz";
		public const string ContentURL = "/content.tsv.gz";
		public const string MetaContentLocal = "/Content/metagamecontent.tsv.gz";
		public const string ContentLocal = "/Content/content.tsv.gz";

		public const string ContentUpdateURL = "http://content.example/configuration/lanes.json";// see this file for updates

		public const string ContentBucket = "dorrinia.lanes.content.prod"; 

		public const string PhotonMasterAddress = ""; // Master server behind a dual stack proxy
		public const string MasterServerIP = "dualstack.proxy.example"; // Dual stack domain

		public const string ServerVersion = "1.8";

		/// <summary>
		/// QA and dev builds are told apart by these two numbers.
		/// </summary>
		public const int QAVersion = 140;
		public const int DevVersion = 141;

		MetaContentParser parser;

		public Globals(MetaContentParser parser)
		{
			this.parser = parser;
		}
			
		public int GetInt(string key)
		{
			// Throws KeyNotFoundException when the key is absent and FormatException when the text
			// is not an integer; use the overload with a default to avoid the first.
			return int.Parse(parser.globals[key]);
		}

		public int GetInt(string key,int def)
		{
			// The default covers only a missing key; a present but malformed value still throws.
			return ContainsKey(key) ? GetInt(key) : def;
		}

		public uint GetUint(string key)
		{
			// A negative value in the table throws OverflowException here.
			return uint.Parse(parser.globals[key]);
		}

		public uint GetUint(string key,uint def)
		{
			return ContainsKey(key) ? GetUint(key) : def;
		}

		public float GetFloat(string key)
		{
			// Invariant culture keeps "1.5" parsing the same on devices whose locale uses a comma
			// as decimal separator.
			return float.Parse(parser.globals[key], CultureInfo.InvariantCulture);
		}

		public float GetFloat(string key,float def)
		{
			return ContainsKey(key) ? GetFloat(key) : def;
		}

		public string GetString(string key)
		{
			return parser.globals[key];
		}

		public string GetString(string key,string def)
		{
			return ContainsKey(key) ? GetString(key) : def;
		}

		// the value from the tsv is already grouped , there is no need to implement other logic than Dictionary => {key,valueDictionary}
		public string Get(string key)
		{
			return parser.globals[key];
		}

		public bool ContainsKey(string key)
		{
			// Every typed getter with a default checks presence through this first.
			return parser.globals.ContainsKey(key);
		}
	}

    /// <summary>
    ///     This is being used when trying to localize
    /// </summary>
    public class LocalizationParser {

        Dictionary<string, Dictionary<string, string>> data; //dictionary containing each language and the corresponding Dictionary of tid->text

        /// <summary>
        /// Order here is the column order of the localization table; inserting or reordering a code
        /// shifts every later language onto the wrong column.
        /// </summary>
        string[] languages = {"en","es","pt","ru","it","fr","de","tr","zh","ko", "jp"};

        public LocalizationParser(string tsv)
        {
            data = new Dictionary<string, Dictionary<string, string>>();

            // Every known language gets a dictionary up front, so a language column that is empty
            // in every row still answers lookups with an empty table rather than null.
            foreach (string str in languages)
            {
                data.Add(str, new Dictionary<string, string>());
            }
              
			var d = TSV.Parse(tsv);
			// Every table returned by TSV.Parse is read the same way; each value is expected to be
			// a list of rows, each row a list of cells.
			foreach(var table in d) {
				var rows= table.Value as List<object>;
				foreach(List<object> eachRow in  rows)
				{
					string tid = eachRow[0].ToString();
					// Rows without a tid, such as blank lines, are skipped before any language is
					// touched.
					if(String.IsNullOrEmpty(tid)) continue;
					try{
						// Column 0 holds the tid and column 1 is skipped; translations start at
						// column 2.
						for (int j = 2; j < eachRow.Count; j++)
						{
							// Extra columns beyond the eleven known languages are dropped rather
							// than indexing past the array.
							if( j-2 >= languages.Length ) break;

                            string language_key = languages[ j-2 ];
							// Columns from index 2 map in order onto the languages array, so
							// column 2 is "en", column 3 "es" and so on; a row with 5 cells fills
							// only en, es and pt. Add throws on a duplicate tid, and the catch
							// then skips the remaining languages of that row while earlier ones
							// stay added.
							data[language_key].Add(tid, eachRow[j].ToString());

						}
					}
					catch(Exception e) {
						Common.Logger.LogError("LocalizationParser : ERROR parsing tid=" + tid + " : " + e.Message);
					}
				}
				
			}

        }

        public Dictionary<string, string> GetDictionary(string language)
        {
            // Returns null for a language code not in the languages array.
            if (!data.ContainsKey(language))
                return null;

            return data[language];
        }


        /// <summary>
        /// 		return the translation to the given id or if not found, returns the original id
        /// </summary>
        public string Localize(string tid,string language)
        {
            Dictionary<string, string> local = GetDictionary(language);
			if(local != null && local.ContainsKey(tid)) {
				var value = local[tid];
				// An empty translation counts as missing, so the caller sees the tid instead of
				// blank text.
				if(!string.IsNullOrEmpty(value))
					return value;
			}
			// Unknown language, unknown tid and empty text all fall back to the tid itself, so
			// this never returns null for a non-null tid.
			return tid;
        }
    }

    [System.Diagnostics.DebuggerDisplay("{id}({action})")]
    public class TutorialStep
    {
        public string id;
        public string tutorial_id;
        public string action;
        public string param;
        public string text;
    }

    [System.Diagnostics.DebuggerDisplay("{id}")]
    public class ShopItem
    {
        public string id;					//box_onetime_beginner   
        public string box_id;               // the box id
        public Type type;                   // free or premium
        public int cost;                    // the cost to buy if its premium
        public int timer;                   // ammount of time until we can open it again
        public DateTime start_date;         // checks
        public DateTime end_date;           // checks
        public bool isActive;               // part of header and checks
        /// <summary>
        /// Compared as text, so an empty or missing value means the item is not sold for sparks.
        /// </summary>
        public string sparks;                // sparks used to buy this (no sparks = no sparks)

        public enum Type
        {
            /// <summary>
            /// First member, so a ShopItem whose type is never set counts as free.
            /// </summary>
            free ,
            premium,
            temporal_offer,
            guaranteed,
            gems_subscription,
        }
    }
    [System.Diagnostics.DebuggerDisplay("{id}")]
    public class SKU
    {
        public string id;               //  gems_package_4
        public string name_TID;         //  "300 GEMS"
        public string desc_TID;         //  "Gem package for 300 gems"
        public string icon;             //  man_with_gems_and_tablet
        public int gems;                //  170
        public int extra_gems;
        public string items;            //  gems_package_06
        public int tier;                //  2
        public decimal USD_equiv;
        public bool sparks;              //  sku is using sparks
        public string google_sku_id;    // android_1.99USD
        public string ios_sku_id;       
        /// <summary>
        /// Cups granted to the clan on purchase; the daily 300 cup limit is not applied in this
        /// class.
        /// </summary>
        public int clan_reward;         // this deals with CLAN reward for purchasing this ( limited at 300 cups per day for the hole clan)
        public Type sku_type;           // type of sku ( free, premium,)
        public string next_targeted;    // next sku in line, upgrade
        public string offer_text;       // Offer_13

        public enum Type
        {
            /// <summary>
            /// First member, so an sku_type never assigned defaults to none.
            /// </summary>
            none,           //used when there is an error
            gems,           // image+desc+2button
            targeted,       // animation + double button(color green)+sparks cost
            starter,        // just button
            subscription,   // title rectangle
            special_offer,  // optional:chest image +2x button , really no need to create a new block for this
        }
    }

    [System.Diagnostics.DebuggerDisplay("{xp}")]
    public class XPEntry {
        public int xp;
        public ServiceMessages.Bundle reward;
    }

    public class UnlockOrderRow {
        public int throws;
        public List<string> tokens = new List<string>();
    }

    [System.Diagnostics.DebuggerDisplay("{id}({box_name})")]
    public class Box {
        public class Slot
        {
            public int gems, tokens, materials;
            public float gems_p, tokens_p, materials_p;
            public int tokens_r, gems_r, materials_r;
			public float commonTok_p, rareTok_p, epicTok_p;
        }
        public class Info
        {
            public int gems_min, gems_max, neutral_min,neutral_max,common_min,common_max,epic_min,epic_max,rare_min,rare_max,materials_min, materials_max;
        }

        public string id;
        public string image;
        public string box_name;
        public string description;
        public List<string> resource_types;
        public string amount;
        public List<Slot> slots;
        /// <summary>
        /// Position in the unlock order.
        /// </summary>
        public int unlock;              //unlock index
        public Info box_info;
    }

	[System.Diagnostics.DebuggerDisplay("{id}({box_name})")]
	public class GuaranteedBox {
		public class Tier
		{
			public int guaranteed, guaranteed_r, tokens, tokens_slots, tokens_r, materials, materials_slots, materials_r, cost;
		}

		public int id;
		public List<string> images;
		public string box_name;
		public string token;
		public bool isActive;
		public List<Tier> tiers;
	}
		
    [System.Diagnostics.DebuggerDisplay("{id}")]
    public class GUIElem
    {
        public string id;
        public string tid;
        public string obj;
    }
		
    public class BannedIDs {
        public string id;
    }
		
    public class ClanShop {
        public int week;
        public List<string> slot_common;
        public List<string> slot_rare;
        public List<string> slot_epic;
    }

    public class ColorContent {
        public string id;
        public string normal;
        public string hover;
        public string pressed;
        public string disabled;
    }

    [System.Diagnostics.DebuggerDisplay("{id}({name})")]
    public class CountryFlag {
        public string id;
        public string name;
        public string icon;
    }

    [System.Diagnostics.DebuggerDisplay("{id}")]
    public class UnitData {
        public enum HeroProperty {
            Range,
            Health,
            Damage,
            Shield,
            Mana,
            Speed,
        }

        [System.Diagnostics.DebuggerDisplay("{id}(name)")]
        public class Skill {
            public string id;
            public string name;
        }

        public string id;                 // Black_Hole
        public string name;
        public Common.Category category; // Magic
        public Common.Element element;   // White
        public string[] tags;            // kamikaze
        public string prefab;             // "Prefabs/Lanes/bomber"
        public Common.Rarity rarity;     // Normal
        public string token_name;        // ENEMY-HERO
        public string powerup_desc;       // Hero is completely invisible and invulnerable for 3 seconds
        public string auto_desc;
        public string hero_desc;          // Mitologia
        public HeroProperty strength;    // Range
        public HeroProperty weakness;    // Shield
        public List<Skill> skills;
        public List<Skill> skills_pwp;
        public string regular_hit_fx;   // bullet_dark, Name of attack effect called when it hits a unit
        public string auto_hit_fx;      // hit_fire_lb, Name of auto attack effect
        public string powerup_hit_fx;   // hit_fire_lb, Name of powerup effect
        public int order;               // 1
        public string powerup_title;
        public string auto_title;
        public string deployText;       // TID text to show when deploying
        public bool disabled;
        public bool clanExclusive;      // it was 0 or 1
        /// <summary>
        /// Starts true, so a unit stays sponsorable unless loading sets it false.
        /// </summary>
        public bool canBeSponsored = true;
        public int UI3D_HeroScale;
    }

    [System.Diagnostics.DebuggerDisplay("{rank}.{stars}")]
    public class RankStar {
        public int rank;
        public int stars;
        public ServiceMessages.Bundle instant_reward;
        public ServiceMessages.Bundle season_reward;
        public int defeats_before_bot;
        public int defeats_before_bot_among;
        public int victim_skill;
        public int regular_skill;
    }

    [System.Diagnostics.DebuggerDisplay("{id}")]
    public class Token {
        public string id;
        public string name;
    }

    [System.Diagnostics.DebuggerDisplay("{id}({type})")]
    public class Gacha {
        public string id;
        public string type;
        public ServiceMessages.Bundle reward;
    }

    [System.Diagnostics.DebuggerDisplay("{id}({type})")]
    public class ShopOffers {
        public string product_id;
        public string price_sku; // 1199
        public int price_gems; // 300
        public ServiceMessages.Bundle bundle; // 150 x3, 20 x3
        public List<string> forbidden_heroes; // special colors not suppoted by this offer
        public string offer_text; // YOU MISSED IT TOKEN!
    }
}
