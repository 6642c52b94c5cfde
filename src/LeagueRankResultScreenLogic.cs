using UnityEngine;

/// <summary>
/// A badge of the result screen's rank strip: the league icon and name and the number in the league
/// of its rank; completedLook shows once its league is completed.
/// </summary>
public class LeagueRankResultScreenLogic : MonoBehaviour
{
	public UISprite icon;
	public UILabel number;
	public UILabel leagueName;
	public GameObject completedLook;

	public void Initialize(int rank)
	{
		if (icon)
		{
			icon.spriteName = Model.Rank.GetSprite(rank);
		}
		if (number)
		{
			number.text = Model.Rank.ConvertRankToRomanNumbers(rank);
		}
		if (leagueName)
		{
			leagueName.text = InGame.Utils.LocUtils.Localize(Model.Rank.GetName(rank));
		}
	}

	public void LeagueCompleted()
	{
		if (completedLook)
		{
			completedLook.SetActive(true);
		}
	}
}
