/*
 * Shows the clan header, member list and chat panel once the session, profile and clan are ready.
 * The header and members are initialized only once until CLAN_DATA_LOADED clears the flag. That
 * listener, added in Awake, rebuilds at once while enabled; while disabled, the rebuild waits for
 * the next OnEnable. The chat panel is hidden in Awake and on disable.
 */
using UnityEngine;
using System.Collections;
using ServiceMessages;

public class PanelMyClanManager2 : MonoBehaviour {

    public SlotHeaderClanInfo panelHeaderClan;
    public PanelClanChat panelChat;
    public PanelClanMembers panelClanMembers;
	
	private bool isInitialized = false;
	/// <summary>
	/// Set in Awake right where the listener is added, so OnDestroy removes only a listener that
	/// was actually added.
	/// </summary>
	private bool isStarted = false;
    private bool isEnabled = false;

    void Awake(){
        isInitialized = false;
        if(panelChat){
            panelChat.gameObject.SetActive(false);
        }
        isStarted = true;
		Messenger.AddListener(MessengerEventsEnum.CLAN_DATA_LOADED, refreshPanels);
    }

    void OnEnable() {
        isEnabled = true;
        StartCoroutine(init());
    }

    void OnDisable(){
        isEnabled = false;
        if(panelChat){
            panelChat.gameObject.SetActive(false);
        }
    }
	
	void OnDestroy(){
		if(isStarted){
			Messenger.RemoveListener(MessengerEventsEnum.CLAN_DATA_LOADED, refreshPanels);
		}
	}

    IEnumerator init() {
        while(!Lanes.ClientSession.IsConnected || PlayerProfile.Instance.data == null || !ClanManager.Instance.clan_loaded){
            yield return null;
        }
        initPanels();
    }

	private void initPanels(){
        var clan = ClanManager.Instance.clan;
		// The header and member panels are rebuilt only when the flag is false. The panels are
		// shown again on every call.
		if(!isInitialized){
			if (panelHeaderClan){
				panelHeaderClan.init(clan);
			}
			if(panelClanMembers){
				panelClanMembers.init(clan);
			}
			isInitialized = true;
		}
		if(panelHeaderClan){
			panelHeaderClan.gameObject.SetActive(true);
		}
		if(panelClanMembers){
			panelClanMembers.gameObject.SetActive(true);
		}
        if(panelChat){
            panelChat.gameObject.SetActive(true);
        }
	}
	
	private void refreshPanels() {
		isInitialized = false;
        if(isEnabled){
            initPanels();
        }
	}
}
