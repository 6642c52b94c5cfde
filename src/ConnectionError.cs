using Lanes;
using UnityEngine;

/// <summary>
/// The connection error popup: a game error (GAME_ON_ERROR) shows its text, and the retry button
/// (Retry) connects and logs in again. lastError is the reason of the last error, e.g.
/// "game_ping_timeout".
/// </summary>
public class ConnectionError : MonoBehaviour
{
	public static string lastError;

	public GameObject popup;
	public UILabel message;

	void Awake()
	{
		Messenger<string>.AddListener(MessengerEventsEnum.GAME_ON_ERROR, Show);
	}

	void OnDestroy()
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.GAME_ON_ERROR, Show);
	}

	void Show(string text)
	{
		message.text = text;
		popup.SetActive(true);
	}

	public void Retry()
	{
		popup.SetActive(false);
		ClientSession.instance.RestartClient();
	}
}
