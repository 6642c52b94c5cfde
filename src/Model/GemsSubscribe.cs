using Lanes;

namespace Model
{
	/// <summary>
	/// The gem subscription sold as an SKU of type subscription.
	/// </summary>
	public static class GemsSubscribe
	{
		public static bool isSubscriptionProductID(string sku, MetaContentParser content)
		{
			return content.skus.ContainsKey(sku) && content.skus[sku].sku_type == SKU.Type.subscription;
		}

		/// <summary>
		/// The gems the subscription SKU gives, as its gems column sets them.
		/// </summary>
		public static int GetGems(MetaContentParser content, string sku)
		{
			return content.skus[sku].gems;
		}
	}
}
