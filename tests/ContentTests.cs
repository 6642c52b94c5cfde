/*
 * Checks the content read from the test content files: typed lookups and defaults on the globals
 * table, language fallback in the localization table, and the row classes the meta content parser
 * fills, including links between tables. Where a test compares the loaded objects with the static
 * Content accessors, it expects the very same instances the parser built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Lanes;
using Xunit;

public class ContentTests
{
	[Fact]
	public void GlobalsReadTypedValuesAndDefaults()
	{
		Lanes.Globals globals = ContentFiles.Load().Globals;
		Assert.Equal(100, globals.GetInt("COST_CREATE_CLAN"));
		Assert.Equal(0.01f, globals.GetFloat("TIME_COST_CLAN_BOSS_RETRY_MULTIPLIER"));
		// The default "x" is not used because the key exists, so a default only stands in for
		// missing keys.
		Assert.Equal("50,25,0", globals.GetString("BOSSFIGHT_REWARD_MILESTONES", "x"));
		Assert.Equal(9, globals.GetInt("NOT_A_KEY", 9));
		Assert.Equal(2u, globals.GetUint("NOT_A_KEY", 2u));
		// With no default, a missing key throws instead of returning a value.
		Assert.Throws<KeyNotFoundException>(() => globals.GetInt("NOT_A_KEY"));
		// A default does not cover a value that fails to parse: "50,25,0" is no int, so the read
		// throws FormatException.
		Assert.Throws<FormatException>(() => globals.GetInt("BOSSFIGHT_REWARD_MILESTONES", 1));
		Assert.Same(globals, Content.Globals);
	}

	[Fact]
	public void LocalizationFallsBackToTheTid()
	{
		var localization = new LocalizationParser(ContentFiles.Read("localization.tsv"));
		Assert.Equal("Leader", localization.Localize("TID_GEN_LEADER", "en"));
		Assert.Equal("Líder", localization.Localize("TID_GEN_LEADER", "es"));
		Assert.Equal("TID_GEN_LEADER", localization.Localize("TID_GEN_LEADER", "pt"));
		Assert.Equal("TID_GEN_LEADER", localization.Localize("TID_GEN_LEADER", "xx"));
		Assert.Equal("TID_UNKNOWN", localization.Localize("TID_UNKNOWN", "en"));
		Assert.Null(localization.GetDictionary("xx"));
	}

	[Fact]
	public void MetaContentFillsTheRowClasses()
	{
		MetaContentParser content = ContentFiles.Load();
		Assert.Equal(51, content.rankStars.Count);
		Assert.Equal("rank_reward", content.rankStars["0"].instant_reward.id);
		Assert.Equal(new[] { 30, 10, 3 }, content.bundles["boss_reward_1"].clanCoins.Select(c => c.value));
		Assert.Equal("hero", content.bundles["offer_hero_tokens"].tokens[0].id);
		// The shop offer's bundle is resolved to the same object stored in bundles.
		Assert.Same(content.bundles["offer_hero_unlock"], content.shopOffers["offer_price_1"].bundle);
		// category is a flags value that holds both bits at once.
		Assert.Equal(Category.RegularHero | Category.Tank, content.unitsData["knight"].category);
		Assert.Equal(Rarity.Epic, content.unitsData["golem"].rarity);
		Assert.Equal(2, content.boxes["box_rare"].slots.Count);
		Assert.Equal(0.3f, content.boxes["box_rare"].slots[0].rareTok_p);
		Assert.Equal(25, content.boxes["box_rare"].box_info.gems_max);
		Assert.Equal(ShopItem.Type.guaranteed, content.shop["box_guaranteed"].type);
		Assert.Equal(SKU.Type.subscription, content.skus["gems_subscription"].sku_type);
		Assert.Equal(2, content.bossFights["boss_golem_2"].level);
		Assert.Equal("NO_FLAG", Content.CountryFlags["NO_FLAG"].id);
		// The xp keys are strings and keep the order 1 to 5.
		Assert.Equal(new[] { "1", "2", "3", "4", "5" }, content.xp.Keys);
		Assert.Equal(new List<string> { "healer", "mage" }, content.unlockOrder[1].tokens);
		Assert.Same(content.bundles, Content.Bundles);
	}
}
