/*
 * Drives the client's shop through a running Game against its server and the store host. It covers
 * store setup, purchases whose receipts the server validates, resent receipts, offers, the
 * purchase popups, the gems subscription, the guaranteed box, the bundle list and small shop
 * widgets. Each test builds only the panels it needs and calls StoreReady before any real-money
 * purchase. StoreHost.answer and game.Server.ReceiptsValid are set before a click. The server
 * profile is changed only under lock(game.Server), and shared globals only through WithGlobal.
 * Results are awaited with EngineHost.RunUntil, which gives up after the given seconds.
 */
using System;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// A bare sprite's game object, for the panel parts that are only shown and hidden.
	/// </summary>
	static GameObject View(string name, GameObject parent)
	{
		return Ui.Make<UISprite>(name, parent).gameObject;
	}

	/// <summary>
	/// The client's content is shared by the tests of the process: the global is put back.
	/// </summary>
	static void WithGlobal(string key, string value, Action test)
	{
		string old = Content.Parser.globals[key];
		Content.Parser.globals[key] = value;
		try
		{
			test();
		}
		finally
		{
			// Runs in finally, so an assertion that fails inside the test still restores the value
			// for later tests.
			Content.Parser.globals[key] = old;
		}
	}

	static void StoreReady()
	{
		// Fails outright if the store manager has not initialised within five seconds, rather than
		// letting later clicks do nothing unnoticed.
		Assert.True(EngineHost.RunUntil(() => IAPManager.instance.IsInitialized, 5f));
	}

	/// <summary>
	/// The popup starts hidden while the panel itself is active, so a purchase that shows it can be
	/// observed.
	/// </summary>
	static ShopDelivery DeliveryPanel()
	{
		var panel = Ui.Make<ShopDelivery>("Delivery");
		panel.popup = View("popup", panel.gameObject);
		panel.waiting = View("waiting", panel.popup);
		panel.success = View("success", panel.popup);
		panel.fail = View("fail", panel.popup);
		panel.gems = Ui.Make<UILabel>("gems", panel.popup);
		panel.popup.SetActive(false);
		panel.gameObject.SetActive(true);
		return panel;
	}

	/// <summary>
	/// The row prefab of the shop's item grids.
	/// </summary>
	internal static GameObject ItemPrefab()
	{
		var item = Ui.Prefab<ShopItemInfo>("Item");
		item.label = Ui.Make<UILabel>("label", item.gameObject);
		item.icon = Ui.Make<UISprite>("icon", item.gameObject);
		return item.gameObject;
	}

	static ShopBundleGroup Group(GameObject parent)
	{
		return new ShopBundleGroup { root = View("root", parent), grid = Ui.Make<UIGrid>("grid", parent), item = ItemPrefab(),
			hero = Ui.Make<UILabel>("hero", parent), heroTokens = Ui.Make<UILabel>("tokens", parent) };
	}

	static string[] Rows(ShopBundleGroup group)
	{
		// Includes inactive rows and pairs each label with its icon sprite, as in "300
		// icon_currency".
		return group.grid.GetComponentsInChildren<ShopItemInfo>(true).Select(i => i.label.text + " " + i.icon.spriteName).ToArray();
	}

	[Fact]
	public void TheStoreHoldsEveryContentSkuAndAClickWithTheStoreOffDoesNothing()
	{
		using (var game = new Game())
		{
			// A click before the store is initialised (a new store manager) does nothing either.
			UnityEngine.Object.Destroy(IAPManager.instance);
			// Unity destroys objects at the end of the frame, so one frame runs before a new
			// manager takes the old one's place.
			EngineHost.Frame();
			Ui.Make<IAPManager>("Store").gameObject.SetActive(true);
			ShopDelivery panel = DeliveryPanel();
			IAPManager.instance.OnPurchaseClicked("gems_package_1");
			Assert.False(panel.popup.activeSelf);
			Assert.False(IAPManager.PurchaseInProgress);
			// Once ready, the store holds every content SKU in content order, each with its Google
			// SKU as the store-specific id.
			StoreReady();
			Product[] products = IAPManager.instance.productCollection.all;
			Assert.Equal(Content.SKUs.Keys, products.Select(p => p.definition.id));
			Assert.Equal(Content.SKUs.Values.Select(s => s.google_sku_id), products.Select(p => p.definition.storeSpecificId));

			// With the IAP_GOOGLE_ON global off, even an initialised store ignores the click.
			WithGlobal("IAP_GOOGLE_ON", "0", () => IAPManager.instance.OnPurchaseClicked("gems_package_1"));
			Assert.False(panel.popup.activeSelf);
			Assert.False(IAPManager.PurchaseInProgress);
		}
	}

	[Fact]
	public void APurchaseTheStoreDoesNotPayFailsWithNothingGrantedAndACancelHidesThePanel()
	{
		using (var game = new Game())
		{
			StoreReady();
			ShopDelivery panel = DeliveryPanel();
			// The store answer is left at its default, which fails the payment, so the server
			// accepting receipts changes nothing.
			game.Server.ReceiptsValid = true;
			IAPManager.instance.OnPurchaseClicked("gems_package_1");
			Assert.True(panel.waiting.activeSelf);
			Assert.True(IAPManager.PurchaseInProgress);
			Assert.True(EngineHost.RunUntil(() => panel.fail.activeSelf, 5f));
			Assert.False(IAPManager.PurchaseInProgress);
			// Waits half a second more so that a late grant would show up before the balances are
			// checked.
			EngineHost.RunUntil(() => false, 0.5f);
			Assert.Equal(500, game.Profile.gems);
			Assert.Equal(500, game.ServerProfile.gems);
			Assert.Empty(StoreHost.Confirmed);

			// A cancelled payment closes the popup instead of showing the failure.
			StoreHost.answer = StoreHost.Answer.Cancelled;
			IAPManager.instance.OnPurchaseClicked("gems_package_1");
			Assert.True(panel.waiting.activeSelf);
			Assert.True(EngineHost.RunUntil(() => !panel.popup.activeSelf, 5f));
		}
	}

	[Fact]
	public void APaidPurchaseIsDeliveredOnAValidReceiptAndFailsOnAnInvalidOne()
	{
		using (var game = new Game())
		{
			StoreReady();
			ShopDelivery panel = DeliveryPanel();
			StoreHost.answer = StoreHost.Answer.Paid;
			game.Server.ReceiptsValid = true;
			IAPManager.instance.OnPurchaseClicked("gems_package_1");
			// A paid, valid purchase shows the 100 gems granted, adds them to the 500 the game
			// starts with and sets has_purchased. The server clears its delivery, and the store is
			// told the purchase is done.
			Assert.True(EngineHost.RunUntil(() => panel.success.activeSelf, 5f));
			Assert.Equal("100", panel.gems.text);
			Assert.Equal(600, game.Profile.gems);
			Assert.True(game.Profile.has_purchased);
			Assert.True(EngineHost.RunUntil(() => game.ServerProfile.shop_delivery == null, 5f));
			Assert.Equal(new[] { "gems_package_1" }, StoreHost.Confirmed);

			// The store is told an invalid purchase is done too, so that it is not processed again.
			game.Server.ReceiptsValid = false;
			IAPManager.instance.OnPurchaseClicked("gems_package_2");
			Assert.True(EngineHost.RunUntil(() => panel.fail.activeSelf, 5f));
			// The invalid receipt grants nothing, and the server stays at 600 gems.
			Assert.Equal(600, game.ServerProfile.gems);
			Assert.Equal(new[] { "gems_package_1", "gems_package_2" }, StoreHost.Confirmed);

			// A purchase that no click started (pending at start, or restored) is delivered as its own SKU.
			game.Server.ReceiptsValid = true;
			var pending = new PurchaseEventArgs();
			// The event's purchasedProduct is set through reflection to build the event the store
			// raises for a purchase that no click started.
			typeof(PurchaseEventArgs).GetProperty("purchasedProduct").SetValue(pending, IAPManager.instance.productCollection.WithID("gems_package_1"));
			IAPManager.instance.ProcessPurchase(pending);
			// The grant arrives as gems_package_1's 100 gems on top of the 600.
			Assert.True(EngineHost.RunUntil(() => game.Profile.gems == 700, 5f));
		}
	}

	/// <summary>
	/// A paid click whose receipt the server holds while then runs.
	/// </summary>
	static void PendingReceipt(Game game, Action then)
	{
		lock (game.Server)
		{
			// The log is watched until the receipt has been received, so then runs only once the
			// receipt has been sent and is held.
			Game.ConsoleLog(log => {
				IAPManager.instance.OnPurchaseClicked("gems_package_1");
				Game.Until(() => log.ToString().Contains("receipt received"));
			});
			then();
		}
	}

	[Fact]
	public void AReceiptSentAgainBeforeItsReplyIsDeliveredOnceAndARestartSendsItOnce()
	{
		using (var game = new Game())
		{
			StoreReady();
			StoreHost.answer = StoreHost.Answer.Paid;
			game.Server.ReceiptsValid = true;
			int replies = 0;
			// Counts every ShopValidateReceipt reply the session receives, whatever its outcome.
			ClientSession.instance.OnMessage += m => replies += m.Type == "ShopValidateReceipt" ? 1 : 0;
			WithGlobal("USE_SHOP_DELIVERY_PANEL", "0", () => {
				// Two session refreshes send the held receipt twice more: it is delivered once.
				PendingReceipt(game, () => {
					Messenger.Broadcast(MessengerEventsEnum.SESSION_REFRESH);
					Messenger.Broadcast(MessengerEventsEnum.SESSION_REFRESH);
				});
				// Three replies answer the first send and the two resends, and the balance of 600
				// shows that only one of them granted gems.
				Game.Until(() => replies >= 3 && !IAPManager.PurchaseInProgress);
				EngineHost.RunUntil(() => false, 0.5f);
				Assert.Equal(600, game.Profile.gems);

				// A restart then sends a held receipt once.
				PendingReceipt(game, ClientSession.instance.RestartClient);
				// The restart adds exactly one reply. The half-second wait before checking for 4
				// would catch a second resend.
				Game.Until(() => replies >= 4);
				EngineHost.RunUntil(() => false, 0.5f);
				Assert.Equal(4, replies);
			});
		}
	}

	/// <summary>
	/// The shop offers' panel with its row prefab and confirmation, opened once the offers are reported.
	/// </summary>
	internal static ShopOffersManager Offers(Game game)
	{
		// Waits up to ten seconds for the downloader to finish and for both offers to be on the
		// server profile.
		Assert.True(EngineHost.RunUntil(() => ShopOffersDownloader.Instance.offersDownloaded && game.ServerProfile.shopOffers.offer.Count == 2, 10f));
		var panel = Ui.Make<ShopOffersManager>("Offers");
		panel.grid = Ui.Make<UIGrid>("grid", panel.gameObject);
		var row = Ui.Prefab<ShopOfferBundle>("Offer");
		row.title = Ui.Make<UILabel>("title", row.gameObject);
		panel.shop_offer_prefab = row.gameObject;
		var confirmation = panel.confirmationPopup = Ui.Make<ShopOfferConfirmation>("Confirmation");
		confirmation.title = Ui.Make<UILabel>("title", confirmation.gameObject);
		confirmation.price = Ui.Make<UILabel>("price", confirmation.gameObject);
		panel.gameObject.SetActive(true);
		return panel;
	}

	static void Open(ShopOffersManager offers, string title)
	{
		// The click is sent as the OnClick message, and the row answers it by filling the
		// confirmation with its own title.
		offers.grid.GetComponentsInChildren<ShopOfferBundle>().Single(r => r.title.text == title).gameObject.SendMessage("OnClick");
		Assert.Equal(title, offers.confirmationPopup.title.text);
	}

	[Fact]
	public void AnOfferBoughtFromItsRowInTheStoreUnlocksItsHero()
	{
		using (var game = new Game())
		{
			StoreReady();
			ShopOffersManager offers = Offers(game);
			Open(offers, "Unlock the Golem");
			Assert.Equal("0.99 USD", offers.confirmationPopup.price.text);
			StoreHost.answer = StoreHost.Answer.Paid;
			game.Server.ReceiptsValid = true;
			// Buying closes the confirmation at once. The purchase then goes through the store,
			// confirms product offer_price_1 and unlocks the golem at level 1.
			offers.confirmationPopup.Buy();
			Assert.False(offers.confirmationPopup.gameObject.activeSelf);
			Assert.True(EngineHost.RunUntil(() => Model.ShopOffers.IsBought(game.Profile, "offer_unlock_golem"), 5f));
			Assert.Equal(1, game.Profile.units.Find(u => u.name == "golem").level);
			Assert.Equal(new[] { "offer_price_1" }, StoreHost.Confirmed);
		}
	}

	[Fact]
	public void AnOfferPricedInGemsIsBoughtByTheServerOnlyWithEnoughGems()
	{
		using (var game = new Game())
		{
			// No StoreReady call here: this offer is priced in gems, so the server alone decides.
			ShopOffersManager offers = Offers(game);
			Open(offers, "Knight tokens");
			Assert.Equal("150", offers.confirmationPopup.price.text);
			// With 100 gems, below the 150 price, the server refuses, and the client's balance
			// becomes the server's 100.
			lock (game.Server) game.ServerProfile.gems = 100;
			offers.confirmationPopup.Buy();
			Assert.True(EngineHost.RunUntil(() => game.Profile.gems == 100, 5f));
			Assert.False(Model.ShopOffers.IsBought(game.ServerProfile, "offer_tokens_knight"));

			// With 500 gems the server takes the price and adds 50, as in the model tests, leaving
			// 400, and it grants 30 knight tokens.
			lock (game.Server) game.ServerProfile.gems = 500;
			Open(offers, "Knight tokens");
			offers.confirmationPopup.Buy();
			Assert.True(EngineHost.RunUntil(() => Model.ShopOffers.IsBought(game.Profile, "offer_tokens_knight"), 5f));
			Assert.Equal(400, game.ServerProfile.gems);
			Assert.Equal(30, game.ServerProfile.tokens.Find(t => t.id == "knight").quantity);
		}
	}

	static IAPpopups Popups()
	{
		// Attaches every part IAPpopups fills, including the two bundle groups and the clan
		// banner, with the popup hidden.
		var popups = Ui.Make<IAPpopups>("Popups");
		popups.popup = View("popup", popups.gameObject);
		popups.waiting = View("waiting", popups.popup);
		popups.succed = View("succed", popups.popup);
		popups.fail = View("fail", popups.popup);
		popups.label_error = Ui.Make<UILabel>("error", popups.popup);
		popups.value_gems = Ui.Make<UILabel>("gems", popups.popup);
		popups.description = Ui.Make<UILabel>("description", popups.popup);
		popups.bundleItems = Group(popups.popup);
		popups.bundleItemsHero = Group(popups.popup);
		popups.gems_subscription = View("subscription", popups.popup);
		popups.clanReward = View("clanReward", popups.popup);
		popups.clanBanner = Ui.Make<ClanBanner>("banner", popups.clanReward);
		popups.clanBanner.bg = Ui.Make<UISprite>("bg", popups.clanBanner.gameObject);
		popups.popup.SetActive(false);
		popups.gameObject.SetActive(true);
		return popups;
	}

	[Fact]
	public void WithTheDeliveryPanelOffThePopupShowsTheFailureAndTheGemsGrantedHere()
	{
		using (var game = new Game())
		{
			StoreReady();
			IAPpopups popups = Popups();

			WithGlobal("USE_SHOP_DELIVERY_PANEL", "0", () => {
				IAPManager.instance.OnPurchaseClicked("gems_package_1");
				Assert.True(popups.waiting.activeSelf);
				// The default store answer fails the purchase, and the popup shows the reason
				// reported by the store.
				Assert.True(EngineHost.RunUntil(() => popups.fail.activeSelf, 5f));
				Assert.Equal("PaymentDeclined", popups.label_error.text);

				// With a clan set, a success also shows the clan reward. Its banner background is
				// taken from the first field of the banner string.
				ClanManager.Instance.clan = new Clan { info = new ClanInfo { banner = "3-2-7" } };
				StoreHost.answer = StoreHost.Answer.Paid;
				game.Server.ReceiptsValid = true;
				IAPManager.instance.OnPurchaseClicked("gems_package_1");
				Assert.True(EngineHost.RunUntil(() => popups.succed.activeSelf, 5f));
				Assert.Equal("100", popups.value_gems.text);
				Assert.Equal("Purchase complete!", popups.description.text);
				Assert.True(popups.clanReward.activeSelf);
				Assert.Equal("bg_3", popups.clanBanner.bg.spriteName);
			});
		}
	}

	static GemsSubscriptionController SubscriptionController()
	{
		var controller = Ui.Make<GemsSubscriptionController>("Subscription");
		controller.gems = Ui.Make<UILabel>("gems", controller.gameObject);
		var renew = controller.renew = Ui.Make<GemsSubscriptionRenew>("renew", controller.gameObject);
		renew.cost = Ui.Make<UILabel>("cost", renew.gameObject);
		renew.amount_daily = Ui.Make<UILabel>("daily", renew.gameObject);
		renew.amount_days = Ui.Make<UILabel>("days", renew.gameObject);
		renew.gameObject.SetActive(false);
		var popup = controller.popup = Ui.Make<GemsSubscriptionPopup>("popup", controller.gameObject);
		popup.controller = controller;
		popup.amount = Ui.Make<UILabel>("amount", popup.gameObject);
		popup.countdown = Ui.Make<UILabel>("countdown", popup.gameObject);
		popup.collectButton = View("collect", popup.gameObject);
		popup.icon = View("icon", popup.gameObject);
		popup.expiration = Ui.Make<UILabel>("expiration", popup.gameObject);
		popup.description = Ui.Make<UILabel>("description", popup.gameObject);
		popup.collecableItem = Ui.Make<CollectableItem>("gems flying", popup.gameObject);
		popup.collecableItem.gameObject.AddComponent<TweenPosition>().duration = 0.5f;
		popup.collecableItem.gameObject.SetActive(false);
		popup.gameObject.SetActive(false);
		controller.gameObject.SetActive(true);
		return controller;
	}

	[Fact]
	public void TheRenewalOfferSellsTheSubscriptionAndClosingItsPopupOpensTheDailyCollect()
	{
		using (var game = new Game())
		{
			StoreReady();
			GemsSubscriptionController controller = SubscriptionController();
			// Without a subscription, a click opens the renewal offer instead of the daily popup,
			// showing 300 gems a day for 30 days at the store price.
			controller.gameObject.SendMessage("OnClick");
			Assert.False(controller.popup.gameObject.activeSelf);
			Assert.True(controller.renew.gameObject.activeSelf);
			Assert.Equal("300", controller.renew.amount_daily.text);
			Assert.Equal("30", controller.renew.amount_days.text);
			Assert.Equal("0.99 USD", controller.renew.cost.text);

			IAPpopups popups = Popups();
			var header = Ui.Make<PanelHeaderManager>("Header");
			UIToggle lobby = Ui.Make<UIToggle>("Button War Lobby", header.gameObject);
			header.gameObject.SetActive(true);
			WithGlobal("USE_SHOP_DELIVERY_PANEL", "0", () => {
				StoreHost.answer = StoreHost.Answer.Paid;
				game.Server.ReceiptsValid = true;
				// The purchase grants the first day at once, 500 plus 300 on the server, and gives
				// both profiles a thirty-day expiration.
				controller.renew.OnBuy();
				Assert.False(controller.renew.gameObject.activeSelf);
				Assert.True(EngineHost.RunUntil(() => popups.gems_subscription.activeSelf, 5f));
				Assert.Equal(300, game.Profile.gems_subscription.gems);
				Assert.True(game.Profile.gems_subscription.expiration > DateTime.UtcNow.AddDays(29));
				Assert.True(EngineHost.RunUntil(() => game.ServerProfile.gems == 800, 5f));
				Assert.True(game.ServerProfile.gems_subscription.expiration > DateTime.UtcNow.AddDays(29));

				// Closing the purchase popup opens the daily collect popup and switches the header
				// to the lobby toggle.
				popups.HidePopUp();
				Assert.False(popups.popup.activeSelf);
				Assert.True(controller.popup.gameObject.activeSelf);
				Assert.True(lobby.value);
			});
		}
	}

	[Fact]
	public void TheDayOfGemsIsCollectedOnlyWhenDue()
	{
		using (var game = new Game())
		{
			foreach (PlayerProfileData profile in new[] { game.Profile, game.ServerProfile })
			{
				lock (game.Server)
				{
					// Both profiles hold the same subscription, due in just over two hours and
					// ending in just over ten days. The extra seconds and minutes leave room for
					// the time the test takes before the labels are read.
					profile.gems_subscription = new GemsSubscription { gems = 300, expiration = DateTime.UtcNow.AddDays(10).AddMinutes(30),
						next_delivery = DateTime.UtcNow.AddHours(2).AddSeconds(30) };
				}
			}
			GemsSubscriptionController controller = SubscriptionController();
			GemsSubscriptionPopup popup = controller.popup;
			controller.Show();
			EngineHost.Frame();
			Assert.False(popup.collectButton.activeSelf);
			Assert.Equal("2h 0m", popup.countdown.text);
			Assert.Equal("10d 0h", popup.expiration.text);
			Assert.Equal("Your next daily gems come in", popup.description.text);
			// Collecting before the delivery is due only closes the popup, and both balances stay
			// at 500.
			popup.Collect();
			Assert.True(EngineHost.RunUntil(() => !popup.gameObject.activeSelf, 5f));
			Assert.Equal(500, game.Profile.gems);
			Assert.Equal(500, game.ServerProfile.gems);

			// Moving the delivery a minute into the past on both sides makes it due.
			lock (game.Server) game.ServerProfile.gems_subscription.next_delivery = DateTime.UtcNow.AddMinutes(-1);
			game.Profile.gems_subscription.next_delivery = DateTime.UtcNow.AddMinutes(-1);
			bool landed = false;
			Callback onLanded = () => landed = true;
			Messenger.AddListener(MessengerEventsEnum.GEMS_SUBSCRIPTION_COLLECTED, onLanded);
			controller.Show();
			EngineHost.Frame();
			Assert.True(popup.collectButton.activeSelf);
			Assert.Equal("Your daily gems are ready: collect them", popup.description.text);
			// The client adds the 300 gems at once. By the time the popup closes after the flying
			// gems' half-second tween, GEMS_SUBSCRIPTION_COLLECTED has been raised and the label
			// shows 800.
			popup.Collect();
			Assert.Equal(800, game.Profile.gems);
			Assert.True(EngineHost.RunUntil(() => !popup.gameObject.activeSelf, 5f));
			Messenger.RemoveListener(MessengerEventsEnum.GEMS_SUBSCRIPTION_COLLECTED, onLanded);
			Assert.True(landed);
			Assert.Equal("800", controller.gems.text);
			Assert.True(EngineHost.RunUntil(() => game.ServerProfile.gems == 800, 5f));
			// The ready notification is scheduled more than 23 hours ahead, and the server no
			// longer has a delivery ready.
			Assert.True(NotificationClient.Scheduled[NotificationClient.NotificationID.GemsSubscriptionReady] > DateTime.UtcNow.AddHours(23));
			Assert.False(Model.GemsSubscribe.isDeliveryReady(game.ServerProfile, DateTime.UtcNow));
		}
	}

	[Fact]
	public void ANewGuaranteedBoxIsAskedForOnlyWhenThePlayersIsOver()
	{
		using (var game = new Game())
		{
			Assert.Equal(0, game.Profile.guaranteed_box.id);
			Ui.Make<GuaranteedBoxController>("Box").gameObject.SetActive(true);
			// Activating a controller asks for a box, and the player's box id moves from 0 to 1.
			Assert.True(EngineHost.RunUntil(() => game.Profile.guaranteed_box.id == 1, 5f));
			EngineHost.RunUntil(() => false, 0.5f);

			// The server's box is over but the player's is not, so no new one is asked for.
			lock (game.Server) game.ServerProfile.guaranteed_box.started = DateTime.UtcNow.AddHours(-1);
			Ui.Make<GuaranteedBoxController>("Box again").gameObject.SetActive(true);
			EngineHost.RunUntil(() => false, 1f);
			Assert.Equal(1, game.ServerProfile.guaranteed_box.id);

			game.Profile.guaranteed_box.started = DateTime.UtcNow.AddHours(-1);
			// Once the player's own box is over too, the next controller asks for a box and gets
			// box 2.
			Ui.Make<GuaranteedBoxController>("Box once more").gameObject.SetActive(true);
			Assert.True(EngineHost.RunUntil(() => game.Profile.guaranteed_box.id == 2, 5f));
		}
	}

	static ShopBundleButton BundleButton(string name, GameObject parent)
	{
		var button = Ui.Make<ShopBundleButton>(name, parent);
		button.GetComponent<ShopBundleData>().group = Group(button.gameObject);
		return button;
	}

	[Fact]
	public void TheShopListsTheProfilesBundlesAndABundleBoughtThereIsNoLongerOpened()
	{
		using (var game = new Game())
		{
			StoreReady();
			lock (game.Server)
			{
				game.ServerProfile.starter_pack = new ShopBundle { sku = "starter_pack", bundle_id = "starter_pack", unlock_hero = "golem",
					tokens = 20, finished = DateTime.UtcNow.AddDays(1), is_available = true };
			}
			// The client asks for its profile so that the starter pack set on the server reaches
			// it.
			ClientSession.instance.Send("ProfileRequest");
			Assert.True(EngineHost.RunUntil(() => game.Profile.starter_pack != null, 5f));

			var list = Ui.Make<ShopBundleList>("Bundles");
			var confirmation = list.confirmation = Ui.Make<ShopBundleConfirmation>("Confirmation");
			confirmation.data = Ui.Make<ShopBundleData>("data", confirmation.gameObject);
			confirmation.data.group = Group(confirmation.data.gameObject);
			ShopBundleButton button = list.starterPack = BundleButton("Starter", list.gameObject);
			ShopBundleButton current = list.currentBundle = BundleButton("Current", list.gameObject);
			list.gameObject.SetActive(true);
			// The current-bundle button stays hidden, while the starter pack's grid lists its 300
			// gems and one rare box.
			Assert.False(current.gameObject.activeSelf);
			Assert.Equal(new[] { "300 icon_currency", "1 box_rare" }, Rows(button.GetComponent<ShopBundleData>().group));

			// A click on an unavailable bundle opens nothing. Once the bundle is available, the
			// confirmation shows the hero's name text id.
			game.Profile.starter_pack.is_available = false;
			button.gameObject.SendMessage("OnClick");
			Assert.False(confirmation.gameObject.activeSelf);
			game.Profile.starter_pack.is_available = true;
			button.gameObject.SendMessage("OnClick");
			Assert.True(confirmation.gameObject.activeSelf);
			Assert.Equal("TID_UNIT_GOLEM", confirmation.data.group.hero.text);

			StoreHost.answer = StoreHost.Answer.Paid;
			game.Server.ReceiptsValid = true;
			// Buying closes the confirmation. The delivery then hides the button, marks the pack
			// unavailable, unlocks the golem and adds 300 gems and a rare box.
			confirmation.Buy();
			Assert.False(confirmation.gameObject.activeSelf);
			Assert.True(EngineHost.RunUntil(() => !button.gameObject.activeSelf, 5f));
			Assert.False(game.Profile.starter_pack.is_available);
			Assert.Equal(1, game.Profile.units.Find(u => u.name == "golem").level);
			Assert.Equal(800, game.Profile.gems);
			Assert.Equal(new[] { "box_rare" }, game.Profile.gachas.Select(g => g.type));

			// The debug panel's targeted bundle, bought with the delivery panel off (the list hears SHOP_BUNDLE_REFRESH).
			game.Profile.current_bundle = new ShopBundle { finished = DateTime.UtcNow.AddDays(1), is_available = true };
			SRDebug.Instance.ShowDebugPanel();
			SROptions.Current.SetTargetedBundle_6();
			// The debug option sets the targeted bundle, and the list shows its button.
			Assert.True(EngineHost.RunUntil(() => current.gameObject.activeSelf, 5f));
			current.gameObject.SendMessage("OnClick");
			WithGlobal("USE_SHOP_DELIVERY_PANEL", "0", () => {
				confirmation.Buy();
				Assert.True(EngineHost.RunUntil(() => !current.gameObject.activeSelf, 5f));
			});
			// The targeted bundle is expected to add 500 gems to the 800.
			Assert.Equal(1300, game.Profile.gems);
		}
	}

	[Fact]
	public void APriceChangeShowsTheOldPriceWhileItsTweensPlay()
	{
		// Runs without a Game, so the engine host is reset here first.
		EngineHost.Reset();
		var price = Ui.Make<ShopPriceChanged>("Price");
		price.fx = View("fx", price.gameObject);
		price.fx.SetActive(false);
		price.amount = Ui.Make<UILabel>("amount", price.gameObject);
		var tween = price.gameObject.AddComponent<TweenScale>();
		tween.tweenGroup = 14;
		tween.duration = 0.5f;
		price.gameObject.SetActive(true);
		price.amount.text = "4.99";
		price.Change("9.99");
		Assert.Equal("9.99", price.amount.text);
		Assert.True(price.fx.activeSelf);
		// Ten frames of 0.04 seconds make 0.4 seconds, inside the tween's half second, and the
		// label still reads 9.99. Three more frames reach 0.52 seconds, past the tween's end, and
		// the label reads 4.99 again.
		for (int i = 0; i < 10; i++) EngineHost.Frame(0.04f);
		Assert.Equal("9.99", price.amount.text);
		for (int i = 0; i < 3; i++) EngineHost.Frame(0.04f);
		Assert.Equal("4.99", price.amount.text);
	}

	[Fact]
	public void TheSpendingTooltipCatchesTheFirstTapOnAPriceAboveTheThreshold()
	{
		using (var game = new Game())
		{
			var tooltip = Ui.Make<TooltipConfirmationSpending>("Buy");
			var tap = tooltip.gameObject.AddComponent<BoxCollider>();
			tooltip.content = View("content", tooltip.gameObject);
			tooltip.value = Ui.Make<UILabel>("value", tooltip.gameObject);
			tooltip.value.text = "50";
			tooltip.gameObject.SetActive(true);
			EngineHost.Frame();
			// The tap is caught only for a price above 50: a value of 50 leaves the collider off
			// and 51 turns it on.
			Assert.False(tap.enabled);
			tooltip.value.text = "51";
			EngineHost.Frame();
			Assert.True(tap.enabled);

			// The first tap shows the tooltip, and by two seconds later the collider is off. After
			// 3.5 seconds in all and one more frame, the tooltip hides and catches taps again.
			tooltip.gameObject.SendMessage("OnClick");
			Assert.True(tooltip.content.activeSelf);
			EngineHost.Frame(2f);
			Assert.False(tap.enabled);
			EngineHost.Frame(1.5f);
			EngineHost.Frame();
			Assert.False(tooltip.content.activeSelf);
			Assert.True(tap.enabled);
		}
	}

	[Fact]
	public void PurchasesAreRestoredOnceOnAnIPhoneAndNeverDuringTheTutorial()
	{
		using (var game = new Game())
		{
			StoreReady();
			// On the default platform restoring does nothing, and on an iPhone it still does
			// nothing while the tutorial runs.
			IAPManager.instance.RestorePurchases();
			Assert.Equal(0, StoreHost.Restores);
			Application.platform = RuntimePlatform.IPhonePlayer;
			Tutorial.Running = true;
			IAPManager.instance.RestorePurchases();
			Assert.Equal(0, StoreHost.Restores);
			Tutorial.Running = false;
			IAPManager.instance.RestorePurchases();
			// Two restores outside the tutorial reach the store only once.
			IAPManager.instance.RestorePurchases();
			Assert.Equal(1, StoreHost.Restores);
		}
	}
}
