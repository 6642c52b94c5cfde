/*
 * On enable, asks the server for clans suggested for the player's flag and fills the grid from the
 * "ClanSuggest" reply; the listener is removed on disable.
 */
using System;
using Lanes;
using UnityEngine;
using ServiceMessages;

public class ClanSuggest : MonoBehaviour
{
	public GridSearchSuggest grid;
	private void OnEnable (){
		Debug.Log("**** list of suggested clans ");
		ClientSession.instance.OnMessage += OnMessage;

		string flag = PlayerProfile.Instance.data.pub.flag;

		// An empty flag or either no-flag marker falls back to "EN", which is sent lowercased as
		// "en".
		if (string.IsNullOrEmpty (flag) || flag == "noflag" || flag == "NO_FLAG")
			flag = "EN";

		ClientSession.instance.Send("ClanSuggest", new object[]{flag.ToLower()});
	}

	//-----------------------------------------------------------------------
	private void OnDisable (){
		ClientSession.instance.OnMessage -= OnMessage;
	}
	//-----------------------------------------------------------------------
	private void OnMessage (Message m){
		if(m.Type == "ClanSuggest"){
			Debug.Log("suggested clans received...");
			ClanInfoList list = new ClanInfoList();
			list.ParseFromMessage(m);

			grid.init(list);
		}
	}
}
