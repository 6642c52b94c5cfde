// Stand-in for the game's server: clans. A clan is created for COST_CREATE_CLAN gems; a public clan
// is joined while it has room, a private one on an accepted request or an invite. Members rise and
// fall through Model.Clans.promote / demote; the admin and co-admins manage (CredentialsUtils).
// Each clan has a chat and its members an inbox (Model.Clans.FindSpammed drops repeats), and a boss
// quest (Model.Clans): one member fights at a time, the fight's result is committed, rewards are
// claimed.
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using ServiceMessages;
using Credentials = Model.Clans.Credentials;
using MessageResult = Model.Clans.MessageResult;
using QuestRequestResult = Model.Clans.QuestRequestResult;

namespace GameServer
{
	public partial class Server
	{
		// Seconds within which a repeated inbox entry replaces the earlier one.
		const double InboxSpamMargin = 60;

		/// <summary>
		/// The clans, by id.
		/// </summary>
		public readonly Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();
		// By clan id: its chat, and the players whose join request waits. By player id: the clans
		// that invited them, and their inbox.
		readonly Dictionary<string, List<ClanChatMessage>> chats = new Dictionary<string, List<ClanChatMessage>>();
		readonly Dictionary<string, List<string>> joinRequests = new Dictionary<string, List<string>>();
		readonly Dictionary<string, List<string>> invites = new Dictionary<string, List<string>>();
		readonly Dictionary<string, List<ClanInboxMessage>> inboxes = new Dictionary<string, List<ClanInboxMessage>>();
		int clansCreated;

		void RegisterClans()
		{
			handlers[Model.Clans.CREATE_CLAN] = ClanCreate;
			handlers[Model.Clans.LOAD_CLAN] = (client, m) => {
				Clan clan;
				if (Clans.TryGetValue(m.GetString(0), out clan)) client.Send(ClanMessage(clan));
			};
			handlers[Model.Clans.SEARCH_CLAN] = (client, m) => ListClans(client, Model.Clans.SEARCH_CLAN,
				clan => clan.info.name.IndexOf(m.GetString(0), StringComparison.OrdinalIgnoreCase) >= 0);
			handlers[Model.Clans.SUGGEST_CLAN] = (client, m) => ListClans(client, Model.Clans.SUGGEST_CLAN,
				clan => string.Equals(clan.info.countryflag, m.GetString(0), StringComparison.OrdinalIgnoreCase));
			handlers[Model.Clans.JOIN] = ClanJoin;
			handlers[Model.Clans.JOIN_REQUEST] = ClanJoinRequest;
			handlers[Model.Clans.JOIN_REQUEST_ACCEPTED] = ClanJoinRequestAccepted;
			handlers[Model.Clans.INVITE] = ClanInvite;
			handlers[Model.Clans.KICK] = ClanKick;
			handlers[Model.Clans.PROMOTE_PLAYER] = (client, m) => ChangeCredentials(client, m.Type, m.GetString(0));
			handlers[Model.Clans.DEMOTE_PLAYER] = (client, m) => ChangeCredentials(client, m.Type, m.GetString(0));
			handlers[Model.Clans.UPDATE_INFO] = ClanUpdateInfo;
			handlers[Model.Clans.TERMINATE] = ClanTerminate;
			handlers[Model.Clans.CHAT_LOG] = (client, m) => {
				Clan clan = ClanOf(client.Profile);
				if (clan != null) Reply(client, Model.Clans.CHAT_LOG, new ClanChatLog { msgs = Of(chats, clan.info.id) });
			};
			handlers[Model.Clans.CHAT_SPEAK] = ClanChatSpeak;
			handlers[Model.Clans.CHAT_READ] = (client, m) => client.Profile.last_chat_check = DateTime.UtcNow;
			handlers[Model.Clans.INBOX] = (client, m) => Reply(client, Model.Clans.INBOX_ANSWER, new ClanInboxList { msgs = Of(inboxes, client.Profile.pub.id) });
			handlers[Model.Clans.START_CLAN_QUEST] = ClanQuestStart;
			handlers[Model.Clans.PAY_TO_RETRY_QUEST] = (client, m) => {
				Model.Clans.PayToRetryQuest(Content, client.Profile, DateTime.UtcNow);
				SendProfile(client);
			};
			handlers[Model.Clans.CLAIM_QUEST_REWARD] = ClanClaimQuestReward;
		}

		static List<T> Of<T>(Dictionary<string, List<T>> table, string id)
		{
			List<T> list;
			if (!table.TryGetValue(id, out list))
			{
				table[id] = list = new List<T>();
			}
			return list;
		}

		Clan ClanOf(PlayerProfileData player)
		{
			Clan clan = null;
			if (player.pub.clan != null) Clans.TryGetValue(player.pub.clan.id, out clan);
			return clan;
		}

		/// <summary>
		/// ClanLoadAnswer: the clan, its boss quest brought up to date (Model.Clans.ValidateClanQuest)
		/// and its members' online state.
		/// </summary>
		Message ClanMessage(Clan clan)
		{
			Model.Clans.ValidateClanQuest(Content, clan);
			foreach (PublicProfile member in clan.members)
			{
				member.is_online = online.ContainsKey(member.id);
			}
			return MessageOf(Model.Clans.LOAD_CLAN_ANSWER, clan);
		}

		/// <summary>
		/// Sends the clan to its online members but one.
		/// </summary>
		void PushClan(Clan clan, string except = null)
		{
			Push(clan.members.Where(p => p.id != except).Select(p => p.id), ClanMessage(clan));
		}

		void PushProfile(PlayerProfileData player)
		{
			Push(player.pub.id, ProfileMessage(player));
		}

		/// <summary>
		/// The clans that are not hidden and that match, with their size and points.
		/// </summary>
		void ListClans(Client client, string type, Func<Clan, bool> match)
		{
			Reply(client, type, new ClanInfoList {
				clan_info = Clans.Values.Where(clan => clan.info.access != Model.Clans.Access.HIDDEN && match(clan)).Select(clan => {
					clan.info.currentCapacity = clan.members.Count;
					clan.info.points = Model.Clans.getClanScore(clan, Content);
					return clan.info;
				}).ToList()
			});
		}

		/// <summary>
		/// Adds an entry to the inboxes of the players named, dropping the repeats it makes, and sends
		/// it to those online (ClanInboxNew).
		/// </summary>
		void Inbox(IEnumerable<string> to, string kind, PublicProfile sender)
		{
			var entry = new ClanInboxMessage { timestamp = StringDate.DBTimestampFromDateTime(DateTime.UtcNow), msg = kind, sender = sender };
			Message message = MessageOf(Model.Clans.NEW_INBOX_MESSAGE, entry);
			foreach (string id in to.ToList())
			{
				List<ClanInboxMessage> inbox = Of(inboxes, id);
				inbox.Add(entry);
				var spammed = Model.Clans.FindSpammed(inbox, InboxSpamMargin).ToList();
				inbox.RemoveAll(spammed.Contains);
				Push(id, message);
			}
		}

		static IEnumerable<string> Members(Clan clan)
		{
			return clan.members.Select(p => p.id);
		}

		void AddMember(Clan clan, PlayerProfileData player)
		{
			string id = player.pub.id;
			clan.members.Add(player.pub);
			player.pub.clan = new PlayerClan { id = clan.info.id, name = clan.info.name, banner = clan.info.banner, credentials = Model.Clans.CredentialsOf(clan, id) };
			player.clanJoinDate = DateTime.UtcNow;
			Of(joinRequests, clan.info.id).Remove(id);
			Of(invites, id).Remove(clan.info.id);
		}

		/// <summary>
		/// ClanCreate(ClanInfo): a new clan of the player, for COST_CREATE_CLAN gems, with
		/// CLAN_MAX_MEMBERS places. ClanCreate(MessageResult), then the player's profile.
		/// </summary>
		void ClanCreate(Client client, Message message)
		{
			var info = new ClanInfo();
			info.ParseFromMessage(message);
			PlayerProfileData player = client.Profile;
			int cost = Content.Globals.GetInt("COST_CREATE_CLAN");
			MessageResult result = player.pub.clan != null ? MessageResult.AlreadyInAClan
				: player.gems < cost ? MessageResult.InvalidRequest
				: MessageResult.Success;
			if (result == MessageResult.Success)
			{
				Model.Profile.SubstractGems(player, cost, "Spend_CreateClan");
				info.id = "c" + ++clansCreated;
				info.maxCapacity = Content.Globals.GetInt("CLAN_MAX_MEMBERS");
				var clan = new Clan { info = info, admin = player.pub.id };
				Clans[info.id] = clan;
				AddMember(clan, player);
				Model.Clans.ValidateClanQuest(Content, clan);
				Inbox(Members(clan), Model.Clans.INBOX_CLAN_CREATED, player.pub);
			}
			client.Send(Model.Clans.CREATE_CLAN, (int)result);
			SendProfile(client);
		}

		/// <summary>
		/// ClanJoin(clan id): a public clan, or one that invited the player, while it has room; the
		/// player leaves any other clan. ClanJoinAnswer(MessageResult), then the player's profile.
		/// </summary>
		void ClanJoin(Client client, Message message)
		{
			PlayerProfileData player = client.Profile;
			Clan clan;
			Clans.TryGetValue(message.GetString(0), out clan);
			MessageResult result = clan == null ? MessageResult.ClanNotFound
				: Model.Clans.isClanMate(clan, player.pub) ? MessageResult.AlreadyInAClan
				: !Model.Clans.hasCapacity(clan) ? MessageResult.ClanFull
				: clan.info.access != Model.Clans.Access.PUBLIC && !Of(invites, player.pub.id).Contains(clan.info.id) ? MessageResult.BadCredentials
				: MessageResult.Success;
			client.Send(Model.Clans.JOIN_ANSWER, (int)result);
			if (result == MessageResult.Success)
			{
				Enter(clan, player);
			}
		}

		/// <summary>
		/// The player leaves any other clan and enters this one; the members are told.
		/// </summary>
		void Enter(Clan clan, PlayerProfileData player)
		{
			Leave(player, Model.Clans.INBOX_MEMBER_LEFT, false);
			AddMember(clan, player);
			Inbox(Members(clan), Model.Clans.INBOX_MEMBER_JOINED, player.pub);
			PushClan(clan, player.pub.id);
			PushProfile(player);
		}

		/// <summary>
		/// ClanJoinRequest(clan id): the request to a private clan with room waits for its members
		/// (an INBOX_REQUEST entry from the player).
		/// </summary>
		void ClanJoinRequest(Client client, Message message)
		{
			Clan clan;
			if (Clans.TryGetValue(message.GetString(0), out clan) && clan.info.access == Model.Clans.Access.PRIVATE
				&& Model.Clans.hasCapacity(clan) && !Model.Clans.isClanMate(clan, client.Profile.pub)
				&& !Of(joinRequests, clan.info.id).Contains(client.Profile.pub.id))
			{
				Of(joinRequests, clan.info.id).Add(client.Profile.pub.id);
				Inbox(Members(clan), Model.Clans.INBOX_REQUEST, client.Profile.pub);
			}
		}

		/// <summary>
		/// ClanJoinRequestAccepted(player id): a member who may invite lets in a player whose request
		/// waits, while the clan has room.
		/// </summary>
		void ClanJoinRequestAccepted(Client client, Message message)
		{
			Clan clan = ClanOf(client.Profile);
			string id = message.GetString(0);
			if (clan != null && Of(joinRequests, clan.info.id).Contains(id) && Model.Clans.hasCapacity(clan)
				&& Model.Clans.CanSendInvites(client.Profile, clan.info.access))
			{
				Enter(clan, Players[id]);
			}
		}

		/// <summary>
		/// ClanInvite(player id): a member who may invite invites a player of no clan or another one;
		/// the player gets an INBOX_INVITE entry from the member and may then join.
		/// </summary>
		void ClanInvite(Client client, Message message)
		{
			Clan clan = ClanOf(client.Profile);
			string id = message.GetString(0);
			if (clan != null && Players.ContainsKey(id) && !Model.Clans.isClanMate(clan, id)
				&& Model.Clans.CanSendInvites(client.Profile, clan.info.access))
			{
				if (!Of(invites, id).Contains(clan.info.id)) Of(invites, id).Add(clan.info.id);
				Inbox(new[] { id }, Model.Clans.INBOX_INVITE, client.Profile.pub);
			}
		}

		/// <summary>
		/// The player leaves the clan (an inbox entry of that kind for the others). A leaving admin
		/// hands the clan to the first co-admin, else elder, else member; the last member's leaving
		/// ends the clan. The player gets the new profile, unless told not to (entering another clan).
		/// </summary>
		void Leave(PlayerProfileData player, string kind, bool tell = true)
		{
			Clan clan = ClanOf(player);
			if (clan == null) return;
			string id = player.pub.id;
			clan.members.RemoveAll(p => p.id == id);
			clan.co_admins.Remove(id);
			clan.elders.Remove(id);
			player.pub.clan = null;
			if (clan.members.Count == 0)
			{
				Clans.Remove(clan.info.id);
				chats.Remove(clan.info.id);
			}
			else
			{
				if (clan.admin == id)
				{
					clan.admin = clan.co_admins.Concat(clan.elders).Concat(Members(clan)).First();
					clan.co_admins.Remove(clan.admin);
					clan.elders.Remove(clan.admin);
					Players[clan.admin].pub.clan.credentials = Credentials.ADMIN;
					PushProfile(Players[clan.admin]);
				}
				Inbox(Members(clan), kind, player.pub);
				PushClan(clan);
			}
			if (tell) PushProfile(player);
		}

		/// <summary>
		/// Whether the actor may promote, demote or kick the target: the actor manages the clan, the
		/// target is another member and not the admin, and only the admin acts on a co-admin.
		/// </summary>
		static bool Outranks(Clan clan, PlayerProfileData actor, string target)
		{
			Credentials actorRole = Model.Clans.CredentialsOf(clan, actor.pub.id), targetRole = Model.Clans.CredentialsOf(clan, target);
			return Model.CredentialsUtils.CanManage(actorRole) && target != actor.pub.id && targetRole != Credentials.NOT_MEMBER
				&& targetRole != Credentials.ADMIN && (actorRole == Credentials.ADMIN || targetRole != Credentials.CO_ADMIN);
		}

		/// <summary>
		/// ClanKick(player id): the player leaves the clan and is told (ClanKicked(clan id)).
		/// </summary>
		void ClanKick(Client client, Message message)
		{
			Clan clan = ClanOf(client.Profile);
			string id = message.GetString(0);
			if (clan != null && Outranks(clan, client.Profile, id))
			{
				Push(id, Message.Create(Model.Clans.KICKED, clan.info.id));
				Leave(Players[id], Model.Clans.INBOX_MEMBER_KICKED);
			}
		}

		/// <summary>
		/// ClanPromotePlayer / ClanDemotePlayer(player id): one step up or down (Model.Clans.promote /
		/// demote). The answer is the same type (player id, done); the other members online get it too
		/// when done, and the player the new profile.
		/// </summary>
		void ChangeCredentials(Client client, string type, string id)
		{
			Clan clan = ClanOf(client.Profile);
			bool done = clan != null && Outranks(clan, client.Profile, id)
				&& (type == Model.Clans.PROMOTE_PLAYER ? Model.Clans.promote(clan, Players[id].pub) : Model.Clans.demote(clan, Players[id].pub));
			client.Send(type, id, done);
			if (done)
			{
				Players[id].pub.clan.credentials = Model.Clans.CredentialsOf(clan, id);
				Push(Members(clan).Where(m => m != client.Profile.pub.id), Message.Create(type, id, true));
				Inbox(Members(clan), Model.Clans.INBOX_MEMBER_CREDENTIALS, Players[id].pub);
				PushProfile(Players[id]);
			}
		}

		/// <summary>
		/// ClanUpdateInfo(ClanInfoUpdate): a member who may edit the clan changes the fields flagged;
		/// the members' profiles follow the name and banner, and the other members online get the
		/// update (ClanUpdateInfo).
		/// </summary>
		void ClanUpdateInfo(Client client, Message message)
		{
			var update = new ClanInfoUpdate();
			update.ParseFromMessage(message);
			Clan clan = ClanOf(client.Profile);
			if (clan == null || !Model.CredentialsUtils.CanEditClan(Model.Clans.CredentialsOf(clan, client.Profile.pub.id))) return;
			ClanInfo info = clan.info, changed = update.info;
			Func<Model.Clans.UpdateInfo, bool> has = flag => (update.flags & flag) != 0;
			if (has(Model.Clans.UpdateInfo.Name)) info.name = changed.name;
			if (has(Model.Clans.UpdateInfo.Banner)) info.banner = changed.banner;
			if (has(Model.Clans.UpdateInfo.Description)) info.desc = changed.desc;
			if (has(Model.Clans.UpdateInfo.Visibility)) info.access = changed.access;
			if (has(Model.Clans.UpdateInfo.Flag)) info.countryflag = changed.countryflag;
			foreach (PublicProfile member in clan.members)
			{
				Model.Clans.updatePlayerClanInfo(Players[member.id], info);
			}
			if (has(Model.Clans.UpdateInfo.Banner)) Inbox(Members(clan), Model.Clans.INBOX_CLAN_BANNER_UPDATE, client.Profile.pub);
			if (has(Model.Clans.UpdateInfo.Description)) Inbox(Members(clan), Model.Clans.INBOX_CLAN_DESCRIPTION_UPDATE, client.Profile.pub);
			if (has(Model.Clans.UpdateInfo.Visibility)) Inbox(Members(clan), Model.Clans.INBOX_CLAN_VISIBILITY_UPDATE, client.Profile.pub);
			Push(Members(clan).Where(m => m != client.Profile.pub.id), MessageOf(Model.Clans.UPDATE_INFO, new ClanInfoUpdate { info = info, flags = update.flags }));
		}

		/// <summary>
		/// ClanTerminate: the admin ends the clan; every member is told (INBOX_CLAN_TERMINATED) and
		/// gets the new profile.
		/// </summary>
		void ClanTerminate(Client client, Message message)
		{
			Clan clan = ClanOf(client.Profile);
			if (clan == null || clan.admin != client.Profile.pub.id) return;
			Inbox(Members(clan), Model.Clans.INBOX_CLAN_TERMINATED, client.Profile.pub);
			Clans.Remove(clan.info.id);
			chats.Remove(clan.info.id);
			foreach (PublicProfile member in clan.members)
			{
				member.clan = null;
				PushProfile(Players[member.id]);
			}
		}

		/// <summary>
		/// ClanChatSpeak(text): a line of the player's clan chat, sent to its members online
		/// (ClanChatNew).
		/// </summary>
		void ClanChatSpeak(Client client, Message message)
		{
			Clan clan = ClanOf(client.Profile);
			if (clan == null) return;
			var line = new ClanChatMessage { timestamp = StringDate.String(DateTime.UtcNow), sender = client.Profile.pub, text = message.GetString(0) };
			Of(chats, clan.info.id).Add(line);
			Push(Members(clan), MessageOf(Model.Clans.NEW_CHAT_MESSAGE, line));
		}

		/// <summary>
		/// Tells the player's clan mates online that the player came online or left
		/// (ClanMemberOnline(player id, online)).
		/// </summary>
		void ClanMateOnline(string id, bool isOnline)
		{
			Clan clan = ClanOf(Players[id]);
			if (clan == null) return;
			Push(Members(clan).Where(m => m != id), Message.Create("ClanMemberOnline", id, isOnline));
		}

		/// <summary>
		/// ClanQuestStart: the player takes the clan's boss fight, if the quest is on, the player was
		/// in the clan when its level started, no other member holds the fight (CLAN_BOSS_LOCK_TIME)
		/// and the player's wait since the last fight (CLAN_BOSS_WAIT_HOURS) is over. The player's
		/// own fight starts from the boss's health. ClanQuestStart(QuestRequestResult); when OK the
		/// player's profile and, to the members, the clan holding the lock.
		/// </summary>
		void ClanQuestStart(Client client, Message message)
		{
			PlayerProfileData player = client.Profile;
			Clan clan = ClanOf(player);
			DateTime now = DateTime.UtcNow;
			QuestRequestResult result = QuestRequestResult.InternalError;
			if (clan != null)
			{
				Model.Clans.ValidateClanQuest(Content, clan);
				ClanQuestProgress quest = clan.clanQuest;
				result = now < quest.started || now >= quest.finished ? QuestRequestResult.TimedOut
					: player.clanJoinDate > quest.levelStarted ? QuestRequestResult.JustJoinedClan
					: clan.clanQuestCurrentUser != player.pub.id && now - clan.clanQuestLock <= TimeSpan.FromSeconds(Content.Globals.GetFloat("CLAN_BOSS_LOCK_TIME"))
						? QuestRequestResult.LockTaken
					: now - player.clanQuestLastTaken < TimeSpan.FromHours(Content.Globals.GetFloat("CLAN_BOSS_WAIT_HOURS")) ? QuestRequestResult.OnWaitTime
					: QuestRequestResult.OK;
			}
			client.Send(Model.Clans.START_CLAN_QUEST, (int)result);
			if (result == QuestRequestResult.OK)
			{
				clan.clanQuestLock = now;
				clan.clanQuestCurrentUser = player.pub.id;
				player.clanQuestLastTaken = now;
				player.clanQuest = clan.clanQuest.Copy();
				SendProfile(client);
				PushClan(clan);
			}
		}

		/// <summary>
		/// The end of a player's clan boss fight (the battle calls it with the boss's health when the
		/// fight ended): Model.Clans.CommitQuestStatus adds the damage to the player's contribution,
		/// reaches the milestones crossed and moves to the next boss when this one died. The lock is
		/// freed and the members online get the change (ClanQuestAttemptReturn(ClanQuestUpdate)), and the
		/// clan when a new level started.
		/// </summary>
		public void CommitClanQuestFight(PlayerProfileData player, int bossHealth)
		{
			lock (this)
			{
				Clan clan = ClanOf(player);
				if (clan == null || player.clanQuest == null) return;
				player.clanQuest.bossHealth = Math.Max(0, bossHealth);
				DateTime levelStarted = clan.clanQuest.levelStarted;
				ClanQuestUpdate update = Model.Clans.CommitQuestStatus(clan.clanQuest, player, Content);
				Model.Clans.RemoveLock(clan);
				player.clanQuest = null;
				Push(Members(clan), MessageOf(Model.Clans.CLAN_QUEST_ATTEMPT_END, update));
				if (clan.clanQuest.levelStarted != levelStarted)
				{
					PushClan(clan);
				}
			}
		}

		/// <summary>
		/// ClanClaimQuestReward: the boss rewards the player has not had (Model.Clans.CheckQuestReward)
		/// are given; the answer is the same type (Bundle).
		/// </summary>
		void ClanClaimQuestReward(Client client, Message message)
		{
			PlayerProfileData player = client.Profile;
			Clan clan = ClanOf(player);
			var reward = new Bundle();
			if (clan != null && Model.Clans.CheckQuestReward(player, clan, Content, ref reward))
			{
				Model.Profile.Reward(reward, player, Content, "Earn_ClanBoss");
			}
			player.clanQuestLastCheck = DateTime.UtcNow;
			Reply(client, Model.Clans.CLAIM_QUEST_REWARD, reward);
		}
	}
}
