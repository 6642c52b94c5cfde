/*
 * Each time the panel is enabled, it hides the chat and no-chat containers and their labels, then
 * waits until the session is connected, profile data exists and the clan is loaded. Once ready, it
 * shows the chat container only when the clan has more than one member and that container is
 * assigned; otherwise it shows the no-chat container. It then passes the clan to PanelClanMembers
 * and asks the grid to reposition. Every reference is null-checked, so any unassigned part is
 * skipped.
 */
using UnityEngine;
using System.Collections;

public class PanelMyClanManager : MonoBehaviour {

    public UIScrollView scroll;
    public UIGrid grid;
    public GameObject containerChat;
    public GameObject containerNoChat;
    public GameObject containerClanMembers;
    public GameObject labelContainerNoChat;
    public GameObject labelContainerChat;
    void OnEnable() {
        if (containerNoChat)
            containerNoChat.SetActive(false);
        if (containerChat)
            containerChat.SetActive(false);
        if (containerClanMembers)
            containerClanMembers.SetActive(true);
        if (labelContainerNoChat)
            labelContainerNoChat.SetActive(false);
        if (labelContainerChat)
            labelContainerChat.SetActive(false);
        StartCoroutine(init());
    }
    IEnumerator init() {
	    // Polls once per frame until all three conditions hold.
	    while(!Lanes.ClientSession.IsConnected || PlayerProfile.Instance.data == null || !ClanManager.Instance.clan_loaded){
	        yield return null;
	    }
		ServiceMessages.Clan clan = ClanManager.Instance.clan;
        // A clan whose only member is the player, with a member count of 1, takes the no-chat
        // branch.
        if (containerChat && clan.members.Count > 1) {
            containerChat.SetActive(true);
            if (labelContainerChat) {
                labelContainerChat.SetActive(true);
            }
        } else {
            if (!containerChat && clan.members.Count > 1) {
                Debug.Log("clan has members, but containerChat is null");
            }
            if (containerNoChat) {
                containerNoChat.SetActive(true);
                if (labelContainerNoChat) {
                    labelContainerNoChat.SetActive(true);
                }
            }
        }

        if (containerClanMembers) {
            containerClanMembers.GetComponent<PanelClanMembers>().init(clan);
        }
        if (grid != null) {
            grid.repositionNow = true;
        }
    }
}
