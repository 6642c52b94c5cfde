using System;
using System.Linq;
using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// The gem subscription sold as an SKU of type subscription. Buying it gives the SKU's gems at
	/// once (its shop delivery), then as many each GEMS_SUBSCRIPTION_DELIVERY days (1 by default) until
	/// it ends, GEMS_SUBSCRIPTION_EXPIRATION days (30 by default) after the purchase.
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

		/// <summary>
		/// The gems a day of the subscription on sale gives (see GetSku).
		/// </summary>
		public static int GetGems(PlayerProfileData profile, MetaContentParser content, DateTime now, bool renewal)
		{
			return GetGems(content, GetSku(profile, content, now, renewal));
		}

		/// <summary>
		/// The subscription SKU on sale: the first of the content. The callers' flag (true on the
		/// renewal offer) changes nothing, as the content has one subscription for every player.
		/// </summary>
		public static string GetSku(PlayerProfileData profile, MetaContentParser content, DateTime now, bool renewal)
		{
			return content.skus.Keys.FirstOrDefault(sku => isSubscriptionProductID(sku, content));
		}

		/// <summary>
		/// The purchase's gems were delivered with it: the next day's come one delivery interval later.
		/// A subscription still running is extended.
		/// </summary>
		public static void Subscribe(PlayerProfileData profile, MetaContentParser content, string sku)
		{
			DateTime now = DateTime.UtcNow;
			GemsSubscription subscription = profile.gems_subscription;
			subscription.gems = GetGems(content, sku);
			subscription.expiration = (subscription.expiration > now ? subscription.expiration : now).AddDays(content.Globals.GetInt("GEMS_SUBSCRIPTION_EXPIRATION", 30));
			subscription.next_delivery = now.AddDays(content.Globals.GetInt("GEMS_SUBSCRIPTION_DELIVERY", 1));
		}

		/// <summary>
		/// True while the subscription runs and its next delivery is due.
		/// </summary>
		public static bool isDeliveryReady(PlayerProfileData profile, DateTime now)
		{
			return now < profile.gems_subscription.expiration && now >= profile.gems_subscription.next_delivery;
		}

		/// <summary>
		/// When a delivery is due, adds its gems and sets the next one a delivery interval from now.
		/// </summary>
		public static void Collect(PlayerProfileData profile, MetaContentParser content, DateTime now)
		{
			if (isDeliveryReady(profile, now))
			{
				profile.gems += profile.gems_subscription.gems;
				profile.gems_subscription.next_delivery = now.AddDays(content.Globals.GetInt("GEMS_SUBSCRIPTION_DELIVERY", 1));
			}
		}
	}
}
