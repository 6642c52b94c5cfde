/*
 * Shows another clan's header and member list. Enable clears the view and shows a loading
 * indicator; init hides the indicator, builds the header and one slot per member, then broadcasts
 * CLAN_SET_DEPTH. While a join is pending, the view is hidden behind the loading indicator. Once
 * the join completes, the view is rebuilt from ClanManager's clan, and leaving a clan closes the
 * panel.
 */
using Lanes;
using ServiceMessages;
using UnityEngine;

public class PanelFriendClan : MonoBehaviour
{
	public GameObject clanHeader;
	public GameObject slotClanHeader;
	public GameObject slotClanMemeber;
	public UIGrid gridMembers;
	
	//------------------------------------------------------
	private void OnEnable (){
		NGUITools.DestroyChildren(gridMembers.transform);
		clanHeader.SetActive (false);
		DynamicPanelsController.Instance.showLoading();

		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_JOIN, joiningClan);
		Messenger.AddListener(MessengerEventsEnum.CLAN_JOINED, refresh);
		Messenger.AddListener(MessengerEventsEnum.CLAN_YOU_LEFT, closeThis);

	}
	//------------------------------------------------------
	private void OnDisable (){
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_JOIN, joiningClan);
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_JOINED, refresh);
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_YOU_LEFT, closeThis);
	}
	//------------------------------------------------------
	private void closeThis(){
		gameObject.SetActive (false);
	}

	//------------------------------------------------------
	public void init(Clan clan){
		NGUITools.DestroyChildren(gridMembers.transform);
		// The header slot is recreated on every init, so the old one is removed first to keep
		// headers from stacking.
		NGUITools.DestroyChildren(clanHeader.transform);
		DynamicPanelsController.Instance.hideLoading ();
		clanHeader.SetActive (true);
		GameObject clanheader = NGUITools.AddChild(clanHeader.gameObject, slotClanHeader);
		SlotHeaderClanInfo header = clanheader.GetComponent<SlotHeaderClanInfo>();
		header.init(clan);
		
		foreach (PublicProfile member in clan.members) {
			GameObject obj = NGUITools.AddChild(gridMembers.gameObject, slotClanMemeber);
			SlotClanMember slot = obj.GetComponent<SlotClanMember>();
			slot.init(member, Model.Clans.getUserCredentials(clan, member));
		}
		
		gridMembers.repositionNow = true;

		Messenger.Broadcast(MessengerEventsEnum.CLAN_SET_DEPTH);
	}

	private void joiningClan(string clanid){
		clanHeader.gameObject.SetActive (false);
		gridMembers.gameObject.SetActive (false);
		DynamicPanelsController.Instance.showLoading();
	}

	private void refresh(){
		// With no current clan, the view stays hidden and the loading indicator stays on screen.
		if(ClanManager.Instance.clan != null){
			init(ClanManager.Instance.clan);
			clanHeader.gameObject.SetActive (true);
			gridMembers.gameObject.SetActive (true);
			DynamicPanelsController.Instance.hideLoading();
		}
	}
}
