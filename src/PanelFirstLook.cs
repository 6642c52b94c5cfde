/*
 * On enable, shows the suggested-clans container with the create container hidden. ClickCreate
 * reveals the create container, which hides again once a CLAN_CREATE_NAME event carries a
 * non-empty name.
 */
using UnityEngine;
using ServiceMessages;
using Lanes;

public class PanelFirstLook : MonoBehaviour {

	public GameObject containerSuggested;
	public GameObject containerCreated;


	//-------------------------------------------------
	private void OnEnable(){
		containerSuggested.SetActive (true);
		containerCreated.SetActive (false);
		Messenger<string>.AddListener(MessengerEventsEnum.CLAN_CREATE_NAME, closethis);
	}
	//-------------------------------------------------
	private void OnDisable(){
		Messenger<string>.RemoveListener(MessengerEventsEnum.CLAN_CREATE_NAME, closethis);
	}
	//-------------------------------------------------
	public void ClickCreate(){
		containerCreated.SetActive (true);
	}

	//-------------------------------------------------
	private void closethis(string t){
		// An empty or null name leaves the create container open.
		if(!string.IsNullOrEmpty(t)){
			containerCreated.SetActive (false);
		}
	}
}
