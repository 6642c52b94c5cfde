/*
 * Builds the list of friends who can be invited to the player's clan, asking the server for their
 * profiles in batches and filling each row as answers arrive. init subscribes to session messages,
 * clears the grid, adds one slot named after each friend id not already in the clan, and counts
 * the batch requests sent. OnMessage finds each returned profile's slot by that name, counts down
 * one request per answer, and shows the grid again when the count reaches zero. OnDisable
 * unsubscribes only if init ran.
 */
using UnityEngine;
using InGame.Utils;
using Lanes;
using ServiceMessages;

public class PanelInviteFriendsToClan : MonoBehaviour {

    public UIGrid grid;
    public GameObject slotInvite;
    public GameObject text_noFriends;
	
	private bool isInitialized = false;
    private int requests;
    void OnDisable(){
		if(isInitialized){
			isInitialized = false;
			ClientSession.instance.OnMessage -= OnMessage;
		}
    }
	
	public void init(){
		isInitialized = true;
		ClientSession.instance.OnMessage += OnMessage;
        NGUITools.DestroyChildren(grid.transform);
        PublicIdList list = new PublicIdList();
        requests = 0;
        foreach(var friend in FriendsManager.Instance.Friends){
            if(!Model.Clans.isClanMate(ClanManager.Instance.clan, friend.id)){
                GameObject go = NGUITools.AddChild(grid.gameObject, slotInvite);
                go.name = friend.id;
                list.ids.Add(friend.id);
                // Friends are sent in batches of 25: with 60 eligible friends, two full batches go
                // out here and the last 10 go out after the loop, leaving requests at 3.
                if(list.ids.Count >= 25){
                    RequestProfiles(list);
                    list.ids.Clear();
                    requests++;
                }
            }
        }
        if(list.ids.Count > 0){
            RequestProfiles(list);
            requests++;
        }
        // The grid stays hidden until every batch has been answered, so rows never appear without
        // profile data.
        grid.gameObject.SetActive(false);
		grid.repositionNow = true;
		
		if(text_noFriends != null) {
			// A count of zero means no friend outside the clan was found, so nothing will be asked
			// for and the empty-list text shows.
			text_noFriends.SetActive(requests == 0);
		}		
	}
	
    void RequestProfiles(PublicIdList list){
        var msg = ServiceMessages.Message.Create("FriendsListProfiles");
        list.Serialize(msg);
        ClientSession.instance.Send(msg);
    }

	private void OnMessage(ServiceMessages.Message msg){
        if(msg.Type == "FriendsListProfiles"){
            var profiles = new PublicProfileList();
            profiles.ParseFromMessage(msg);
            foreach(PublicProfile profile in profiles.profiles){
                Transform slot = grid.transform.Find(profile.id);
                if(slot != null){
                    slot.GetComponent<SlotFriendInviteToClan>().init(profile);
                }
            }
            // Any FriendsListProfiles answer counts as one reply, whichever batch it belongs to.
            requests--;
            if(requests <= 0){
                grid.gameObject.SetActive(true);
                grid.repositionNow = true;
            }
        }
    }
}
