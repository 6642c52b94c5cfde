/*
 * Lets the player step through banner backgrounds, frames and icons, each cycling from 1 to its
 * Model.Clans maximum, and broadcasts the chosen "bg-frame-icon" string on CLAN_BANNER_SELECTED.
 * Call init with such a string before using the arrows.
 */
using UnityEngine;
using System;

public class ClanEditBanner : MonoBehaviour 
{
	const string _frame = "frame_";
	const string _icon = "icon_";
	const string _bg = "bg_";
	
	public UISprite icon;
	public UISprite frame;
	public UISprite bg;
	public GameObject containerEdit;

	int currentFrame;
	int currentIcon;
	int currentBg;
			
	void OnEnable(){	
	}

	public void init(string banner) 
	{
		// Expects the bg-frame-icon form with integer parts; int.Parse throws on a non-number, and
		// a missing part throws when it is indexed.
		string[] parts = banner.Split('-');
		currentBg = int.Parse(parts[0]);
		currentFrame = int.Parse(parts[1]);
		currentIcon = int.Parse(parts[2]);

		show();
	}	

	void show() 
	{
		if(icon)
			icon.spriteName = _icon + currentIcon.ToString();
		if(frame) 
			frame.spriteName = _frame + currentFrame.ToString();
		if(bg)
			bg.spriteName = _bg + currentBg.ToString();
	}
	
	
	
	public void r_icon()
	{
		currentIcon++;
        // Going past the maximum wraps back to 1; the left arrows wrap 1 down to the maximum, e.g.
        // icon 1 becomes BANNER_MAX_ICONS.
        if (currentIcon > Model.Clans.BANNER_MAX_ICONS) currentIcon = 1;
		show();
	}
	
	public void l_icon()
	{
		currentIcon--;
		if(currentIcon <= 0)
            currentIcon = Model.Clans.BANNER_MAX_ICONS;
		show();
	}
	
	
	
	public void r_frame()
	{
		currentFrame++;
		if(currentFrame > Model.Clans.BANNER_MAX_FRAMES)
			currentFrame = 1;
		show();
	}
	
	public void l_frame()
	{
		currentFrame--;
		if(currentFrame <= 0)
			currentFrame = Model.Clans.BANNER_MAX_FRAMES;
		show();

	}
	
	
	
	public void r_bg()
	{
		currentBg++;
		if(currentBg > Model.Clans.BANNER_MAX_BG)
			currentBg = 1;
		show();
	}
	
	public void l_bg()
	{
		currentBg--;
		if(currentBg <= 0)
			currentBg = Model.Clans.BANNER_MAX_BG;
		show();
	}
	
	
	
	
	public void saveBanner()
	{
		string banner = currentBg.ToString() + "-" + currentFrame.ToString() + "-" + currentIcon.ToString();	
		Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_BANNER_SELECTED, banner);

	}
	
	public void cancel(){
		gameObject.SetActive(false);
		containerEdit.SetActive(true);
	}
}
