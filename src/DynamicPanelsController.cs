using ServiceMessages;
using UnityEngine;

/// <summary>
/// The menu's popups and the panels opened on demand: each show* opens its panel and hands it what
/// it shows. The player profile popup's buttons promote or demote the player it shows; the
/// confirmation popup's button broadcasts its event with the id of the clan it was given.
/// </summary>
public class DynamicPanelsController : MonoBehaviour
{
	public static DynamicPanelsController Instance { get; private set; }

	public GameObject panelNoGems;
	public GameObject panelLoading;
	public ClanEditInfo panelClanEdit;
	public GameObject panelClanSearch;
	public ClanShowInfo panelClanInfo;
	public GameObject panelFriendClan;
	public GameObject panelPlayerProfile;
	public GameObject panelConfirmation;
	public UILabel confirmationTitle;
	public UILabel confirmationText;

	PublicProfile playerShown;
	MessengerEventsEnum confirmationEvent;
	ClanInfo confirmationClan;

	void Awake()
	{
		Instance = this;
	}

	public void showPanelNoGems()
	{
		panelNoGems.SetActive(true);
	}

	public void showLoading()
	{
		panelLoading.SetActive(true);
	}

	public void hideLoading()
	{
		panelLoading.SetActive(false);
	}

	public void showClanCreate(string clanName)
	{
		panelClanEdit.gameObject.SetActive(true);
		panelClanEdit.initCreateClan(clanName);
	}

	public void showClanEdit(Clan clan)
	{
		panelClanEdit.gameObject.SetActive(true);
		panelClanEdit.initEditClan(clan);
	}

	public void showClanSearch()
	{
		panelClanSearch.SetActive(true);
	}

	public void showClanInfo(Clan clan)
	{
		panelClanInfo.gameObject.SetActive(true);
		panelClanInfo.init(clan);
	}

	public void showClanProfile(Clan clan)
	{
		panelFriendClan.SetActive(true);
		panelFriendClan.GetComponent<PanelFriendClan>().init(clan);
	}

	/// <summary>
	/// The popup shows the player (FillProfileFields) and the player's clan (PlayerClanDisplayer).
	/// </summary>
	public void showPlayerProfile(PublicProfile profile)
	{
		playerShown = profile;
		panelPlayerProfile.SetActive(true);
		panelPlayerProfile.GetComponent<FillProfileFields>().UpdateProfile(profile);
		panelPlayerProfile.GetComponent<PlayerClanDisplayer>().Display(profile.clan);
	}

	public void promotePlayer()
	{
		ClanManager.Instance.Promote(playerShown.id);
	}

	public void demotePlayer()
	{
		ClanManager.Instance.Demote(playerShown.id);
	}

	/// <summary>
	/// Asks the player to confirm an action on a clan (title and text are tids, none when null).
	/// </summary>
	public void showConfirmationPopup(MessengerEventsEnum evt, string title, string text, ClanInfo clan)
	{
		confirmationEvent = evt;
		confirmationClan = clan;
		confirmationTitle.text = title != null ? InGame.Utils.LocUtils.Localize(title) : string.Empty;
		confirmationText.text = text != null ? InGame.Utils.LocUtils.Localize(text) : string.Empty;
		panelConfirmation.SetActive(true);
	}

	public void confirm()
	{
		panelConfirmation.SetActive(false);
		Messenger<string>.Broadcast(confirmationEvent, confirmationClan.id);
	}
}
