namespace Lanes
{
	/// <summary>
	/// The kinds of picture of a unit.
	/// </summary>
	public enum Avatar
	{
		Hud
	}
}
