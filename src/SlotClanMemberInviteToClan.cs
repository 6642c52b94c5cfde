/*
 * A button that opens the clan invite list when the player may invite for the clan's access type
 * and has friends. With no friends, it shows a tooltip instead, which is hidden again each time
 * the button is enabled.
 */
using UnityEngine;

public class SlotClanMemberInviteToClan : MonoBehaviour {

    public GameObject tooltip_invite_friends;

	// Use this for initialization
	void OnEnable () {
        tooltip_invite_friends.SetActive(false);
	}

    public void OnClick() {	   
        if(Model.Clans.CanSendInvites(PlayerProfile.Instance.data, ClanManager.Instance.clan.info.access) 
		    && FriendsManager.Instance.Friends.Count > 0){
            Messenger.Broadcast(MessengerEventsEnum.SHOW_LIST_TO_INVITE_CLAN);
        }else if(FriendsManager.Instance.Friends.Count == 0){
            PlayTweens.ResetAndPlay(tooltip_invite_friends, 90);
            tooltip_invite_friends.SetActive(true);
        }
    }
}
