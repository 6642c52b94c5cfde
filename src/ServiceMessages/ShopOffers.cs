namespace ServiceMessages
{
	/// <summary>
	/// One shop offer kept for the player.
	/// </summary>
	public class ShopOffers : MessageData
	{
		public string offer_id = string.Empty;
		public string product_id = string.Empty;
		public string hero = string.Empty;
		public bool bought;
	}
}
