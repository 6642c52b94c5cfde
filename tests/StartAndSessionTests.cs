/*
 * Tests for a game client's start-up, driven on a test engine host. They cover the splash screen,
 * login and restart, the social wall feeds, the shop offers, the box preview, DLC materials, and
 * what happens when the server is down. Most tests open a Game in a using block so it is disposed
 * at the end. They advance time with EngineHost.Frame or poll with EngineHost.RunUntil, then
 * assert on both the client state and the server copy of the profile.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Lanes;
using UnityEngine;
using Xunit;

public class StartAndSessionTests
{
	[Fact]
	public void SplashLoadsGameFlowOnlyAfterItsDelay()
	{
		EngineHost.Reset();
		bool loaded = false;
		// The GameFlow callback sets loaded and creates a Managers object, so the test can check
		// both that the scene loaded and that its contents exist.
		EngineHost.RegisterScene("GameFlow", () => {
			loaded = true;
			new GameObject("Managers");
		});
		var splashScene = Scenes.Splash(0.5f).gameObject;
		// The stopwatch starts right after the splash is made with a 0.5 second delay, so the
		// elapsed time it reports covers the whole wait.
		var clock = Stopwatch.StartNew();

		// Five frames are expected to pass before the delay runs out, so GameFlow must not be
		// loaded yet; the orientation settings are checked while the splash is showing.
		for (int i = 0; i < 5; i++) EngineHost.Frame();
		Assert.False(loaded);
		Assert.True(Screen.autorotateToLandscapeLeft);
		Assert.False(Screen.autorotateToPortrait);

		// Once GameFlow loads, at least 0.5 seconds must have passed, and the splash object
		// compares as false because it has been destroyed.
		Assert.True(EngineHost.RunUntil(() => loaded, 5f));
		Assert.True(clock.Elapsed.TotalSeconds >= 0.5);
		Assert.False(splashScene);
		Assert.NotNull(GameObject.Find("Managers"));
	}

	[Fact]
	public void TheStartLogsInAndLoadsContentAndProfile()
	{
		// The Game is built with a device id; the client profile must match the server copy by id
		// and by unit count.
		using (var game = new Game("device-start"))
		{
			Assert.Equal(game.ServerProfile.pub.id, game.Profile.pub.id);
			Assert.Equal(game.ServerProfile.units.Count, game.Profile.units.Count);
			Assert.True(Downloader.AllDownloaded);
			Assert.True(CoreContent.Units.ContainsKey("knight"));
			Assert.Equal("Leader", InGame.Utils.LocUtils.Localize("TID_GEN_LEADER"));
			Assert.Equal("Up to 3", InGame.Utils.LocUtils.Localize("TID_SHOP_UPTO", "3"));
			Assert.True(Math.Abs((CurrentServerTime.Instance.now() - DateTime.UtcNow).TotalSeconds) < 5);

			// Logging in again from the same device finds the same player.
			bool restarted = false;
			// The handler is subscribed before RestartClient so the restart event is not missed; a
			// single server player afterwards shows the same device found the same player.
			ClientSession.instance.OnSessionRestart += () => restarted = true;
			string id = game.Profile.pub.id;
			ClientSession.instance.RestartClient();
			Assert.True(EngineHost.RunUntil(() => restarted, 10f));
			Assert.Equal(id, game.Profile.pub.id);
			Assert.Single(game.Server.Players);
		}
	}

	/// <summary>
	/// Builds a Feed prefab with its five child widgets assigned, which FeedsManager uses for each
	/// row in the grid.
	/// </summary>
	static PopulateFeed FeedPrefab()
	{
		var feed = Ui.Prefab<PopulateFeed>("Feed");
		feed.image = Ui.Make<UITexture>("image", feed.gameObject);
		feed.icon = Ui.Make<UILabel>("icon", feed.gameObject);
		feed.title = Ui.Make<UILabel>("title", feed.gameObject);
		feed.body = Ui.Make<UILabel>("body", feed.gameObject);
		feed.date = Ui.Make<UILabel>("date", feed.gameObject);
		return feed;
	}

	[Fact]
	public void TheSocialWallListsTheFeedsInTheirDatesAndMarksThemRead()
	{
		using (var game = new Game())
		{
			Assert.True(EngineHost.RunUntil(() => FeedsDownloader.Instance.feedsDownloaded, 10f));
			var wall = FeedsDownloader.Instance;
			Assert.Equal(new[] { "clans", "season" }, wall.SocialWall().Select(f => f.id));
			Assert.Equal("season", wall.WhatIsNew().id);
			Assert.True(wall.AnyNews());

			bool notified = false;
			Callback onFeeds = () => notified = true;
			// The listener is added before the manager is activated, because activation is where
			// the notification is expected, and it is removed right after.
			Messenger.AddListener(MessengerEventsEnum.FEEDS_NOTIFICATION, onFeeds);
			var manager = Ui.Make<FeedsManager>("Feeds");
			manager.grid = Ui.Make<UIGrid>("grid", manager.gameObject);
			manager.feedPrefab = FeedPrefab().gameObject;
			manager.gameObject.SetActive(true);
			Messenger.RemoveListener(MessengerEventsEnum.FEEDS_NOTIFICATION, onFeeds);

			// Passing true also collects rows on inactive children.
			var rows = manager.grid.GetComponentsInChildren<PopulateFeed>(true);
			Assert.Equal(new[] { "Clan bosses", "New season" }, rows.Select(r => r.title.text));
			Assert.True(notified);
			Assert.False(wall.AnyNews());
			DateTime today = CurrentServerTime.Instance.now().Date;
			// Polled because last_feed reaches the server copy only after a round trip; it must
			// equal today's date by server time.
			Assert.True(EngineHost.RunUntil(() => game.ServerProfile.last_feed == today, 5f));

			// A feed link opens, then its alternative when the app stays in front for a second.
			rows[0].OpenURL();
			// Two URLs are expected in order: the feed link, then its alternative.
			Assert.True(EngineHost.RunUntil(() => EngineHost.OpenedURLs.Count == 2, 5f));
			Assert.Equal(new[] { "https://lanes.example/clans", "lanes://clans" }, EngineHost.OpenedURLs);
		}
	}

	[Fact]
	public void TheShopOffersKeptFitThePlayerReachTheServerAndListTheUnbought()
	{
		using (var game = new Game())
		{
			Assert.True(EngineHost.RunUntil(() => ShopOffersDownloader.Instance.offersDownloaded, 10f));
			var kept = new[] { "offer_unlock_golem", "offer_tokens_knight" };
			Assert.Equal(kept, ShopOffersDownloader.Instance.validOffers.Select(o => o.offer_id));
			// The kept offers must reach the server copy in the same order as validOffers.
			Assert.True(EngineHost.RunUntil(() => game.ServerProfile.shopOffers.offer.Count == 2, 5f));
			Assert.Equal(kept, game.ServerProfile.shopOffers.offer.Select(o => o.offer_id));

			// Marking the first offer bought in the client profile leaves only Knight tokens in
			// the panel; deactivating the panel and running one frame empties the grid.
			game.Profile.shopOffers.offer[0].bought = true;
			var panel = ShopTests.Offers(game);
			var rows = panel.grid.GetComponentsInChildren<ShopOfferBundle>(true);
			Assert.Equal(new[] { "Knight tokens" }, rows.Select(r => r.title.text));
			panel.gameObject.SetActive(false);
			EngineHost.Frame();
			Assert.Empty(panel.grid.GetComponentsInChildren<ShopOfferBundle>(true));
		}
	}

	[Fact]
	public void TheShopOffersAreFilteredWithTheCountryTheLookupAnswers()
	{
		// ConsoleLog runs the action and returns what it logged, so the final assert fails if any
		// exception was logged.
		string log = Game.ConsoleLog(_ => {
			using (var game = new Game())
			{
				Assert.True(EngineHost.RunUntil(() => ShopOffersDownloader.Instance.offersDownloaded, 10f));
				// The country changes after the first download. The old downloader is destroyed
				// and a frame is run before a new one is made, so the new one starts fresh.
				game.Server.Country = "FR";
				UnityEngine.Object.Destroy(ShopOffersDownloader.Instance.gameObject);
				EngineHost.Frame();
				var offers = Ui.Make<ShopOffersDownloader>("Offers again");
				offers.gameObject.SetActive(true);
				// Its Start asks for the country, then for the offers; once both have answered, the
				// lookup, asked first, is read first.
				EngineHost.Frame();
				// The one-second sleep lets both requests answer before the next frames handle
				// them, which is the ordering the comment above describes.
				System.Threading.Thread.Sleep(1000);
				Assert.True(EngineHost.RunUntil(() => offers.offersDownloaded, 10f));
				Assert.Contains("offer_france", offers.validOffers.Select(o => o.offer_id));
			}
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheBoxPreviewShowsTheRowsThePlayerCanGet()
	{
		using (var game = new Game())
		{
			var utils = new ShopUtils();
			var atLeast = Ui.Make<UIGrid>("atLeast");
			var upTo = Ui.Make<UIGrid>("upTo");
			// init takes the at-least grid, the up-to grid and an item prefab; GachaRewards fills
			// them from the box info.
			utils.init(atLeast, upTo, ShopTests.ItemPrefab());
			utils.GachaRewards(Content.Boxes["box_rare"].box_info);
			// Each row becomes its label text and tooltip joined by a space.
			Func<UIGrid, string[]> texts = grid => grid.GetComponentsInChildren<ShopItemInfo>(true).Select(i => i.label.text + " " + i.tooltip).ToArray();
			// No epic row: the player has no unlocked epic hero below its top level.
			Assert.Equal(new[] { "Up to 25 TID_GEMS", "Up to 40 TID_TOKEN_COMMON", "Up to 12 TID_TOKEN_RARE", "Up to 15 TID_MATERIALS" }, texts(upTo));
			Assert.Equal(new[] { "At least 15 TID_GEMS", "At least 20 TID_TOKEN_COMMON", "At least 5 TID_MATERIALS" }, texts(atLeast));

			utils.GachaRewards("box_rare");
			// These match the rows above: the 20 minimum equals the common at-least row, and the
			// 52 maximum is 40 common plus 12 rare.
			Assert.Equal(new[] { 20, 52 }, new[] { utils.min_tokens, utils.max_tokens });
		}
	}

	[Fact]
	public void ADlcMaterialComesFromABundleServedOverHttp()
	{
		using (var game = new Game())
		{
			var hero = Ui.Make<DLCMaterial>("Hero");
			hero.materialName = "skins/Knight_Gold";
			var skin = Ui.Make<SkinnedMeshRenderer>("skin", hero.gameObject);
			skin.material = new Material();
			hero.gameObject.SetActive(true);
			// Polled because the texture arrives only after the bundle loads over HTTP.
			Assert.True(EngineHost.RunUntil(() => skin.material.mainTexture != null, 5f));
			Assert.Equal("knight_gold_texture", skin.material.mainTexture.name);
			// The bundle is looked up by the home URL plus a lowercase path and version 2. It is
			// held while the hero lives and is gone one frame after the hero is destroyed.
			string url = AssetBundleManager.HomeURL() + "skins/knight_gold";
			Assert.NotNull(AssetBundleManager.getAssetBundle(url, 2));

			UnityEngine.Object.Destroy(hero.gameObject);
			EngineHost.Frame();
			Assert.Null(AssetBundleManager.getAssetBundle(url, 2));

			// One without a name logs its error and goes, releasing nothing.
			string log = Game.ConsoleLog(_ => {
				Ui.Make<DLCMaterial>("Nameless").gameObject.SetActive(true);
				EngineHost.Frame();
			});
			Assert.Contains("DLCMaterial needs a material name.", log);
			Assert.DoesNotContain("Exception", log);
		}
	}

	[Fact]
	public void DownloadsFromAServerThatIsDownEndInTheirErrorPaths()
	{
		using (var game = new Game())
		{
			Assert.True(EngineHost.RunUntil(() => FeedsDownloader.Instance.feedsDownloaded && ShopOffersDownloader.Instance.offersDownloaded, 10f));
			// Disposing the server makes later requests fail, and the old downloaders are
			// destroyed so that new ones run their start again.
			game.Server.Dispose();
			UnityEngine.Object.Destroy(FeedsDownloader.Instance.gameObject);
			UnityEngine.Object.Destroy(ShopOffersDownloader.Instance.gameObject);
			EngineHost.Frame();
			Game.ConsoleLog(log => {
				var feeds = Ui.Make<FeedsDownloader>("Feeds again");
				var offers = Ui.Make<ShopOffersDownloader>("Offers again");
				feeds.gameObject.SetActive(true);
				offers.gameObject.SetActive(true);
				Assert.True(EngineHost.RunUntil(() => log.ToString().Contains("Error parsing content ParseFeeds")
					&& log.ToString().Contains("Error parsing content ParseShopOffers"), 10f));
				Assert.False(feeds.feedsDownloaded);
				Assert.Empty(feeds.SocialWall());
				Assert.False(offers.offersAvailable);

				// Content named by the server in the meantime cannot be fetched: it counts as not loaded.
				ClientSession.instance.onChecksumUpdated(Lanes.Globals.MetaContentFile, "changed");
				Assert.True(EngineHost.RunUntil(() => log.ToString().Contains("Content download failed"), 10f));
			});
			Assert.False(Content.Downloaded);
		}
	}
}
