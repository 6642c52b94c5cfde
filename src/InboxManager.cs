using System.Collections.Generic;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The player's clan inbox (ClanInbox at the start, then each ClanInboxNew). What came during the
/// game is unread until a screen showing it marks it read.
/// </summary>
public class InboxManager : MonoBehaviour
{
	public static InboxManager Instance { get; private set; }

	public List<ClanInboxMessage> Messages = new List<ClanInboxMessage>();

	readonly List<ClanInboxMessage> unread = new List<ClanInboxMessage>();

	public int Unread { get { return unread.Count; } }

	void Awake()
	{
		// Keeps a single instance across scene loads; later copies destroy themselves.
		if (Instance != null)
			Destroy(gameObject);
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		ClientSession.instance.OnMessage += OnMessage;
		ClientSession.instance.Send(Model.Clans.INBOX);
	}

	void OnDestroy()
	{
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	/// <summary>
	/// A filter holds the kinds of entry shown (Model.Clans.INBOX_*); an empty one shows all.
	/// </summary>
	public static bool Shows(string[] filter, ClanInboxMessage msg)
	{
		return filter.Length == 0 || filter.Contains(msg.msg);
	}

	public void MarkAsRead(string[] filter)
	{
		unread.RemoveAll(msg => Shows(filter, msg));
	}

	void OnMessage(Message m)
	{
		if (m.Type == Model.Clans.INBOX_ANSWER)
		{
			var list = new ClanInboxList();
			list.ParseFromMessage(m);
			Messages = list.msgs;
			unread.Clear();
		}
		else if (m.Type == Model.Clans.NEW_INBOX_MESSAGE)
		{
			var msg = new ClanInboxMessage();
			msg.ParseFromMessage(m);
			Messages.Add(msg);
			unread.Add(msg);
		}
	}
}
