using UnityEngine;

/// <summary>
/// A badge of clan news: the chat lines and inbox entries the player has not seen. A screen hides
/// it while it shows them.
/// </summary>
public class ClanNotification : MonoBehaviour
{
	public GameObject badge;
	public UILabel count;

	public bool Hidden { get; set; }

	void Update()
	{
		int unread = ClanChatManager.Instance.Unread + InboxManager.Instance.Unread;
		badge.SetActive(!Hidden && unread > 0);
		count.text = unread.ToString();
	}
}
