/*
 * Tests the model layer's shop rules on in-memory profiles: when a bundle is active, which
 * purchase a SKU names, what a delivery holds, how a bundle's hero becomes an unlock or tokens,
 * and how gem-priced offers are bought. Buyer gives every test the same two units. WithOffers adds
 * two offers through UpdateOffers before any lookup or purchase.
 */
using System;
using System.Linq;
using Lanes;
using Model;
using ServiceMessages;
using Xunit;

public class ShopModelTests
{
	// knight is locked, archer owned.
	static PlayerProfileData Buyer(int gems)
	{
		var profile = new PlayerProfileData { gems = gems };
		profile.units.Add(new ServiceMessages.Unit { name = "knight" });
		profile.units.Add(new ServiceMessages.Unit { name = "archer", level = 2 });
		return profile;
	}

	static ShopBundle StarterPack(string hero)
	{
		// Active, available, ending an hour from now, and unlocking the given hero with 20 tokens.
		return new ShopBundle { sku = "starter_pack", bundle_id = "starter_pack", unlock_hero = hero, tokens = 20,
			finished = DateTime.UtcNow.AddHours(1), is_available = true };
	}

	[Fact]
	public void BundlesAreDeliveredFromTheirSku()
	{
		MetaContentParser content = ContentFiles.Load();
		DateTime now = DateTime.UtcNow;
		ShopBundle pack = StarterPack("knight");
		Assert.True(Shop.IsBundleActive(pack, now, content) && Shop.IsBundleAvailable(pack));
		Assert.False(Shop.IsBundleActive(pack, now.AddHours(2), content));
		// A bundle with only a SKU and an end time is not active, and null gives false instead of
		// throwing.
		Assert.False(Shop.IsBundleActive(new ShopBundle { sku = "starter_pack", finished = now.AddHours(1) }, now, content));
		Assert.False(Shop.IsBundleActive(null, now, content) || Shop.IsBundleAvailable(null));

		PlayerProfileData profile = Buyer(0);
		// The current bundle shares the starter pack's SKU, yet the purchase resolves to the
		// starter pack object itself.
		profile.current_bundle = new ShopBundle { sku = "starter_pack", unlock_hero = "archer" };
		profile.starter_pack = pack;
		ShopBundle bought;
		Assert.True(Shop.IsBundlePurchase(profile, "starter_pack", out bought));
		Assert.Same(pack, bought);
		Assert.False(Shop.IsBundlePurchase(profile, "gems_package_1", out bought));

		Shop.CreateShopDelivery(profile, content, "gems_package_1");
		Assert.Equal("gems_package_1", profile.shop_delivery.id);
		Assert.Equal(100, profile.shop_delivery.gems);
		// Each delivery replaces the previous one instead of adding to it, so it holds only the
		// subscription's 300 gems.
		Shop.CreateShopDelivery(profile, content, "gems_subscription");
		Assert.Equal(300, profile.shop_delivery.gems);
		Shop.ShopDelivered(profile);
		Assert.Null(profile.shop_delivery);
	}

	[Fact]
	public void ABundleUnlocksALockedHeroAndGivesTokensOfAnOwnedOne()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData profile = Buyer(0);
		profile.starter_pack = StarterPack("knight");
		// For a locked hero the delivery lists the unlock and no tokens. For an owned hero it
		// lists the 20 tokens instead.
		Shop.CreateShopDelivery(profile, content, "starter_pack");
		Assert.Equal(new[] { "knight" }, profile.shop_delivery.heroUnlocks);
		Assert.Empty(profile.shop_delivery.tokens);
		Assert.Equal(300, profile.shop_delivery.gems);
		Assert.Equal(new[] { "box_rare" }, profile.shop_delivery.gachas);

		profile.starter_pack = StarterPack("archer");
		Shop.CreateShopDelivery(profile, content, "starter_pack");
		Assert.Empty(profile.shop_delivery.heroUnlocks);
		Assert.Equal("archer:20", profile.shop_delivery.tokens.Select(t => t.id + ":" + t.quantity).Single());

		ShopBundle locked = StarterPack("knight");
		// Applying the unlock raises the locked hero to level 1 and zeroes the bundle's own token
		// count. For an owned hero, each application adds 20 tokens and leaves the level at 2.
		Shop.ApplyBundleHeroUnlock(profile, locked, content);
		Assert.Equal(1, Model.Unit.FindUnit("knight", profile, false).level);
		Assert.Equal(0, locked.tokens);
		Shop.ApplyBundleHeroUnlock(profile, StarterPack("archer"), content);
		Shop.ApplyBundleHeroUnlock(profile, StarterPack("archer"), content);
		Assert.Equal(40, profile.tokens.Single(t => t.id == "archer").quantity);
		Assert.Equal(2, Model.Unit.FindUnit("archer", profile, false).level);
	}

	static PlayerProfileData WithOffers(int gems)
	{
		// Knight, which is locked, gets an unlock offer, and archer, which is owned, gets a token
		// offer.
		PlayerProfileData profile = Buyer(gems);
		var offers = new ShopOffersList();
		offers.offer.Add(new ServiceMessages.ShopOffers { offer_id = "offer_unlock", product_id = "offer_price_1", hero = "knight" });
		offers.offer.Add(new ServiceMessages.ShopOffers { offer_id = "offer_tokens", product_id = "offer_price_2", hero = "archer" });
		Model.ShopOffers.UpdateOffers(profile, offers);
		return profile;
	}

	[Fact]
	public void OffersAreLookedUpAndBoughtWithGems()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData profile = WithOffers(500);
		Assert.Equal("archer", Model.ShopOffers.GetHero(profile, "offer_tokens"));
		Assert.Equal("offer_price_2", Model.ShopOffers.GetProductID(profile, "offer_tokens"));
		Assert.Equal("offer_price_1", Model.ShopOffers.GetSku(content, "offer_price_1"));
		// A SKU that content does not define gives the empty string, not null.
		Assert.Equal(string.Empty, Model.ShopOffers.GetSku(content, "nothing"));

		Bundle custom = Model.ShopOffers.GetCustomBundle(profile, content, "offer_unlock");
		Assert.Equal("offer_unlock", custom.id);
		Assert.Equal(new[] { "knight" }, custom.heroUnlocks);
		Assert.Empty(custom.tokens);

		Model.ShopOffers.BuyByGems(profile, content, "offer_tokens");
		// The expected balance is 500 minus the 150-gem price plus 50. Archer gets 30 tokens
		// through a delivery stored under the offer's id.
		Assert.Equal(500 - 150 + 50, profile.gems);
		Assert.Equal(30, profile.tokens.Single(t => t.id == "archer").quantity);
		Assert.True(Model.ShopOffers.IsBought(profile, "offer_tokens"));
		Assert.False(Model.ShopOffers.IsBought(profile, "offer_unlock") || Model.ShopOffers.IsBought(profile, "offer_x"));
		Assert.Equal("offer_tokens", profile.shop_delivery.id);
		Assert.Equal("archer", profile.shop_delivery.tokens.Single().id);

		Model.ShopOffers.BuyByGems(profile, content, "offer_unlock");
		Assert.Equal(1, Model.Unit.FindUnit("knight", profile, false).level);
		// The unlock takes 200 from the 400 left. With no offer list, IsBought returns false
		// instead of throwing.
		Assert.Equal(400 - 200, profile.gems);
		profile.shopOffers = null;
		Assert.False(Model.ShopOffers.IsBought(profile, "offer_tokens"));
	}

	[Fact]
	public void AnUnknownOfferOrOneCostingMoreGemsThanThePlayerHasChangesNothing()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData profile = WithOffers(149);
		// 149 gems is one short of the price, and offer_x is unknown: neither purchase changes
		// gems, tokens, bought state or delivery.
		Model.ShopOffers.BuyByGems(profile, content, "offer_tokens");
		Model.ShopOffers.BuyByGems(profile, content, "offer_x");
		Assert.Equal(149, profile.gems);
		Assert.Empty(profile.tokens);
		Assert.False(Model.ShopOffers.IsBought(profile, "offer_tokens"));
		Assert.Null(profile.shop_delivery);
	}
}
