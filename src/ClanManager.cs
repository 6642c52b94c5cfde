using System;
using System.Collections.Generic;
using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The player's clan. It follows the profile: a clan the profile names is loaded (ClanLoad) and
/// kept in clan once its ClanLoadAnswer comes, then CLAN_DATA_LOADED and CLAN_QUEST_REFRESH are
/// broadcast, and CLAN_CREATED or CLAN_JOINED for a clan the player entered since the game started;
/// a clan the profile no longer names (left, kicked, disbanded) gives CLAN_YOU_LEFT. It sends the
/// clan actions the screens broadcast (CLAN_JOIN, CLAN_JOIN_REQUEST, CLAN_INVITE) and the promote
/// and demote of a member. The server tells every member of a promote or demote, of a new
/// clan info, of a boss fight's end and of a member coming online or leaving, applied here to the
/// clan and broadcast.
/// </summary>
public class ClanManager : MonoBehaviour
{
	/// <summary>
	/// How long a join request or an invite to the same clan or player counts as recent.
	/// </summary>
	const double RECENT_ACTIVITY_SECONDS = 3600;

	public static ClanManager Instance { get; private set; }

	public Clan clan;

	public bool clan_loaded
	{
		get { return clan != null; }
	}

	// The clan the profile names, and whether a profile was seen before.
	string clanId;
	bool profileSeen;
	MessengerEventsEnum? announce;
	readonly Dictionary<string, DateTime> activity = new Dictionary<string, DateTime>();

	void Awake()
	{
		// Keeps a single instance across scene loads; later copies destroy themselves.
		if (Instance != null)
			Destroy(gameObject);
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			Messenger<string>.AddListener(MessengerEventsEnum.CLAN_JOIN, Join);
			Messenger<string>.AddListener(MessengerEventsEnum.CLAN_JOIN_REQUEST, JoinRequest);
			Messenger<string>.AddListener(MessengerEventsEnum.CLAN_INVITE, Invite);
		}
	}

	void Start()
	{
		ClientSession.instance.OnMessage += OnMessage;
	}

	void OnDestroy()
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_JOIN, Join);
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_JOIN_REQUEST, JoinRequest);
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_INVITE, Invite);
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	/// <summary>
	/// True when the action ("joinrequest" + clan id, "invite" + player id) was sent within the
	/// last hour.
	/// </summary>
	public bool recentActiviy(string key)
	{
		DateTime sent;
		return activity.TryGetValue(key, out sent) && (CurrentServerTime.Instance.now() - sent).TotalSeconds < RECENT_ACTIVITY_SECONDS;
	}

	void Join(string id)
	{
		ClientSession.instance.Send(Model.Clans.JOIN, id);
	}

	void JoinRequest(string id)
	{
		activity["joinrequest" + id] = CurrentServerTime.Instance.now();
		ClientSession.instance.Send(Model.Clans.JOIN_REQUEST, id);
	}

	void Invite(string playerId)
	{
		activity["invite" + playerId] = CurrentServerTime.Instance.now();
		ClientSession.instance.Send(Model.Clans.INVITE, playerId);
	}

	public void Promote(string playerId)
	{
		ClientSession.instance.Send(Model.Clans.PROMOTE_PLAYER, playerId);
	}

	public void Demote(string playerId)
	{
		ClientSession.instance.Send(Model.Clans.DEMOTE_PLAYER, playerId);
	}

	void OnMessage(Message m)
	{
		switch (m.Type)
		{
			case "ProfileLoaded":
				ProfileLoaded();
				break;
			case Model.Clans.CREATE_CLAN:
				DynamicPanelsController.Instance.hideLoading();
				if ((Model.Clans.MessageResult)m.GetInt(0) == Model.Clans.MessageResult.Success)
					announce = MessengerEventsEnum.CLAN_CREATED;
				break;
			case Model.Clans.JOIN_ANSWER:
				if ((Model.Clans.MessageResult)m.GetInt(0) != Model.Clans.MessageResult.Success)
					DynamicPanelsController.Instance.hideLoading();
				break;
			case Model.Clans.LOAD_CLAN_ANSWER:
				var loaded = new Clan();
				loaded.ParseFromMessage(m);
				if (loaded.info.id == clanId)
				{
					clan = loaded;
					Messenger.Broadcast(MessengerEventsEnum.CLAN_DATA_LOADED);
					Messenger.Broadcast(MessengerEventsEnum.CLAN_QUEST_REFRESH);
					if (announce.HasValue)
					{
						var done = announce.Value;
						announce = null;
						Messenger.Broadcast(done);
					}
				}
				break;
			case Model.Clans.KICKED:
				if (m.GetString(0) == clanId)
					Left();
				break;
			case Model.Clans.PROMOTE_PLAYER:
			case Model.Clans.DEMOTE_PLAYER:
				CredentialsChanged(m.GetString(0), m.GetBoolean(1), m.Type == Model.Clans.PROMOTE_PLAYER);
				break;
			case Model.Clans.UPDATE_INFO:
				var update = new ClanInfoUpdate();
				update.ParseFromMessage(m);
				if (clan != null && update.info.id == clan.info.id)
				{
					clan.info = update.info;
					Model.Clans.updatePlayerClanInfo(PlayerProfile.Instance.data, update.info);
					Messenger.Broadcast(MessengerEventsEnum.CLAN_INFO_UPDATED);
				}
				break;
			case Model.Clans.CLAN_QUEST_ATTEMPT_END:
				var quest = new ClanQuestUpdate();
				quest.ParseFromMessage(m);
				if (clan != null)
				{
					Model.Clans.UpdateQuestStatus(clan.clanQuest, quest);
					Model.Clans.RemoveLock(clan);
					Messenger.Broadcast(MessengerEventsEnum.CLAN_QUEST_REFRESH);
				}
				break;
			case "ClanMemberOnline":
				PublicProfile member = clan != null ? clan.members.Find(p => p.id == m.GetString(0)) : null;
				if (member != null)
				{
					member.is_online = m.GetBoolean(1);
					Messenger<string, bool>.Broadcast(MessengerEventsEnum.CLAN_MEMBER_ONLINE_STATUS, member.id, member.is_online);
				}
				break;
		}
	}

	/// <summary>
	/// A clan the profile names for the first time is loaded; a clan entered after the first
	/// profile is announced once it is loaded.
	/// </summary>
	void ProfileLoaded()
	{
		PlayerClan named = PlayerProfile.Instance.data.pub.clan;
		string id = named != null ? named.id : null;
		if (id != clanId)
		{
			if (id == null)
			{
				Left();
			}
			else
			{
				clanId = id;
				if (profileSeen && !announce.HasValue)
					announce = MessengerEventsEnum.CLAN_JOINED;
				ClientSession.instance.Send(Model.Clans.LOAD_CLAN, id);
			}
		}
		profileSeen = true;
	}

	void Left()
	{
		clanId = null;
		clan = null;
		// ClanKicked comes before the profile: the screens see the player without a clan at once.
		PlayerProfile.Instance.data.pub.clan = null;
		Messenger.Broadcast(MessengerEventsEnum.CLAN_YOU_LEFT);
	}

	void CredentialsChanged(string playerId, bool done, bool promoted)
	{
		PublicProfile member = clan != null ? clan.members.Find(p => p.id == playerId) : null;
		if (done && member != null)
		{
			if (promoted)
			{
				Model.Clans.promote(clan, member);
				Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_PROMOTE, playerId);
			}
			else
			{
				Model.Clans.demote(clan, member);
				Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_DEMOTE, playerId);
			}
		}
	}
}
