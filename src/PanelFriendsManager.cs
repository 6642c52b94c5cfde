/*
 * Runs the paged friends panel, which shows pending requests, friends and blocked players in three
 * grids, along with the gift request button and the received-gifts popup. Enabling the panel sends
 * status and list requests. Server answers arrive through OnMessage, which edits FriendsManager's
 * lists and calls NotifyRefresh, while RefreshPage rebuilds the rows for the current page. The
 * rows dictionary, keyed by public id, is how later answers find their row. Answers to accept,
 * block, decline and unfriend are matched through FriendsController.RequestFriendId, which is
 * cleared as soon as it is read.
 */
using ServiceMessages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InGame.Utils;
using UnityEngine;

public class PanelFriendsManager : MonoBehaviour
{
	public GameObject grid_request;
	public GameObject grid_friends;
	public GameObject grid_blocked;
	public GameObject request_label;
	public GameObject friends_label;
	public GameObject blocked_label;
	public GameObject rowPrefab;
	public UIScrollView scrollView;
	public UITable table;
	public GameObject panelFriends;
	public GameObject panelLoading;
	public GameObject panelConfirmation;
	public GameObject slotLoadMore;
	public GameObject labelRequestAccepted;
	public GameObject labelFriendRemoved;
	public GameObject labelFriendBlocked;
	public GameObject labelFriendUnblocked;
	public GameObject labelGiftSent;
	public UIButton buttonGiftRequest;
	public UISprite iconGiftRequest;
	public UILabel labelGiftRequest;
	public UILabel labelGiftTimer;
	public GameObject panelGiftsRequest;
	public GameObject panelGiftsCollect;

	/// <summary>
	/// Rows on the current page only, keyed by public id. RefreshPage clears and rebuilds it, and
	/// every lookup through findFriendSlot reads it.
	/// </summary>
	private Dictionary<string, FriendSlot> rows = new Dictionary<string, FriendSlot>();
	/// <summary>
	/// Ids of rows on this page whose profile is not yet in cachedProfiles. They are sent as one
	/// FriendsListProfiles request at the end of RefreshPage.
	/// </summary>
	private List<string> requestIds = new List<string>();
	private GiftStatus giftStatus;
	private GiftReceivedList receivedGifts;
	/// <summary>
	/// Per-friend gift status. It is null from a friends refresh until the next
	/// GiftsFriendsStatusAnswer, and later answers append to it.
	/// </summary>
	public List<GiftStatus> giftStatusFriends;
	/// <summary>
	/// Profiles received so far. They are kept until the panel is disabled, so paging back and
	/// forth does not fetch them again.
	/// </summary>
	private List<PublicProfile> cachedProfiles;
	/// <summary>
	/// Counts of each kind of row on the current page, not in the whole list. UpdateLabels uses
	/// them to switch the section labels on or off.
	/// </summary>
	private int n_friends;
	private int n_blocked;
	private int n_requests;
	/// <summary>
	/// Total length of all three lists, not just this page. UpdateLabels derives numPages from it.
	/// </summary>
	private int numResults;
	private int numPages;
	private int curPage;
	public int resultsPerPage = 5;

	/// <summary>
	/// The first and last grids that got a row on this page. OnPanelUpdated adds the load-more slot
	/// to the last one.
	/// </summary>
	private UIGrid firstGridPage;
	private UIGrid lastGridPage;
	private GameObject slotLoadMoreObj;
	/// <summary>
	/// Scroll position read at Start, restored whenever a refresh asks to reset the scroll.
	/// </summary>
	private float dragX;
	private float dragY;

	/// <summary>
	/// Guards the one-time subscription to FriendsManager and the client session. That subscription
	/// lasts until OnDestroy, unlike the Messenger listeners, which follow enable and disable.
	/// </summary>
	private bool isInitialized;

	private object locker = new object();
	private bool giftRequestEnabled;
	private bool giftRequestTimerEnabled;
	/// <summary>
	/// Server time when the gift request cooldown ends. GiftsUpdate counts down to it each frame.
	/// </summary>
	private DateTime giftRequestEndTime;

	private enum ConfirmationType
	{
		None = 0,
		RequestAccepted,
		FriendRemoved,
		FriendBlocked,
		FriendUnblocked,
		GiftSent
	}

	public static PanelFriendsManager Instance { get; private set; }

	public bool PrevPageEnabled { get { return curPage > 0; } }
	/// <summary>
	/// With numPages at 2, only pages 0 and 1 exist, so this is true only on page 0.
	/// </summary>
	public bool NextPageEnabled { get { return curPage < numPages - 1; } }

	private void Start()
	{
		Instance = this;
		UnityUtils.GetDragAmount(scrollView, out dragX, out dragY);
	}

	private void Update()
    {
        GiftsUpdate();
	}

	void OnEnable()
	{
		panelFriends.SetActive(false);
		panelLoading.SetActive(false);
		panelGiftsRequest.SetActive(false);
		panelGiftsCollect.SetActive(false);
		// Hiding the confirmation and the subpanels first makes a reopened panel start without a
		// leftover popup or list.
		ShowConfirmationPopup(ConfirmationType.None);
		Initialize();
		GiftsRefresh();
		// The scroll is reset on open, while later refreshes from FRIENDS_REFRESH keep the current
		// scroll position.
		FriendsRefresh(true);
		CheckGiftsReceived();
		Messenger.AddListener(MessengerEventsEnum.FRIENDS_REFRESH, OnFriendsRefresh);
        Messenger<string>.AddListener(MessengerEventsEnum.FRIEND_PROFILE_REFRESH, FriendProfileRefresh);
    }

    void OnDisable()
	{
		// Dropping the profile cache and the page number makes the next open start on page 0 and
		// fetch profiles again.
		cachedProfiles = null;
		curPage = 0;
		Messenger.RemoveListener(MessengerEventsEnum.FRIENDS_REFRESH, OnFriendsRefresh);
        Messenger<string>.RemoveListener(MessengerEventsEnum.FRIEND_PROFILE_REFRESH, FriendProfileRefresh);
	}

	private void Initialize()
	{
		if (!isInitialized)
		{
			FriendsManager.Instance.OnlineChanged += OnlineChanged;
			Lanes.ClientSession.instance.OnMessage += OnMessage;
			isInitialized = true;
		}
	}

	private void OnDestroy()
	{
		if (isInitialized)
		{
			FriendsManager.Instance.OnlineChanged -= OnlineChanged;
			Lanes.ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	private void OnFriendsRefresh()
	{
		FriendsRefresh(false);
	}

	private void FriendsRefresh(bool resetScroll)
	{
		request_label.SetActive(false);
		friends_label.SetActive(false);
		blocked_label.SetActive(false);
		if (FriendsManager.Instance.FriendsLoaded)
		{
			RefreshPage(resetScroll);
		}
		else
		{
			// While the lists are not loaded, no rows are built here; FriendsManager is asked to
			// load them instead.
			FriendsManager.Instance.ListRefresh();
		}
		// Clearing the list makes the coming GiftsFriendsStatusAnswer replace it rather than
		// append to stale entries.
		giftStatusFriends = null;
		Lanes.ClientSession.instance.Send("GiftsStatus");
		Lanes.ClientSession.instance.Send("GiftsFriendsStatus");
		Lanes.ClientSession.instance.Send("GiftsList");
	}

	private void FriendProfileRefresh(string publicId)
	{
		var row = findFriendSlot(publicId);
		if (row) row.OnProfileRefresh();
	}

	private void RefreshPage(bool resetScroll)
	{
		// The whole rebuild holds locker, so two rebuilds cannot interleave on rows and the
		// counters.
		lock (locker)
		{
			rows.Clear();
			NGUITools.DestroyChildren(grid_request.transform);
			NGUITools.DestroyChildren(grid_friends.transform);
			NGUITools.DestroyChildren(grid_blocked.transform);

			// Rows are picked by their position across Requests, then Friends, then Blocked. With
			// 5 per page on page 1, positions 5 to 9 are shown.
			var start = curPage * resultsPerPage;
			var offset = 0;
			requestIds.Clear();
			numResults = 0;
			n_friends = 0;
			n_requests = 0;
			n_blocked = 0;
			firstGridPage = null;
			lastGridPage = null;
			slotLoadMoreObj = null;

			// The order of these calls fixes the order of positions, and offset carries the
			// running position from one list to the next.
			OnUpdateList(FriendsManager.ProfileType.Request, start, ref offset);
			OnUpdateList(FriendsManager.ProfileType.Friend, start, ref offset);
			OnUpdateList(FriendsManager.ProfileType.Blocked, start, ref offset);
			RefreshGiftStatusFriends();
			// The coroutine's first step waits for end of frame, so its body sees numPages as
			// UpdateLabels sets it on the next line.
			StartCoroutine(OnPanelUpdated(resetScroll));
			UpdateLabels();

			// Rows without a cached profile are fetched in one request. The list stays hidden
			// behind the loading panel until FriendsListProfiles answers.
			if (requestIds.Count > 0)
			{
				var message = ServiceMessages.Message.Create("FriendsListProfiles");
				var ids = new PublicIdList();
				ids.ids = requestIds;
				ids.Serialize(message);
				Lanes.ClientSession.instance.Send(message);
				panelFriends.SetActive(false);
				panelLoading.SetActive(true);
			}
		}
	}

	private void RefreshGiftStatusFriends()
    {
        if (giftStatusFriends == null)
            return;
        foreach (var gift in giftStatusFriends)
        {
            var row = findFriendSlot(gift.user_id);
            if (row)
                row.SetGiftStatus(gift);
        }
    }

	private void OnlineChanged()
	{
		// Online changes are ignored while the panel is inactive, because OnEnable rebuilds the
		// page anyway.
		if (!gameObject.activeInHierarchy) return;
		RefreshPage(false);
	}

	private void GiftsRefresh()
    {
		// A request counts as active only when the status names a token in gift_request. Its
		// cooldown then ends GIFT_REQUEST_TIME seconds after last_gift_request.
		giftRequestEnabled = giftStatus != null && !string.IsNullOrEmpty(giftStatus.gift_request);
        giftRequestTimerEnabled = giftRequestEnabled;
        if (giftRequestEnabled)
        {
            var time = TimeSpan.FromSeconds(Lanes.Content.Parser.Globals.GetInt("GIFT_REQUEST_TIME"));
            giftRequestEndTime = giftStatus.last_gift_request + time;
		}
		labelGiftTimer.gameObject.SetActive(giftRequestEnabled);
		iconGiftRequest.gameObject.SetActive(giftRequestEnabled);

		// If CanRequestGift allows a request, the button shows; otherwise the token icon and the
		// countdown take its place. The label reads received over total, for example 2/5.
		if (giftRequestEnabled)
		{
            var enabled = Model.Gifts.CanRequestGift(Lanes.Content.Parser, giftStatus, CurrentServerTime.Instance.now());
			buttonGiftRequest.gameObject.SetActive(enabled);
			iconGiftRequest.gameObject.SetActive(!enabled);
			labelGiftTimer.gameObject.SetActive(!enabled);
			iconGiftRequest.spriteName = giftStatus.gift_request + "_token2d";
			labelGiftRequest.text = string.Format("{0}/{1}", giftStatus.gift_request_received, giftStatus.gift_request_total);
		}
		else
		{
			// With no active request the button is offered, and the timer was already hidden
			// above.
			buttonGiftRequest.gameObject.SetActive(true);
			iconGiftRequest.gameObject.SetActive(false);
		}
	}

	private void GiftsUpdate()
	{
		// Once the end time passes, the button comes back and the countdown stops until
		// GiftsRefresh sets it again.
		if (giftRequestTimerEnabled)
		{
			var time = giftRequestEndTime - CurrentServerTime.Instance.now();
			if (time.TotalSeconds > 0)
			{
				labelGiftTimer.text = DateTimeTools.countDownDHMS(time);
			}
			else
			{
				buttonGiftRequest.gameObject.SetActive(true);
				labelGiftTimer.gameObject.SetActive(false);
				giftRequestTimerEnabled = false;
			}
		}
	}

	public void OnGiftRequestClick()
    {
        if (Model.Gifts.CanRequestGift(Lanes.Content.Parser, giftStatus, CurrentServerTime.Instance.now()))
        {
            panelGiftsRequest.SetActive(true);
        }
    }

    public void OnGiftRequested(string tokenId)
    {
		// The local model is updated before the server is told, and GiftsRefresh then redraws from
		// giftStatus without waiting for a new status answer.
		Model.Gifts.SetRequestGift(Lanes.Content.Parser, PlayerProfile.Instance.data, giftStatus, tokenId, CurrentServerTime.Instance.now());
		Lanes.ClientSession.instance.Send("GiftsRequest", tokenId);
        panelGiftsRequest.SetActive(false);
        GiftsRefresh();
    }

	/// <summary>
	/// Shows a received list at most once, because the list is cleared after the check even when it
	/// is empty. A list that arrived while the panel was inactive waits here for the next OnEnable.
	/// </summary>
	public void CheckGiftsReceived()
    {
        if (receivedGifts != null)
        {
            if (receivedGifts.gifts.Count > 0)
            {
				panelGiftsCollect.GetComponent<PanelGiftsReceived>().GiftList = receivedGifts;
                panelGiftsCollect.SetActive(true);
                Lanes.ClientSession.instance.Send("GiftsClaim");
				Lanes.ClientSession.instance.Send("ProfileRequest");
            }
            receivedGifts = null;
        }
    }

	private void ShowConfirmationPopup(ConfirmationType type)
	{
		if (type == ConfirmationType.None)
		{
			panelConfirmation.SetActive(false);
		}
		else
		{
			panelConfirmation.SetActive(true);
			labelRequestAccepted.SetActive(type == ConfirmationType.RequestAccepted);
			labelFriendRemoved.SetActive(type == ConfirmationType.FriendRemoved);
			labelFriendBlocked.SetActive(type == ConfirmationType.FriendBlocked);
			labelFriendUnblocked.SetActive(type == ConfirmationType.FriendUnblocked);
			labelGiftSent.SetActive(type == ConfirmationType.GiftSent);
			// Each popup hides itself after 3 seconds through HideConfirmationPopup.
			Invoke("HideConfirmationPopup", 3f);
		}
	}

	private void HideConfirmationPopup()
	{
		ShowConfirmationPopup(ConfirmationType.None);
	}

	public void ShowProcessing(string friendId, bool value = true)
	{
		var row = findFriendSlot(friendId);
		if (row) row.ShowProcessing(value);
	}

	public bool IsFriend(string friendId)
	{
		var row = findFriendSlot(friendId);
		return row && row.CurrentMode == FriendSlot.PanelMode.Friend;
	}

	private FriendSlot findFriendSlot(string friendId)
	{
		// Empty or unknown ids give null, so callers can pass the cleared RequestFriendId without
		// checking it first.
		return !string.IsNullOrEmpty(friendId) && rows.ContainsKey(friendId) ?
			rows[friendId].GetComponent<FriendSlot>() : null;
	}

	/// <summary>
	/// The profile on the friend's row, or in the lists when the row is not on this page.
	/// </summary>
	private FriendProfile findFriend(string friendId)
	{
		var row = findFriendSlot(friendId);
		return row ? row.friendProfile : FriendsManager.Instance.Requests.Concat(FriendsManager.Instance.Friends)
			.Concat(FriendsManager.Instance.Blocked).FirstOrDefault(f => f.id == friendId);
	}

	private void OnUpdateList(FriendsManager.ProfileType type, int start, ref int offset)
	{
		List<FriendProfile> list = null;
		UIGrid grid = null;

		if (type == FriendsManager.ProfileType.Friend)
		{
			grid = grid_friends.GetComponent<UIGrid>();
			list = FriendsManager.Instance.Friends;
		}
		else if (type == FriendsManager.ProfileType.Request)
		{
			grid = grid_request.GetComponent<UIGrid>();
			list = FriendsManager.Instance.Requests;
		}
		else if (type == FriendsManager.ProfileType.Blocked)
		{
			grid = grid_blocked.GetComponent<UIGrid>();
			list = FriendsManager.Instance.Blocked;
		}
		else
		{
			Debug.LogWarning("PanelFriendsManager.OnUpdateList : unhandled type : " + type);
			return;
		}

		numResults += list.Count;
		// Skips a list that lies wholly before or after the page, adding only its length to
		// offset. Take 5 per page on page 1 (start 5), with 3 requests, 4 friends and 2 blocked:
		// the requests end at position 3 and are skipped, then friends at positions 5 and 6 and
		// blocked at 7 and 8 are shown.
		if (offset + list.Count < start || offset > start + resultsPerPage)
		{
			offset += list.Count;
			return;
		}

		foreach (var friend in list)
		{
			if (offset < start || offset >= start + resultsPerPage)
			{
				offset++;
				continue;
			}

			// An id already on the page, such as one present in two lists, gets no second row,
			// since rows.Add would throw on a duplicate key. It is still counted and still
			// advances offset.
			if (findFriendSlot(friend.id) == null)
			{
				var go = NGUITools.AddChild(grid.gameObject, rowPrefab);
				go.name = friend.id;
				go.GetComponent<UIDragScrollView>().scrollView = scrollView;

				if (firstGridPage == null)
				{
					firstGridPage = grid;
				}
				lastGridPage = grid;

				var slot = go.GetComponent<FriendSlot>();
				slot.InitWithFriend(friend);
				PublicProfile profile = null;
				// Cached profiles are applied at once, and only uncached ids go into requestIds.
				if (cachedProfiles != null)
					profile = cachedProfiles.FirstOrDefault(p => p.id == friend.id);
				if (profile != null)
				{
					slot.SetProfile(profile);
				}
				else
				{
					requestIds.Add(friend.id);
				}

				if (FriendsManager.Instance.IsFriendBusy(friend.id))
					slot.SetBusy(true);

				if (type == FriendsManager.ProfileType.Friend) slot.EnableMode(FriendSlot.PanelMode.Friend);
				if (type == FriendsManager.ProfileType.Blocked) slot.EnableMode(FriendSlot.PanelMode.Blocked);
				if (type == FriendsManager.ProfileType.Request) slot.EnableMode(FriendSlot.PanelMode.FriendRequest);

				rows.Add(friend.id, slot);
			}

			switch (type)
			{
				case FriendsManager.ProfileType.Friend:  ++n_friends;  break;
				case FriendsManager.ProfileType.Request: ++n_requests; break;
				case FriendsManager.ProfileType.Blocked: ++n_blocked;  break;
			}

			++offset;
		}
		grid.Reposition();
	}

	private IEnumerator OnPanelUpdated(bool resetScroll)
	{
		yield return new WaitForEndOfFrame();

		if (firstGridPage != null)
		{
			firstGridPage.repositionNow = true;
		}

		// A load-more slot goes at the end of the last grid with rows, but only when there is more
		// than one page. RefreshPage nulls slotLoadMoreObj after destroying the grids' children,
		// so a fresh slot is added after each rebuild.
		if (numPages > 1 && lastGridPage != null && slotLoadMoreObj == null)
		{
			slotLoadMoreObj = NGUITools.AddChild(lastGridPage.gameObject, slotLoadMore);
			lastGridPage.Reposition();
		}

		if (resetScroll)
		{
			UnityUtils.SetDragAmount(scrollView, dragX, dragY, true, true);
		}

		// Tells the help panel to show its no-friends hint when the page has no rows, and to hide
		// itself otherwise.
		var action = rows.Count == 0 ? "show_nofriends" : "disable_panel";
		Messenger<string>.Broadcast(MessengerEventsEnum.FRIENDS_LIST_HELP_PANEL, action);
	}

	public void PrevPage()
	{
		if (PrevPageEnabled)
		{
			curPage--;
			RefreshPage(true);
		}
	}

	public void NextPage()
	{
		if (NextPageEnabled)
		{
			curPage++;
			RefreshPage(true);
		}
	}

	private void OnMessage(Message m)
	{
		// Handled types leave the switch and reach the log line and UpdateLabels. Unknown types
		// return through default without either.
		switch (m.Type)
		{
			case "FriendsListProfiles":
			{
				var list = new PublicProfileList();
				list.ParseFromMessage(m);
				// Profiles are appended to the cache, and only rows still on the page receive
				// them.
				if (cachedProfiles == null)
					cachedProfiles = list.profiles;
				else
					cachedProfiles.AddRange(list.profiles);
				foreach (var profile in list.profiles)
				{
					var row = findFriendSlot(profile.id);
					if (row) row.SetProfile(profile);
				}
				// The list shows only if the page has rows, and the loading panel is hidden either
				// way.
				panelFriends.SetActive(rows.Count > 0);
				panelLoading.SetActive(false);
				break;
			}

			case "FriendsRequestAnswer":
			{
				var success = m.GetBoolean(0);
				if (!success)
				{
					Debug.LogWarning("PanelFriendsManager.OnMessage : type=" + m.Type + ", error=" + m.GetString(1));
				}
				FriendsController.Instance.RequestFriendId = string.Empty;
				break;
			}

			case "FriendsAcceptRequestAnswer":
			case "FriendsBlock":
			{
				// Friend actions carry no id in the answer; the id stored in FriendsController
				// before sending picks which friend the answer belongs to.
				var friendId = FriendsController.Instance.RequestFriendId;
				FriendsController.Instance.RequestFriendId = string.Empty;
				var friend = findFriend(friendId);
				if (friend != null)
				{
					var slot = findFriendSlot(friendId);

					if (slot) slot.ShowProcessing(false);

					// The accepted player moves from Requests to Friends before NotifyRefresh is
					// called on FriendsManager.
					if (m.Type == "FriendsAcceptRequestAnswer")
					{
						ShowConfirmationPopup(ConfirmationType.RequestAccepted);
						FriendsManager.Instance.Requests.Remove(friend);
						FriendsManager.Instance.Friends.Add(friend);
						FriendsManager.Instance.NotifyRefresh();
					}
					else if (m.Type == "FriendsBlock")
					{
						var success = m.GetBoolean(0);
						if (success)
						{
							// A single FriendsBlock answer serves both directions: a friend (a row in
							// Friend mode) is blocked, anyone else is unblocked.
							if (slot ? slot.CurrentMode == FriendSlot.PanelMode.Friend : FriendsManager.Instance.Friends.Contains(friend))
							{
								ShowConfirmationPopup(ConfirmationType.FriendBlocked);
								FriendsManager.Instance.Blocked.Add(friend);
								FriendsManager.Instance.Friends.Remove(friend);
								FriendsManager.Instance.SetFriendChallenged(friend.id, false);
							}
							else
							{
								ShowConfirmationPopup(ConfirmationType.FriendUnblocked);
								FriendsManager.Instance.Blocked.Remove(friend);
								FriendsManager.Instance.Friends.Add(friend);
							}
							FriendsManager.Instance.NotifyRefresh();
						}
						else
						{
							Debug.LogWarning("PanelFriendsManager.OnMessage : type=" + m.Type + ", error=" + m.GetString(1));
						}
					}
				}
				break;
			}

			case "FriendsDeclineRequestAnswer":
			case "FriendsUnfriendAnswer":
			{
				var friendId = FriendsController.Instance.RequestFriendId;
				FriendsController.Instance.RequestFriendId = string.Empty;

				var friend = findFriend(friendId);
				if (friend != null)
				{
					if (m.Type == "FriendsDeclineRequestAnswer")
					{
						FriendsManager.Instance.Requests.Remove(friend);
						FriendsManager.Instance.NotifyRefresh();
					}
					else if (m.Type == "FriendsUnfriendAnswer")
					{
						ShowConfirmationPopup(ConfirmationType.FriendRemoved);
						FriendsManager.Instance.Friends.Remove(friend);
						FriendsManager.Instance.NotifyRefresh();
					}
				}
				break;
			}

			case "GiftsStatusAnswer":
			{
				giftStatus = new GiftStatus();
				giftStatus.ParseFromMessage(m);
                GiftsRefresh();
				break;
			}

			case "GiftsFriendsStatusAnswer":
			{
				// New entries are appended, and rows are refreshed only when the answer added
				// some, for example when the count grows from 3 to 5.
				var oldCount = giftStatusFriends == null ? 0 : giftStatusFriends.Count;
				var list = new GiftStatusList();
				list.ParseFromMessage(m);
				if (giftStatusFriends == null)
					giftStatusFriends = list.giftStatus;
				else
					giftStatusFriends.AddRange(list.giftStatus);
                if (giftStatusFriends.Count > oldCount)
                {
                    RefreshGiftStatusFriends();
                }
				break;
			}

            case "GiftsListAnswer":
            {
				receivedGifts = new GiftReceivedList();
				receivedGifts.ParseFromMessage(m);
                // Received gifts are shown now only if the panel is active; otherwise
                // CheckGiftsReceived shows them on the next enable.
                if (gameObject.activeInHierarchy)
                    CheckGiftsReceived();
				break;
			}

			case "GiftsRequestAnswer":
			{
				var success = m.GetBoolean(0);
				if (success)
				{
                    FriendsController.Instance.TrackGiftRequested(this.giftStatus);
				}
				break;
			}

			case "GiftsSendAnswer":
			{
				// Field 0 is success, field 1 the friend id and field 2 the amount sent. The row's
				// send state is reset whatever the outcome, while the model and the popup change
				// only on success.
				var friendId = m.GetString(1);
				var success = m.GetBoolean(0);
				if (success)
				{
					// The status list is null between a friends refresh and its new status answer.
					var friendStatus = giftStatusFriends == null ? null : giftStatusFriends.FirstOrDefault(p => p.user_id == friendId);
					if (friendStatus != null)
					{
						var giftAmount = m.GetInt(2);
						Model.Gifts.SendGift(PlayerProfile.Instance.data, Lanes.Content.Parser, friendStatus.gift_request, giftAmount);
						// The friend's received count is raised locally, so 2 plus a gift of 1
						// shows 3 without a new status request.
						friendStatus.gift_request_received += giftAmount;

						var row = findFriendSlot(friendId);
						if (row != null)
						{
							FriendsController.Instance.TrackGiftSent(row.profile, friendStatus, giftAmount);
						}
					}
				}
				var slot = findFriendSlot(friendId);
				if (slot != null)
				{
					slot.OnGiftSendResponse();
				}
				if (success)
				{
					ShowConfirmationPopup(ConfirmationType.GiftSent);
				}
				break;
			}

			case "GiftsReceived":
			{
				// GiftsReceived and GiftsUserRequest are pushed notices. While the panel is
				// visible they trigger a fresh status request, and its answer updates the UI.
				if (gameObject.activeInHierarchy)
				{
					Lanes.ClientSession.instance.Send("GiftsStatus");
				}
				break;
			}

			case "GiftsUserRequest":
			{
				if (gameObject.activeInHierarchy)
				{
					var user_id = m.GetString(0);
					Lanes.ClientSession.instance.Send("GiftsUserStatus", user_id);
				}
				break;
			}

			case "GiftsUserStatusAnswer":
			{
				var item = new GiftStatus();
				item.ParseFromMessage(m);
				var slot = findFriendSlot(item.user_id);
				if (slot)
				{
					slot.SetGiftStatus(item);
				}
				break;
			}

			default:
				return;
		}

		Debug.Log("PanelFriendsManager.OnMessage : m.Type=" + m.Type);
		UpdateLabels();
	}

	private void UpdateLabels()
	{
		// Integer division rounds toward zero: 9 results at 5 per page give 8/5+1 = 2 pages, and 0
		// results give -1/5+1 = 1 page, so an empty list still has one page.
		numPages = (numResults - 1) / resultsPerPage + 1;
		blocked_label.SetActive(n_blocked != 0);
		friends_label.SetActive(n_friends != 0);
		request_label.SetActive(n_requests != 0);
		table.repositionNow = true;
	}
}
