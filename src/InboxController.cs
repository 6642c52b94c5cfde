using System.Collections.Generic;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// Shows the clan inbox (InboxManager) as a log, a line (linePrefab's UILabel) per entry of the
/// kinds of its filter (all with an empty filter). With markAsReadOnNew, entries are marked read as
/// they come.
/// </summary>
public class InboxController : MonoBehaviour
{
	public UIGrid grid;
	public GameObject linePrefab;
	public string[] filter = new string[0];
	public bool markAsReadOnNew;

	List<ClanInboxMessage> shownList;
	int shown;

	void Update()
	{
		List<ClanInboxMessage> msgs = InboxManager.Instance.Messages;
		if (msgs != shownList)
		{
			Clean();
			shownList = msgs;
		}
		if (shown == msgs.Count) return;
		for (; shown < msgs.Count; shown++)
		{
			ClanInboxMessage msg = msgs[shown];
			if (InboxManager.Shows(filter, msg))
			{
				GameObject line = NGUITools.AddChild(grid.gameObject, linePrefab);
				line.GetComponent<UILabel>().text = InGame.Utils.LocUtils.Localize("TID_CLAN_INBOX_" + msg.msg.ToUpper(), msg.sender != null ? msg.sender.username : string.Empty);
			}
		}
		grid.repositionNow = true;
		if (markAsReadOnNew) InboxManager.Instance.MarkAsRead(filter);
	}

	public void Clean()
	{
		NGUITools.DestroyChildren(grid.transform);
		shownList = null;
		shown = 0;
	}
}
