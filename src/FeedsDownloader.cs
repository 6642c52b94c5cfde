/*
 * Downloads a tab-separated content file once the client session, player profile and content
 * globals are ready, and turns each row of its Feeds table into a NewFeed keyed by id, with the
 * title, body and image chosen for the device language. SocialWall, WhatIsNew and AnyNews then
 * read that cached dictionary, keeping only feeds live at the current server time and comparing
 * their start dates with the player's last_feed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Globalization;
using Common;

public class FeedsDownloader : MonoBehaviour {

	/// <summary>
	/// Each value is a column index within a row, so this order must match the file's columns; id
	/// is 0 and link_alt is 28.
	/// </summary>
	private enum Feeds {
		id = 0,
		icon,
		order,
		type,
		start_date,
		end_date,
		image_url_en,
		image_url_es,
		image_url_pt,	
		image_url_fr,
		image_url_ru,
		image_url_it,
		image_url_de,
		title_en,
		body_en,
		title_es,
		body_es,
		title_pt,
		body_pt,
		title_fr,
		body_fr,
		title_ru,
		body_ru,
		title_it,
		body_it,
		title_de,
		body_de,
		link,
		link_alt,
		
	}
	
	private string filename = "content.txt";
	/// <summary>
	/// Set only after every row has parsed, and AnyNews reports nothing until then.
	/// </summary>
	public bool feedsDownloaded = false;
	
	public Dictionary<string, NewFeed> feeds = new Dictionary<string, NewFeed>();

	static public FeedsDownloader Instance { get; private set; }

	/// <summary>
	/// Keeps the first instance across scene loads and destroys any later copy, so Instance refers
	/// to a single downloader.
	/// </summary>
	void Awake() {
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Polls once per frame until all three are ready, because the URL comes from content globals
	/// and the filters read the profile's last_feed.
	/// </summary>
	IEnumerator Start() {
		while (!(Lanes.ClientSession.IsConnected && PlayerProfile.Instance.data != null && Lanes.Content.Downloaded)) {
			yield return null; 
		}
		
		if (!feedsDownloaded) {
			string url = Lanes.Content.Globals.GetString("SOCIAL_WALL_CONTENT", "https://socialwall.lanes.example/");
			StartCoroutine(LoadContent(url + filename));
		}
	}
	
	IEnumerator LoadContent(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		var content = www.text;
		www.Dispose();
		ParseDict(Common.TSV.Parse(content));
	}
	
	/// <summary>
	/// Each parser runs in its own try block, so an exception is logged with the parser's method
	/// name and does not stop the other parsers.
	/// </summary>
	void ParseDict(Dictionary<string, object> dict)
	{
		Action<Dictionary<string, object>>[] parsers = {
			ParseFeeds
   		};
		
		foreach(var parser in parsers) {
			try {
				parser(dict);	
			} catch (Exception e)
			{
				Common.Logger.LogError("Error parsing content " +  parser.Method.Name + "\n" + e.Message);
			}
		}
	}
	
	void ParseFeeds(Dictionary<string, object> dict)
	{
		string languagecode = InGame.Utils.LocUtils.GetLanguage();
		
		// A duplicate id makes Add throw, which ParseDict catches; the remaining rows are skipped
		// and feedsDownloaded stays false.
		var feedsObjects = (List<object>)dict["Feeds"];
		foreach (List<object> o in feedsObjects)
		{
			NewFeed nfeed = new NewFeed();
			nfeed.id = o[(int)Feeds.id].ToString();			
			nfeed.icon = o[(int)Feeds.icon].ToString();			
			nfeed.title = GetTitle(languagecode, o);
			nfeed.body = GetBody(languagecode, o);
			nfeed.order = ParseInt(o[(int)Feeds.order]);
			nfeed.type = ParseInt(o[(int)Feeds.type]);
            nfeed.image_url = GetImageUrl(languagecode, o);
			nfeed.link = o[(int)Feeds.link].ToString();
			nfeed.link_alt = o[(int)Feeds.link_alt].ToString();
			// Parsing uses the invariant culture, so the result does not depend on device locale;
			// an unparsable date throws and ends parsing the same way.
			nfeed.start_date = DateTime.Parse(o[(int)Feeds.start_date].ToString(), CultureInfo.InvariantCulture);
			nfeed.end_date = DateTime.Parse(o[(int)Feeds.end_date].ToString(), CultureInfo.InvariantCulture);
			feeds.Add(nfeed.id, nfeed);
		}
		feedsDownloaded = true;		
	}
	
	private string GetImageUrl(string lang, List<object> row)
	{
		// Starts from English, switches to one of six other codes, and falls back to English when
		// the chosen cell is empty: "fr" with an empty French cell returns the English URL, and an
		// unlisted code uses English directly.
		string ret = row[(int)Feeds.image_url_en].ToString();
		switch(lang)
		{
			case "es":
				ret = row[(int)Feeds.image_url_es].ToString();
				break;
			case "pt":
				ret = row[(int)Feeds.image_url_pt].ToString();
				break;
			case "fr":
				ret = row[(int)Feeds.image_url_fr].ToString();
				break;
			case "ru":
				ret = row[(int)Feeds.image_url_ru].ToString();
				break;
			case "it":
				ret = row[(int)Feeds.image_url_it].ToString();
				break;
			case "de":
				ret = row[(int)Feeds.image_url_de].ToString();
				break;
		}
		
		return !string.IsNullOrEmpty(ret)? ret : row[(int)Feeds.image_url_en].ToString(); 
	}
	
	
	/// <summary>
	/// Same language choice and empty-cell fallback as GetImageUrl, over the title columns.
	/// </summary>
	private string GetTitle(string lang, List<object> row)
	{
		string ret = row[(int)Feeds.title_en].ToString();
		switch(lang)
		{
			case "es":
				ret = row[(int)Feeds.title_es].ToString();
				break;
			case "pt":
				ret = row[(int)Feeds.title_pt].ToString();
				break;
			case "fr":
				ret = row[(int)Feeds.title_fr].ToString();
				break;
			case "ru":
				ret = row[(int)Feeds.title_ru].ToString();
				break;
			case "it":
				ret = row[(int)Feeds.title_it].ToString();
				break;
			case "de":
				ret = row[(int)Feeds.title_de].ToString();
				break;
		}
		
		return !string.IsNullOrEmpty(ret)? ret : row[(int)Feeds.title_en].ToString(); 
	}

	private string GetBody(string lang, List<object> row)
	{
		string ret = row[(int)Feeds.body_en].ToString();
		switch(lang)
		{
			case "es":
				ret = row[(int)Feeds.body_es].ToString();
				break;
			case "pt":
				ret = row[(int)Feeds.body_pt].ToString();
				break;
			case "fr":
				ret = row[(int)Feeds.body_fr].ToString();
				break;
			case "ru":
				ret = row[(int)Feeds.body_ru].ToString();
				break;
			case "it":
				ret = row[(int)Feeds.body_it].ToString();
				break;
			case "de":
				ret = row[(int)Feeds.body_de].ToString();
				break;
		}
		
		return !string.IsNullOrEmpty(ret)? ret : row[(int)Feeds.body_en].ToString(); 
	}
	
	
	/// <summary>
	/// "12" gives 12, while "" or "1.5" gives defaultValue.
	/// </summary>
	int ParseInt(object obj, int defaultValue = 0)
	{
		string s = obj.ToString();
		
		if (string.IsNullOrEmpty(s))
			return defaultValue;
		
		int val;
		if (int.TryParse(s, out val))
			return val;

		return defaultValue;
	}
	
	public List<NewFeed> SocialWall()
	{
		return Filter(feeds);
	}
	
	/// <summary>
	/// Keeps feeds inside their date window and sorts them with the highest order first.
	/// </summary>
	List<NewFeed> Filter(Dictionary<string, NewFeed> feeds)
	{		
		return feeds.Values
			.Where(f => ShouldShowFeed(f))
			.OrderByDescending( f => f.order)
			.ToList();  
	}
	
	public NewFeed WhatIsNew()
	{
		return FilterNew(feeds);
	}
	
	/// <summary>
	/// Among live type 0 feeds that started after last_feed, takes the lowest order; returns null
	/// when none qualify.
	/// </summary>
	NewFeed FilterNew(Dictionary<string, NewFeed> feeds)
	{		
		return feeds.Values
			.Where(f => ShouldShowFeed(f) && PlayerProfile.Instance.data.last_feed < f.start_date && f.type == 0)
			.OrderBy( f => f.order)
			.FirstOrDefault();
	}

	/// <summary>
	/// Both bounds are inclusive: a start_date equal to the server time counts as shown.
	/// </summary>
	bool ShouldShowFeed(NewFeed feed)
	{		
		if (CurrentServerTime.Instance.now() < feed.start_date)
			return false;
		if (CurrentServerTime.Instance.now() > feed.end_date)
			return false;
		
		return true;
	}
	
	public bool AnyNews(){
		if (feeds == null || !feedsDownloaded) {
            return false;
        }
        // Unlike WhatIsNew, this count ignores type.
        var value = feeds.Values.Where(f => ShouldShowFeed(f) && PlayerProfile.Instance.data.last_feed < f.start_date).Count() ;
        return !(value == 0);
    }
}
