using UnityEngine;

/// <summary>
/// Stand-in for the social network's SDK (not here): the purchases it is told of are logged.
/// </summary>
public class SocialManager
{
	public static readonly SocialManager Instance = new SocialManager();

	public void FacebookTrackPurchase(float amount, string currency)
	{
		Debug.Log("[Facebook] purchase " + amount + " " + currency);
	}
}
