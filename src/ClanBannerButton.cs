/*
 * Shows a banner and reacts to clicks according to its action: SELECT_BANNER broadcasts its banner
 * id, and each enabled button in that mode lights its selected marker only when a broadcast id
 * equals its own; LOAD_CLAN broadcasts the clan id only if one was given; NONE does nothing. Call
 * init before clicks, because action otherwise stays NONE and id stays null.
 */
using UnityEngine;
using System;

public class ClanBannerButton : MonoBehaviour 
{
    public enum Action
    {
        NONE,
        SELECT_BANNER,
        LOAD_CLAN
    };

    public ClanBanner banner;
	string id;
    string ClanID;
	public GameObject selected;
    Action action;
	
	void OnEnable()
	{
		selected.SetActive(false);
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_BANNER_SELECTED, bannerSelected);
	}
	
	void OnDisable()
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_BANNER_SELECTED, bannerSelected);
	}
	
	public void init(string bannerID, Action action = Action.NONE, string ClanID = "") 
	{
        this.action = action;
        this.ClanID = ClanID;
		id = bannerID;
		this.banner.init(bannerID);		
	}
	
	void bannerSelected(string id)
	{
		if (action == Action.SELECT_BANNER)
			selected.SetActive(this.id == id);
	}

    void OnClick()
    {
        switch (action)
        {
            case Action.SELECT_BANNER:
                Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_BANNER_SELECTED, this.id);
                break;
            case Action.LOAD_CLAN:
                if (!String.IsNullOrEmpty(ClanID))
                {
                    Messenger<string>.Broadcast(MessengerEventsEnum.LOAD_FRIENDS_CLAN, ClanID);
                }
                break;
        }
    }
}
