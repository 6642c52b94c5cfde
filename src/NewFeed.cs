using System;

/// <summary>
/// One item of the social wall.
/// </summary>
public class NewFeed
{
	public string id, icon, title, body, image_url, link, link_alt;
	public int order, type;
	public DateTime start_date, end_date;
}
