using Lanes;
using UnityEngine;

/// <summary>
/// A country's flag (a CountryFlags key; an unknown one shows NO_FLAG), with its name beside it or
/// below it.
/// </summary>
public class CountryFlag : MonoBehaviour
{
	public enum textPos
	{
		Side,
		Down
	}

	public UISprite flag;
	public UILabel label;
	public Vector3 sidePosition = new Vector3(60f, 0f, 0f);
	public Vector3 downPosition = new Vector3(0f, -60f, 0f);

	public void init(string flagId, bool showText, textPos position)
	{
		Lanes.CountryFlag country;
		if (!Content.CountryFlags.TryGetValue(flagId, out country))
		{
			country = Content.CountryFlags["NO_FLAG"];
		}
		flag.spriteName = country.id.ToLower();
		label.text = InGame.Utils.LocUtils.Localize(country.name);
		label.gameObject.SetActive(showText);
		label.transform.localPosition = position == textPos.Side ? sidePosition : downPosition;
	}
}
