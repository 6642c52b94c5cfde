using System;

namespace ServiceMessages
{
	/// <summary>
	/// A bundle on sale to the player until finished, and the hero it unlocks or gives tokens of.
	/// </summary>
	public class ShopBundle : MessageData
	{
		public string sku = string.Empty;
		public string bundle_id = string.Empty;
		public string unlock_hero = string.Empty;
		public int tokens;
		public DateTime finished;
		public bool is_available;
	}
}
