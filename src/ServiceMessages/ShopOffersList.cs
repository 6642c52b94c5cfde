using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// The shop offers kept for the player.
	/// </summary>
	public class ShopOffersList : MessageData
	{
		public List<ShopOffers> offer = new List<ShopOffers>();
	}
}
