using UnityEngine;
using System;

public class ClanBanner : MonoBehaviour 
{
	const string _frame = "frame_";
	const string _icon = "icon_";
	const string _bg = "bg_";

	public UISprite icon;
	public UISprite frame;
	public UISprite bg;
	
	public void init(string id) 
	{
		// The banner id is "bg-frame-icon", for example "3-2-7" gives bg_3, frame_2 and icon_7; an
		// id with fewer than three parts falls back to sprite 0 for all three layers.
		string[] frames = id.Split('-');

		if(bg)
			bg.spriteName = frames.Length>=3 ? _bg + frames[0] : _bg + "0";
		if(frame)
			frame.spriteName = frames.Length>=3 ? _frame + frames[1] : _frame + "0";
		if(icon)
			icon.spriteName = frames.Length>=3 ? _icon + frames[2] : _icon + "0";
	}
}
