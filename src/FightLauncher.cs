using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Launches battles in rooms: the config's battle scene is loaded, and its GameManager asks the
/// server for the match of GameManager.NextGameMode.
/// </summary>
public static class FightLauncher
{
	/// <summary>
	/// A new room name that no one else knows.
	/// </summary>
	public static string PrivateRoomName()
	{
		return "private-" + Guid.NewGuid().ToString("N");
	}

	public static void LaunchOnRoom(string room, string password, BattleConfig config, bool isPrivate)
	{
		SceneManager.LoadScene(config.sceneId);
	}
}
