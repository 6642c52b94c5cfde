/*
 * Displays a clan's description and header, refreshes both from ClanManager's current clan
 * whenever clan info changes, and hides itself when the player leaves the clan. The listeners
 * exist only while the object is enabled, so updates that arrive while it is hidden appear only
 * after init is called again.
 */
using UnityEngine;
using Lanes;
using ServiceMessages;

public class ClanShowInfo : MonoBehaviour
{
	public UILabel clan_Description;
	public SlotHeaderClanInfo clanInfo;
	//------------------------------------------------------------------------
	private void OnEnable (){
		Messenger.AddListener (MessengerEventsEnum.CLAN_YOU_LEFT, close);
		Messenger.AddListener (MessengerEventsEnum.CLAN_INFO_UPDATED, InfoUpdated);
	}
	//------------------------------------------------------------------------
	private void OnDisable (){
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_YOU_LEFT, close);
		Messenger.RemoveListener (MessengerEventsEnum.CLAN_INFO_UPDATED, InfoUpdated);
	}

	//------------------------------------------------------------------------
	public void init (Clan clan){
		clan_Description.text = clan.info.desc;
		clanInfo.init(clan);
	}
	//------------------------------------------------------------------------
	private void close(){
		gameObject.SetActive (false);
	}
	//------------------------------------------------------------------------
	private void InfoUpdated(){
		init (ClanManager.Instance.clan);
	}
}
