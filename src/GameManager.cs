/// <summary>
/// The battle, on the battle scene (issue 10 writes it; until then, only the mode of the next
/// match, which the clan boss widget sets).
/// </summary>
public class GameManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The mode of the match the battle scene asks for, then of the match being played.
	/// </summary>
	public static EGameMode NextGameMode = EGameMode.Ranked;
}
