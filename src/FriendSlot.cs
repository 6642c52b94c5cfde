using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// One row of the friends screen: a friend, a player whose friend request waits, or a blocked
/// player. Its buttons (NGUI calls them) send the action that fits the row's mode; a friend's row
/// also shows the friend's gift request and a button to send tokens to it.
/// </summary>
public class FriendSlot : MonoBehaviour
{
	public enum PanelMode
	{
		Friend,
		Blocked,
		FriendRequest
	}

	public UILabel labelName;
	public GameObject iconOnline;
	public GameObject iconBusy;
	public GameObject processing;
	public GameObject buttonsRequest;
	public GameObject buttonsFriend;
	public GameObject buttonsBlocked;
	public GameObject giftRequest;
	public UISprite iconGift;
	public UILabel labelGift;
	public UIButton buttonSendGift;

	public FriendProfile friendProfile;
	public PublicProfile profile;
	public PanelMode CurrentMode { get; private set; }

	public void InitWithFriend(FriendProfile friend)
	{
		friendProfile = friend;
		labelName.text = friend.id;
		iconOnline.SetActive(FriendsManager.Instance.IsFriendOnline(friend.id));
		SetBusy(false);
		ShowProcessing(false);
		giftRequest.SetActive(false);
	}

	public void SetProfile(PublicProfile publicProfile)
	{
		profile = publicProfile;
		OnProfileRefresh();
	}

	/// <summary>
	/// Shows the row's public profile again.
	/// </summary>
	public void OnProfileRefresh()
	{
		if (profile != null) labelName.text = profile.username;
	}

	public void SetBusy(bool value)
	{
		iconBusy.SetActive(value);
	}

	public void EnableMode(PanelMode mode)
	{
		CurrentMode = mode;
		buttonsRequest.SetActive(mode == PanelMode.FriendRequest);
		buttonsFriend.SetActive(mode == PanelMode.Friend);
		buttonsBlocked.SetActive(mode == PanelMode.Blocked);
	}

	public void ShowProcessing(bool value)
	{
		processing.SetActive(value);
	}

	/// <summary>
	/// Shows a friend's gift request: the hero's token, how many of the tokens asked for came, and
	/// the send button while more may come and the player has tokens of that hero.
	/// </summary>
	public void SetGiftStatus(GiftStatus status)
	{
		bool asked = CurrentMode == PanelMode.Friend && !string.IsNullOrEmpty(status.gift_request);
		giftRequest.SetActive(asked);
		if (asked)
		{
			iconGift.spriteName = status.gift_request + "_token2d";
			labelGift.text = string.Format("{0}/{1}", status.gift_request_received, status.gift_request_total);
			var owned = PlayerProfile.Instance.data.tokens.Find(t => t.id == status.gift_request);
			buttonSendGift.isEnabled = status.gift_request_received < status.gift_request_total && owned != null && owned.quantity > 0;
		}
	}

	/// <summary>
	/// After a gift was sent, the friend's request is asked for again (GiftsUserStatusAnswer).
	/// </summary>
	public void OnGiftSendResponse()
	{
		ShowProcessing(false);
		ClientSession.instance.Send("GiftsUserStatus", friendProfile.id);
	}

	public void OnAcceptClick()
	{
		Send("FriendsAcceptRequest");
	}

	public void OnDeclineClick()
	{
		Send("FriendsDeclineRequest");
	}

	/// <summary>
	/// Blocks a friend, or unblocks a blocked player.
	/// </summary>
	public void OnBlockClick()
	{
		Send("FriendsBlock", CurrentMode == PanelMode.Friend);
	}

	public void OnUnfriendClick()
	{
		Send("FriendsUnfriend");
	}

	public void OnSendGiftClick()
	{
		Send("GiftsSend");
	}

	void Send(string type, params object[] args)
	{
		ShowProcessing(true);
		FriendsController.Instance.Send(type, friendProfile.id, args);
	}
}
