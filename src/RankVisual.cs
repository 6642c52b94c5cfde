using UnityEngine;

/// <summary>
/// A rank: its league's badge and its place in the league (I to V); the league's name and a score
/// only when asked for.
/// </summary>
public class RankVisual : MonoBehaviour
{
	public UISprite icon;
	public UILabel rankInLeague;
	public UILabel leagueName;
	public UILabel score;

	public void init(int rank, bool showName, string scoreText, bool showScore)
	{
		icon.spriteName = Model.Rank.GetSprite(rank);
		rankInLeague.text = Model.Rank.ConvertRankToRomanNumbers(rank);
		leagueName.text = InGame.Utils.LocUtils.Localize(Model.Rank.GetName(rank));
		leagueName.gameObject.SetActive(showName);
		score.text = scoreText;
		score.gameObject.SetActive(showScore);
	}
}
