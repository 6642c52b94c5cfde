using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// Shows a player's public profile: name, avatar and score.
/// </summary>
public class FillProfileFields : MonoBehaviour
{
	public UILabel playerName;
	public GameObject avatar;
	public UILabel trophies;

	public void UpdateProfile(PublicProfile profile)
	{
		playerName.text = profile.username;
		AvatarManager.Instance.Show(avatar, profile.avatar, AvatarManager.Type.sprite);
		trophies.text = Model.Profile.getPlayerScore(profile, Content.Parser).ToString();
	}
}
