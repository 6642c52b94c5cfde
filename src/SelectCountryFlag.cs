using Lanes;
using UnityEngine;

/// <summary>
/// The flags to choose from, one button (with a CountryFlag) per CountryFlags key; the chosen one
/// is broadcast (COUNTRY_FLAG_SELECTED), and the current one can't be chosen again.
/// </summary>
public class SelectCountryFlag : MonoBehaviour
{
	public UIGrid grid;
	public GameObject flagPrefab;

	bool built;

	public void currentFlag(string flagId)
	{
		if (!built)
		{
			built = true;
			foreach (string key in Content.CountryFlags.Keys)
			{
				GameObject go = NGUITools.AddChild(grid.gameObject, flagPrefab);
				go.name = key;
				go.GetComponent<CountryFlag>().init(key, true, CountryFlag.textPos.Down);
				EventDelegate.Add(go.GetComponent<UIButton>().onClick, () => Messenger<string>.Broadcast(MessengerEventsEnum.COUNTRY_FLAG_SELECTED, key));
			}
			grid.repositionNow = true;
		}
		foreach (Transform child in grid.transform)
		{
			child.GetComponent<UIButton>().isEnabled = child.name != flagId;
		}
	}
}
