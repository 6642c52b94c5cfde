/// <summary>
/// A boost won with a control zone: its icon, the team that won it and how long it lasts.
/// </summary>
public class BoostData
{
	public string icon;
	public Common.PlayerTeam team;
	public float time;
}
