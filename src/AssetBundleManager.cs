using System.Collections;
using System.Collections.Generic;
using Lanes;
using UnityEngine;

/// <summary>
/// The downloadable asset bundles, kept by url and version while someone uses them.
/// </summary>
public static class AssetBundleManager
{
	class Entry
	{
		public AssetBundle bundle;
		public int users;
	}

	static readonly Dictionary<string, Entry> bundles = new Dictionary<string, Entry>();

	/// <summary>
	/// Where the bundles are served: the content address's "bundles/" folder.
	/// </summary>
	public static string HomeURL()
	{
		return ClientSession.instance.contentURL + "bundles/";
	}

	public static AssetBundle getAssetBundle(string url, int version)
	{
		Entry entry;
		return bundles.TryGetValue(url + "#" + version, out entry) ? entry.bundle : null;
	}

	public static IEnumerator downloadAssetBundle(string url, int version)
	{
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Asset bundle download failed: " + url + ": " + www.error);
			yield break;
		}
		bundles[url + "#" + version] = new Entry { bundle = www.assetBundle };
	}

	public static void Acquire(string url, int version)
	{
		Entry entry;
		if (bundles.TryGetValue(url + "#" + version, out entry))
		{
			entry.users++;
		}
	}

	/// <summary>
	/// The last user's release unloads the bundle.
	/// </summary>
	public static void Release(string url, int version)
	{
		Entry entry;
		if (bundles.TryGetValue(url + "#" + version, out entry) && --entry.users <= 0)
		{
			bundles.Remove(url + "#" + version);
			entry.bundle.Unload(false);
		}
	}
}
