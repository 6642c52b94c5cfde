/*
 * Fills a clan name, banner, banner button and localized role from a PlayerClan, or blanks all of
 * them when the clan is null. Each UI reference is optional and skipped when unassigned.
 */
using ServiceMessages;
using UnityEngine;

public class PlayerClanDisplayer : MonoBehaviour {
    public UILabel clanName;
    public UILabel clanRole;
    public ClanBanner clanBanner;
    public ClanBannerButton clanBannerButton;
    
    /// <summary>
    /// Model.Clans.Role turns credentials into a localization key, which LocUtils then localizes.
    /// </summary>
    public static string GetLocalizedRole(Model.Clans.Credentials credentials) {
        return InGame.Utils.LocUtils.Localize(Model.Clans.Role(credentials));
    }

    public void Display(PlayerClan clan){
        if (clan != null)
	    {
            if(clanName){
                clanName.text = clan.name;
            }
            if(clanBanner){
                clanBanner.init(clan.banner);
            }
            if(clanBannerButton){
                clanBannerButton.init(clan.banner, ClanBannerButton.Action.LOAD_CLAN, clan.id);
            }
            if(clanRole){
                clanRole.text = GetLocalizedRole(clan.credentials);
            }
        }
        else
        {
            Clear();
        }
    }
    
    public void Clear() {
        if(clanName){
            clanName.text = string.Empty;
        }
        if(clanBanner){
            // Both banners are reset to the fixed "0-0-0" code. The button also gets Action.NONE
            // and an empty clan id instead of LOAD_CLAN.
            clanBanner.init("0-0-0");
        }
        if(clanBannerButton){
            clanBannerButton.init("0-0-0", ClanBannerButton.Action.NONE, string.Empty);
        }
        if(clanRole){
            clanRole.text = string.Empty;
        }
    }
}
