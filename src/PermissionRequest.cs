using UnityEngine;

/// <summary>
/// Asks the player for a device permission the game needs (GAME_ON_NEEDS_PERMISSION): the popup
/// shows, and when the player agrees (Accept) the permission is granted to the one who needs it
/// (GAME_ON_GRANTED_PERMISSION), which then asks the device.
/// </summary>
public class PermissionRequest : MonoBehaviour
{
	public GameObject popup;

	string permission;

	void Awake()
	{
		Messenger<string>.AddListener(MessengerEventsEnum.GAME_ON_NEEDS_PERMISSION, Ask);
	}

	void OnDestroy()
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.GAME_ON_NEEDS_PERMISSION, Ask);
	}

	void Ask(string permission)
	{
		this.permission = permission;
		popup.SetActive(true);
	}

	public void Accept()
	{
		popup.SetActive(false);
		Messenger<string>.Broadcast(MessengerEventsEnum.GAME_ON_GRANTED_PERMISSION, permission);
	}
}
