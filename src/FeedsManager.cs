/*
 * Rebuilds the social wall grid from FeedsDownloader each time the panel is enabled, then records
 * the current server day as read.
 */
using UnityEngine;
using System;
using System.Globalization;

public class FeedsManager : MonoBehaviour
{		
	public UIGrid grid;
	public GameObject feedPrefab;

	void OnEnable()
	{
		this.Show();
	}
	
	void Show()
	{
		NGUITools.DestroyChildren(grid.transform);
		
		var f = FeedsDownloader.Instance.SocialWall();
		
		foreach(var nf in f)
		{
			GameObject cf = NGUITools.AddChild(grid.gameObject, feedPrefab);
			cf.GetComponent<PopulateFeed>().Setup(nf);
		}
		
		grid.repositionNow = true;
		MarkAsRead();
	}
	
	void MarkAsRead(){
		// Cutting the time to the day sets last_feed to midnight of today, so a feed starting
		// later today still counts as new.
		string markasreaddate = CurrentServerTime.Instance.now().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        Lanes.ClientSession.instance.Send("MarkAsRead", markasreaddate);
		PlayerProfile.Instance.data.last_feed = DateTime.Parse(markasreaddate, CultureInfo.InvariantCulture);
		Messenger.Broadcast (MessengerEventsEnum.FEEDS_NOTIFICATION);
    }
}
