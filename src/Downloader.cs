using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Lanes;
using UnityEngine;

/// <summary>
/// Downloads the content files the server names (gzipped TSV) and loads them: the metagame content
/// into Lanes.Content, the battle content into CoreContent and the texts into LocUtils.
/// </summary>
public static class Downloader
{
	static readonly Dictionary<string, string> loaded = new Dictionary<string, string>();

	/// <summary>
	/// True once the three content files are loaded.
	/// </summary>
	public static bool AllDownloaded
	{
		get
		{
			return loaded.ContainsKey(Globals.MetaContentFile) && loaded.ContainsKey(Globals.ContentFile) && loaded.ContainsKey(Globals.LocalizationFile);
		}
	}

	/// <summary>
	/// Fetches the file unless the version with this checksum is already loaded; until the new
	/// version is loaded the content counts as not downloaded. A failed download is logged.
	/// </summary>
	public static IEnumerator Download(string url, string file, string checksum)
	{
		string current;
		if (loaded.TryGetValue(file, out current) && current == checksum)
		{
			yield break;
		}
		loaded.Remove(file);
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Content download failed: " + url + ": " + www.error);
			yield break;
		}
		var text = new StreamReader(new GZipStream(new MemoryStream(www.bytes), CompressionMode.Decompress), Encoding.UTF8).ReadToEnd();
		switch (file)
		{
			case Globals.MetaContentFile:
				Content.Parser = new MetaContentParser(text);
				break;
			case Globals.ContentFile:
				CoreContent.Load(text);
				break;
			case Globals.LocalizationFile:
				InGame.Utils.LocUtils.Load(text);
				break;
		}
		loaded[file] = checksum;
	}
}
