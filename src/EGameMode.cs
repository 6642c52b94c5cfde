/// <summary>
/// The kind of a match.
/// </summary>
public enum EGameMode
{
	Ranked,
	ClanBoss
}
