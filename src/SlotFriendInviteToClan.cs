/*
 * One friend row in the invite list. init stores the id, fills the profile fields and sets the
 * online, offline and busy icons from FriendsManager. Invite greys the button and broadcasts
 * CLAN_INVITE with the stored id.
 */
using UnityEngine;
using Lanes;
using ServiceMessages;

public class SlotFriendInviteToClan : MonoBehaviour {

    public UIButton buttonInvite;
    public GameObject[] status_icon;
    string profileID;

    enum status {
        Online,
        Offline,
        Busy
    }

    public void init(PublicProfile profile){
        profileID = profile.id;
        // The button stays greyed while ClanManager reports recent "invite" activity for this id.
        buttonInvite.isEnabled = !ClanManager.Instance.recentActiviy("invite"+profileID);
        GetComponent<FillProfileFields>().UpdateProfile(profile);
        // The local player's own id always counts as online.
        status_icon[(int)status.Online].SetActive(FriendsManager.Instance.IsFriendOnline(profile.id) || PlayerProfile.Instance.data.pub.id == profile.id);
        status_icon[(int)status.Offline].SetActive(!FriendsManager.Instance.IsFriendOnline(profile.id) && PlayerProfile.Instance.data.pub.id != profile.id);
        // The busy icon is set separately, so it can show along with the online or offline icon.
        status_icon[(int)status.Busy].SetActive(FriendsManager.Instance.IsFriendBusy(profile.id));
    }
    
    public void Invite(){
        buttonInvite.isEnabled = false;
        Debug.Log("Inviting an user profileID " + profileID);
        Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_INVITE, profileID);
    }
}
