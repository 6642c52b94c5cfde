/*
 * Sets the background, frame and icon sprites from an id shaped "bg-frame-icon", e.g. "2-5-7"
 * gives bg_2, frame_5, icon_7; with fewer than three parts each sprite falls back to suffix 0.
 */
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
		string[] parts = id.Split('-');

		if(bg)
			bg.spriteName = parts.Length>=3 ? _bg + parts[0] : _bg + "0";
		if(frame)
			frame.spriteName = parts.Length>=3 ? _frame + parts[1] : _frame + "0";
		if(icon)
			icon.spriteName = parts.Length>=3 ? _icon + parts[2] : _icon + "0";
	}
}
