using System;
using Lanes;
using ServiceMessages;
using UnityEngine;
using Xunit;

/// <summary>
/// A game server stand-in and the game started on it as the start program starts it: the splash,
/// then the GameFlow scene, run until the player is logged in with the content and the profile.
/// </summary>
sealed class Game : IDisposable
{
	public readonly GameServer.Server Server = new GameServer.Server();

	public Game(string device = "device-1")
	{
		EngineHost.Reset();
		// The game's statics that a test changes start as in a new process (a clan boss fight
		// leaves the next match's mode ClanBoss, which the server plays unranked).
		GameManager.NextGameMode = EGameMode.Ranked;
		TrackingClient.Events.Clear();
		Server.Start();
		SystemInfo.deviceUniqueIdentifier = device;
		Scenes.RegisterGameFlow(Server.Port, Server.ContentURL);
		Scenes.RegisterBattle();
		Scenes.Splash(0f);
		Assert.True(EngineHost.RunUntil(() => ClientSession.IsConnected && Content.Downloaded
			&& PlayerProfile.Instance != null && PlayerProfile.Instance.data != null, 20f));
	}

	public PlayerProfileData Profile { get { return PlayerProfile.Instance.data; } }

	/// <summary>
	/// Runs frames until condition holds, failing the test after 10 s.
	/// </summary>
	public static void Until(Func<bool> condition)
	{
		Assert.True(EngineHost.RunUntil(condition, 10f));
	}

	/// <summary>
	/// What the game logs while action runs (action may read it as it grows).
	/// </summary>
	public static string ConsoleLog(Action<System.IO.StringWriter> action)
	{
		var log = new System.IO.StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try
		{
			action(log);
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>
	/// The server's copy of the player's profile.
	/// </summary>
	public PlayerProfileData ServerProfile { get { lock (Server) return Server.Players[Profile.pub.id]; } }

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Dispose();
	}
}
