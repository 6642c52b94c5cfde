/*
 * Drives the clan screens end to end. Each test opens a Game for the local player and adds
 * RemotePlayer clients on the same game.Server. It then builds ClanScreens and acts as a tap
 * would: it sends OnClick, sets input values and turns panels on and off. Remote players act
 * through Send, Request and WaitFor, so each test interleaves local screen actions with remote
 * messages and checks both the screens and the server's records. Until holds a step back until an
 * answer has reached the screens. Server records are changed under lock (game.Server). The helpers
 * at the top wrap clicking, slot lookup, gem setting and clan creation, so each test can chain its
 * steps in the order the server answers them.
 */
using System;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>
/// The clan screens: the game's player and other players (RemotePlayer) on one server
/// stand-in, the screens built as the menu scene holds them (ClanScreens) and driven through what
/// NGUI calls.
/// </summary>
public class ClanTests
{
	/// <summary>
	/// Lets buttons, slots and labels be clicked the same way, by forwarding to the component's
	/// GameObject.
	/// </summary>
	static void Click(Component target)
	{
		Click(target.gameObject);
	}

	static void Click(GameObject target)
	{
		// SendMessage runs every OnClick handler on the object's components directly, without any
		// input or raycast. What a click on a disabled button does is therefore up to those
		// handlers; the create-clan test clicks one and checks that no screen opens.
		target.SendMessage("OnClick");
	}

	static T[] Slots<T>(Component grid) where T : Component
	{
		return Slots<T>(grid.gameObject);
	}

	static T[] Slots<T>(GameObject grid) where T : Component
	{
		// Passing true includes inactive children, so hidden slots are counted too, and the grid
		// object itself is included if it carries a T.
		return grid.GetComponentsInChildren<T>(true);
	}

	static void SetGems(Game game, int gems)
	{
		// The gems are written on the server first, then the client asks for a fresh profile and
		// waits until the local copy shows the same number. This way later steps see one value on
		// both sides.
		lock (game.Server) game.ServerProfile.gems = gems;
		ClientSession.instance.Send("ProfileRequest");
		Until(() => game.Profile.gems == gems);
	}

	/// <summary>
	/// A remote player creates a clan (the answer and its profile taken) and gives its id.
	/// </summary>
	internal static string CreateClan(RemotePlayer player, string name, string flag, Model.Clans.Access access)
	{
		// The banner is three dash-joined numbers, the form the edit test later splits and
		// rebuilds.
		var info = new ClanInfo { name = name, banner = "1-1-1", countryflag = flag, access = access };
		Message message = Message.Create(Model.Clans.CREATE_CLAN);
		info.Serialize(message);
		player.Send(message);
		// The three WaitFor calls take, in turn, the creation answer, the clan-created inbox entry
		// and the reloaded profile. The id comes from the profile's public clan record, so it is
		// the one the server stored for the player.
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
			// Waits until the hub knows the player has no clan before the first-look create button
			// is used.
			Until(() => ui.Hub.panelNoClan.activeSelf);
			Assert.False(ui.Hub.panelClan.activeSelf);
			ui.FirstLook.ClickCreate();
			Assert.True(ui.Create.gameObject.activeSelf);

			// Two letters leave the button off.
			ui.CreateName.value = "Wo";
			Assert.False(ui.Create.create_button.isEnabled);
			// The disabled button is clicked anyway, to show that the editor stays closed.
			Click(ui.Create.create_button);
			Assert.False(ui.Edit.gameObject.activeSelf);

			// Without the gems: the no-gems popup, and no clan.
			SetGems(game, 50);
			ui.CreateName.value = "Wolves";
			Click(ui.Create.create_button);
			Assert.False(ui.Create.gameObject.activeSelf);
			Assert.True(ui.Edit.gameObject.activeSelf);
			Assert.Equal("Wolves", ui.Edit.clan_name.text);
			// The editor's cost is 100, which the following steps check against: 50 gems are too
			// few and bring the no-gems popup, while 500 leave 400.
			Assert.Equal("100", ui.Edit.create_cost.text);
			Assert.True(ui.Edit.button_create.gameObject.activeSelf && !ui.Edit.button_update.gameObject.activeSelf);
			// A new clan shows only the first of the three visibility markers. One
			// changeTypeOfClanForward step, used in later tests, moves to the second, which the
			// update reports as PRIVATE.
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
			// The client has already taken the gems while the loading panel is still up; the
			// server's copy is checked only after the clan arrives.
			Assert.Equal(400, game.Profile.gems);
			Until(() => ui.Hub.panelClan.activeSelf && Slots<SlotClanMember>(ui.Members.grid).Length == 1);
			Assert.False(ui.Hub.panelNoClan.activeSelf);
			Assert.False(ui.Panels.panelLoading.activeSelf);
			Assert.Equal(400, game.ServerProfile.gems);
			Assert.Equal(Model.Clans.Credentials.ADMIN, game.Profile.pub.clan.credentials);
			Assert.Equal("Lions", ClanManager.Instance.clan.info.name);
			Assert.Equal("Lions", ui.Header.clanName.text);
			// The header shows members over capacity: one founder of 30.
			Assert.Equal("1/30", ui.Header.members.text);
			Assert.True(ui.Header.buttonEdit.activeSelf);
			Assert.Equal("Leader", Slots<SlotClanMember>(ui.Members.grid).Single().clan_role.text);
			Assert.Equal("1", Slots<SlotClanMember>(ui.Members.grid).Single().xp.text);
		}
	}

	static SlotClan Result(GridSearchSuggest results, string name)
	{
		// Returns null when no slot has the name, which lets the search test wait for a result to
		// appear. It throws if two slots share the name.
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
			// Four clans are made: three flagged "us" and one "es", with one of them hidden.
			// Suggestions and searches below must leave out both the hidden clan and the other
			// flag.
			string wolves = CreateClan(b, "Wolves", "us", Model.Clans.Access.PUBLIC);
			string pack = CreateClan(c, "Wolf pack", "us", Model.Clans.Access.PRIVATE);
			string bears = CreateClan(d, "Bears", "es", Model.Clans.Access.PUBLIC);
			CreateClan(e, "Hidden wolves", "us", Model.Clans.Access.HIDDEN);

			// Suggested: the clans of the player's flag that are not hidden.
			var ui = new ClanScreens(true);
			GridSearchSuggest suggested = ui.Suggest.grid;
			// Two suggestions are Wolves and Wolf pack. Hidden wolves shares the flag but is not
			// listed, and Bears has a different flag.
			Until(() => Slots<SlotClan>(suggested.grid).Length == 2);
			SlotClan slot = Result(suggested, "Wolves");
			// A public clan offers join, a private one offers a request.
			Assert.True(slot.join.gameObject.activeSelf && !slot.request.gameObject.activeSelf);
			Assert.Equal("1/30", slot.members.text);
			Assert.Equal("us", slot.clanFlag.flag.spriteName);
			slot = Result(suggested, "Wolf pack");
			Assert.True(!slot.join.gameObject.activeSelf && slot.request.gameObject.activeSelf && slot.request.isEnabled);

			// Searched by name; a full clan offers neither button, and refuses a join.
			lock (game.Server) game.Server.Clans[bears].info.maxCapacity = 1;
			ui.Hub.searchClan();
			// Typing and then clearing the name leaves the search button disabled for an empty
			// name.
			ui.SearchName.value = "b";
			ui.SearchName.value = "";
			Assert.False(ui.Search.search_button.isEnabled);
			ui.SearchName.value = "bear";
			Click(ui.Search.search_button);
			// "bear" finds "Bears", so the match ignores letter case.
			Until(() => Slots<SlotClan>(ui.Search.grid.grid).Length == 1);
			slot = Result(ui.Search.grid, "Bears");
			Assert.False(slot.join.gameObject.activeSelf || slot.request.gameObject.activeSelf);
			// e, already leading Hidden wolves, is refused with ClanFull rather than any other
			// result.
			Assert.Equal((int)Model.Clans.MessageResult.ClanFull, e.Request(Model.Clans.JOIN_ANSWER, Model.Clans.JOIN, bears).GetInt(0));

			// A request to the private clan reaches its members, who let the player in.
			ui.SearchName.value = "wol";
			Click(ui.Search.search_button);
			// "wol" finds Wolves and Wolf pack but not Hidden wolves: hidden clans are left out of
			// searches as well.
			Until(() => Slots<SlotClan>(ui.Search.grid.grid).Length == 2);
			slot = Result(ui.Search.grid, "Wolf pack");
			Click(slot.request);
			// After the request the button is disabled, and ClanManager records the request under
			// "joinrequest" plus the clan id.
			Assert.False(slot.request.isEnabled);
			Assert.True(ClanManager.Instance.recentActiviy("joinrequest" + pack));
			var request = c.WaitFor<ClanInboxMessage>(Model.Clans.NEW_INBOX_MESSAGE);
			Assert.Equal(Model.Clans.INBOX_REQUEST, request.msg);
			Assert.Equal(game.Profile.pub.id, request.sender.id);
			// c accepts using the sender id from the inbox entry. This puts the local player in
			// Wolf pack, switches the hub to the clan view and closes the search screen.
			c.Send(Model.Clans.JOIN_REQUEST_ACCEPTED, request.sender.id);
			Until(() => ClanManager.Instance.clan != null && ui.Hub.panelClan.activeSelf);
			Assert.False(ui.Search.gameObject.activeSelf);
			Assert.Equal("Wolf pack", ui.Header.clanName.text);
			Assert.Equal(2, c.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members.Count);

			// Joining the public clan from a clan asks first; the player moves, and both clans hear.
			ui.Hub.searchClan();
			Click(ui.Search.search_button);
			// The search still holds "wol". The wait is on the Wolf pack slot showing "2/30", so
			// results from before the join are not used.
			Until(() => Result(ui.Search.grid, "Wolf pack") != null && Result(ui.Search.grid, "Wolf pack").members.text == "2/30");
			slot = Result(ui.Search.grid, "Wolf pack");
			// The player's own clan offers neither join nor request.
			Assert.False(slot.join.gameObject.activeSelf || slot.request.gameObject.activeSelf);
			Click(Result(ui.Search.grid, "Wolves").join);
			// Joining from within a clan asks for confirmation first, and the move happens only on
			// confirm().
			Assert.True(ui.Panels.panelConfirmation.activeSelf);
			ui.Panels.confirm();
			Until(() => ui.Header.clanName.text == "Wolves");
			Assert.Equal(wolves, ClanManager.Instance.clan.info.id);
			// Wolves lists its founder first and the newcomer second. Wolf pack, seen next by c,
			// is back to one member.
			Assert.Equal(new[] { b.Id, game.Profile.pub.id }, b.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members.Select(m => m.id));
			Assert.Single(c.WaitFor<Clan>(Model.Clans.LOAD_CLAN_ANSWER).members);
			Assert.Contains(TrackingClient.Events, t => t.Contains("clan_join_request"));
		}
	}

	/// <summary>
	/// The game's player creates a clan through the editor and another player joins it.
	/// </summary>
	static ClanScreens ClanWithMember(Game game, RemotePlayer member)
	{
		var ui = new ClanScreens(true);
		Until(() => ui.Hub.panelNoClan.activeSelf);
		// Opens the editor directly with the name, skipping the first look and the name screen.
		ui.Panels.showClanCreate("Lions");
		Click(ui.Edit.button_create);
		Until(() => ui.Hub.panelClan.activeSelf);
		// The member's server xp is set before the join; its slot later shows "5".
		lock (game.Server) game.Server.Players[member.Id].pub.xp = 2000;
		// Request takes the answer's type first and the message second, as all its uses here show.
		// The first int of the answer is the result code.
		Assert.Equal((int)Model.Clans.MessageResult.Success, member.Request(Model.Clans.JOIN_ANSWER, Model.Clans.JOIN, ClanManager.Instance.clan.info.id).GetInt(0));
		Assert.Equal(Model.Clans.Credentials.MEMBER, member.WaitFor<PlayerProfileData>("ProfileLoaded").pub.clan.credentials);
		Until(() => Slots<SlotClanMember>(ui.Members.grid).Length == 2);
		return ui;
	}

	[Fact]
	public void AnEditAndRolesReachTheOtherMemberAnotherClanShowsByIdAndTheLeaderDisbands()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		using (var d = new RemotePlayer(game.Server, "device-d"))
		{
			string sharks = CreateClan(d, "Sharks", "es", Model.Clans.Access.PUBLIC);
			ClanScreens ui = ClanWithMember(game, b);
			// Listed, the clan has its size and points; the leader loads it again.
			d.Request(Model.Clans.SEARCH_CLAN, Model.Clans.SEARCH_CLAN, "Lions");
			ClientSession.instance.Send(Model.Clans.LOAD_CLAN, ClanManager.Instance.clan.info.id);
			Until(() => ClanManager.Instance.clan.info.currentCapacity == 2);
			ui.Header.showInfo();
			Assert.True(ui.Info.gameObject.activeSelf);
			Assert.Equal("Lions", ui.Info.clanInfo.clanName.text);

			// The leader edits name, banner, flag and visibility.
			Click(ui.Header.buttonEdit);
			Assert.True(ui.Edit.gameObject.activeSelf && ui.Edit.button_update.gameObject.activeSelf);
			Assert.Equal("Tell the world about your clan", ui.Edit.clan_description.GetComponent<UILabel>().text);
			ui.EditName.value = "Lions Pride";
			ui.Edit.onClickChangeClanBanner();
			var banners = ui.Edit.containerBanners.GetComponent<ClanEditBanner>();
			Assert.False(ui.Edit.containerEdit.activeSelf);
			// The banner is split into background, middle part and icon. For example, "1-4-2"
			// becomes "17-4-3" after l_bg and r_icon: the background wraps from the first to 17
			// and the icon goes up by one.
			string[] banner = ClanManager.Instance.clan.info.banner.Split('-');
			banners.r_icon();
			banners.l_bg();
			banners.saveBanner();
			// The background goes one back (from the first to the last, 17), the icon one on.
			int bg = int.Parse(banner[0]) - 1;
			string newBanner = (bg > 0 ? bg : 17) + "-" + banner[1] + "-" + (int.Parse(banner[2]) + 1);
			Assert.True(ui.Edit.containerEdit.activeSelf);
			Assert.Equal("icon_" + (int.Parse(banner[2]) + 1), ui.Edit.clan_banner.icon.spriteName);
			ui.Edit.onClickChangeFlag();
			var flags = Slots<UIButton>(ui.Edit.containerFlags.GetComponent<SelectCountryFlag>().grid);
			// The flag list is in the order NO_FLAG, us, es, fr. Index 1 cannot be chosen, and
			// index 2 picks es.
			Assert.Equal(new[] { "NO_FLAG", "us", "es", "fr" }, flags.Select(f => f.name));
			Assert.False(flags[1].isEnabled);
			Click(flags[2]);
			Assert.Equal("es", ui.Edit.clan_flag.flag.spriteName);
			ui.Edit.changeTypeOfClanForward();
			Assert.Equal(new[] { false, true, false }, ui.Edit.typeOfClan.Select(t => t.activeSelf));
			Click(ui.Edit.button_update);
			var update = b.WaitFor<ClanInfoUpdate>(Model.Clans.UPDATE_INFO);
			// Exactly four flag bits are set, for the four things changed. The description was
			// left alone and has no bit.
			Assert.Equal(Model.Clans.UpdateInfo.Name | Model.Clans.UpdateInfo.Banner | Model.Clans.UpdateInfo.Flag | Model.Clans.UpdateInfo.Visibility, update.flags);
			Assert.Equal("Lions Pride", update.info.name);
			Assert.Equal(newBanner, update.info.banner);
			Assert.Equal("es", update.info.countryflag);
			Assert.Equal(Model.Clans.Access.PRIVATE, update.info.access);
			// The member's stored public clan record takes the new banner, not only the clan.
			lock (game.Server) Assert.Equal(newBanner, game.Server.Players[b.Id].pub.clan.banner);
			Until(() => ui.Header.clanName.text == "Lions Pride" && ui.Header.flag.flag.spriteName == "es");
			Assert.Equal("Lions Pride", ui.Info.clanInfo.clanName.text);
			Assert.Contains(TrackingClient.Events, t => t.StartsWith("clan_update") && t.EndsWith(", 2, 30)"));

			// The leader promotes and demotes the member from the member's slot; the member can't.
			SlotClanMember slot = Slots<SlotClanMember>(ui.Members.grid).Single(s => s.Profile.id == b.Id);
			Assert.Equal("Member", slot.clan_role.text);
			Assert.Equal("5", slot.xp.text);
			// Clicking a member slot opens the profile panel. promotePlayer and demotePlayer then
			// act on the player shown there.
			Click(slot);
			var shown = ui.Panels.panelPlayerProfile.GetComponent<PlayerClanDisplayer>();
			Assert.Equal("Lions Pride", shown.clanName.text);
			Assert.Equal("Member", shown.clanRole.text);
			ui.Panels.promotePlayer();
			Until(() => slot.clan_role.text == "Elder");
			Message pushed = b.WaitFor(Model.Clans.PROMOTE_PLAYER);
			Assert.Equal(b.Id, pushed.GetString(0));
			Assert.Equal(Model.Clans.Credentials.ELDER, b.WaitFor<PlayerProfileData>("ProfileLoaded").pub.clan.credentials);
			// b, now an Elder, tries to demote the leader; the second value of the answer is
			// false.
			Assert.False(b.Request(Model.Clans.DEMOTE_PLAYER, Model.Clans.DEMOTE_PLAYER, game.Profile.pub.id).GetBoolean(1));
			ui.Panels.demotePlayer();
			Until(() => slot.clan_role.text == "Member");
			Assert.Equal(Model.Clans.Credentials.MEMBER, b.WaitFor<PlayerProfileData>("ProfileLoaded").pub.clan.credentials);

			// Another player's clan, from the clan's banner on the player's profile, tapped before
			// the answer for the player's own clan: the clan tapped last shows.
			PublicProfile other;
			lock (game.Server) other = game.Server.Players[d.Id].pub;
			ui.Panels.showPlayerProfile(other);
			Assert.Equal("Sharks", shown.clanName.text);
			Assert.Equal("Leader", shown.clanRole.text);
			// Asking for the player's own clan before tapping the Sharks banner tests the order of
			// answers. Only the clan tapped last may fill the friend-clan screen.
			Messenger<string>.Broadcast(MessengerEventsEnum.LOAD_FRIENDS_CLAN, ClanManager.Instance.clan.info.id);
			Click(shown.clanBannerButton);
			Assert.True(ui.FriendClan.gameObject.activeSelf && ui.Panels.panelLoading.activeSelf);
			Until(() => Slots<SlotHeaderClanInfo>(ui.FriendClan.clanHeader).Length == 1);
			SlotHeaderClanInfo header = Slots<SlotHeaderClanInfo>(ui.FriendClan.clanHeader).Single();
			Assert.Equal("Sharks", header.clanName.text);
			// Another clan's header has no edit button.
			Assert.False(header.buttonEdit.activeSelf);
			Assert.Equal(d.Profile.pub.username, Slots<SlotClanMember>(ui.FriendClan.gridMembers).Single().playerName.text);
			Assert.False(ui.Panels.panelLoading.activeSelf);

			// The leader disbands the clan: both players are without it, and its screens close.
			Click(ui.Header.buttonEdit);
			// TerminateClan is reached from the editor, which opens only for the leader here.
			ui.Edit.TerminateClan();
			Until(() => ui.Hub.panelNoClan.activeSelf);
			Assert.False(ui.Info.gameObject.activeSelf || ui.FriendClan.gameObject.activeSelf);
			Assert.Null(b.WaitFor<PlayerProfileData>("ProfileLoaded").pub.clan);
			// Only Sharks remains on the server after the disband.
			lock (game.Server) Assert.Equal(new[] { sharks }, game.Server.Clans.Keys);

			// The editor then makes a new clan, without the disbanded clan's points.
			ui.Panels.showClanCreate("Tigers");
			Click(ui.Edit.button_create);
			Until(() => ui.Hub.panelClan.activeSelf);
			// The new clan starts at 0 points, checked on the server's record.
			lock (game.Server) Assert.Equal(0, game.Server.Clans[ClanManager.Instance.clan.info.id].info.points);
		}
	}

	[Fact]
	public void ACoLeaderEditsOnlyTheFlagTheHeaderFollowsTheRoleAndAKickedPlayerSeesNoClan()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		{
			string fish = CreateClan(b, "Fishers", "us", Model.Clans.Access.PUBLIC);
			// The description is set on the server so that a flag-only update can be shown to
			// leave it untouched.
			lock (game.Server) game.Server.Clans[fish].info.desc = "Fish first, fight later";
			var ui = new ClanScreens(true);
			// Broadcasting CLAN_JOIN makes the local player join Fishers as a plain member, who
			// has no edit button.
			Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_JOIN, fish);
			Until(() => ui.Header.clanName.text == "Fishers");
			Assert.False(ui.Header.buttonEdit.activeSelf);
			string me = game.Profile.pub.id;

			// Made co-leader, the player gets the edit button and changes only the flag.
			b.Request(Model.Clans.PROMOTE_PLAYER, Model.Clans.PROMOTE_PLAYER, me);
			b.Request(Model.Clans.PROMOTE_PLAYER, Model.Clans.PROMOTE_PLAYER, me);
			Until(() => ui.Header.buttonEdit.activeSelf && game.Profile.pub.clan.credentials == Model.Clans.Credentials.CO_ADMIN);
			Click(ui.Header.buttonEdit);
			ui.Edit.onClickChangeFlag();
			Click(Slots<UIButton>(ui.Edit.containerFlags.GetComponent<SelectCountryFlag>().grid)[2]);
			Click(ui.Edit.button_update);
			// The co-leader's update carries only the Flag bit.
			Assert.Equal(Model.Clans.UpdateInfo.Flag, b.WaitFor<ClanInfoUpdate>(Model.Clans.UPDATE_INFO).flags);
			lock (game.Server) Assert.Equal("Fish first, fight later", game.Server.Clans[fish].info.desc);
			Until(() => ui.Header.flag.flag.spriteName == "es");

			// Demoted while the hub is closed: reopened, the header has no edit button.
			ui.Hub.gameObject.SetActive(false);
			b.Request(Model.Clans.DEMOTE_PLAYER, Model.Clans.DEMOTE_PLAYER, me);
			Until(() => game.Profile.pub.clan.credentials == Model.Clans.Credentials.ELDER);
			ui.Hub.gameObject.SetActive(true);
			Assert.True(ui.Hub.panelClan.activeSelf && !ui.Header.buttonEdit.activeSelf);

			// Kicked while the hub is open: the no-clan view, without reopening it.
			b.Send(Model.Clans.KICK, me);
			Until(() => ui.Hub.panelNoClan.activeSelf && !ui.Hub.panelClan.activeSelf);
		}
	}

	[Fact]
	public void AFriendIsInvitedToThePrivateClanAndMembersChat()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		{
			// Friendship is set up through b's user code. b waits for the friend list and accepts,
			// and the local friend count then reaches one.
			FriendsController.Instance.SendFriendRequest(b.UserCode);
			b.WaitFor("FriendsListAnswer");
			b.Request("FriendsAcceptRequestAnswer", "FriendsAcceptRequest", game.Profile.pub.id);
			Until(() => FriendsManager.Instance.Friends.Count == 1);

			// A private clan, alone: the screen without chat.
			var ui = new ClanScreens(true);
			Until(() => ui.Hub.panelNoClan.activeSelf);
			ui.Panels.showClanCreate("Owls");
			ui.Edit.changeTypeOfClanForward();
			Click(ui.Edit.button_create);
			Until(() => ui.Hub.panelClan.activeSelf);
			string owls = ClanManager.Instance.clan.info.id;
			// A second PanelMyClanManager is built by hand with chat, no-chat and member
			// containers. With one member it shows no-chat. Once a second member has joined,
			// turning it off and on shows the chat.
			var alone = Ui.Make<PanelMyClanManager>("MyClan");
			alone.containerChat = ClanScreens.Child("Chat", alone.gameObject);
			alone.containerNoChat = ClanScreens.Child("NoChat", alone.gameObject);
			alone.containerClanMembers = ClanScreens.MemberList("Members", alone.gameObject).gameObject;
			alone.gameObject.SetActive(true);
			Until(() => Slots<SlotClanMember>(alone.containerClanMembers).Length == 1);
			Assert.True(alone.containerNoChat.activeSelf && !alone.containerChat.activeSelf);

			// Uninvited, the friend can't join; the member list's invite slot lists the friend, who is invited.
			Assert.Equal((int)Model.Clans.MessageResult.BadCredentials, b.Request(Model.Clans.JOIN_ANSWER, Model.Clans.JOIN, owls).GetInt(0));
			Until(() => Slots<SlotClanMemberInviteToClan>(ui.Members.grid).Length == 1);
			Click(Slots<SlotClanMemberInviteToClan>(ui.Members.grid).Single());
			Assert.True(ui.Invite.gameObject.activeSelf && !ui.Invite.text_noFriends.activeSelf);
			Until(() => ui.Invite.grid.gameObject.activeSelf);
			SlotFriendInviteToClan friend = Slots<SlotFriendInviteToClan>(ui.Invite.grid).Single();
			Assert.Equal(b.Profile.pub.username, friend.GetComponent<FillProfileFields>().playerName.text);
			// On friend and member slots, status_icon[0] is on while the player is online and
			// status_icon[1] once the player has left, as the last step checks.
			Assert.True(friend.status_icon[0].activeSelf && !friend.status_icon[1].activeSelf);
			Click(friend.buttonInvite);
			Assert.False(friend.buttonInvite.isEnabled);
			// The invite is recorded under "invite" plus the friend's id, and the button is
			// disabled at once.
			Assert.True(ClanManager.Instance.recentActiviy("invite" + b.Id));
			var invite = b.WaitFor<ClanInboxMessage>(Model.Clans.NEW_INBOX_MESSAGE);
			Assert.Equal(Model.Clans.INBOX_INVITE, invite.msg);
			Assert.Equal(owls, invite.sender.clan.id);
			Assert.Equal((int)Model.Clans.MessageResult.Success, b.Request(Model.Clans.JOIN_ANSWER, Model.Clans.JOIN, owls).GetInt(0));
			Until(() => Slots<SlotClanMember>(ui.Members.grid).Length == 2);
			alone.gameObject.SetActive(false);
			alone.gameObject.SetActive(true);
			Until(() => alone.containerChat.activeSelf);

			// The friend speaks: a line, and news on the badge while the drawer is closed.
			PanelClanChat chat = ui.Chat;
			// Waits until the chat manager has its message list before b speaks.
			Until(() => ClanChatManager.Instance.Messages != null);
			b.Send(Model.Clans.CHAT_SPEAK, "Hello");
			Assert.Equal("Hello", b.WaitFor<ClanChatMessage>(Model.Clans.NEW_CHAT_MESSAGE).text);
			Until(() => Slots<UILabel>(chat.chat.grid).Length == 1);
			// A chat line reads as username, colon and text.
			Assert.Equal(b.Profile.pub.username + ": Hello", Slots<UILabel>(chat.chat.grid).Single().text);
			Until(() => ui.Notification.badge.activeSelf);

			// Opened, the chat is read; the player answers; the log tab shows the clan's news.
			Click(chat.buttonOpenClose);
			// The Android back handler is enabled only while the drawer is open. After Escape it
			// is off again.
			Assert.True(chat.iconClose.activeSelf && chat.buttonOpenClose.GetComponent<ButtonBackAndroid>().enabled);
			Assert.Equal(0, ClanChatManager.Instance.Unread);
			chat.input.value = "Hi";
			// OnSubmit sends the input's text, which b receives as a NEW_CHAT_MESSAGE.
			chat.chat.OnSubmit();
			Assert.Equal("Hi", b.WaitFor<ClanChatMessage>(Model.Clans.NEW_CHAT_MESSAGE).text);
			Until(() => Slots<UILabel>(chat.chat.grid).Length == 2);
			// Switching to the log tab hides the chat. The log shows founded and joined in that
			// order, and reading it clears the badge and the inbox unread count.
			chat.logButton.value = true;
			Assert.False(chat.chat.gameObject.activeSelf);
			Until(() => Slots<UILabel>(chat.inbox.grid).Length == 2);
			Assert.Equal(game.Profile.pub.username + " founded the clan", Slots<UILabel>(chat.inbox.grid)[0].text);
			Assert.Equal(b.Profile.pub.username + " joined", Slots<UILabel>(chat.inbox.grid)[1].text);
			Until(() => !ui.Notification.badge.activeSelf);
			Assert.Equal(0, InboxManager.Instance.Unread);

			// Android's back closes the drawer; chat that came meanwhile opens it with the screen.
			UnityEngine.Input.PressKey(KeyCode.Escape);
			// One frame lets the pressed Escape reach the drawer.
			EngineHost.Frame();
			Assert.True(chat.iconOpen.activeSelf && !chat.buttonOpenClose.GetComponent<ButtonBackAndroid>().enabled);
			b.Send(Model.Clans.CHAT_SPEAK, "Still there?");
			// Unread counts the line that came while the drawer was closed. Enabling the chat
			// again opens it.
			Until(() => ClanChatManager.Instance.Unread == 1);
			chat.gameObject.SetActive(false);
			chat.gameObject.SetActive(true);
			Assert.True(chat.iconClose.activeSelf);

			// The friend leaves the game: offline on the member's slot.
			SlotClanMember slot = Slots<SlotClanMember>(ui.Members.grid).Single(s => s.Profile.id == b.Id);
			Assert.True(slot.status_icon[0].activeSelf);
			// Disposing b disconnects it, and the member slot switches to the offline icon.
			b.Dispose();
			Until(() => !slot.status_icon[0].activeSelf && slot.status_icon[1].activeSelf);
		}
	}

	static int[] Coins(PlayerProfileData profile)
	{
		// Coin values in the profile's order, used to compare the rewards with 30, 10, 3.
		return profile.clanCoins.Select(c => c.value).ToArray();
	}

	[Fact]
	public void TheBossWidgetShowsTheBossStartsAFightPaysToRetryAndItsRewardIsClaimedOnce()
	{
		using (var game = new Game("device-a"))
		using (var b = new RemotePlayer(game.Server, "device-b"))
		{
			string dragons = CreateClan(b, "Dragons", "us", Model.Clans.Access.PUBLIC);
			// The player joins after the boss level began, so the widget shows the boss but blocks
			// the fight.
			Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_JOIN, dragons);
			Until(() => ClanManager.Instance.clan != null);

			// Joined after the boss came: shown, but not for this player.
			ClanChallengeWidget widget = ClanScreens.BossWidget();
			widget.gameObject.SetActive(true);
			Assert.Equal("TID_UNIT_DRAGON", widget.nameLbl.text);
			Assert.Equal("A winged beast whose fire scorches whole lanes", widget.descriptionTextLbl.text);
			Assert.Equal("dragon_hud", widget.unitSprite.sprite2D.name);
			Assert.Equal("1", widget.levelLbl.text);
			Assert.Equal(1f, widget.hpBar.fillAmount);
			Assert.Equal(new[] { "30", "10", "3" }, new[] { widget.rewardCommonAmountLbl.text, widget.rewardRareAmountLbl.text, widget.rewardEpicAmountLbl.text });
			Assert.Equal("You joined after this boss came: wait for the next one", widget.timerLbl.text);
			// Three frames of 0.1 seconds leave the text unchanged; it is not a countdown.
			for (int i = 0; i < 3; i++) EngineHost.Frame(0.1f);
			Assert.Equal("You joined after this boss came: wait for the next one", widget.timerLbl.text);
			// The click starts nothing for this player, as the null GameManager below shows. b
			// then starts the quest.
			Click(widget.fightButton);
			Assert.Equal((int)Model.Clans.QuestRequestResult.OK, b.Request(Model.Clans.START_CLAN_QUEST, Model.Clans.START_CLAN_QUEST).GetInt(0));
			Until(() => widget.userTakingQuest.gameObject.activeSelf);
			Assert.Equal("'" + b.Profile.pub.username + " is currently fighting the boss'_TID", widget.userTakingQuest.text);
			Assert.False(widget.fightButton.isEnabled);
			Assert.Null(GameManager.Instance);

			// b kills the boss: the next level, which the player may fight. The quest's update comes
			// before the clan, which brings the level's start.
			PlayerProfileData fighter;
			lock (game.Server) fighter = game.Server.Players[b.Id];
			game.Server.CommitClanQuestFight(fighter, 0);
			// Both the level label and levelStarted are waited on. The quest's update arrives
			// before the clan, and only the clan's levelStarted, later than clanJoinDate, lets the
			// player fight.
			Until(() => widget.levelLbl.text == "2" && ClanManager.Instance.clan.clanQuest.levelStarted > game.Profile.clanJoinDate);
			// Turning the widget off and on makes it redraw with the new level.
			widget.gameObject.SetActive(false);
			widget.gameObject.SetActive(true);
			Assert.StartsWith("Ends in ", widget.timerLbl.text);
			Assert.False(widget.userTakingQuest.gameObject.activeSelf);
			// The common reward is 60 at level 2, against 30 at level 1.
			Assert.Equal("60", widget.rewardCommonAmountLbl.text);
			Click(widget.fightButton);

			// The boss fight: the dragon comes as the opponent's titan, its life the boss's 3000.
			Until(() => GameManager.Instance != null && GameManager.Instance.GetSimulation() != null);
			Assert.Equal(EGameMode.ClanBoss, GameManager.NextGameMode);
			GameManager fight = GameManager.Instance;
			Assert.Equal("dragon", GameManager.Instance.gameInfo.playersConfig[1].army.heroes[4]);
			Assert.Equal(3000, GameManager.Instance.GetEnemyInvoker().health);
			// 100 simulation frames pass before the surrender, so the boss takes some damage.
			for (int i = 0; i < 100; i++) EngineHost.Frame(Common.Simulation.FrameTime);
			GameManager.Instance.Surrender();
			Until(() => GameManager.Instance.GameResult != null);
			// Health is rounded up to a whole number. For example, 2450.2 gives 2451, which the
			// server must store as bossHealth, with 549 as the player's contribution.
			int left = (int)Math.Ceiling(GameManager.Instance.GetEnemyInvoker().health);
			Assert.InRange(left, 1501, 3000);
			Until(() => {
				lock (game.Server)
				{
					ClanQuestProgress quest = game.Server.Clans[dragons].clanQuest;
					return quest.bossHealth == left && quest.contribution.Any(c => c.userId == game.Profile.pub.id && c.contribution == 3000 - left);
				}
			});

			// Back in the menu the player waits for the next fight, or pays.
			widget = ClanScreens.BossWidget();
			widget.gameObject.SetActive(true);
			// The bar is the remaining share of 3000; with 2451 left it is 0.817. The fight button
			// is gone and pay-to-retry replaces it.
			Until(() => widget.hpBar.fillAmount == left / 3000f && !widget.fightButton.gameObject.activeSelf);
			Assert.True(widget.payToRetryButton.gameObject.activeSelf && widget.payToRetryButton.isEnabled);
			int cost = int.Parse(widget.costToRetryLbl.text);
			Assert.InRange(cost, 210, 216);
			Click(widget.payToRetryButton);
			Until(() => GameManager.Instance != fight && GameManager.Instance != null);
			// The server's gems may be one more than 500 minus the label's cost.
			Assert.InRange(game.ServerProfile.gems, 500 - cost, 500 - cost + 1);
			Assert.Contains(TrackingClient.Events, t => t.Contains("clan_quest_retry"));

			// The hub shows the boss reward, which is claimed once.
			var ui = new ClanScreens(true);
			// The rewards panel lists the three level-1 coins, and the server's balance gets 30,
			// 10 and 3.
			Until(() => ui.Rewards.gameObject.activeSelf && Slots<ShopItemInfo>(ui.Rewards.grid).Length == 3);
			Assert.Equal(new[] { "-30-", "-10-", "-3-" }, Slots<ShopItemInfo>(ui.Rewards.grid).Select(c => c.label.text));
			Until(() => Coins(game.ServerProfile).SequenceEqual(new[] { 30, 10, 3 }));

			// After five seconds the coins fly to the balance.
			for (int i = 0; i < 14; i++) EngineHost.Frame(0.5f);
			foreach (Transform coin in ui.Rewards.grid.GetChildList())
			{
				TweenPosition flight = coin.Find("Collectable_Item").GetComponent<TweenPosition>();
				Assert.Equal(ui.Rewards.gridYourBalance.transform.Find(coin.name).position, flight.to);
			}

			// Shown again, the panel claims again, and nothing more is given.
			DateTime claimed;
			// clanQuestLastCheck is read under the lock. Showing the panel again claims once more,
			// which changes this time, while the coins stay 30, 10, 3.
			lock (game.Server) claimed = game.ServerProfile.clanQuestLastCheck;
			ui.Rewards.gameObject.SetActive(false);
			ui.Rewards.gameObject.SetActive(true);
			Until(() => { lock (game.Server) return game.ServerProfile.clanQuestLastCheck != claimed; });
			Assert.Equal(new[] { 30, 10, 3 }, Coins(game.ServerProfile));

			// Closed and shown again before the answer, the panel takes an answer once.
			string log = ConsoleLog(l => {
				// Four toggles end with the panel shown. One "[BOSS REWARD]" line in the log
				// splits into two pieces, so Split's length of 2 means exactly one answer was
				// taken.
				foreach (bool on in new[] { false, true, false, true }) ui.Rewards.gameObject.SetActive(on);
				Until(() => l.ToString().Contains("[BOSS REWARD]"));
			});
			Assert.Equal(2, log.Split("[BOSS REWARD]").Length);
		}
	}
}
