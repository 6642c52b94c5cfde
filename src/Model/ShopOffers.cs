/*
 * Handles personalised shop offers. Each offer in profile.shopOffers has an offer_id, a product_id
 * and an optional hero, and the product_id selects a definition in content.shopOffers that holds
 * its bundle and prices. GetCustomBundle turns an offer into a Bundle that depends on whether the
 * player owns the offer's hero. BuyByGems pays for an offer with gems, grants that bundle, marks
 * the offer bought and records a shop delivery. UpdateOffers replaces the whole offer list with
 * the one from the server message.
 */
using System;
using Common;
using Lanes;
using ServiceMessages;
using System.Linq;

namespace Model
{
public class ShopOffers
{
	public const string OFFER_BOUGHT = "OfferBought";
	public const string UPDATE_OFFERS = "UpdateOffers";
	public const string BUY_BY_GEMS = "BuyByGems";

	public static void OfferBought(PlayerProfileData profile, string offer_id){
		ServiceMessages.ShopOffers o = profile.shopOffers.offer.Where(offer => offer.offer_id == offer_id).FirstOrDefault();
		if (o != null){
			o.bought = true;
		}
	}

	public static void BuyByGems(PlayerProfileData profile, MetaContentParser content, string offer_id)
	{
		string product_id = GetProductID(profile, offer_id);
		// An unknown product, a missing definition, a negative gem price or too few gems ends the
		// purchase before anything changes.
		if(!content.shopOffers.Keys.Contains(product_id)){return;}
		Lanes.ShopOffers def = content.shopOffers[product_id];
		if (def == null){return;}
		int price = def.price_gems;
		if (price < 0){return;}
		if (profile.gems < price){return;}
		// The steps run in this order: gems are taken, the bundle is granted, the offer is marked
		// bought, and the delivery is recorded.
		Profile.SubstractGems(profile, price, string.Format("Buy_Offer_{0}", offer_id));
		ServiceMessages.Bundle customBundle = GetCustomBundle(profile, content, offer_id);
		Profile.Reward(customBundle, profile, content, string.Format("Buy_Offer_{0}", offer_id));
		OfferBought(profile, offer_id);
        Shop.CreateShopDelivery(profile, content, offer_id);
	}

	public static string GetHero(PlayerProfileData profile, string offer_id){
		ServiceMessages.ShopOffers o = profile.shopOffers.offer.Where(offer => offer.offer_id == offer_id).FirstOrDefault();
		return (o == null) ? string.Empty : o.hero;
	}

	public static void UpdateOffers(PlayerProfileData profile, ServiceMessages.ShopOffersList list){
            profile.shopOffers = list;
	}

	public static string GetProductID(PlayerProfileData profile, string offer_id){
		ServiceMessages.ShopOffers o = profile.shopOffers.offer.Where(offer => offer.offer_id == offer_id).FirstOrDefault();
		return (o == null) ? string.Empty : o.product_id;
	}
	public static string GetSku(MetaContentParser content, string product_id){
		if(!content.shopOffers.Keys.Contains(product_id)){return string.Empty;}
		Lanes.ShopOffers def = content.shopOffers[product_id]; 
		return (def == null) ? string.Empty : def.price_sku;
	}

	public static ServiceMessages.Bundle GetCustomBundle(PlayerProfileData profile, MetaContentParser content, string offer_id)
	{
		string product_id = GetProductID(profile, offer_id);
		// All bundle fields are copied except tokens and hero unlocks, which depend on the
		// player's hero.
		Bundle b = content.shopOffers[product_id].bundle.Copy();
		Bundle bundle = new Bundle();
		bundle.id = offer_id;
		bundle.gems = b.gems;
		bundle.gachas = b.gachas;
		bundle.clanCoins = b.clanCoins;
		bundle.materials = b.materials;
		bundle.xp = b.xp;
		bundle.avatars = b.avatars;
		if (!string.IsNullOrEmpty(GetHero(profile, offer_id))){
			ServiceMessages.Unit unit = Unit.FindUnit(GetHero(profile, offer_id), profile, false);
			// An owned hero (level above 0) receives the quantity of the definition's token whose
			// id is "hero", filed under the offer's hero id.
			if (b.tokens.Count > 0 && unit.level > 0)
			{
				ServiceMessages.Token token = new ServiceMessages.Token();
				token.id = GetHero(profile, offer_id);
				token.quantity = b.tokens.Find(u => u.id == "hero").quantity;
				bundle.tokens.Add(token);
			}

			// An unowned hero is unlocked when the definition has bundle unlocks. When no hero is
			// set, neither tokens nor unlocks are added.
			if (b.bundleUnlocks.Count > 0 && unit.level == 0)
			{
				bundle.heroUnlocks.Add(GetHero(profile, offer_id));
			}
		}
		return bundle;
	}

	public static bool IsBought(PlayerProfileData profile, string offer_id)
	{
		// A missing offer list, a missing offer array or an unknown offer all count as not bought.
		if (profile.shopOffers == null)
			return false;
		if (profile.shopOffers.offer == null)
			return false;
		
		ServiceMessages.ShopOffers o = profile.shopOffers.offer.Where(offer => offer.offer_id == offer_id).FirstOrDefault();
		if(o == null){return false;}
		return o.bought;
	}
}

}
