using UnityEngine;

/// <summary>
/// The video ads (the ad networks are not rebuilt: a plain stand-in that keeps the network chosen
/// to show them).
/// </summary>
public static class AdsController
{
	public enum AdSources
	{
		VUNGLE,
		UNITY_ADS
	}

	static AdSources adSource;

	public static AdSources AdSource
	{
		get { return adSource; }
		set
		{
			adSource = value;
			Debug.Log("AdsController: ads from " + value);
		}
	}
}
