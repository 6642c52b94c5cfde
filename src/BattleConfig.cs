using System.Collections.Generic;
using Lanes;
using ServiceMessages;

/// <summary>
/// What a battle is launched with: its scene, the players' profiles and the content.
/// </summary>
public class BattleConfig
{
	public string sceneId = string.Empty;
	public List<PlayerProfileData> players = new List<PlayerProfileData>();
	public MetaContentParser content;
}
