/*
 * Builds the clan screens of the menu scene in code, from NGUI widgets and the game's clan
 * components. Each component's fields are wired to newly made children, and its buttons are
 * connected to its own handler methods through EventDelegate. Slot and line templates are built
 * without a parent and passed through EngineHost.Prefab, and grids receive the result as their
 * prefab. The constructor calls Popups, which fills both the DynamicPanelsController and this
 * object's popup handles, and then MakeHub. Only after both does it hide every popup and the hub
 * and activate the root, because the hiding loop reads the fields those two calls set.
 */
using UnityEngine;

/// <summary>
/// The clan screens as the menu scene holds them: the popups and panels opened on demand
/// (DynamicPanelsController), the clan hub with its no-clan and clan views, and the boss widget;
/// built inactive, fields set, then activated.
/// </summary>
sealed class ClanScreens
{
	/// <summary>
	/// Handles to the built components, set by Popups and MakeHub. The UIInput fields are the text
	/// inputs of the edit, search and create forms.
	/// </summary>
	public DynamicPanelsController Panels;
	public ClanEditInfo Edit;
	public UIInput EditName;
	public ClanSearch Search;
	public UIInput SearchName;
	public ClanShowInfo Info;
	public PanelFriendClan FriendClan;
	public PanelClanManager Hub;
	public PanelFirstLook FirstLook;
	public ClanSuggest Suggest;
	public ClanCreateButton Create;
	public UIInput CreateName;
	public PanelMyClanManager2 MyClan;
	public SlotHeaderClanInfo Header;
	public PanelClanMembers Members;
	public PanelClanChat Chat;
	public ClanNotification Notification;
	public PanelInviteFriendsToClan Invite;
	public ClanRewardsGrid Rewards;

	/// <summary>
	/// A plain UIWidget child, used for containers and for markers that are switched on and off.
	/// </summary>
	public static GameObject Child(string name, GameObject parent)
	{
		return Ui.Make<UIWidget>(name, parent).gameObject;
	}

	public static UILabel Label(string name, GameObject parent)
	{
		return Ui.Make<UILabel>(name, parent);
	}

	/// <summary>
	/// A UIButton child that calls click when pressed.
	/// </summary>
	public static UIButton Button(string name, GameObject parent, EventDelegate.Callback click)
	{
		UIButton button = Ui.Make<UIButton>(name, parent);
		EventDelegate.Add(button.onClick, click);
		return button;
	}

	/// <summary>
	/// An input on go showing label, that calls changed (when given) on each change.
	/// </summary>
	public static UIInput Input(GameObject go, UILabel label, EventDelegate.Callback changed)
	{
		// The UIInput goes onto go itself rather than onto a child, so each name field's label and
		// input share one object.
		UIInput input = go.AddComponent<UIInput>();
		input.label = label;
		if (changed != null) EventDelegate.Add(input.onChange, changed);
		return input;
	}

	/// <summary>
	/// A banner whose bg, frame and icon sprites are its own children.
	/// </summary>
	static ClanBanner Banner(string name, GameObject parent)
	{
		ClanBanner banner = Ui.Make<ClanBanner>(name, parent);
		banner.bg = Ui.Make<UISprite>("Bg", banner.gameObject);
		banner.frame = Ui.Make<UISprite>("Frame", banner.gameObject);
		banner.icon = Ui.Make<UISprite>("Icon", banner.gameObject);
		return banner;
	}

	public static CountryFlag Flag(string name, GameObject parent)
	{
		CountryFlag flag = Ui.Make<CountryFlag>(name, parent);
		flag.flag = Ui.Make<UISprite>("Flag", flag.gameObject);
		flag.label = Label("Name", flag.gameObject);
		return flag;
	}

	static SlotHeaderClanInfo HeaderSlot(string name, GameObject parent)
	{
		// A clan header with banner, name, flag, member and trophy labels; its Edit button calls
		// the header's own editClan.
		SlotHeaderClanInfo header = Ui.Make<SlotHeaderClanInfo>(name, parent);
		GameObject go = header.gameObject;
		header.banner = Banner("Banner", go);
		header.clanName = Label("Name", go);
		header.flag = Flag("Flag", go);
		header.members = Label("Members", go);
		header.trophies = Label("Trophies", go);
		header.buttonEdit = Button("Edit", go, header.editClan).gameObject;
		return header;
	}

	static GameObject SlotClanPrefab()
	{
		// Built with no parent so it can become a template. The root also gets a UIButton,
		// alongside the Join and Request buttons.
		SlotClan slot = Ui.Make<SlotClan>("SlotClan");
		GameObject go = slot.gameObject;
		go.AddComponent<UIButton>();
		slot.clanBanner = Banner("Banner", go);
		slot.clanName = Label("Name", go);
		slot.clanFlag = Flag("Flag", go);
		slot.members = Label("Members", go);
		slot.trophies = Label("Trophies", go);
		slot.join = Button("Join", go, slot.clickJoin);
		slot.request = Button("Request", go, slot.clickRequest);
		// The object returned by EngineHost.Prefab becomes the slotClan template of a results
		// grid.
		return EngineHost.Prefab(go);
	}

	static GridSearchSuggest Results(string name, GameObject parent)
	{
		GridSearchSuggest results = Ui.Make<GridSearchSuggest>(name, parent);
		results.grid = Ui.Make<UIGrid>("Grid", results.gameObject);
		results.slotClan = SlotClanPrefab();
		return results;
	}

	static GameObject SlotMemberPrefab()
	{
		// Template for a member row. The Online, Offline and Busy icons sit under one Status child
		// and appear in that order in status_icon.
		SlotClanMember slot = Ui.Make<SlotClanMember>("SlotMember");
		GameObject go = slot.gameObject;
		slot.playerName = Label("Name", go);
		slot.xp = Label("Level", go);
		slot.flag = Ui.Make<UISprite>("Flag", go);
		slot.playerAvatar = Ui.Make<UISprite>("Avatar", go).gameObject;
		slot.rank = Ui.Make<RankVisual>("Rank", go);
		slot.rank.icon = Ui.Make<UISprite>("Icon", slot.rank.gameObject);
		slot.rank.rankInLeague = Label("InLeague", slot.rank.gameObject);
		slot.rank.leagueName = Label("League", slot.rank.gameObject);
		slot.rank.score = Label("Score", slot.rank.gameObject);
		slot.clan_role = Label("Role", go);
		slot.highlight = Child("Highlight", go);
		slot.trophies_value = Label("Trophies", go);
		GameObject status = Child("Status", go);
		slot.status_icon = new[] { Child("Online", status), Child("Offline", status), Child("Busy", status) };
		slot.contributionLbl = Label("Contribution", go);
		slot.bonusAmountLbl = Label("Bonus", go);
		slot.bonusIcon = Ui.Make<UISprite>("BonusIcon", go);
		// The contribution and bonus labels are the objects listed for hiding when there is no
		// contribution or no bonus.
		slot.hideIfNoContribution = new[] { slot.contributionLbl.gameObject };
		slot.hideIfNoBonus = new[] { slot.bonusAmountLbl.gameObject };
		return EngineHost.Prefab(go);
	}

	/// <summary>
	/// A members panel with a grid, a scroll view and two templates: a member row, and an
	/// invite-friends slot with its tooltip child.
	/// </summary>
	public static PanelClanMembers MemberList(string name, GameObject parent)
	{
		PanelClanMembers members = Ui.Make<PanelClanMembers>(name, parent);
		members.grid = Ui.Make<UIGrid>("Grid", members.gameObject);
		members.scroll = Ui.Make<UIScrollView>("Scroll", members.gameObject);
		members.slotClanMember = SlotMemberPrefab();
		SlotClanMemberInviteToClan invite = Ui.Make<SlotClanMemberInviteToClan>("SlotInvite");
		invite.tooltip_invite_friends = Child("Tooltip", invite.gameObject);
		members.slotInviteFriends = EngineHost.Prefab(invite.gameObject);
		return members;
	}

	/// <summary>
	/// Line template for the chat and log tabs, made directly by Ui.Prefab.
	/// </summary>
	static GameObject LinePrefab(string name)
	{
		return Ui.Prefab<UILabel>(name).gameObject;
	}

	/// <summary>
	/// A chat drawer with a chat tab and a log tab switched by two toggles, an open/close button,
	/// and a notification badge that is handed to the caller through notification.
	/// </summary>
	static PanelClanChat ChatDrawer(GameObject parent, out ClanNotification notification)
	{
		PanelClanChat chat = Ui.Make<PanelClanChat>("Chat", parent);
		GameObject go = chat.gameObject;
		chat.tweens = Child("Tweens", go);
		// The Open and Close tweens are told apart by their tweenGroup values.
		Ui.Make<TweenPosition>("Open", chat.tweens).tweenGroup = 55;
		Ui.Make<TweenPosition>("Close", chat.tweens).tweenGroup = 56;
		chat.containerInput = Ui.Make<UIWidget>("ContainerInput", go);
		chat.chat = Ui.Make<ChatController>("ChatTab", go);
		chat.chat.grid = Ui.Make<UIGrid>("Grid", chat.chat.gameObject);
		chat.chat.linePrefab = LinePrefab("ChatLine");
		// The input sits on ContainerInput, and the same UIInput is given to both the chat tab and
		// the drawer.
		chat.chat.input = Input(chat.containerInput.gameObject, Label("Text", chat.containerInput.gameObject), null);
		chat.input = chat.chat.input;
		chat.inbox = Ui.Make<InboxController>("LogTab", go);
		chat.inbox.grid = Ui.Make<UIGrid>("Grid", chat.inbox.gameObject);
		chat.inbox.linePrefab = LinePrefab("LogLine");
		chat.chatButton = Ui.Make<UIToggle>("ChatButton", go);
		chat.logButton = Ui.Make<UIToggle>("LogButton", go);
		// Putting both toggles in one NGUI toggle group makes them a pair, so turning one on turns
		// the other off.
		chat.chatButton.group = chat.logButton.group = 7;
		// These locals are captured by the handlers, which read each toggle's value at the moment
		// it changes.
		UIToggle chatButton = chat.chatButton, logButton = chat.logButton;
		EventDelegate.Add(chatButton.onChange, () => {
			chat.chat.gameObject.SetActive(chatButton.value);
			chat.OnSetChatOpen(chatButton.value);
		});
		EventDelegate.Add(logButton.onChange, () => chat.inbox.gameObject.SetActive(logButton.value));
		chat.buttonOpenClose = Button("OpenClose", go, chat.openContainerChat).gameObject;
		// The Android back-button component is added but left disabled.
		chat.buttonOpenClose.AddComponent<ButtonBackAndroid>().enabled = false;
		chat.iconOpen = Child("IconOpen", chat.buttonOpenClose);
		chat.iconClose = Child("IconClose", chat.buttonOpenClose);
		chat.invertDrawerKnowThreshold = Ui.Make<DrawerKnob>("Knob", go);
		notification = Ui.Make<ClanNotification>("Notification", go);
		notification.badge = Child("Badge", notification.gameObject);
		notification.count = Label("Count", notification.gameObject);
		// The badge is listed among the clan notifications to hide, and the chat list is an empty
		// array rather than null.
		chat.hideClanNotifications = new[] { notification };
		chat.hideChatNotifications = new ClanNotification[0];
		return chat;
	}

	/// <summary>
	/// An edit form inside containerEdit, plus the banner and flag pickers. Only the name input is
	/// passed out; the description input is made but not kept.
	/// </summary>
	static ClanEditInfo EditPanel(GameObject parent, out UIInput name)
	{
		ClanEditInfo edit = Ui.Make<ClanEditInfo>("ClanEdit", parent);
		GameObject go = edit.gameObject;
		edit.containerEdit = Child("Edit", go);
		edit.clan_name = Label("Name", edit.containerEdit);
		name = Input(edit.clan_name.gameObject, edit.clan_name, null);
		edit.clan_description = Label("Description", edit.containerEdit).gameObject;
		Input(edit.clan_description, edit.clan_description.GetComponent<UILabel>(), null);
		edit.create_cost = Label("Cost", edit.containerEdit);
		edit.button_create = Button("Create", edit.containerEdit, edit.createClan);
		edit.button_update = Button("Update", edit.containerEdit, edit.updateClan);
		edit.clan_banner = Banner("Banner", edit.containerEdit);
		edit.clan_flag = Flag("Flag", edit.containerEdit);
		// Visibility markers, in the order Public, Private, Hidden.
		edit.typeOfClan = new[] { Child("Public", edit.containerEdit), Child("Private", edit.containerEdit), Child("Hidden", edit.containerEdit) };
		ClanEditBanner banners = Ui.Make<ClanEditBanner>("Banners", go);
		banners.bg = Ui.Make<UISprite>("Bg", banners.gameObject);
		banners.frame = Ui.Make<UISprite>("Frame", banners.gameObject);
		banners.icon = Ui.Make<UISprite>("Icon", banners.gameObject);
		// The banner editor gets the edit container as well as being the panel's containerBanners.
		banners.containerEdit = edit.containerEdit;
		edit.containerBanners = banners.gameObject;
		SelectCountryFlag flags = Ui.Make<SelectCountryFlag>("Flags", go);
		flags.grid = Ui.Make<UIGrid>("Grid", flags.gameObject);
		// The flag button template is made without a parent and gets a UIButton before it becomes
		// the flag grid's prefab.
		CountryFlag flagPrefab = Flag("FlagButton", null);
		flagPrefab.gameObject.AddComponent<UIButton>();
		flags.flagPrefab = EngineHost.Prefab(flagPrefab.gameObject);
		edit.containerFlags = flags.gameObject;
		return edit;
	}

	static GameObject CoinPrefab()
	{
		// Template for a reward coin, with a quantity label, an icon, alpha and scale tweens, and
		// an inactive Collectable_Item child.
		ShopItemInfo coin = Ui.Make<ShopItemInfo>("Coin");
		GameObject go = coin.gameObject;
		coin.label = Label("Quantity", go);
		coin.icon = Ui.Make<UISprite>("Icon", go);
		go.AddComponent<TweenAlpha>();
		go.AddComponent<TweenScale>();
		Ui.Make<CollectableItem>("Collectable_Item", go).gameObject.SetActive(false);
		return EngineHost.Prefab(go);
	}

	static ClanRewardsGrid RewardsPanel(GameObject parent)
	{
		ClanRewardsGrid rewards = Ui.Make<ClanRewardsGrid>("Rewards", parent);
		GameObject go = rewards.gameObject;
		go.AddComponent<PanelClanRewards>();
		rewards.grid = Ui.Make<UIGrid>("Grid", go);
		rewards.coins_prefab = CoinPrefab();
		rewards.gridYourBalance = Ui.Make<UIGrid>("Balance", go);
		// One balance label per clan coin type, each named after its type, under the balance grid.
		foreach (string type in Model.ClanShop.type_of_clan_coins)
		{
			Label(type, rewards.gridYourBalance.gameObject);
		}
		return rewards;
	}

	/// <summary>
	/// An invite panel with a no-friends notice and a friend slot template. The slot's
	/// FillProfileFields shows name, avatar and trophies, and its Invite button calls slot.Invite.
	/// </summary>
	static PanelInviteFriendsToClan InvitePanel(GameObject parent)
	{
		PanelInviteFriendsToClan invite = Ui.Make<PanelInviteFriendsToClan>("InviteFriends", parent);
		invite.grid = Ui.Make<UIGrid>("Grid", invite.gameObject);
		invite.text_noFriends = Child("NoFriends", invite.gameObject);
		SlotFriendInviteToClan slot = Ui.Make<SlotFriendInviteToClan>("SlotFriend");
		GameObject go = slot.gameObject;
		FillProfileFields fields = go.AddComponent<FillProfileFields>();
		fields.playerName = Label("Name", go);
		fields.avatar = Ui.Make<UISprite>("Avatar", go).gameObject;
		fields.trophies = Label("Trophies", go);
		slot.buttonInvite = Button("Invite", go, slot.Invite);
		slot.status_icon = new[] { Child("Online", go), Child("Offline", go), Child("Busy", go) };
		invite.slotInvite = EngineHost.Prefab(go);
		return invite;
	}

	/// <summary>
	/// Fills the popup fields of panels, and for the edit, search, info and friend-clan popups the
	/// matching fields of screens as well; every popup goes under the menu root.
	/// </summary>
	static void Popups(DynamicPanelsController panels, ClanScreens screens)
	{
		GameObject root = panels.gameObject;
		panels.panelNoGems = Child("NoGems", root);
		panels.panelLoading = Child("Loading", root);
		panels.panelConfirmation = Child("Confirmation", root);
		panels.confirmationTitle = Label("Title", panels.panelConfirmation);
		panels.confirmationText = Label("Text", panels.panelConfirmation);
		Button("Confirm", panels.panelConfirmation, panels.confirm);

		FillProfileFields profile = Ui.Make<FillProfileFields>("PlayerProfile", root);
		GameObject go = profile.gameObject;
		profile.playerName = Label("Name", go);
		profile.avatar = Ui.Make<UISprite>("Avatar", go).gameObject;
		profile.trophies = Label("Trophies", go);
		PlayerClanDisplayer clan = go.AddComponent<PlayerClanDisplayer>();
		clan.clanName = Label("ClanName", go);
		clan.clanRole = Label("ClanRole", go);
		clan.clanBanner = Banner("ClanBanner", go);
		clan.clanBannerButton = Ui.Make<ClanBannerButton>("ClanButton", go);
		clan.clanBannerButton.banner = Banner("Banner", clan.clanBannerButton.gameObject);
		clan.clanBannerButton.selected = Child("Selected", clan.clanBannerButton.gameObject);
		// The profile popup's Promote and Demote buttons call the panel controller, not the
		// profile.
		Button("Promote", go, panels.promotePlayer);
		Button("Demote", go, panels.demotePlayer);
		panels.panelPlayerProfile = go;

		// The same ClanEditInfo is stored on the controller and on screens, and its name input
		// goes to screens.EditName.
		screens.Edit = panels.panelClanEdit = EditPanel(root, out screens.EditName);

		screens.Search = Ui.Make<ClanSearch>("ClanSearch", root);
		screens.Search.clan_name = Label("Name", screens.Search.gameObject);
		screens.Search.search_button = Button("Search", screens.Search.gameObject, screens.Search.searchClan);
		// The search input calls nameChanged on every change.
		screens.SearchName = Input(screens.Search.clan_name.gameObject, screens.Search.clan_name, screens.Search.nameChanged);
		screens.Search.grid = Results("Results", screens.Search.gameObject);
		panels.panelClanSearch = screens.Search.gameObject;

		screens.Info = panels.panelClanInfo = Ui.Make<ClanShowInfo>("ClanInfo", root);
		screens.Info.clan_Description = Label("Description", screens.Info.gameObject);
		screens.Info.clanInfo = HeaderSlot("Header", screens.Info.gameObject);

		screens.FriendClan = Ui.Make<PanelFriendClan>("FriendClan", root);
		screens.FriendClan.clanHeader = Child("Header", screens.FriendClan.gameObject);
		// The friend-clan header slot is a template built without a parent, separate from the
		// empty Header child.
		screens.FriendClan.slotClanHeader = EngineHost.Prefab(HeaderSlot("SlotHeader", null).gameObject);
		screens.FriendClan.slotClanMemeber = SlotMemberPrefab();
		screens.FriendClan.gridMembers = Ui.Make<UIGrid>("Members", screens.FriendClan.gameObject);
		panels.panelFriendClan = screens.FriendClan.gameObject;
	}

	/// <summary>
	/// Builds the hub under root: the no-clan view with suggestions and a create form, the clan
	/// view with header, members and chat, and the invite and rewards panels.
	/// </summary>
	void MakeHub(GameObject root)
	{
		Hub = Ui.Make<PanelClanManager>("ClanHub", root);
		GameObject hub = Hub.gameObject;

		FirstLook = Ui.Make<PanelFirstLook>("NoClan", hub);
		Hub.panelNoClan = FirstLook.gameObject;
		Suggest = Ui.Make<ClanSuggest>("Suggested", Hub.panelNoClan);
		Suggest.grid = Results("Results", Suggest.gameObject);
		FirstLook.containerSuggested = Suggest.gameObject;
		Create = Ui.Make<ClanCreateButton>("CreateForm", Hub.panelNoClan);
		Create.clan_name = Label("Name", Create.gameObject);
		Create.create_button = Button("Create", Create.gameObject, Create.createClanName);
		// As in the search popup, the create form's input calls nameChanged on every change.
		CreateName = Input(Create.clan_name.gameObject, Create.clan_name, Create.nameChanged);
		FirstLook.containerCreated = Create.gameObject;

		MyClan = Ui.Make<PanelMyClanManager2>("Clan", hub);
		Hub.panelClan = MyClan.gameObject;
		Header = MyClan.panelHeaderClan = HeaderSlot("Header", Hub.panelClan);
		Members = MyClan.panelClanMembers = MemberList("Members", Hub.panelClan);
		// ChatDrawer hands back its notification badge, which is kept in Notification.
		Chat = MyClan.panelChat = ChatDrawer(Hub.panelClan, out Notification);

		Invite = InvitePanel(hub);
		Hub.panelInviteFriendsToClan = Invite.gameObject;
		Rewards = RewardsPanel(hub);
		Hub.panelRewards = Rewards.gameObject;
		// Rewards starts hidden, and hideClanNotifications is an empty array rather than null.
		Hub.panelRewards.SetActive(false);
		Hub.hideClanNotifications = new ClanNotification[0];
	}

	/// <summary>
	/// The menu with its popups hidden; the hub is activated when asked.
	/// </summary>
	public ClanScreens(bool showHub)
	{
		// A DynamicPanelsController on a parentless root named Menu, with ShowFriendsClan on the
		// same object.
		Panels = Ui.Make<DynamicPanelsController>("Menu");
		GameObject root = Panels.gameObject;
		root.AddComponent<ShowFriendsClan>();
		Popups(Panels, this);
		MakeHub(root);
		// This has to follow Popups and MakeHub, because the list reads Edit, Search, Info,
		// FriendClan and Hub.
		foreach (GameObject hidden in new[] { Panels.panelNoGems, Panels.panelLoading, Panels.panelConfirmation, Panels.panelPlayerProfile,
			Edit.gameObject, Search.gameObject, Info.gameObject, FriendClan.gameObject, Hub.gameObject })
		{
			hidden.SetActive(false);
		}
		// Hiding happens before the root is activated, so none of the hidden panels is active when
		// the menu turns on.
		root.SetActive(true);
		// The hub is the only part that showHub controls; with false, every panel stays hidden.
		Hub.gameObject.SetActive(showHub);
	}

	/// <summary>
	/// The boss widget as the clan view holds it, inactive.
	/// </summary>
	public static ClanChallengeWidget BossWidget()
	{
		// A parentless boss widget with name, level and description labels, a sprite and a health
		// bar. Fight and PayToRetry call the widget's BossFightStart and PayToRetry, and the retry
		// cost and wait labels sit inside the retry button.
		ClanChallengeWidget widget = Ui.Make<ClanChallengeWidget>("Boss");
		GameObject go = widget.gameObject;
		widget.nameLbl = Label("Name", go);
		widget.levelLbl = Label("Level", go);
		widget.descriptionTextLbl = Label("Description", go);
		widget.unitSprite = Ui.Make<UI2DSprite>("Boss", go);
		widget.hpBar = Ui.Make<UISprite>("Health", go);
		widget.panelQuestInfo = Child("QuestInfo", go);
		widget.timerLbl = Label("Timer", widget.panelQuestInfo);
		widget.fightButton = Button("Fight", go, widget.BossFightStart);
		widget.payToRetryButton = Button("PayToRetry", go, widget.PayToRetry);
		widget.enableIffCanPressButtons = new[] { Child("CanPress", go) };
		widget.costToRetryLbl = Label("Cost", widget.payToRetryButton.gameObject);
		widget.timeToRetryLbl = Label("Wait", widget.payToRetryButton.gameObject);
		widget.userTakingQuest = Label("Fighting", go);
		widget.rewardEpicAmountLbl = Label("Epic", go);
		widget.rewardRareAmountLbl = Label("Rare", go);
		widget.rewardCommonAmountLbl = Label("Common", go);
		return widget;
	}
}
