/*
 * Drives the clan create and edit form. initCreateClan or initEditClan fills the name,
 * description, banner, flag and access type. The banner and flag sub-panels report their choices
 * through CLAN_BANNER_SELECTED and COUNTRY_FLAG_SELECTED, which this form hears only while
 * enabled. clanInfo builds the outgoing ClanInfo from the form state; createClan sends it as
 * ClanCreate after charging gems, and updateClan sends it as a ClanInfoUpdate whose flags mark the
 * changed fields. The clan field is null when creating and holds the loaded clan when editing,
 * which decides what clanInfo copies.
 */
using UnityEngine;
using System.Linq;
using Lanes;

public class ClanEditInfo : MonoBehaviour 
{
	public UILabel clan_name;
	public GameObject clan_description;
	public UILabel create_cost;
	public UIButton button_create;
	public UIButton button_update;
	
	public GameObject containerBanners;
	public GameObject containerEdit;
    public GameObject containerFlags;

	public ClanBanner clan_banner;
	public CountryFlag clan_flag;

	string current_banner;
	string current_flag;
	Model.Clans.Access currentTypeOfClan;
	/// <summary>
	/// One object per access type; the object whose index equals the enum value is the one shown.
	/// </summary>
	public GameObject[] typeOfClan;

	string clanID;

    /// <summary>
    /// Null while creating; holds the loaded clan while editing, and updateClan and TerminateClan
    /// rely on it.
    /// </summary>
    ServiceMessages.Clan clan;

	void OnEnable(){
        // Each enable returns to the main edit panel with both pickers closed.
        containerEdit.SetActive(true);
        containerBanners.SetActive(false);
        containerFlags.SetActive(false);
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_BANNER_SELECTED, bannerSelected);
        Messenger<string>.AddListener(MessengerEventsEnum.COUNTRY_FLAG_SELECTED, flagSelected);
	}
	
	void OnDisable(){
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_BANNER_SELECTED, bannerSelected);
        Messenger<string>.RemoveListener(MessengerEventsEnum.COUNTRY_FLAG_SELECTED, flagSelected);
	}

	public void initEditClan(ServiceMessages.Clan clan)
	{
	    this.clan = clan;
		clanID = clan.info.id;
		clan_name.text = clan.info.name;
		// The input holds the real description, which clanInfo reads back.
		clan_description.GetComponent<UIInput>().value = clan.info.desc;
		// An empty description shows the localized placeholder in the label only.
		clan_description.GetComponent<UILabel>().text = !string.IsNullOrEmpty(clan.info.desc) ? clan.info.desc : InGame.Utils.LocUtils.Localize("TID_DESC_CLAN");
		current_banner = clan.info.banner;
        clan_banner.GetComponent<ClanBanner>().init(current_banner);
		current_flag = clan.info.countryflag;
		clan_flag.GetComponent<CountryFlag>().init(current_flag, true, CountryFlag.textPos.Side);
		currentTypeOfClan = clan.info.access;
		activateTypeOfClan(currentTypeOfClan);
		button_create.gameObject.SetActive(false);
		button_update.gameObject.SetActive(true);
	}
	
	public void initCreateClan(string clanName){
		clan = null;
		clan_name.text = clanName;
		current_banner = getRandomBanner();
		clan_banner.GetComponent<ClanBanner>().init(current_banner);
        // A new clan starts with the player's own flag and PUBLIC access.
        current_flag = PlayerProfile.Instance.data.pub.flag;
		clan_flag.GetComponent<CountryFlag>().init(current_flag, true, CountryFlag.textPos.Side);
		currentTypeOfClan = Model.Clans.Access.PUBLIC;
		activateTypeOfClan(currentTypeOfClan);
		button_create.gameObject.SetActive(true);
		button_update.gameObject.SetActive(false);
		// Shows the same global cost that createClan checks and charges.
		create_cost.text = Content.Parser.Globals.GetInt("COST_CREATE_CLAN").ToString();
	}
	
	string getRandomBanner(){
        System.Random r = new System.Random();
        int frame = r.Next(1, Model.Clans.BANNER_MAX_FRAMES);
        int icon = r.Next(1, Model.Clans.BANNER_MAX_ICONS);
        int bg = r.Next(1, Model.Clans.BANNER_MAX_BG);
        return bg + "-" + frame + "-" + icon;
	}	
	/// <summary>
	/// When editing, id, capacity, size and points are copied from the loaded clan so the update
	/// does not clear them; a new clan leaves them unset.
	/// </summary>
	ServiceMessages.ClanInfo clanInfo()
	{
        ServiceMessages.ClanInfo info = new ServiceMessages.ClanInfo();
	    if (clan != null)
	    {
	        info.id = clan.info.id;
            info.maxCapacity = clan.info.maxCapacity;
            info.currentCapacity = clan.info.currentCapacity;
            info.points = clan.info.points;
	    }
		info.name = clan_name.text;
		info.desc = clan_description.GetComponent<UIInput>().value;
		info.banner = current_banner;
		info.countryflag = current_flag;
		info.language = InGame.Utils.LocUtils.GetLanguage();
		info.access = currentTypeOfClan;
		return info;
	}
	
	public void createClan(){
		if(!string.IsNullOrEmpty(clan_name.text)){
			// Without enough gems the no-gems panel opens and nothing is sent.
			if (PlayerProfile.Instance.data.gems < Content.Parser.Globals.GetInt("COST_CREATE_CLAN")){
				DynamicPanelsController.Instance.showPanelNoGems();
			}else{
				// Gems are deducted locally before the server answers.
				PlayerProfile.Instance.data.gems -= Content.Parser.Globals.GetInt("COST_CREATE_CLAN");
           		DynamicPanelsController.Instance.showLoading();
           		ServiceMessages.Message msg = ServiceMessages.Message.Create("ClanCreate");
           		clanInfo().Serialize(msg);
           		ClientSession.instance.Send(msg);
			}
			
			// The form closes whether or not the request was sent.
			gameObject.SetActive(false);
		}		
	}
	
	public void updateClan(){
	    // Editing is allowed only if the player appears among the clan members and the player's
	    // own clan credentials allow editing.
	    bool isAdmin = clan.members.Any(p => p.id == PlayerProfile.Instance.data.pub.id &&
	                                         Model.CredentialsUtils.CanEditClan(PlayerProfile.Instance.data.pub.clan.credentials));
        if (isAdmin)
        {
            var msg = ServiceMessages.Message.Create("ClanUpdateInfo");
            Model.Clans.UpdateInfo flags = Model.Clans.UpdateInfo.Nothing;
            ServiceMessages.ClanInfo ci = clanInfo();
            // Each field is compared with the loaded clan; e.g. changing only the banner sends
            // only the Banner flag.
            if (clan.info.access != ci.access)
                flags |= Model.Clans.UpdateInfo.Visibility;
            if (clan.info.banner != ci.banner)
                flags |= Model.Clans.UpdateInfo.Banner;
            if (clan.info.desc != ci.desc)
                flags |= Model.Clans.UpdateInfo.Description;
            if (clan.info.name != ci.name)
                flags |= Model.Clans.UpdateInfo.Name;
            if (clan.info.countryflag != ci.countryflag)
                flags |= Model.Clans.UpdateInfo.Flag;
            ServiceMessages.ClanInfoUpdate updateInfo = new ServiceMessages.ClanInfoUpdate()
            {
                info = ci,
                flags = flags
            };
            updateInfo.Serialize(msg);
            ClientSession.instance.Send(msg);
            Debug.Log("clan info update by admin ");

            // The local clan info is replaced and listeners are notified before the server
            // confirms, then ClanLoad asks for the clan again.
            ClanManager.Instance.clan.info = ci;
            Messenger.Broadcast(MessengerEventsEnum.CLAN_INFO_UPDATED);

            if(!string.IsNullOrEmpty(clanID))
                ClientSession.instance.Send("ClanLoad", clanID);

			gameObject.SetActive(false);
            TrackingClient.trackClans("clan_update", clanID, ClanManager.Instance.clan.info.access, ClanManager.Instance.clan.info.currentCapacity, ClanManager.Instance.clan.info.maxCapacity);
        }
    }

    public void TerminateClan()
    {
        // Only the clan admin can send the terminate request.
        if (clan.admin == PlayerProfile.Instance.data.pub.id)
        {
            ClientSession.instance.Send("ClanTerminate");
        }
    }
	
	public void onClickChangeClanBanner(){
		containerBanners.SetActive(true);
		// The banner editor starts from the current banner, so its arrows step from that choice.
		containerBanners.GetComponent<ClanEditBanner>().init(current_banner);
		containerEdit.SetActive(false);
	}
	
	void bannerSelected(string id){
		current_banner = id;
		clan_banner.GetComponent<ClanBanner>().init(current_banner);
		containerBanners.SetActive(false);
		containerEdit.SetActive(true);
	}

    public void onClickChangeFlag()
    {
        containerEdit.SetActive(false);
        containerFlags.SetActive(true);
        containerFlags.GetComponent<SelectCountryFlag>().currentFlag(current_flag);
    }

    void flagSelected(string id)
    {
        current_flag = id;
        clan_flag.GetComponent<CountryFlag>().init(id, true, CountryFlag.textPos.Side);
        containerFlags.SetActive(false);
        containerEdit.SetActive(true);
    }
	
	void activateTypeOfClan(Model.Clans.Access type){
		for(int i=0;i<typeOfClan.Length;i++){
			// E.g. an access value of 1 shows typeOfClan[1] and hides all the others.
			typeOfClan[i].SetActive((int)type == i);
		}
	}
	
	public void changeTypeOfClanForward(){
		currentTypeOfClan++;
		// Stepping past the last type wraps to PUBLIC.
		if((int)currentTypeOfClan >= typeOfClan.Length) currentTypeOfClan = Model.Clans.Access.PUBLIC;
		activateTypeOfClan(currentTypeOfClan);
	}
	
	public void changeTypeOfClanReward(){
		currentTypeOfClan--;
		// Stepping below 0 wraps to the last type.
		if((int)currentTypeOfClan < 0) currentTypeOfClan = (Model.Clans.Access)(typeOfClan.Length - 1);
		activateTypeOfClan(currentTypeOfClan);
	}

	public void buttonCancel(){
		// The cancel event is broadcast only when the player has no clan, which is the creation
		// flow.
		if (ClanManager.Instance.clan == null)
		{
			Messenger.Broadcast(MessengerEventsEnum.CLAN_CANCEL_EDIT);
		}
		
		gameObject.SetActive(false);
	}
}
