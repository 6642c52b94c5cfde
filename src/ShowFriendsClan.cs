/*
 * While enabled, listens for LOAD_FRIENDS_CLAN. For a clan id different from the last one asked,
 * it opens the friend-clan panel, sends ClanLoad and waits for the matching ClanLoadAnswer. It
 * then stores the parsed clan and shows its profile. Asking again for the same id shows the stored
 * clan without a new request.
 */
using ServiceMessages;
using UnityEngine;

using Lanes;

public class ShowFriendsClan : MonoBehaviour {


    /// <summary>
    /// Holds the last clan whose answer matched the requested id; it is reused when the same id is
    /// asked again.
    /// </summary>
    Clan clan;

    /// <summary>
    /// Set when the request is sent, not when the answer arrives, so answers can be matched against
    /// it.
    /// </summary>
    string currentLoadedClan;

    void OnEnable() {

        Messenger<string>.AddListener(MessengerEventsEnum.LOAD_FRIENDS_CLAN, loadFriendsClan);
    }

    void OnDisable() {
        Messenger<string>.RemoveListener(MessengerEventsEnum.LOAD_FRIENDS_CLAN, loadFriendsClan);
    }

    void loadFriendsClan(string clanID) {
        // Null or empty ids are ignored.
        if (!string.IsNullOrEmpty(clanID)) {
            if (string.IsNullOrEmpty(currentLoadedClan) || (currentLoadedClan != clanID)) {
                currentLoadedClan = clanID;
                // The handler is added once, and removed on the ClanLoadAnswer of the clan asked
                // last.
                ClientSession.instance.OnMessage -= OnMessage;
                ClientSession.instance.OnMessage += OnMessage;
                // The panel is opened before the answer arrives; showClan fills it later.
                DynamicPanelsController.Instance.panelFriendClan.SetActive(true);
                ClientSession.instance.Send("ClanLoad", clanID);
            }else if (currentLoadedClan == clanID) {
                showClan(clan);
            }


        }
    }

    void OnMessage(ServiceMessages.Message m) {
        if (m.Type == "ClanLoadAnswer"){
            var loaded = new Clan();
            loaded.ParseFromMessage(m);
            // The answer of another clan (one asked before, or the player's own) is not shown.
            if (loaded.info.id != currentLoadedClan) return;
            ClientSession.instance.OnMessage -= OnMessage;
            clan = loaded;
            showClan(clan);
            Debug.Log("Loaded Clan name: " + clan.info.name + " Clan desc: " + clan.info.desc + " clan admin: " + clan.admin);
        }
    }

    void showClan(Clan clan) {

        DynamicPanelsController.Instance.showClanProfile(clan);
    }
}
