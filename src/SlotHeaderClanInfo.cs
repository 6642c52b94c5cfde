using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// A clan's header: banner, name, flag, members against capacity and points (the members'
/// scores). The edit button shows on the player's own clan when the player may edit it, follows
/// role changes, and opens the editor (CLAN_EDIT_INFO); the info button opens the clan's description.
/// </summary>
public class SlotHeaderClanInfo : MonoBehaviour
{
	public ClanBanner banner;
	public UILabel clanName;
	public CountryFlag flag;
	public UILabel members;
	public UILabel trophies;
	public GameObject buttonEdit;

	Clan clan;

	void Awake()
	{
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_PROMOTE, roleChanged);
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_DEMOTE, roleChanged);
	}

	void OnDestroy()
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_PROMOTE, roleChanged);
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_DEMOTE, roleChanged);
	}

	public void init(Clan clan)
	{
		this.clan = clan;
		PublicProfile me = PlayerProfile.Instance.data.pub;
		banner.init(clan.info.banner);
		clanName.text = clan.info.name;
		flag.init(clan.info.countryflag, true, CountryFlag.textPos.Side);
		members.text = clan.members.Count + "/" + clan.info.maxCapacity;
		trophies.text = Model.Clans.getClanScore(clan, Content.Parser).ToString();
		buttonEdit.SetActive(Model.Clans.isMyClan(clan.info.id, me)
			&& Model.CredentialsUtils.CanEditClan(Model.Clans.CredentialsOf(clan, me.id)));
	}

	void roleChanged(string playerId)
	{
		if (clan != null) init(clan);
	}

	public void showInfo()
	{
		DynamicPanelsController.Instance.showClanInfo(clan);
	}

	public void editClan()
	{
		Messenger.Broadcast(MessengerEventsEnum.CLAN_EDIT_INFO);
	}
}
