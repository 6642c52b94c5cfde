/*
 * Shows one clan member row: name, xp level, avatar, flag, rank, localized role, trophy score,
 * online status, and clan quest contribution and bonus. While enabled, it listens for promote and
 * demote, quest refresh and online-status events. Each handler redraws only its own part, and the
 * promote, demote and status handlers act only when the event names this row's player. init must
 * run before those events, since the handlers read the stored profile. The local player's row is
 * highlighted, always shows online, and does not open a profile when clicked.
 */
using System;
using System.Linq;
using System.Collections;
using Model;
using Utils = InGame.Utils;
using UnityEngine;
using Lanes;
using ServiceMessages;

public class SlotClanMember : MonoBehaviour {

    public UILabel playerName;
    public UILabel xp;
    public UISprite flag;
    public GameObject playerAvatar;
    public RankVisual rank;
    public UILabel clan_role;
    public GameObject highlight;
    public UILabel trophies_value;

    /// <summary>
    /// Indexed by the status enum: 0 is Online and 1 is Offline. Element 0's parent also holds the
    /// whole status group.
    /// </summary>
    public GameObject[] status_icon;

    PublicProfile profile;
    /// <summary>
    /// The member order matters because the values serve as array indexes into status_icon.
    /// </summary>
    enum status{
        Online,
        Offline,
        Busy
    }
    /// <summary>
    /// True when this row shows the local player. It drives the highlight, the forced online icon
    /// and the click guard.
    /// </summary>
    bool isMe;

    public UILabel contributionLbl;
    public UILabel bonusAmountLbl;
    public UISprite bonusIcon;
    public GameObject[] hideIfNoContribution;
    public GameObject[] hideIfNoBonus;
    
    void OnEnable(){
        Messenger<string>.AddListener(MessengerEventsEnum.CLAN_PROMOTE, changeCredentials);
        Messenger<string>.AddListener(MessengerEventsEnum.CLAN_DEMOTE, changeCredentials);
        Messenger.AddListener(MessengerEventsEnum.CLAN_QUEST_REFRESH, FillContribution);
        Messenger<string, bool>.AddListener(MessengerEventsEnum.CLAN_MEMBER_ONLINE_STATUS, OnOnline);
    }

    void OnOnline(string userId, bool status){
        if(profile != null && profile.id == userId){
            profile.is_online = status;
            SetOnlineStatus(profile);
        }
    }

    void OnDisable(){
        Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_PROMOTE, changeCredentials);
        Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_DEMOTE, changeCredentials);
        Messenger<string, bool>.RemoveListener(MessengerEventsEnum.CLAN_MEMBER_ONLINE_STATUS, OnOnline);
        Messenger.RemoveListener(MessengerEventsEnum.CLAN_QUEST_REFRESH, FillContribution);
    }

    // Use this for initialization
    public void init(PublicProfile profile, Model.Clans.Credentials credentials = Model.Clans.Credentials.MEMBER)
    {
        isMe = PlayerProfile.Instance.data.pub.id == profile.id;
        highlight.SetActive(isMe);
        this.profile = profile;

        playerName.text = profile.username;
        // Shows the key of the last xp level whose threshold the player's xp reaches; with
        // thresholds 0, 100 and 250 and xp 120 that is the 100 entry.
        xp.text = Content.Parser.xp.ToList().TakeWhile(p => p.Value.xp <= profile.xp).Last().Key;
        AvatarManager.Instance.Show(playerAvatar, profile.avatar, AvatarManager.Type.sprite);

        // "noflag" is rewritten to "NO_FLAG" on the profile itself before the lookup, so the
        // lookup uses that key.
        if (profile.flag == "noflag"){
            profile.flag = "NO_FLAG";
        }
        // The sprite name is the flag entry's id in lower case.
        flag.spriteName = Content.CountryFlags[profile.flag].id.ToLower();

        rank.init(profile.rank, false, "1200", false);
        clan_role.text = Utils.LocUtils.Localize(Model.Clans.Role(credentials));
        SetOnlineStatus(profile);
        bool isClanMate = ClanManager.Instance.clan != null ? Model.Clans.isClanMate(ClanManager.Instance.clan, profile) : false;
        // Hides the whole online-status group when there is no clan or the player is not a clan
        // mate.
        status_icon[0].transform.parent.gameObject.SetActive(isClanMate);
        trophies_value.text = Model.Profile.getPlayerScore(profile, Content.Parser).ToString();
        FillContribution();
    }

    void SetOnlineStatus(PublicProfile profile){
        // The local player always shows Online, even when is_online is false.
        status_icon[(int)status.Online].SetActive(profile.is_online || isMe);
        status_icon[(int)status.Offline].SetActive(!profile.is_online && !isMe);
    }

    void FillContribution(){
        bool isClanMate = ClanManager.Instance.clan != null ? Model.Clans.isClanMate(ClanManager.Instance.clan, profile) : false;
        // Contribution shows only for a clan mate with an entry for this user above zero. No clan,
        // no entry, or a zero entry all fall to the else branch.
        if(isClanMate && ClanManager.Instance.clan.clanQuest.contribution.Any(c=>c.userId == profile.id && c.contribution > 0)){
            foreach(var o in hideIfNoContribution.Where(o=>o)){
                o.SetActive(true);
            }
            if(contributionLbl){
                // Shows the value of the first contribution entry with this user id.
                contributionLbl.text = ClanManager.Instance.clan.clanQuest.contribution.First(c=>c.userId == profile.id).contribution.ToString();
            }
            
            var bonus = Model.Clans.GetContributionBonus(profile.id, ClanManager.Instance.clan.clanQuest, Content.Parser);
            ClanCoins coins = null;
            // A bonus counts only when GetContributionBonus returns something and its first
            // clanCoins entry is non-null. coins is assigned inside the condition.
            if(bonus != null && (coins = bonus.clanCoins[0]) != null){
                foreach (var o in hideIfNoContribution.Union(hideIfNoBonus).Where(o=>o)) {
                    o.SetActive(true);
                }
                if(bonusAmountLbl){
                    bonusAmountLbl.text = coins.value.ToString();
                }
                if(bonusIcon){
                    bonusIcon.spriteName = coins.type;
                }
            }else{
                // The player contributed but has no bonus, so the contribution parts show and the
                // bonus parts hide.
                foreach(var o in hideIfNoContribution.Where(o=>o)){
                    o.SetActive(true);
                }
                foreach(var o in hideIfNoBonus.Where(o=>o)){
                    o.SetActive(false);
                }
            }
        }else{
            // Hides both groups and resets the labels to "0" and the icon to "coinCommon", so a
            // reused row shows nothing stale.
            foreach(var o in hideIfNoContribution.Union(hideIfNoBonus).Where(o=>o)){
                o.SetActive(false);
            }
            if(contributionLbl){
                contributionLbl.text = "0";
            }
            if(bonusAmountLbl){
                bonusAmountLbl.text = "0";
            }
            if(bonusIcon){
                bonusIcon.spriteName = "coinCommon";
            }
        }
    }

    /// <summary>
    /// Clicking another member's row opens their profile; the player's own row does nothing.
    /// </summary>
    void OnClick() {
        if(!isMe){
            DynamicPanelsController.Instance.showPlayerProfile(profile);
        }
    }
    
    void changeCredentials(string player){
        // Promote and demote both land here; the id only picks the matching row.
        if(player == profile.id){
            StartCoroutine(changeCredentials());
        }
    }
    
    IEnumerator changeCredentials(){
        // The role is re-read from ClanManager's clan at the end of the frame instead of inside
        // the event call.
        yield return new WaitForEndOfFrame();
        Model.Clans.Credentials new_credentials = Model.Clans.getUserCredentials(ClanManager.Instance.clan, profile);
        clan_role.text = Utils.LocUtils.Localize(Model.Clans.Role(new_credentials));
    }

    public PublicProfile Profile { get { return profile; } }
}
