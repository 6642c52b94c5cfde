/*
 * One row in a clan list. init shows the banner, name, flag, member count as "current/max" and
 * points. It then picks the action button: Join for public clans, Request for private ones, each
 * only when the clan has room and is not the player's own. The click handlers either show a
 * confirmation popup, when the player already has a clan, or broadcast the join or request
 * directly with tracking. Clicking the row itself broadcasts LOAD_FRIENDS_CLAN with the clan id.
 */
using UnityEngine;
using Lanes;
using ServiceMessages;

public class SlotClan : MonoBehaviour {

    public ClanBanner clanBanner;
    public UILabel clanName;
    public CountryFlag clanFlag;
    public UILabel members;
    public UIButton join;
    public UIButton request;
    public UILabel trophies;

    ClanInfo clanInfo;

    public void init(ClanInfo clanInfo){
        this.clanInfo = clanInfo;
        clanBanner.init(clanInfo.banner);
        clanName.text = clanInfo.name;
        clanFlag.init(clanInfo.countryflag, false, CountryFlag.textPos.Down);
        members.text = clanInfo.currentCapacity.ToString() +"/"+ clanInfo.maxCapacity.ToString();
        trophies.text = clanInfo.points.ToString();
        // For example, 24/25 leaves room, while 25/25 hides both buttons.
        var availableCapacity = clanInfo.currentCapacity < clanInfo.maxCapacity;
        var isMyClan = Model.Clans.isMyClan(clanInfo.id, PlayerProfile.Instance.data.pub);
        join.gameObject.SetActive(clanInfo.access == Model.Clans.Access.PUBLIC && availableCapacity && !isMyClan);
        request.gameObject.SetActive(clanInfo.access == Model.Clans.Access.PRIVATE && availableCapacity && !isMyClan);
        // The request button is greyed while ClanManager reports recent "joinrequest" activity for
        // this clan; clickRequest checks the same key.
        request.isEnabled = !ClanManager.Instance.recentActiviy("joinrequest"+clanInfo.id);
    }

    public void clickJoin(){
        if (ClanManager.Instance.clan != null) {
            DynamicPanelsController.Instance.showConfirmationPopup(MessengerEventsEnum.CLAN_JOIN, null, null, clanInfo);
        } else {
            join.isEnabled = false;
            Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_JOIN, clanInfo.id);
            // Tracking reports currentCapacity + 1, the member count after the player joins.
            TrackingClient.trackClans("clan_join", clanInfo.id, clanInfo.access, clanInfo.currentCapacity + 1, clanInfo.maxCapacity);
        }
    }

    public void clickRequest(){
        if(!ClanManager.Instance.recentActiviy("joinrequest"+clanInfo.id)){
            if (ClanManager.Instance.clan != null) {
                DynamicPanelsController.Instance.showConfirmationPopup(MessengerEventsEnum.CLAN_JOIN_REQUEST, null, null, clanInfo);
            } else {
                request.isEnabled = false;
                Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_JOIN_REQUEST, clanInfo.id);
                TrackingClient.trackClans("clan_join_request", clanInfo.id, clanInfo.access, clanInfo.currentCapacity + 1, clanInfo.maxCapacity);
            }
        }
    }

    void OnClick() {
        
        Messenger<string>.Broadcast(MessengerEventsEnum.LOAD_FRIENDS_CLAN, clanInfo.id);
        

        Debug.Log("showing clan profile...");

    }
}
