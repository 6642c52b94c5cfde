/*
 * Holds the shared clan rules and message vocabulary: request and inbox type strings,
 * inbox-to-stored-code mapping, role checks, promotion and demotion across the admin, co-admin and
 * elder lists, inbox spam detection, and the boss-quest cycle. The boss cycle runs through
 * ValidateClanQuest, which archives a finished quest into prevClanQuest and starts the current
 * round's fight; CommitQuestStatus, which turns a player's fight result into damage, contribution
 * and milestone reward events and returns an update; UpdateQuestStatus, which applies such an
 * update to another quest copy; and CheckQuestReward with GetQuestReward, which pay out events
 * newer than the player's last check. Reward events live for CLAN_BOSS_REWARD_EXPIRES_HOURS
 * (default 24), and several of these methods prune or filter them against DateTime.UtcNow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ServiceMessages;
using UnityEngine;
using Random = UnityEngine.Random;
using InGame;
using Lanes;
using InGame.Utils;

namespace Model
{
    #region version1

public static class Clans
{
	#region Constants

	public enum MessageResult
	{
		Success,
		InternalError,
		ClanFull,
		ClanNotFound,
		InvalidRequest,
		AlreadyInAClan,
		BadCredentials
	}

	public enum QuestRequestResult
	{
		OK,
		InternalError,
		LockTaken,
		OnWaitTime,
		JustJoinedClan,
		TimedOut
	}

	/// <summary>
	/// Declaration order is not rank order (CO_ADMIN comes before MEMBER), so compare values by
	/// name rather than numerically.
	/// </summary>
	public enum Credentials
	{
		NOT_MEMBER,
		CO_ADMIN,
		MEMBER,
		ADMIN,
        ELDER
	}
	
	public enum Access
	{
		PUBLIC,
		PRIVATE,
		HIDDEN
	}

	public enum ChatMessageType
	{
		PlainText = 0
	}

	public const string CLAN_RANK_POSITION = "ClanRank";
	public const string CLAN_RANK_LIST = "ClanRankList";
	public const string JOIN = "ClanJoin";
	public const string JOIN_ANSWER = "ClanJoinAnswer";
	public const string JOIN_REQUEST = "ClanJoinRequest";
	public const string JOIN_REQUEST_ACCEPTED = "ClanJoinRequestAccepted";
	public const string JOIN_REQUEST_LIST = "ClanJoinRequestList";
	public const string LEAVE = "ClanLeave";
	public const string KICK = "ClanKick";
    public const string KICKED = "ClanKicked";

    public const string LOAD_CLAN = "ClanLoad";
	public const string LOAD_PLAYER_CLAN = "ClanLoadPlayer";
	public const string LOAD_CLAN_ANSWER = "ClanLoadAnswer";
	public const string SEARCH_CLAN = "ClanSearch";
	public const string SUGGEST_CLAN = "ClanSuggest";

	public const string UPDATE_INFO = "ClanUpdateInfo";
	public const string PROMOTE_PLAYER = "ClanPromotePlayer";
	public const string DEMOTE_PLAYER = "ClanDemotePlayer";
	public const string INVITE = "ClanInvite";

	public const string INBOX = "ClanInbox";
	public const string INBOX_READ = "ClanInboxRead";
	public const string CHAT_READ = "ClanChatRead";
	public const string INBOX_ANSWER = "ClanInboxAnswer";
	public const string INBOX_MESSAGE_ANSWER = "ClanInboxMessageAnswer";

	public const string CREATE_CLAN = "ClanCreate";
	public const string TERMINATE = "ClanTerminate";
	public const string UPDATE_PLAYER_CLAN_INFO = "ClanUpdatePlayerInfo";
		public const string FRIEND_CLAN_CHANGED = "ClanFriendClanChanged";

	public const string CHAT_LOG = "ClanGetChatLog";
	public const string CHAT_SPEAK = "ClanChatSpeak";
	public const string NEW_CHAT_MESSAGE = "ClanChatNew";
	public const string NEW_INBOX_MESSAGE = "ClanInboxNew";
	public const string DELETE_INBOX_MESSAGES = "ClanInboxDelete";

	// BOSSES
	public const string START_CLAN_QUEST = "ClanQuestStart";
	public const string PAY_TO_RETRY_QUEST = "ClanQuestPayToRetry";
	public const string CLAIM_QUEST_REWARD = "ClanClaimQuestReward";
	public const string CLAN_QUEST_ATTEMPT_START = "ClanQuestAttemptStart";
	public const string CLAN_QUEST_ATTEMPT_END = "ClanQuestAttemptReturn";

	public const string INBOX_REQUEST = "Request";
	public const string INBOX_INVITE = "Invite";
	public const string INBOX_GEMS = "Gems";
	public const string INBOX_SPOILS = "Spoils";
	public const string INBOX_CLAN_CREATED = "ClanCreated";
	public const string INBOX_CLAN_BANNER_UPDATE = "ClanBanner";
	public const string INBOX_CLAN_DESCRIPTION_UPDATE = "ClanDescription";
	public const string INBOX_CLAN_VISIBILITY_UPDATE = "ClanVisibility";
	public const string INBOX_MEMBER_CREDENTIALS = "MemberCredentials";
	public const string INBOX_MEMBER_JOINED = "MemberJoined";
	public const string INBOX_MEMBER_LEFT = "MemberLeft";
	public const string INBOX_MEMBER_KICKED = "MemberKicked";
    public const string INBOX_PLAYER_KICKED = "PlayerKicked";
	public const string INBOX_PLAYER_LEFT = "PlayerLeft";
	public const string INBOX_CLAN_TERMINATED = "ClanTerminated";
	public const string INBOX_CLAN_PLAYER_TERMINATED = "ClanPlayerTerminated";
	public const string INBOX_DEV_GEMS = "DevGems";
	public const string INBOX_DEV_TEXT = "DevText";

    //How many images are in the banners for each category
    public const int BANNER_MAX_FRAMES = 6;
    public const int BANNER_MAX_ICONS = 15;
    public const int BANNER_MAX_BG = 17;
    public const string NO_BANNER = "0-0-0";

    /// <summary>
    /// Maps an inbox message type to the code name it is stored under; several types collapse onto
    /// INFO or PLAYER_INFO, and any string not listed is returned unchanged.
    /// </summary>
    public static string InboxToDBMsg(string inboxMsg) {
        switch(inboxMsg) {
            case INBOX_REQUEST:          return ServiceRoomMessageCodes.JOIN_REQUEST.ToString();
            case INBOX_INVITE:           return ServiceRoomMessageCodes.INVITE.ToString();
            case INBOX_GEMS:             return ServiceRoomMessageCodes.GEMS.ToString();
            case INBOX_CLAN_CREATED:     return ServiceRoomMessageCodes.INFO.ToString();
            case INBOX_CLAN_BANNER_UPDATE:return ServiceRoomMessageCodes.INFO.ToString();
            case INBOX_CLAN_DESCRIPTION_UPDATE:return ServiceRoomMessageCodes.INFO.ToString();
            case INBOX_CLAN_TERMINATED:  return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_CLAN_VISIBILITY_UPDATE:
                                         return ServiceRoomMessageCodes.INFO.ToString();
            case INBOX_MEMBER_CREDENTIALS:return ServiceRoomMessageCodes.CREDENTIALS.ToString();
            case INBOX_MEMBER_JOINED:    return ServiceRoomMessageCodes.INFO.ToString();
            case INBOX_MEMBER_LEFT:      return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_MEMBER_KICKED:    return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_PLAYER_KICKED:    return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_PLAYER_LEFT:      return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_CLAN_PLAYER_TERMINATED:
                                         return ServiceRoomMessageCodes.PLAYER_INFO.ToString();
            case INBOX_DEV_GEMS:         return ServiceRoomMessageCodes.DEV_GEMS.ToString();
            case INBOX_DEV_TEXT:         return ServiceRoomMessageCodes.DEV_TEXT.ToString();
            case INBOX_SPOILS:           return ServiceRoomMessageCodes.SPOILS.ToString();
        }
        return inboxMsg;
    }

    private enum ServiceRoomMessageCodes
    {
        JOIN_REQUEST,
        INFO,
        CREDENTIALS,
        VISIBILITY,
        INVITE,
        GEMS,
        PLAYER_INFO,
        DEV_GEMS,
        DEV_TEXT,
        SPOILS
    }
	
	/// <summary>
	/// Bits combine to report several changed fields at once, e.g. Name | Banner is 3 and
	/// Description | Flag is 20; Nothing (0) means no field changed.
	/// </summary>
	[Flags]
	public enum UpdateInfo
	{
		Nothing		= 0,
		Name		= 1 << 0,
		Banner		= 1 << 1,
		Description	= 1 << 2,
		Visibility	= 1 << 3,
        Flag        = 1 << 4
	}
	
	/// <summary>
	/// The quoted separators make ':' and '/' literal, so parsing does not depend on the current
	/// culture's separators; the order is time first, then day, month and year.
	/// </summary>
	public const string DATE_FORMAT = "HH':'mm':'ss dd'/'MM'/'yyyy";

	#endregion
	
	/// <summary>
	/// A player with no clan is refused before the credential check runs, so CredentialsUtils only
	/// sees real clan credentials.
	/// </summary>
	public static bool CanManage(PlayerProfileData admin) {
		return admin.pub.clan != null && CredentialsUtils.CanManage(admin.pub.clan.credentials);
	}

	public static bool CanSendInvites(PlayerProfileData admin, Access clanType) {
		return admin.pub.clan != null && CredentialsUtils.CanSendInvites(admin.pub.clan.credentials, clanType);
	}

	public static bool isAdmin(string admin, string clan_admin) { return admin == clan_admin; } 

	public static bool hasClan(PublicProfile player) {
		if (player.clan == null)
			return false;
		return true;
	}

	public static bool isClanMate(Clan clan, PublicProfile player) {
		return clan != null && clan.members.Any(u => u.id == player.id);
	}

	public static bool isClanMate(Clan clan, string friendId) {
		if (clan == null) return false;
		var member = clan.members.Find(u => u.id == friendId);
		return member != null;
	}

	public static bool isInAnotherClan(Clan clan, PublicProfile player) {
		return isClanMate(clan, player);
	}

	public static bool isMyClan(string clan_id, PublicProfile player) {
		if (player.clan == null)
			return false;
		return player.clan.id == clan_id;
	}

	/// <summary>
	/// Strictly less than capacity: a clan with maxCapacity 50 and 50 members has no room.
	/// </summary>
	public static bool hasCapacity(Clan clan) {
		return clan.members.Count < clan.info.maxCapacity;
	}

	public static void updatePlayerClanInfo(PlayerProfileData player, ClanInfo info) {
		player.pub.clan.name = info.name;
        player.pub.clan.banner = info.banner;
	}

	public static void Validate(PlayerProfileData player) {
		if (player.pub.clan == null) { }
	}

	/// <summary>
	/// Returns a text id for a role; NOT_MEMBER and MEMBER both fall through to the member text.
	/// </summary>
	public static string Role(Credentials role) {
		switch (role) {
		case Credentials.ADMIN:
			return "TID_GEN_LEADER";
		case Credentials.CO_ADMIN:
			return "TID_GEN_COLEADER";
		case Credentials.ELDER:
			return "TID_GEN_ELDER";
		}
		return "TID_GEN_MEMBER";
	}

	public static string Visibility(Access access) {
		switch (access) {
		case Access.HIDDEN:
			return "TID_GEN_HIDEN";
		case Access.PRIVATE:
			return "TID_GEN_PRIVATE";
		}
		return "TID_GEN_PUBLIC";
	}

	/// <summary>
	/// The admin check runs first, then co-admins, then elders, so an id present in several lists
	/// gets the highest matching role; any other id, member or not, is reported as MEMBER.
	/// </summary>
	public static Credentials getUserCredentials(Clan clan, PublicProfile member) {
		if (clan.admin == member.id) return Credentials.ADMIN;
		if (clan.co_admins.Contains(member.id)) return Credentials.CO_ADMIN;
		if (clan.elders.Contains(member.id)) return Credentials.ELDER;
		return Credentials.MEMBER;
	}

	/// <summary>
	/// Sums each member's score; an empty member list gives 0.
	/// </summary>
	public static int getClanScore(Clan clan, MetaContentParser content) {
		int score = 0;
		foreach (var member in clan.members) {
			score += member.getPlayerScore(content, false);
		}
		return score;
	}

	/// <summary>
	/// Moves an id up one step: plain id to elder, elder to co-admin. Returns false for the admin
	/// or an existing co-admin. Rebuilding the target list through a HashSet keeps the id from
	/// appearing twice.
	/// </summary>
	public static bool promote(Clan clan, PublicProfile profile) {
		if (clan.admin == profile.id) return false;
		if (clan.co_admins.Contains(profile.id)) return false;
		if (clan.elders.Contains(profile.id)) {
			clan.elders.Remove(profile.id);
			var new_coads = new HashSet<string>(clan.co_admins);
			new_coads.Add(profile.id);
			clan.co_admins = new_coads.ToList();
			return true;
		}
		var new_elders = new HashSet<string>(clan.elders);
		new_elders.Add(profile.id);
		clan.elders = new_elders.ToList();
		return true;
	}

	/// <summary>
	/// Moves an id down one step: co-admin to elder, elder to no special role. Returns false for
	/// the admin and for an id in neither list.
	/// </summary>
	public static bool demote(Clan clan, PublicProfile profile) {
		if (clan.admin == profile.id) return false;
		if (clan.co_admins.Contains(profile.id)) {
			clan.co_admins.Remove(profile.id);
			var new_elders = new HashSet<string>(clan.elders);
			new_elders.Add(profile.id);
			clan.elders = new_elders.ToList();
			return true;
		}
		if (clan.elders.Contains(profile.id)) {
			clan.elders.Remove(profile.id);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rank is zero-based after sorting by contribution, highest first; the sort is stable, so ties
	/// keep their stored order. A user with no contribution entry gets null.
	/// </summary>
	public static Bundle GetContributionBonus(string userId, ClanQuestProgress progress, MetaContentParser content) {
		var topContributor = progress.contribution
			.OrderByDescending(c => c.contribution)
			.IndexOf(c => c.userId == userId);
		return (topContributor < 0) ? null : RewardForTopContributor(topContributor, content);
	}

	/// <summary>
	/// Looks up "bossContributorTop" plus the rank, e.g. rank 0 gives "bossContributorTop0"; ranks
	/// without their own bundle fall back to "bossContributorDefault", and null is returned when
	/// neither exists.
	/// </summary>
	public static Bundle RewardForTopContributor(int top, MetaContentParser content) {
		var bundleName = "bossContributorTop" + top;
		return content.bundles.ContainsKey(bundleName) ? content.bundles[bundleName] : (content.bundles.ContainsKey("bossContributorDefault") ? content.bundles["bossContributorDefault"] : null);
	}

	/// <summary>
	/// Adds unseen boss rewards into reward, which must already be non-null, and returns whether
	/// anything was added. Each quest pays only if it changed after the player's last check and the
	/// player joined no later than its current level began, so a player who joined mid-level gets
	/// nothing for that quest. The contribution bonus comes only from the previous, archived quest.
	/// </summary>
	public static bool CheckQuestReward(PlayerProfileData playerProfile, Clan clan, MetaContentParser content, ref Bundle reward) {
		var updated = false;
		if (playerProfile.pub.clan != null && clan.members.Any(m => m.id == playerProfile.pub.id)) {
			if (clan.prevClanQuest != null && !string.IsNullOrEmpty(clan.prevClanQuest.id) &&
				    playerProfile.clanQuestLastCheck < clan.prevClanQuest.lastUpdated &&
				    playerProfile.clanJoinDate <= clan.prevClanQuest.levelStarted) {
				updated |= GetQuestReward(playerProfile.clanQuestLastCheck, clan.prevClanQuest, content, ref reward);
				// Check if the player was in the top contributors
				var contributionBonus = GetContributionBonus(playerProfile.pub.id, clan.prevClanQuest, content);
				reward.AddAssign(contributionBonus);
				if (contributionBonus != null) updated = true;
			}
			if (clan.clanQuest != null && playerProfile.clanQuestLastCheck < clan.clanQuest.lastUpdated &&
				    playerProfile.clanJoinDate <= clan.clanQuest.levelStarted) {
				updated |= GetQuestReward(playerProfile.clanQuestLastCheck, clan.clanQuest, content, ref reward);
			}
		}
		return updated;
	}

	/// <summary>
	/// Pays one coin amount per reward event newer than lastCheck and younger than the expiry
	/// window. Events are grouped by boss id and ordered by milestone; each adds bossReward bundle
	/// clanCoins[milestone]. Example: a boss whose bundle has clanCoins [10, 20, 30] and events for
	/// milestones 0 and 1 adds 10 and then 20.
	/// </summary>
	public static bool GetQuestReward(DateTime lastCheck, ClanQuestProgress progress, MetaContentParser content, ref Bundle reward) {
		bool updated = false;
		DateTime now = DateTime.UtcNow;
		var expiration = TimeSpan.FromHours(content.Globals.GetFloat("CLAN_BOSS_REWARD_EXPIRES_HOURS", 24));
		var recentRewardEvents = progress.rewardEvents.Where(re => lastCheck < re.timestamp && (now - re.timestamp) < expiration);
		var eventsByBoss = recentRewardEvents.GroupBy(re => re.id).Select(
			g => Tuple.Create(g.OrderBy(re => re.milestone), content.bossFights[g.Key])
		);
		foreach (var pair in eventsByBoss) {
			var usedBossFight = pair.Item2;
			var bonusBundle = content.bundles[usedBossFight.bossReward];
			var coinSeq = bonusBundle.clanCoins;
			foreach (var re in pair.Item1) {
				reward.clanCoins.Add(coinSeq[re.milestone]);
				updated = true;
			}
		}
		return updated;
	}

	#region Update info

	/// <summary>
	/// Same precedence as getUserCredentials, but ids outside the member list yield NOT_MEMBER.
	/// </summary>
	public static Credentials CredentialsOf(Clan clan, string userId) {
		return
			(clan.admin == userId) ? Credentials.ADMIN :
			(clan.co_admins.Contains(userId)) ? Credentials.CO_ADMIN :
			(clan.elders.Contains(userId)) ? Credentials.ELDER :
			(clan.members.Any(u => u.id == userId)) ? Credentials.MEMBER :
			Credentials.NOT_MEMBER;
	}

	/// <summary>
	/// Has no member list to check, so any id that is not admin, co-admin or elder is reported as
	/// MEMBER.
	/// </summary>
	public static Credentials CredentialsOf(ExtendedClanInfo clan, string userId) {
		return
			(clan.admin == userId) ? Credentials.ADMIN :
			(clan.co_admins.Contains(userId)) ? Credentials.CO_ADMIN :
			(clan.elders.Contains(userId)) ? Credentials.ELDER :
			Credentials.MEMBER;
	}

	#endregion

	#region Spam filter

	internal enum SpammableMessage
	{
		NotSpammable,
		Visibility,
		Description,
		Banner,
		Credentials,
		UserAddedOrLeft,
		JoinRequest,
		Invitation
	}

	/// <summary>
	/// Sorting newest first before grouping matters because GroupBy keeps source order inside each
	/// group, and the run detection below expects each group in descending timestamp order.
	/// Messages from a missing sender are keyed under "&lt;null&gt;".
	/// </summary>
	public static IEnumerable<ClanInboxMessage> FindSpammed(IEnumerable<ClanInboxMessage> msgs,
		double timeMargin) {
		return msgs
			.OrderByDescending(o => o.timestamp)
			.GroupBy(m => SpammableMessageCode(
				m.msg,
				m.sender != null ? m.sender.id : "<null>"
			)).SelectMany(
				g => FindSpammed(timeMargin, g)
			);
	}

	/// <summary>
	/// Join and leave notices by the same user share one key, so alternating joins and leaves count
	/// as repeats of each other. Visibility, description and banner keys ignore the user, so
	/// changes by different people are compared together. Other types get the NotSpammable key and
	/// are never reported.
	/// </summary>
	private static string SpammableMessageCode(string msgType, string userId) {
		switch (msgType) {
		case INBOX_MEMBER_LEFT:
		case INBOX_MEMBER_JOINED:
			return SpammableMessage.UserAddedOrLeft + ":" + userId;
        case INBOX_CLAN_VISIBILITY_UPDATE:
            return SpammableMessage.Visibility.ToString();
        case INBOX_CLAN_DESCRIPTION_UPDATE:
            return SpammableMessage.Description.ToString();
        case INBOX_CLAN_BANNER_UPDATE:
            return SpammableMessage.Banner.ToString();
        case INBOX_MEMBER_CREDENTIALS:
			return SpammableMessage.Credentials + ":" + userId;
        case INBOX_REQUEST:
			return SpammableMessage.JoinRequest + ":" + userId;
        case INBOX_INVITE:
			return SpammableMessage.Invitation + ":" + userId;
		}
		return SpammableMessage.NotSpammable.ToString();
	}

	/// <summary>
	/// The head is the newest message of a run. Later messages newer than head.timestamp -
	/// timeMargin are yielded as repeats. With a margin of 60 and a head at 1000, messages at 980
	/// and 950 are yielded, and one at 940 ends the run and heads the next.
	/// </summary>
	private static IEnumerable<ClanInboxMessage> FindSpammed(double timeMargin, IGrouping<string, ClanInboxMessage> g) {
		// The head of each run is never yielded. The message that breaks the inner loop stays
		// current and becomes the next head, so no message is skipped between runs.
		if (g.Key == SpammableMessage.NotSpammable.ToString()) yield break;

		using (var it = g.GetEnumerator()) {
			bool more = it.MoveNext();
			while (more) {
				var head = it.Current;
				while (more = it.MoveNext()) {
					var msg = it.Current;
					if (msg.timestamp <= head.timestamp - timeMargin) break;
					yield return msg;
				}
			}
		}
	}

	#endregion


	#region Bosses
	/// <summary>
	/// Copies an update into a local quest. The user's contribution is overwritten with the
	/// absolute value, not added to, so applying the same update twice gives the same result.
	/// Copies are stored so the update object is not shared.
	/// </summary>
	internal static void UpdateQuestStatus(ClanQuestProgress clanQuest, ClanQuestUpdate update) {
		if (clanQuest != null && update != null) {
			clanQuest.id = update.id;
			clanQuest.lastUpdated = update.lastUpdated;
			clanQuest.bossHealth = update.bossHealth;
			var userContribution = clanQuest.contribution.FirstOrDefault(
				c => c.userId == update.contribution.userId
			);
			if (userContribution != null) {
				userContribution.contribution = update.contribution.contribution;
			} else {
				clanQuest.contribution.Add(update.contribution.Copy());
			}

			if (update.rewardEvent != null) {
				clanQuest.rewardEvents.Add(update.rewardEvent.Copy());
			}
		}
	}

	/// <summary>
	/// Clears the quest lock by resetting its time to DateTime.MinValue and its holder to an empty
	/// string.
	/// </summary>
	public static void RemoveLock(Clan clan) {
		clan.clanQuestLock = DateTime.MinValue;
		clan.clanQuestCurrentUser = string.Empty;
	}

	/// <summary>
	/// Merges a player's finished attempt into the clan quest and returns an update with the new
	/// id, health, contribution and last reward event, or null when the player, the player's quest
	/// or the clan quest is missing. Damage is the stored health minus the player's reported
	/// health, e.g. 600 - 200 = 400, added to the player's running contribution. No contribution is
	/// recorded while the stored health is negative.
	/// </summary>
	internal static ClanQuestUpdate CommitQuestStatus(ClanQuestProgress clanQuest, PlayerProfileData user, MetaContentParser content) {
		if (user != null && user.clanQuest != null && clanQuest != null) {
			var update = new ClanQuestUpdate();
			if (clanQuest != null && clanQuest.bossHealth >= 0) {
				var damage = clanQuest.bossHealth - user.clanQuest.bossHealth;
				var userContribution = clanQuest.contribution.FirstOrDefault(c => c.userId == user.pub.id);
				if (userContribution != null) {
					userContribution.contribution += damage;
					update.contribution = userContribution.Copy();
				} else {
					update.contribution = new ClanQuestContribution {
						userId = user.pub.id,
						contribution = damage
					};
					clanQuest.contribution.Add(update.contribution.Copy());
				}
			}
			var currentBossFight = content.bossFights[clanQuest.id];
			// Milestones are percentages of base HP: "50,25,0" becomes 0.5, 0.25 and 0. With
			// bossBaseHp 1000 the thresholds are 500, 250 and 0. Stored health 600 and reported
			// health 200 cross 500 and 250, adding events for milestones 0 and 1; the update
			// carries only the last one (milestone 1).
			var milestonesString = content.Globals.GetString("BOSSFIGHT_REWARD_MILESTONES", "50,25,0");
			var milestones = milestonesString.RemoveChars(' ').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture) / 100).ToArray();
			for (int i = 0; i < milestones.Length; i++) {
				var milestoneHealth = milestones[i] * currentBossFight.bossBaseHp;
				// A negative stored health passes this check for every threshold, so any threshold
				// at or above the reported health yields an event.
				if (clanQuest.bossHealth < 0 || clanQuest.bossHealth > milestoneHealth) {
					if (user.clanQuest.bossHealth <= milestoneHealth) {
						ClanQuestRewardEvent ev = new ClanQuestRewardEvent {
							id = clanQuest.id,
							repeat = clanQuest.repeat,
							milestone = i,
							timestamp = DateTime.UtcNow
						};
						clanQuest.rewardEvents.Add(ev);
						update.rewardEvent = ev.Copy();
					}
				}
			}
			clanQuest.bossHealth = user.clanQuest.bossHealth;
			clanQuest.lastUpdated = DateTime.UtcNow;

			// then give next boss
			if (user.clanQuest.bossHealth == 0) {
				var nextBossFight =
					content.bossFights.Values.Where(b => b.round == currentBossFight.round && b.level > currentBossFight.level)
						.FirstInOrder(b => b.level)
					?? currentBossFight;
				InitBossFight(clanQuest, nextBossFight);
				clanQuest.levelStarted = DateTime.UtcNow;
				if (ReferenceEquals(nextBossFight, currentBossFight)) {
					clanQuest.repeat++;
				}
			}

			update.id = clanQuest.id;
			update.lastUpdated = clanQuest.lastUpdated;
			update.bossHealth = clanQuest.bossHealth;

			// Events older than the expiry window are dropped here, so the stored list only holds
			// events that GetQuestReward can still pay.
			var expiration = TimeSpan.FromHours(content.Globals.GetFloat("CLAN_BOSS_REWARD_EXPIRES_HOURS", 24));
			clanQuest.rewardEvents = clanQuest.rewardEvents.Where(
				re => DateTime.UtcNow - re.timestamp < expiration
			).ToList();

			return update;
		}
		return null;
	}

	private static void InitBossFight(ClanQuestProgress clanQuest, MetaContentParser.BossFight nextBossFight) {
		clanQuest.id = nextBossFight.id;
		clanQuest.bossHealth = nextBossFight.bossBaseHp;
	}

	/// <summary>
	/// Round index is the floor of elapsed time over round length. With 7-day rounds and 15 days
	/// elapsed, roundN is 2, which selects the third round value in ascending order; the fight
	/// returned is that round's lowest level.
	/// </summary>
	public static MetaContentParser.BossFight GetCurrentBossFight(DateTime now, MetaContentParser content, DateTime countStart, TimeSpan roundLength, out int roundN) {
		TimeSpan nowCountSpan = now - countStart;
		roundN = (int) Math.Floor((double) nowCountSpan.Ticks / (double) roundLength.Ticks);
		var fightsInCurrentRound = content.bossFights.Values.GroupBy(f => f.round).OrderBy(g => g.Key).ElementAtChecked(roundN);
		return fightsInCurrentRound.FirstInOrder(f => f.level);
	}

	/// <summary>
	/// Reads the first round start (parsed with DATE_FORMAT) and the round length in days from
	/// globals; a start string that does not match the format makes ParseExact throw.
	/// </summary>
	public static MetaContentParser.BossFight GetCurrentBossFight(DateTime now, MetaContentParser content, out int roundN) {
		var firstRoundStartString = content.Globals.GetString("CLAN_BOSS_FIRST_DATE");
		var firstRoundStart = DateTime.ParseExact(firstRoundStartString, DATE_FORMAT, CultureInfo.InvariantCulture);
		var roundLength = TimeSpan.FromDays(content.Globals.GetFloat("CLAN_BOSS_ROUND_LENGTH_DAYS"));
		return GetCurrentBossFight(now, content, firstRoundStart, roundLength, out roundN);
	}

	public static MetaContentParser.BossFight GetCurrentBossFight(DateTime now, MetaContentParser content) {
		int rounds;
		return GetCurrentBossFight(now, content, out rounds);
	}

	/// <summary>
	/// Returns true when the clan's quest data changed. When there is no quest or the current one
	/// has finished, it archives the old quest and starts the fight for the current round.
	/// </summary>
	internal static bool ValidateClanQuest(MetaContentParser content, Clan clan) {
		if (clan != null) {

			var rewardExpiration = TimeSpan.FromHours(content.Globals.GetFloat("CLAN_BOSS_REWARD_EXPIRES_HOURS", 24));
			var now = DateTime.UtcNow;
			if (clan.clanQuest == null || clan.clanQuest.finished < now) {
				if (clan.clanQuest != null) {
					// Remove contributions from people that left the clan
					clan.clanQuest.contribution = clan.clanQuest.contribution.Where(
						c => clan.members.Any(m => m.id == c.userId)
					).ToList();
					// Remove claim rewards as should disapear at the end of the quest.
					RemoveOldRewards(clan.clanQuest, rewardExpiration);
					// Move to last quest
					clan.prevClanQuest = clan.clanQuest.Copy();
					// Moving lastUpdated to now makes the archived quest newer than every player's
					// last check, which lets CheckQuestReward pay its remaining rewards.
					clan.prevClanQuest.lastUpdated = DateTime.UtcNow; //Update to say that it should be seen.
				} else {
					clan.prevClanQuest = null;
				}

				var firstRoundStartString = content.Globals.GetString("CLAN_BOSS_FIRST_DATE");
				var firstRoundStart = DateTime.ParseExact(firstRoundStartString, DATE_FORMAT, CultureInfo.InvariantCulture);
				var roundLength = TimeSpan.FromDays(content.Globals.GetFloat("CLAN_BOSS_ROUND_LENGTH_DAYS"));
				int roundN;
				var nextBossFight = GetCurrentBossFight(now, content, firstRoundStart, roundLength, out roundN);
				clan.clanQuest = new ClanQuestProgress();
				InitBossFight(clan.clanQuest, nextBossFight);
				// The quest covers its whole round: with 7-day rounds and roundN 2 it starts 14
				// days after the first round start and finishes at day 21, so it is replaced when
				// that round ends.
				clan.clanQuest.started = firstRoundStart + TimeSpan.FromTicks(roundLength.Ticks * roundN);
				clan.clanQuest.finished = firstRoundStart + TimeSpan.FromTicks(roundLength.Ticks * (roundN + 1));
				clan.clanQuest.lastUpdated = now;
				clan.clanQuest.levelStarted = now;
				return true;
			} else {
				// Removes old rewards
				bool updated = false;
				// Remove claim rewards as should disapear at the end of the quest.
				updated |= RemoveOldRewards(clan.clanQuest, rewardExpiration);
				updated |= RemoveOldRewards(clan.prevClanQuest, rewardExpiration);
				return updated;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when at least one reward event was older than the expiry and got removed;
	/// a null quest returns false.
	/// </summary>
	private static bool RemoveOldRewards(ClanQuestProgress clanQuest, TimeSpan rewardExpiration) {
		if (clanQuest != null) {
			var validRewardEvents = clanQuest.rewardEvents.Where(
				re => DateTime.UtcNow - re.timestamp < rewardExpiration
			);
			if (!validRewardEvents.SequenceEqual(clanQuest.rewardEvents)) {
				clanQuest.rewardEvents = validRewardEvents.ToList();
				return true;
			}
		}
		return false;
	}

	public static int CostToRetryQuest(MetaContentParser content, PlayerProfileData profile, DateTime now) {
		bool ended;
		return CostToRetryQuest(content, profile, now, out ended);
	}

	/// <summary>
	/// secondsLeft is the wait time minus the time since the last attempt: with a 4-hour wait and
	/// an attempt 1 hour ago it is 10800. Past the wait it is negative. The cast to int drops the
	/// fraction before Economy.Cost prices it with the multiplier and exponent.
	/// </summary>
	private static int CostToRetryQuest(MetaContentParser content, PlayerProfileData profile, DateTime now, out bool ended) {
		DateTime lastTaken = profile.clanQuestLastTaken;
		TimeSpan delta = now - lastTaken;
		double secondsLeft = (TimeSpan.FromHours(content.Globals.GetFloat("CLAN_BOSS_WAIT_HOURS", 0)) - delta).TotalSeconds;
		ended = secondsLeft >= 0;
		return Economy.Cost((int) secondsLeft,
			content.Globals.GetFloat("TIME_COST_CLAN_BOSS_RETRY_MULTIPLIER"),
			content.Globals.GetFloat("TIME_COST_CLAN_BOSS_RETRY_EXPONENT")
		);
	}

	/// <summary>
	/// Charges only when the player has enough gems and wait time remains (ended is true while
	/// secondsLeft is at least 0). Otherwise nothing changes. Resetting the last attempt to
	/// DateTime.MinValue puts the next wait far in the past, so the player can retry at once.
	/// </summary>
	internal static void PayToRetryQuest(MetaContentParser content, PlayerProfileData profile, DateTime now) {
		bool ended;
		var cost = CostToRetryQuest(content, profile, now, out ended);
		if (profile.gems >= cost) {
			if (ended) {
				profile.clanQuestLastTaken = DateTime.MinValue;
				profile.SubstractGems(cost, "Spend_RetryBoss");
			}
		}
	}
	#endregion

}

#endregion // version1
}
