using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;
using StringDate = Common.StringDate;

/// <summary>
/// The chat of the player's clan: loaded (ClanGetChatLog) when a clan is loaded that is not the one
/// it holds, then each new line the server sends (ClanChatNew) is added; null without a clan.
/// </summary>
public class ClanChatManager : MonoBehaviour
{
	public static ClanChatManager Instance { get; private set; }

	public ClanChatLog Messages { get; private set; }

	string clanId;

	void Awake()
	{
		// Keeps a single instance across scene loads; later copies destroy themselves.
		if (Instance != null)
			Destroy(gameObject);
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			Messenger.AddListener(MessengerEventsEnum.CLAN_DATA_LOADED, ClanLoaded);
			Messenger.AddListener(MessengerEventsEnum.CLAN_YOU_LEFT, Left);
		}
	}

	void Start()
	{
		ClientSession.instance.OnMessage += OnMessage;
	}

	void OnDestroy()
	{
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_DATA_LOADED, ClanLoaded);
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_YOU_LEFT, Left);
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	/// <summary>
	/// The lines of the other members newer than the player's last look at the chat.
	/// </summary>
	public int Unread
	{
		get
		{
			if (Messages == null) return 0;
			var data = PlayerProfile.Instance.data;
			return Messages.msgs.Count(msg => msg.sender.id != data.pub.id && StringDate.DateTime(msg.timestamp) > data.last_chat_check);
		}
	}

	public void Speak(string text)
	{
		ClientSession.instance.Send(Model.Clans.CHAT_SPEAK, text);
	}

	/// <summary>
	/// The player has seen the chat: now is the last look, here and on the server. The server's
	/// clock as known here lags by the login's delay, so the last look is at least the newest
	/// line's time: every line shown has been seen.
	/// </summary>
	public void MarkRead()
	{
		var seen = CurrentServerTime.Instance.now();
		if (Messages != null && Messages.msgs.Count > 0)
		{
			var newest = Messages.msgs.Max(msg => StringDate.DateTime(msg.timestamp));
			seen = newest > seen ? newest : seen;
		}
		PlayerProfile.Instance.data.last_chat_check = seen;
		ClientSession.instance.Send(Model.Clans.CHAT_READ);
	}

	void ClanLoaded()
	{
		if (ClanManager.Instance.clan.info.id != clanId)
		{
			clanId = ClanManager.Instance.clan.info.id;
			Messages = null;
			ClientSession.instance.Send(Model.Clans.CHAT_LOG);
		}
	}

	void Left()
	{
		clanId = null;
		Messages = null;
	}

	void OnMessage(Message m)
	{
		if (m.Type == Model.Clans.CHAT_LOG)
		{
			var log = new ClanChatLog();
			log.ParseFromMessage(m);
			Messages = log;
		}
		else if (m.Type == Model.Clans.NEW_CHAT_MESSAGE && Messages != null)
		{
			var line = new ClanChatMessage();
			line.ParseFromMessage(m);
			Messages.msgs.Add(line);
		}
	}
}
