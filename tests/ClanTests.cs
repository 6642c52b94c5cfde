using System;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;
using Xunit;

/// <summary>
/// The clan screens (U1-U12): the game's player and other players (RemotePlayer) on one server
/// stand-in, the screens built as the menu scene holds them (ClanScreens) and driven through what
/// NGUI calls.
/// </summary>
public class ClanTests
{
	static void Until(Func<bool> condition)
	{
		Assert.True(EngineHost.RunUntil(condition, 10f));
	}

	static void Click(Component target)
	{
		target.gameObject.SendMessage("OnClick");
	}

	static T[] Slots<T>(Component grid) where T : Component
	{
		return grid.GetComponentsInChildren<T>(true);
	}

	static void SetGems(Game game, int gems)
	{
		lock (game.Server) game.ServerProfile.gems = gems;
		ClientSession.instance.Send("ProfileRequest");
		Until(() => game.Profile.gems == gems);
	}

	/// <summary>
	/// A remote player creates a clan (the answer and its profile taken) and gives its id.
	/// </summary>
	static string CreateClan(RemotePlayer player, string name, string flag, Model.Clans.Access access)
	{
		var info = new ClanInfo { name = name, banner = "1-1-1", countryflag = flag, access = access };
		Message message = Message.Create(Model.Clans.CREATE_CLAN);
		info.Serialize(message);
		player.Send(message);
		Assert.Equal((int)Model.Clans.MessageResult.Success, player.WaitFor(Model.Clans.CREATE_CLAN).GetInt(0));
		Assert.Equal(Model.Clans.INBOX_CLAN_CREATED, player.WaitFor<ClanInboxMessage>(Model.Clans.NEW_INBOX_MESSAGE).msg);
		return player.WaitFor<PlayerProfileData>("ProfileLoaded").pub.clan.id;
	}

	[Fact]
	public void ACreatedClanNeedsANameOfThreeLettersAndItsGems()
	{
		using (var game = new Game("device-a"))
		{
			var ui = new ClanScreens(true);
			Until(() => ui.Hub.panelNoClan.activeSelf);
			Assert.False(ui.Hub.panelClan.activeSelf);
			ui.FirstLook.ClickCreate();
			Assert.True(ui.Create.gameObject.activeSelf);

			// Two letters leave the button off.
			ui.CreateName.value = "Wo";
			Assert.False(ui.Create.create_button.isEnabled);
			Click(ui.Create.create_button);
			Assert.False(ui.Edit.gameObject.activeSelf);

			// Without the gems: the no-gems popup, and no clan.
			SetGems(game, 50);
			ui.CreateName.value = "Wolves";
			Click(ui.Create.create_button);
			Assert.False(ui.Create.gameObject.activeSelf);
			Assert.True(ui.Edit.gameObject.activeSelf);
			Assert.Equal("Wolves", ui.Edit.clan_name.text);
			Assert.Equal("100", ui.Edit.create_cost.text);
			Assert.True(ui.Edit.button_create.gameObject.activeSelf && !ui.Edit.button_update.gameObject.activeSelf);
			Assert.Equal(new[] { true, false, false }, ui.Edit.typeOfClan.Select(t => t.activeSelf));
			Click(ui.Edit.button_create);
			Assert.True(ui.Panels.panelNoGems.activeSelf);
			Assert.False(ui.Edit.gameObject.activeSelf);
			Assert.Equal(50, game.Profile.gems);

			// With them, the clan is made: 100 gems go, and the hub shows the clan with its leader.
			SetGems(game, 500);
			ui.FirstLook.ClickCreate();
			ui.CreateName.value = "Lions";
			Click(ui.Create.create_button);
			Click(ui.Edit.button_create);
			Assert.True(ui.Panels.panelLoading.activeSelf);
			Assert.Equal(400, game.Profile.gems);
			Until(() => ui.Hub.panelClan.activeSelf && Slots<SlotClanMember>(ui.Members.grid).Length == 1);
			Assert.False(ui.Hub.panelNoClan.activeSelf);
			Assert.False(ui.Panels.panelLoading.activeSelf);
			Assert.Equal(400, game.ServerProfile.gems);
			Assert.Equal(Model.Clans.Credentials.ADMIN, game.Profile.pub.clan.credentials);
			Assert.Equal("Lions", ClanManager.Instance.clan.info.name);
			Assert.Equal("Lions", ui.Header.clanName.text);
			Assert.Equal("1/30", ui.Header.members.text);
			Assert.True(ui.Header.buttonEdit.activeSelf);
			Assert.Equal("Leader", Slots<SlotClanMember>(ui.Members.grid).Single().clan_role.text);
		}
	}

	static SlotClan Result(GridSearchSuggest results, string name)
	{
		return Slots<SlotClan>(results.grid).SingleOrDefault(s => s.clanName.text == name);
	}

	[Fact]
	public void SearchedAndSuggestedClansAreJoinedOrAskedToJoinAsTheirVisibilitySays()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		using (var c = new RemotePlayer(game.Server, "device-c"))
		using (var d = new RemotePlayer(game.Server, "device-d"))
		using (var e = new RemotePlayer(game.Server, "device-e"))
		{
			string wolves = CreateClan(b, "Wolves", "us", Model.Clans.Access.PUBLIC);
			string pack = CreateClan(c, "Wolf pack", "us", Model.Clans.Access.PRIVATE);
			string bears = CreateClan(d, "Bears", "es", Model.Clans.Access.PUBLIC);
			CreateClan(e, "Hidden wolves", "us", Model.Clans.Access.HIDDEN);

			// Suggested: the clans of the player's flag that are not hidden.
			var ui = new ClanScreens(true);
			GridSearchSuggest suggested = ui.Suggest.grid;
			Until(() => Slots<SlotClan>(suggested.grid).Length == 2);
			SlotClan slot = Result(suggested, "Wolves");
			Assert.True(slot.join.gameObject.activeSelf && !slot.request.gameObject.activeSelf);
			Assert.Equal("1/30", slot.members.text);
			Assert.Equal("us", slot.clanFlag.flag.spriteName);
			slot = Result(suggested, "Wolf pack");
			Assert.True(!slot.join.gameObject.activeSelf && slot.request.gameObject.activeSelf && slot.request.isEnabled);

			// Searched by name; a full clan offers neither button, and refuses a join.
			lock (game.Server) game.Server.Clans[bears].info.maxCapacity = 1;
			ui.Hub.searchClan();
			ui.SearchName.value = "b";
			ui.SearchName.value = "";
			Assert.False(ui.Search.search_button.isEnabled);
			ui.SearchName.value = "bear";
			Click(ui.Search.search_button);
			Until(() => Slots<SlotClan>(ui.Search.grid.grid).Length == 1);
			slot = Result(ui.Search.grid, "Bears");
			Assert.False(slot.join.gameObject.activeSelf || slot.request.gameObject.activeSelf);
			Assert.Equal((int)Model.Clans.MessageResult.ClanFull, e.Request(Model.Clans.JOIN_ANSWER, Model.Clans.JOIN, bears).GetInt(0));

			// A request to the private clan reaches its members, who let the player in.
			ui.SearchName.value = "wol";
			Click(ui.Search.search_button);
			Until(() => Slots<SlotClan>(ui.Search.grid.grid).Length == 2);
			slot = Result(ui.Search.grid, "Wolf pack");
			Click(slot.request);
			Assert.False(slot.request.isEnabled);
			Assert.True(ClanManager.Instance.recentActiviy("joinrequest" + pack));
			var request = c.WaitFor<ClanInboxMessage>(Model.Clans.NEW_INBOX_MESSAGE);
			Assert.Equal(Model.Clans.INBOX_REQUEST, request.msg);
			Assert.Equal(game.Profile.pub.id, request.sender.id);
			c.Send(Model.Clans.JOIN_REQUEST_ACCEPTED, request.sender.id);
			Until(() => ClanManager.Instance.clan != null && ui.Hub.panelClan.activeSelf);
			Assert.False(ui.Search.gameObject.activeSelf);
			Assert.Equal("Wolf pack", ui.Header.clanName.text);
			Assert.Equal(2, c.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members.Count);

			// Joining the public clan from a clan asks first; the player moves, and both clans hear.
			ui.Hub.searchClan();
			Click(ui.Search.search_button);
			Until(() => Result(ui.Search.grid, "Wolf pack") != null && Result(ui.Search.grid, "Wolf pack").members.text == "2/30");
			slot = Result(ui.Search.grid, "Wolf pack");
			Assert.False(slot.join.gameObject.activeSelf || slot.request.gameObject.activeSelf);
			Click(Result(ui.Search.grid, "Wolves").join);
			Assert.True(ui.Panels.panelConfirmation.activeSelf);
			ui.Panels.confirm();
			Until(() => ui.Header.clanName.text == "Wolves");
			Assert.Equal(wolves, ClanManager.Instance.clan.info.id);
			Assert.Equal(new[] { b.Id, game.Profile.pub.id }, b.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members.Select(m => m.id));
			Assert.Single(c.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members);
			Assert.Contains(TrackingClient.Events, t => t.Contains("clan_join_request"));
		}
	}
}
