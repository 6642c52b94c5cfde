using System;
using System.Collections.Generic;

/// <summary>
/// Launches battles in rooms. The battle is not connected yet: each launch is recorded in Launches
/// (the room, its password, the config and whether the room is private), for the battle to take.
/// </summary>
public static class FightLauncher
{
	public class Launch
	{
		public string room;
		public string password;
		public BattleConfig config;
		public bool isPrivate;
	}

	public static readonly List<Launch> Launches = new List<Launch>();

	/// <summary>
	/// A new room name that no one else knows.
	/// </summary>
	public static string PrivateRoomName()
	{
		return "private-" + Guid.NewGuid().ToString("N");
	}

	public static void LaunchOnRoom(string room, string password, BattleConfig config, bool isPrivate)
	{
		Launches.Add(new Launch { room = room, password = password, config = config, isPrivate = isPrivate });
	}
}
