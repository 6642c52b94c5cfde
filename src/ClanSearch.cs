/*
 * Lets the player search clans by name. The search button is enabled only while the name field has
 * text, and searchClan sends a "ClanSearch" request with that text. The reply is parsed into a
 * clan list and passed to the results grid. While enabled, the component listens for server
 * messages and hides itself once a clan is joined.
 */
using System;
using Lanes;
using ServiceMessages;
using UnityEngine;

public class ClanSearch : MonoBehaviour
{
	public UILabel clan_name;
	public UIButton search_button;
	public GridSearchSuggest grid;
	//-----------------------------------------------------------------------
	private void OnEnable (){
		ClientSession.instance.OnMessage += OnMessage;
		Messenger.AddListener(MessengerEventsEnum.CLAN_JOINED, ClanJoined);
	}
	//-----------------------------------------------------------------------
	private void OnDisable (){
		ClientSession.instance.OnMessage -= OnMessage;
		Messenger.RemoveListener(MessengerEventsEnum.CLAN_JOINED, ClanJoined);
	}
	//-----------------------------------------------------------------------
	private void ClanJoined (){
		gameObject.SetActive(false);
	}
	//-----------------------------------------------------------------------
	private void OnMessage (Message m){
		// Other message types that pass through the session-wide handler are ignored.
		if(m.Type == "ClanSearch"){
			Debug.Log("searched clans receieved....");
			ClanInfoList list = new ClanInfoList();
			list.ParseFromMessage(m);

			grid.init(list);
		}
	}
	//-----------------------------------------------------------------------
	public void nameChanged(){
		search_button.isEnabled = !string.IsNullOrEmpty(clan_name.text);
	}
	//-----------------------------------------------------------------------
	public void searchClan(){
		if(!string.IsNullOrEmpty(clan_name.text)){
			Debug.Log("**** you are searching for the clan name "+clan_name.text);
			ClientSession.instance.Send("ClanSearch", new object[]{clan_name.text});
		}
	}
}
