/*
 * Builds the friends screen (PanelFriendsManager with its row prefab and gift panels) in code and
 * opens it against a Game whose player shares a server with RemotePlayer instances. The tests
 * check paging, the request, accept, decline, block and unfriend flows, and token gifts, from both
 * sides. Rows are found by GameObject name, which the screen sets to the other player's id, and
 * the shown name is read from the row's label. RemotePlayer.Request sends a message and returns
 * the named answer, WaitFor returns a pushed message, and Until polls the client side.
 */
using System;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;
using Xunit;
using static ClanScreens;
using static Game;

/// <summary>
/// The friends screen and gifts: the game's player and other players (RemotePlayer) on one
/// server stand-in, the screen built as the scene holds it and driven through what NGUI calls.
/// </summary>
public class FriendsTests
{
	static GameObject RowPrefab()
	{
		// The gift icon, label and send button are children of giftRequest, so hiding giftRequest
		// hides them all. EngineHost.Prefab makes the row the template the screen copies for each
		// player.
		var row = Ui.Make<FriendSlot>("Row");
		GameObject go = row.gameObject;
		go.AddComponent<UIDragScrollView>();
		row.labelName = Ui.Make<UILabel>("Name", go);
		row.iconOnline = Child("Online", go);
		row.iconBusy = Child("Busy", go);
		row.processing = Child("Processing", go);
		row.buttonsRequest = Child("ButtonsRequest", go);
		row.buttonsFriend = Child("ButtonsFriend", go);
		row.buttonsBlocked = Child("ButtonsBlocked", go);
		row.giftRequest = Child("GiftRequest", go);
		row.iconGift = Ui.Make<UISprite>("Token", row.giftRequest);
		row.labelGift = Ui.Make<UILabel>("Received", row.giftRequest);
		row.buttonSendGift = Ui.Make<UIButton>("Send", row.giftRequest);
		return EngineHost.Prefab(go);
	}

	/// <summary>
	/// The friends screen as the scene holds it, inactive.
	/// </summary>
	static PanelFriendsManager FriendsScreen(int resultsPerPage)
	{
		var panel = Ui.Make<PanelFriendsManager>("PanelFriends");
		GameObject root = panel.gameObject;
		// resultsPerPage counts rows over the three lists together: with 2, page 0 can hold a
		// request and a friend while a blocked row waits on page 1.
		panel.resultsPerPage = resultsPerPage;
		panel.panelFriends = Child("Friends", root);
		panel.panelLoading = Child("Loading", root);
		panel.scrollView = Ui.Make<UIScrollView>("ScrollView", panel.panelFriends);
		panel.scrollView.verticalScrollBar = Ui.Make<UIProgressBar>("ScrollBar", panel.panelFriends);
		panel.table = Ui.Make<UITable>("Table", panel.scrollView.gameObject);
		GameObject table = panel.table.gameObject;
		panel.request_label = Child("1 Requests", table);
		panel.grid_request = Ui.Make<UIGrid>("2 GridRequests", table).gameObject;
		panel.friends_label = Child("3 Friends", table);
		panel.grid_friends = Ui.Make<UIGrid>("4 GridFriends", table).gameObject;
		panel.blocked_label = Child("5 Blocked", table);
		panel.grid_blocked = Ui.Make<UIGrid>("6 GridBlocked", table).gameObject;
		panel.rowPrefab = RowPrefab();
		panel.slotLoadMore = Ui.Prefab<UIWidget>("LoadMore").gameObject;
		panel.panelConfirmation = Child("Confirmation", root);
		panel.labelRequestAccepted = Child("RequestAccepted", panel.panelConfirmation);
		panel.labelFriendRemoved = Child("FriendRemoved", panel.panelConfirmation);
		panel.labelFriendBlocked = Child("FriendBlocked", panel.panelConfirmation);
		panel.labelFriendUnblocked = Child("FriendUnblocked", panel.panelConfirmation);
		panel.labelGiftSent = Child("GiftSent", panel.panelConfirmation);
		panel.buttonGiftRequest = Ui.Make<UIButton>("ButtonGiftRequest", root);
		panel.iconGiftRequest = Ui.Make<UISprite>("IconGiftRequest", root);
		panel.labelGiftRequest = Ui.Make<UILabel>("LabelGiftRequest", root);
		panel.labelGiftTimer = Ui.Make<UILabel>("LabelGiftTimer", root);

		// The request panel shows one GiftTokenCard per hero that can be asked for.
		var request = Ui.Make<PanelGiftsRequest>("PanelGiftsRequest", root);
		request.grid = Ui.Make<UIGrid>("Grid", request.gameObject);
		var card = Ui.Make<GiftTokenCard>("Card");
		card.icon = Ui.Make<UISprite>("Icon", card.gameObject);
		card.labelQuantity = Ui.Make<UILabel>("Quantity", card.gameObject);
		request.prefab = EngineHost.Prefab(card.gameObject);
		panel.panelGiftsRequest = request.gameObject;
		// Both gift panels start inactive. OnGiftRequestClick toggles the request panel, and the
		// screen opens the collect panel itself when gifts are waiting.
		panel.panelGiftsRequest.SetActive(false);

		var collect = Ui.Make<PanelGiftsReceived>("PanelGiftsCollect", root);
		collect.grid = Ui.Make<UIGrid>("Grid", collect.gameObject);
		var gift = Ui.Make<GiftReceived>("Gift");
		gift.labelName = Ui.Make<UILabel>("Name", gift.gameObject);
		gift.icon = Ui.Make<UISprite>("Icon", gift.gameObject);
		gift.labelQuantity = Ui.Make<UILabel>("Quantity", gift.gameObject);
		collect.prefab = EngineHost.Prefab(gift.gameObject);
		panel.panelGiftsCollect = collect.gameObject;
		panel.panelGiftsCollect.SetActive(false);
		return panel;
	}

	static FriendSlot[] Rows(GameObject grid)
	{
		// The true argument includes inactive rows too.
		return grid.GetComponentsInChildren<FriendSlot>(true);
	}

	static FriendSlot Row(PanelFriendsManager panel, string id)
	{
		// Returns null when the player's row is not on the current page.
		return Rows(panel.grid_request).Concat(Rows(panel.grid_friends)).Concat(Rows(panel.grid_blocked)).FirstOrDefault(r => r.name == id);
	}

	static string[] Names(GameObject grid)
	{
		return Rows(grid).Select(r => r.labelName.text).ToArray();
	}

	[Fact]
	public void TheFriendsScreenPagesThroughRequestsFriendsAndBlockedAndFetchesTheProfilesItLacks()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		using (var c = new RemotePlayer(game.Server, "device-c"))
		using (var d = new RemotePlayer(game.Server, "device-d"))
		{
			foreach (RemotePlayer player in new[] { b, c, d })
			{
				// Each remote player sends a friend request using a's usercode. The first value of
				// the answer is true when the server takes the request.
				Assert.True(player.Request("FriendsRequestAnswer", "FriendsRequest", game.Profile.pub.usercode).GetBoolean(0));
			}
			// With 2 rows per page, the three requests split into b and c on page 0 and d on page
			// 1.
			var panel = FriendsScreen(2);
			panel.gameObject.SetActive(true);
			Until(() => Names(panel.grid_request).SequenceEqual(new[] { b.Profile.pub.username, c.Profile.pub.username }));
			Assert.True(panel.panelFriends.activeSelf);
			Assert.False(panel.panelLoading.activeSelf);
			Assert.True(panel.NextPageEnabled);
			Assert.False(panel.PrevPageEnabled);

			// The next page asks for the profile it lacks; back on the first, the profiles are known.
			panel.NextPage();
			// d's row first shows the bare id, with the loading panel up, until d's profile
			// arrives and the name replaces it.
			Assert.Equal(new[] { d.Id }, Names(panel.grid_request));
			Assert.True(panel.panelLoading.activeSelf);
			Until(() => Names(panel.grid_request).SequenceEqual(new[] { d.Profile.pub.username }));
			Assert.False(panel.NextPageEnabled);
			panel.PrevPage();
			Assert.Equal(new[] { b.Profile.pub.username, c.Profile.pub.username }, Names(panel.grid_request));
			Assert.False(panel.panelLoading.activeSelf);

			// Accept c and d, block d: page 0 holds b's request and the friend c, page 1 the blocked d.
			Row(panel, c.Id).OnAcceptClick();
			Until(() => FriendsManager.Instance.Friends.Count == 1);
			// Accepting c leaves the requests b and d on page 0.
			Assert.Equal(new[] { b.Id, d.Id }, Rows(panel.grid_request).Select(r => r.name));
			Row(panel, d.Id).OnAcceptClick();
			Until(() => FriendsManager.Instance.Friends.Count == 2);
			// d is online as soon as the friendship exists.
			Assert.True(FriendsManager.Instance.IsFriendOnline(d.Id));
			panel.NextPage();
			FriendSlot rowD = Row(panel, d.Id);
			Assert.Equal(FriendSlot.PanelMode.Friend, rowD.CurrentMode);
			Assert.True(rowD.iconOnline.activeSelf);
			// The block is sent, and the page is changed before the answer arrives.
			rowD.OnBlockClick();
			// The answer comes with d's row off the page.
			panel.PrevPage();
			Until(() => panel.labelFriendBlocked.activeSelf);
			panel.NextPage();
			Assert.Equal(FriendSlot.PanelMode.Blocked, Assert.Single(Rows(panel.grid_blocked)).CurrentMode);
			Assert.True(panel.blocked_label.activeSelf);
			Assert.False(panel.NextPageEnabled);
			panel.PrevPage();
			Assert.Equal(new[] { b.Id }, Rows(panel.grid_request).Select(r => r.name));
			Assert.Equal(new[] { c.Id }, Rows(panel.grid_friends).Select(r => r.name));
			Assert.Empty(Rows(panel.grid_blocked));

			// A friend leaving is shown on the row.
			Assert.True(Row(panel, c.Id).iconOnline.activeSelf);
			// Disposing c disconnects it, and the open screen turns its online icon off.
			c.Dispose();
			Until(() => !Row(panel, c.Id).iconOnline.activeSelf);
		}
	}

	[Fact]
	public void FriendActionsMoveRowsBetweenListsOnBothPlayersSides()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		using (var c = new RemotePlayer(game.Server, "device-c"))
		{
			// With 5 per page, every row fits on one page.
			var panel = FriendsScreen(5);
			panel.gameObject.SetActive(true);
			// The request is sent only after the friends list has loaded.
			Until(() => FriendsManager.Instance.FriendsLoaded);

			// A friend request by user code waits for b, who accepts it.
			FriendsController.Instance.SendFriendRequest(b.UserCode);
			// b is pushed a friends list whose requests hold a's id.
			Assert.Equal(new[] { game.Profile.pub.id }, b.WaitFor<FriendsList>("FriendsListAnswer").requests.Select(f => f.id));
			b.Request("FriendsAcceptRequestAnswer", "FriendsAcceptRequest", game.Profile.pub.id);
			Until(() => Names(panel.grid_friends).SequenceEqual(new[] { b.Profile.pub.username }));
			// RequestFriendId is cleared once the request is answered.
			Assert.Equal(string.Empty, FriendsController.Instance.RequestFriendId);

			// A request to an unknown code is refused with its error text.
			Assert.Contains("error=No player has the user code NOCODE", ConsoleLog(log => {
				FriendsController.Instance.SendFriendRequest("NOCODE");
				Until(() => FriendsController.Instance.RequestFriendId == string.Empty);
			}));

			// c's request: declined, then asked again and accepted.
			c.Request("FriendsRequestAnswer", "FriendsRequest", game.Profile.pub.usercode);
			Until(() => Rows(panel.grid_request).Length == 1);
			Row(panel, c.Id).OnDeclineClick();
			Until(() => Rows(panel.grid_request).Length == 0);
			// After the decline, c's own list has no friends.
			c.Send("FriendsList");
			// c is pushed a friends list again after the accept, now holding a.
			Assert.Empty(c.WaitFor<FriendsList>("FriendsListAnswer").friends);
			c.Request("FriendsRequestAnswer", "FriendsRequest", game.Profile.pub.usercode);
			Until(() => Rows(panel.grid_request).Length == 1);
			Row(panel, c.Id).OnAcceptClick();
			Until(() => Rows(panel.grid_friends).Length == 2);
			Assert.True(panel.labelRequestAccepted.activeSelf);
			Assert.Equal(new[] { game.Profile.pub.id }, c.WaitFor<FriendsList>("FriendsListAnswer").friends.Select(f => f.id));

			// Block and unblock b: b loses the friend, then has it back.
			Row(panel, b.Id).OnBlockClick();
			Until(() => Rows(panel.grid_blocked).Length == 1);
			Assert.Empty(b.WaitFor<FriendsList>("FriendsListAnswer").friends);
			// While blocked, b's new request to a is refused.
			Assert.False(b.Request("FriendsRequestAnswer", "FriendsRequest", game.Profile.pub.usercode).GetBoolean(0));
			// A second block click on the blocked row unblocks b, who goes back among the friends.
			Row(panel, b.Id).OnBlockClick();
			Until(() => Rows(panel.grid_blocked).Length == 0 && Rows(panel.grid_friends).Length == 2);
			Assert.True(panel.labelFriendUnblocked.activeSelf);
			Assert.Single(b.WaitFor<FriendsList>("FriendsListAnswer").friends);

			// Unfriend c: gone from both lists.
			Row(panel, c.Id).OnUnfriendClick();
			// c is pushed an empty friends list.
			Until(() => Rows(panel.grid_friends).Length == 1);
			Assert.True(panel.labelFriendRemoved.activeSelf);
			Assert.Empty(c.WaitFor<FriendsList>("FriendsListAnswer").friends);
		}
	}

	static void GiveTokens(Game game, string playerId, string hero, int quantity)
	{
		lock (game.Server)
		{
			Model.Profile.Add(new ServiceMessages.Token { id = hero, quantity = quantity }, game.Server.Players[playerId], "test");
		}
	}

	static int Tokens(PlayerProfileData profile, string hero)
	{
		// A hero with no token entry counts as 0.
		var token = profile.tokens.Find(t => t.id == hero);
		return token == null ? 0 : token.quantity;
	}

	[Fact]
	public void FriendsAskForTokensSendThemAndTheReceiverCollectsThem()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		{
			string a = game.Profile.pub.id;
			FriendsController.Instance.SendFriendRequest(b.UserCode);
			b.WaitFor("FriendsListAnswer");
			b.Request("FriendsAcceptRequestAnswer", "FriendsAcceptRequest", a);
			GiveTokens(game, a, "archer", 5);
			GiveTokens(game, b.Id, "knight", 5);
			ClientSession.instance.Send("ProfileRequest");
			Until(() => Tokens(game.Profile, "archer") == 5);

			// b asks for archer tokens; a second request before the cooldown is refused.
			Assert.True(b.Request("GiftsRequestAnswer", "GiftsRequest", "archer").GetBoolean(0));
			Assert.False(b.Request("GiftsRequestAnswer", "GiftsRequest", "knight").GetBoolean(0));

			var panel = FriendsScreen(5);
			panel.gameObject.SetActive(true);
			Until(() => Row(panel, b.Id) != null && Row(panel, b.Id).giftRequest.activeSelf);
			FriendSlot row = Row(panel, b.Id);
			Assert.Equal("archer_token2d", row.iconGift.spriteName);
			// The row shows what b has received over what b asked for, before anything is sent.
			Assert.Equal("0/10", row.labelGift.text);
			Assert.True(row.buttonSendGift.isEnabled);

			// a asks for tokens of one of its heroes: epic heroes can't be asked for.
			Assert.True(panel.buttonGiftRequest.gameObject.activeSelf);
			panel.OnGiftRequestClick();
			Assert.True(panel.panelGiftsRequest.activeSelf);
			var cards = panel.panelGiftsRequest.GetComponentsInChildren<GiftTokenCard>(true);
			// The cards follow the order knight, archer, healer, mage.
			Assert.Equal(new[] { "knight", "archer", "healer", "mage" }, cards.Select(card => card.name));
			Assert.Equal("4", cards[2].labelQuantity.text);
			// Clicking the knight card sends a's request. The next OnGiftRequestClick closes the
			// panel, and the request button gives way to the timer.
			cards[0].gameObject.SendMessage("OnClick");
			panel.OnGiftRequestClick();
			Assert.False(panel.panelGiftsRequest.activeSelf);
			Assert.False(panel.buttonGiftRequest.gameObject.activeSelf);
			Assert.True(panel.labelGiftTimer.gameObject.activeSelf);
			Assert.Equal("knight_token2d", panel.iconGiftRequest.spriteName);
			Assert.Equal("0/10", panel.labelGiftRequest.text);
			// b is pushed GiftsUserRequest carrying a's id.
			Assert.Equal(a, b.WaitFor("GiftsUserRequest").GetString(0));
			Until(() => TrackingClient.Events.Any(e => e.Contains("gift_request") && e.Contains("token=knight")));

			// a sends b archer tokens: they leave a's profile and wait for b to claim them.
			Row(panel, b.Id).OnSendGiftClick();
			Until(() => panel.labelGiftSent.activeSelf && Row(panel, b.Id).labelGift.text == "2/10");
			Assert.Equal(3, Tokens(game.Profile, "archer"));
			Assert.Equal(3, Tokens(game.ServerProfile, "archer"));
			b.WaitFor("GiftsReceived");
			var received = b.Request("GiftsListAnswer", "GiftsList");
			var list = new GiftReceivedList();
			list.ParseFromMessage(received);
			Assert.Equal(a, list.gifts.Single().profile.id);
			Assert.Equal(2, list.gifts.Single().quantity);

			// b sends a knight tokens; a sees its request grow, collects them on its next visit and owns them.
			var sent = b.Request("GiftsSendAnswer", "GiftsSend", a);
			Assert.True(sent.GetBoolean(0));
			// The third value of the answer is the quantity sent, 2.
			Assert.Equal(2, sent.GetInt(2));
			Until(() => panel.labelGiftRequest.text == "2/10");
			// Deactivating and reactivating the screen makes it fetch the gifts again, and it
			// opens the collect panel for b's gift.
			panel.gameObject.SetActive(false);
			panel.gameObject.SetActive(true);
			Until(() => panel.panelGiftsCollect.activeSelf);
			var gift = panel.panelGiftsCollect.GetComponentsInChildren<GiftReceived>(true).Single();
			Assert.Equal(b.Id, gift.name);
			Assert.Equal(b.Profile.pub.username, gift.labelName.text);
			Assert.Equal("x2", gift.labelQuantity.text);
			Until(() => Tokens(game.Profile, "knight") == 2);
			Assert.Equal(2, Tokens(game.ServerProfile, "knight"));
			// b started with 5 knight tokens and sent 2, leaving 3.
			lock (game.Server) Assert.Equal(3, Tokens(game.Server.Players[b.Id], "knight"));

			// Opened again with two gifts, the rows stand one after the other.
			list.gifts.Add(list.gifts[0]);
			var collect = panel.panelGiftsCollect.GetComponent<PanelGiftsReceived>();
			collect.GiftList = list;
			panel.panelGiftsCollect.SetActive(false);
			panel.panelGiftsCollect.SetActive(true);
			EngineHost.Frame();
			var rows = collect.grid.GetChildList();
			Assert.NotEqual(rows[0].localPosition, rows[1].localPosition);
		}
	}
}
