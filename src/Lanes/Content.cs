using System.Collections.Generic;

namespace Lanes
{
	/// <summary>
	/// The content the game runs on, once it is loaded. The tables here are the parser's own.
	/// </summary>
	public static class Content
	{
		public static MetaContentParser Parser;

		/// <summary>
		/// True once the content files are downloaded and loaded.
		/// </summary>
		public static bool Downloaded { get { return Downloader.AllDownloaded; } }

		public static Globals Globals { get { return Parser.Globals; } }

		public static Dictionary<string, ServiceMessages.Bundle> Bundles { get { return Parser.bundles; } }

		public static Dictionary<string, SKU> SKUs { get { return Parser.skus; } }

		public static Dictionary<string, MetaContentParser.BossFight> BossFights { get { return Parser.bossFights; } }

		public static Dictionary<string, UnitData> UnitsData { get { return Parser.unitsData; } }

		public static Dictionary<string, Box> Boxes { get { return Parser.boxes; } }

		public static Dictionary<string, ShopItem> Shop { get { return Parser.shop; } }

		public static Dictionary<string, CountryFlag> CountryFlags { get { return Parser.countryFlags; } }

		public static Dictionary<string, MetaContentParser.AssetBundleInfo> AssetBundles { get { return Parser.assetBundles; } }

		public static Dictionary<string, Model.Quest> Quests { get { return Parser.quests; } }

		public static Dictionary<string, Model.Achievement> Achievements { get { return Parser.achievements; } }
	}
}
