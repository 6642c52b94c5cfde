/*
 * Chooses between the no-clan and clan panels using the player's profile and ClanManager. It
 * repeats that choice whenever clan info changes or the player leaves, joins or creates a clan. It
 * also routes clan create, edit, search and invite requests to DynamicPanelsController or to the
 * invite panel, and hides the listed notification badges while enabled. Listeners are added in
 * OnEnable and removed in OnDisable, so the panel reacts only while shown.
 */
using UnityEngine;
using ServiceMessages;
using Facebook.Utils;
using Lanes;

public class PanelClanManager : MonoBehaviour {
	public GameObject panelNoClan;
	public GameObject panelClan;
	public GameObject panelInviteFriendsToClan;
	public GameObject panelRewards;
	
	public ClanNotification[] hideClanNotifications;

	private void OnEnable(){
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_CREATE_NAME, createClan);
		Messenger.AddListener(MessengerEventsEnum.CLAN_EDIT_INFO, editClan);
		Messenger.AddListener (MessengerEventsEnum.CLAN_INFO_UPDATED, init);
		Messenger.AddListener (MessengerEventsEnum.CLAN_YOU_LEFT, init);
		Messenger.AddListener (MessengerEventsEnum.CLAN_JOINED, init);
		Messenger.AddListener (MessengerEventsEnum.CLAN_CREATED, init);
		Messenger.AddListener (MessengerEventsEnum.SHOW_LIST_TO_INVITE_CLAN, showFriendsInviteClan);

		// Both panels start inactive so that init decides which one shows. If the player has a
		// clan that is not loaded yet, both stay hidden until a later event calls init again.
		panelNoClan.SetActive (false);
		panelClan.SetActive (false);
		panelInviteFriendsToClan.SetActive(false);

		init ();

		foreach (var clanNotification in hideClanNotifications)
		{
			clanNotification.Hidden = true;
		}
	}

	private void OnDisable(){
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_CREATE_NAME, createClan);
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_EDIT_INFO, editClan);
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_INFO_UPDATED, init);
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_YOU_LEFT, init);
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_JOINED, init);
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_CREATED, init);
		Messenger.RemoveListener (MessengerEventsEnum.SHOW_LIST_TO_INVITE_CLAN, showFriendsInviteClan);

		foreach (var clanNotification in hideClanNotifications)
		{
			clanNotification.Hidden = false;
		}
	}
	//------------------------------------------------------------------------
	private void init(){
		if (Model.Clans.hasClan(PlayerProfile.Instance.data.pub) && ClanManager.Instance.clan_loaded ) {
			
			panelNoClan.SetActive(false);
			panelClan.SetActive(true);

			Bundle reward = new Bundle();
			// The rewards panel opens only if it is assigned, CheckQuestReward reports a reward
			// (filling the bundle through ref), and CLAN_BOSS_FEATURE equals 1.
			if(panelRewards && Model.Clans.CheckQuestReward(PlayerProfile.Instance.data, ClanManager.Instance.clan, 
			                                                Content.Parser, ref reward) && 
               Content.Parser.Globals.GetInt("CLAN_BOSS_FEATURE") == 1){
				panelRewards.SetActive (true);
				panelRewards.GetComponent<ClanRewardsGrid>().Init(reward);
			}
		} else if (!Model.Clans.hasClan(PlayerProfile.Instance.data.pub)){
			panelClan.SetActive(false);
			panelNoClan.SetActive(true);
		} 
	}

	private void createClan(string clan_name){
		DynamicPanelsController.Instance.showClanCreate(clan_name);
	}

	private void editClan(){
		DynamicPanelsController.Instance.showClanEdit(ClanManager.Instance.clan);
	}

	private void showFriendsInviteClan(){
		// With no friends, the invite request is ignored.
		if(FriendsManager.Instance.Friends.Count > 0){
			panelInviteFriendsToClan.SetActive(true);
			panelInviteFriendsToClan.GetComponent<PanelInviteFriendsToClan>().init();
		}
	}

	public void searchClan(){
		DynamicPanelsController.Instance.showClanSearch ();
	}
}
