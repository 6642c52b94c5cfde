/*
 * Holds the message names used to request a replay and answer it.
 */
namespace Model
{

public class Replay
{
	public const string GET = "ReplayGet";
	public const string GET_ANSWER = "ReplayGetAnswer";

	private const string REPLAY_TABLE_NAME = "Replays";

}

}
