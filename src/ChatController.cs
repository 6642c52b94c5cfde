using ServiceMessages;
using UnityEngine;

/// <summary>
/// Shows the clan chat (ClanChatManager), a line (linePrefab's UILabel) per message, and sends what
/// the player types (OnSubmit). While visible, the chat counts as read.
/// </summary>
public class ChatController : MonoBehaviour
{
	public UIGrid grid;
	public GameObject linePrefab;
	public UIInput input;

	bool visible;
	ClanChatLog shownLog;
	int shown;

	public bool Visible
	{
		get { return visible; }
		set
		{
			visible = value;
			if (visible) ClanChatManager.Instance.MarkRead();
		}
	}

	void Update()
	{
		ClanChatLog log = ClanChatManager.Instance.Messages;
		if (log != shownLog)
		{
			Clean();
			shownLog = log;
		}
		if (log == null || shown == log.msgs.Count) return;
		for (; shown < log.msgs.Count; shown++)
		{
			ClanChatMessage msg = log.msgs[shown];
			GameObject line = NGUITools.AddChild(grid.gameObject, linePrefab);
			line.GetComponent<UILabel>().text = msg.sender.username + ": " + msg.text;
		}
		grid.repositionNow = true;
		if (visible) ClanChatManager.Instance.MarkRead();
	}

	public void Clean()
	{
		NGUITools.DestroyChildren(grid.transform);
		shownLog = null;
		shown = 0;
	}

	public void OnSubmit()
	{
		if (!string.IsNullOrEmpty(input.value))
		{
			ClanChatManager.Instance.Speak(input.value);
			input.value = string.Empty;
		}
	}
}
