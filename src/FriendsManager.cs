using System;
using System.Collections.Generic;
using System.Linq;
using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The player's friend lists as the server keeps them: friends, players whose friend request waits
/// for an answer, and blocked players. ListRefresh asks for them; the server also sends them again
/// when another player changes them (a request, an accept, a block, an unfriend), and tells when a
/// friend comes online or leaves.
/// </summary>
public class FriendsManager : MonoBehaviour
{
	public enum ProfileType
	{
		Request,
		Friend,
		Blocked
	}

	public static FriendsManager Instance { get; private set; }

	/// <summary>
	/// Raised when a friend comes online or leaves.
	/// </summary>
	public event Action OnlineChanged;

	public bool FriendsLoaded { get; private set; }

	public List<FriendProfile> Friends = new List<FriendProfile>();
	public List<FriendProfile> Requests = new List<FriendProfile>();
	public List<FriendProfile> Blocked = new List<FriendProfile>();

	// Friends who were challenged and have not answered yet.
	readonly HashSet<string> challenged = new HashSet<string>();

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
	}

	void OnDestroy()
	{
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	/// <summary>
	/// Asks the server for the lists; FRIENDS_REFRESH tells when they are here.
	/// </summary>
	public void ListRefresh()
	{
		ClientSession.instance.Send("FriendsList");
	}

	/// <summary>
	/// Tells the screens that the lists changed.
	/// </summary>
	public void NotifyRefresh()
	{
		Messenger.Broadcast(MessengerEventsEnum.FRIENDS_REFRESH);
	}

	public bool IsFriendOnline(string id)
	{
		return Friends.Any(f => f.id == id && f.is_online);
	}

	public bool IsFriendBusy(string id)
	{
		return challenged.Contains(id);
	}

	public void SetFriendChallenged(string id, bool value)
	{
		if (value) challenged.Add(id);
		else challenged.Remove(id);
	}

	void OnMessage(Message message)
	{
		if (message.Type == "FriendsListAnswer")
		{
			var lists = new FriendsList();
			lists.ParseFromMessage(message);
			Requests = lists.requests;
			Friends = lists.friends;
			Blocked = lists.blocked;
			FriendsLoaded = true;
			NotifyRefresh();
		}
		else if (message.Type == "FriendsOnline")
		{
			foreach (FriendProfile friend in Friends.Where(f => f.id == message.GetString(0)))
			{
				friend.is_online = message.GetBoolean(1);
			}
			if (OnlineChanged != null) OnlineChanged();
		}
	}
}
