/*
 * Drives a collapsible clan chat drawer. Opening or closing it plays the OPEN_CHAT or CLOSE_CHAT
 * tweens, mirrors the drawer knob threshold, hides or shows notification badges, and toggles the
 * back-button handler and the icons. The chat and inbox stay inactive until enable. OnEnable
 * resets the drawer to closed, selects the chat tab a frame later, and opens the drawer
 * automatically if the clan chat holds messages newer than the player's last chat check. The chat
 * is visible only while its tab is selected and the container is open.
 */
using System;
using UnityEngine;
using System.Collections;
using Common.CoroutineUtils;
using Lanes;
using ServiceMessages;
using StringDate = Common.StringDate;
using System.Linq;

public class PanelClanChat : MonoBehaviour {

	private const int OPEN_CHAT = 55;
	private const int CLOSE_CHAT = 56;

	public GameObject tweens;
	public UIInput input;
	public UIToggle chatButton;
	public UIToggle logButton;
	public ChatController chat;
	public InboxController inbox;
	public GameObject buttonOpenClose;
	public GameObject iconOpen;
	public GameObject iconClose;
	public UIWidget containerInput;
	public DrawerKnob invertDrawerKnowThreshold;
	public bool cleanOnDisable;

	[Comment("Hidden when the chat/log panel is open")]
	public ClanNotification[] hideClanNotifications;
	[Comment("Hidden when the chat panel is selected")]
	public ClanNotification[] hideChatNotifications;

	private bool isContainerOpen;
	private bool isChatActive;

	private bool IsContainerOpen
	{
		get { return isContainerOpen; }
		set
		{
			// The threshold is mirrored only on a real state change, so setting the same value
			// twice does not flip it back. For example, 0.3 becomes 0.7 on opening and returns to
			// 0.3 on closing.
			if (invertDrawerKnowThreshold && isContainerOpen != value)
			{
				invertDrawerKnowThreshold.threshold = 1 - invertDrawerKnowThreshold.threshold;
			}
			isContainerOpen = value;

			foreach (var clanNotification in hideClanNotifications)
			{
				clanNotification.Hidden = isContainerOpen;
			}

			if (inbox)
			{
				inbox.markAsReadOnNew = isContainerOpen;
			}
		}
	}
	
	
	private void Awake()
	{
		if (chat)
		{
			chat.gameObject.SetActive(false);
		}
		if (inbox)
		{
			inbox.gameObject.SetActive(false);
		}
	}
	
	public void OnSetChatOpen(bool active)
	{
		isChatActive = active;

		foreach (var clanNotification in hideChatNotifications)
		{
			clanNotification.Hidden = active;
		}
		if (chat)
		{
			// The chat is visible only when the tab is selected and the container is open; SetOpen
			// and SetClosed apply this again whenever the container changes.
			chat.Visible = active && isContainerOpen;
		}
	}


	private void OnEnable(){
		
		containerInput.alpha = 0.0f;
		PlayTweens.ResetTweens (tweens, OPEN_CHAT);
		IsContainerOpen = false;
		StartCoroutine(SetChatTab());
		OpenChatContainerAutomatically();
	}


	private IEnumerator SetChatTab()
	{
		if (chat)
		{
			chat.gameObject.SetActive(true);
		}
		if (inbox)
		{
			inbox.gameObject.SetActive(false);
			inbox.markAsReadOnNew = false;
		}
		// OnEnable has just closed the container, so this passes false: the chat starts hidden and
		// its notifications are shown.
		OnSetChatOpen(isContainerOpen);

		yield return null;

		if (chatButton)
		{
			// Setting the log toggle first, then switching the chat toggle off and on one frame
			// later, forces a value change so the chat toggle's change callbacks fire even if it
			// was already on.
			logButton.value = true;
			chatButton.value = false;
			chatButton.value = true;
		}
	}

	private void OnDisable()
	{
		if (chat)
		{
			if (cleanOnDisable)
			{
				chat.Clean();
			}
			chat.gameObject.SetActive(false);
		}
		if (inbox)
		{
			if (cleanOnDisable)
			{
				inbox.Clean();
			}
			inbox.gameObject.SetActive(false);
			inbox.markAsReadOnNew = false;
		}
	}
	
	public void SetOpen()
	{			
		IsContainerOpen = true;
		buttonOpenClose.GetComponent<ButtonBackAndroid>().enabled = true;
		iconOpen.gameObject.SetActive(false);
		iconClose.gameObject.SetActive(true);
		
		if (inbox && inbox.gameObject.activeInHierarchy)
		{
			InboxManager.Instance.MarkAsRead(inbox.filter);
		}
		if (chat)
		{
			chat.Visible = isChatActive;
		}
	}
	
	public void SetClosed()
	{
		IsContainerOpen = false;
		buttonOpenClose.GetComponent<ButtonBackAndroid>().enabled = false;
		iconOpen.gameObject.SetActive(true);
		iconClose.gameObject.SetActive(false);
		
		if (chat)
		{
			chat.Visible = false;
		}
	}
	
	public void openContainerChat(){
		if (!IsContainerOpen) {
			PlayTweens.ResetAndPlay (tweens, OPEN_CHAT);
			SetOpen();
		}
		else {
			PlayTweens.ResetAndPlay (tweens, CLOSE_CHAT);	
			SetClosed();
		}
	}

	public void openDevicePad(){
		input.isSelected = true;
	}

	private void OpenChatContainerAutomatically()
	{
		int chatMessagesAfterDate = 0;

		if (ClanChatManager.Instance && ClanChatManager.Instance.Messages != null)
		{
			var lastChatCheck = PlayerProfile.Instance.data.last_chat_check;
			// Counts the messages whose timestamp is later than last_chat_check; a single such
			// message is enough to open the drawer.
			chatMessagesAfterDate = ClanChatManager.Instance.Messages.msgs.Count(msg => StringDate.DateTime(msg.timestamp) > lastChatCheck);
		}

		if (chatMessagesAfterDate != 0)
		{
			openContainerChat();
		}
	}
}
