/*
 * Builds and tracks shop deliveries on the profile. CreateShopDelivery turns a purchased product
 * into a Bundle stored in profile.shop_delivery, and ShopDelivered clears it again. Product IDs
 * starting with "offer_" take their contents from ShopOffers. Any other ID is treated as a SKU and
 * resolved through content.skus and content.bundles. A starter pack or the current bundle can also
 * name a hero: an unowned hero is unlocked, and an owned one receives the bundle's tokens instead.
 */
using Common;
using Lanes;
using ServiceMessages;
using System;

namespace Model
{
	public class Shop
	{
		public const string SHOP_DELIVERED = "ShopDelivered";
		public const string INIT_STARTER_PACK = "ShopInitStarterPack";
		public const string INIT_BUNDLE = "ShopInitBundle";
		public const string NEXT_BUNDLE = "ShopNextBundle";
		public const string VALIDATE_RECEIPT = "ShopValidateReceipt";
        public static bool IsBundleActive(ShopBundle bundle, DateTime now, MetaContentParser content)
        {
            if (bundle == null)
            {
                return false;
            }
            // A bundle without a SKU or bundle ID counts as inactive. Otherwise it stays active up
            // to and including its finished time.
            if (String.IsNullOrEmpty(bundle.sku) || String.IsNullOrEmpty(bundle.bundle_id))
            {
                return false;
            }
            return now <= bundle.finished;
        }
        public static bool IsBundleAvailable(ShopBundle bundle)
        {
            if (bundle == null)
            {
                return false;
            }
            else
            {
                return bundle.is_available;
            }
        }
        public static bool IsBundlePurchase(PlayerProfileData profile, string sku, out ShopBundle bundle)
        {
            // The starter pack is checked first, so it wins when both bundles share the SKU.
            if ((profile.starter_pack != null) && (profile.starter_pack.sku == sku))
            {
                bundle = profile.starter_pack;
                return true;
            }
            else if ((profile.current_bundle != null) && (profile.current_bundle.sku == sku))
            {
                bundle = profile.current_bundle;
                return true;
            }
            bundle = null;
            return false;
        }
		public static void ApplyBundleHeroUnlock(PlayerProfileData profile,ShopBundle bundle, MetaContentParser content)
		{
			string hero = bundle.unlock_hero;
			if (!String.IsNullOrEmpty(hero))
			{
				ServiceMessages.Unit unit = Unit.FindUnit(hero, profile, false);
				// Level 0 means the hero is not owned yet, so it is unlocked and the bundle's
				// token count is set to 0. Otherwise the tokens are granted to the existing hero.
				if (unit.level == 0)
				{
					bundle.tokens = 0;
					Unit.UnlockUnit(hero, profile, content);
				}
				else
				{
					ServiceMessages.Token token = new ServiceMessages.Token();
					token.id = hero;
					token.quantity = bundle.tokens;
					Profile.Add(token, profile, String.Format("Buy_ProductID_Bundles_{0}", bundle.bundle_id));
				}
			}
		}
        public static void ShopDelivered(PlayerProfileData profile)
        {
            profile.shop_delivery = null;
        }
        public static void CreateShopDelivery(PlayerProfileData profile, MetaContentParser content, string productID)
        {
            Bundle delivery = new Bundle();

            if (productID.StartsWith ("offer_")) {
                delivery = ShopOffers.GetCustomBundle (profile, content, productID);
            }
            else {
                string sku = productID;
                delivery.id = sku;
                // The SKU's items field names the content bundle, and a copy of that bundle
                // supplies the delivery contents.
                Bundle bundle = content.bundles[content.skus[sku].items].Copy();
                delivery.gems = bundle.gems;
                delivery.gachas = bundle.gachas;
                delivery.clanCoins = bundle.clanCoins;
                delivery.tokens = bundle.tokens;
                delivery.materials = bundle.materials;
                delivery.xp = bundle.xp;
                delivery.avatars = bundle.avatars;

                ShopBundle starter_pack;
                if (Shop.IsBundlePurchase(profile, sku, out starter_pack))
                {
                    string hero = starter_pack.unlock_hero;
                    if (!String.IsNullOrEmpty(hero))
                    {
                        ServiceMessages.Unit unit = Unit.FindUnit(hero, profile, false);
                        // This makes the same unlock-or-tokens choice as ApplyBundleHeroUnlock,
                        // but records it on the delivery instead of applying it to the profile.
                        if (unit.level == 0)
                        {
                            delivery.heroUnlocks.Add(hero);
                        }
                        else
                        {
                            ServiceMessages.Token token = new ServiceMessages.Token();
                            token.id = hero;
                            token.quantity = starter_pack.tokens;
                            delivery.tokens.Add(token);
                        }
                    }
                }

                // Subscription products replace the bundle's gem count with the subscription's
                // amount.
                if (GemsSubscribe.isSubscriptionProductID (sku, content))
                    delivery.gems = GemsSubscribe.GetGems (content, sku);
            }

            profile.shop_delivery = delivery;
        }
	}
}
