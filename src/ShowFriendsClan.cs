using ServiceMessages;
using UnityEngine;

using Lanes;

public class ShowFriendsClan : MonoBehaviour {


    Clan clan;

    string currentLoadedClan;

    void OnEnable() {

        Messenger<string>.AddListener(MessengerEventsEnum.LOAD_FRIENDS_CLAN, loadFriendsClan);
    }

    void OnDisable() {
        Messenger<string>.RemoveListener(MessengerEventsEnum.LOAD_FRIENDS_CLAN, loadFriendsClan);
    }

    /// <summary>
    /// A new id sends ClanLoad; the same id shows the cached clan without another request.
    /// </summary>
    void loadFriendsClan(string clanID) {
        if (!string.IsNullOrEmpty(clanID)) {
            if (string.IsNullOrEmpty(currentLoadedClan) || (currentLoadedClan != clanID)) {
                currentLoadedClan = clanID;
                // The handler is added per request and removed on the first ClanLoadAnswer, so
                // each load handles one reply.
                ClientSession.instance.OnMessage += OnMessage;
                DynamicPanelsController.Instance.panelFriendClan.SetActive(true);
                ClientSession.instance.Send("ClanLoad", clanID);
            }else if (currentLoadedClan == clanID) {
                showClan(clan);
            }


        }
    }

    void OnMessage(ServiceMessages.Message m) {
        if (m.Type == "ClanLoadAnswer"){
            ClientSession.instance.OnMessage -= OnMessage;
            clan = new Clan();
            clan.ParseFromMessage(m);
            showClan(clan);
            Debug.Log("Loaded Clan name: " + clan.info.name + " Clan desc: " + clan.info.desc + " clan admin: " + clan.admin);
        }
    }

    void showClan(Clan clan) {

        DynamicPanelsController.Instance.showClanProfile(clan);
    }
}
