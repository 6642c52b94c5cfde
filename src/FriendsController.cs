using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// Sends the friend actions: a friend request by the other player's user code, and the actions on a
/// friend row. The server's answers name no player, so the id of the player an action is about is
/// kept in RequestFriendId until its answer comes (PanelFriendsManager reads it).
/// </summary>
public class FriendsController : MonoBehaviour
{
	public static FriendsController Instance { get; private set; }

	public string RequestFriendId { get; set; }

	void Awake()
	{
		// Keeps a single instance across scene loads; later copies destroy themselves.
		if (Instance != null)
			Destroy(gameObject);
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			RequestFriendId = string.Empty;
		}
	}

	/// <summary>
	/// Asks the player with that user code to be friends (FriendsRequestAnswer).
	/// </summary>
	public void SendFriendRequest(string userCode)
	{
		Send("FriendsRequest", userCode);
	}

	/// <summary>
	/// Sends an action about that player, the player's id first.
	/// </summary>
	public void Send(string type, string friendId, params object[] args)
	{
		RequestFriendId = friendId;
		var message = Message.Create(type, friendId);
		foreach (object arg in args)
		{
			message.Add(arg);
		}
		ClientSession.instance.Send(message);
	}

	public void TrackGiftRequested(GiftStatus status)
	{
		TrackingClient.trackCustomEvent("gift_request", Tracking.Parameters("token", status.gift_request));
	}

	public void TrackGiftSent(PublicProfile profile, GiftStatus status, int amount)
	{
		TrackingClient.trackCustomEvent("gift_sent", Tracking.Parameters("friend_id", profile.id, "token", status.gift_request,
			"amount", amount.ToString()));
	}
}
