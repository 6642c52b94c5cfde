/*
 * Keeps the create button disabled on each enable until the entered name reaches three characters,
 * then broadcasts any non-empty name on CLAN_CREATE_NAME.
 */
using UnityEngine;

public class ClanCreateButton : MonoBehaviour 
{
	public UILabel clan_name;
    public UIButton create_button;

	void OnEnable(){
        if (create_button != null) create_button.isEnabled = false;
	}
		
	public void nameChanged(){
		create_button.isEnabled = clan_name.text != null && !(clan_name.text.Length < 3);
	}
	
	public void createClanName(){
		if(!string.IsNullOrEmpty(clan_name.text)){
			Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_CREATE_NAME, clan_name.text);
		}
	}
}
