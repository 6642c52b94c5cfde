using System;
using System.Linq;
using Common;
using Messages;
using ServiceMessages;

/// <summary>
/// A small battle as the game builds it: the battle content, a Red player (id 1) and a Blue one
/// (id 2), each with an invoker and two towers, stepped at 0.04 s.
/// </summary>
class Battle
{
	public Simulation Sim;
	public LanePlayer Red = Player(1, PlayerTeam.Red);
	public LanePlayer Blue = Player(2, PlayerTeam.Blue);
	public Common.GameObject RedInvoker;
	public Common.GameObject BlueInvoker;

	public Battle()
	{
		CoreContent.Load(ContentFiles.Read("content.tsv"));
		Sim = new Simulation(CoreContent.Globals);
		RedInvoker = Sim.AddPlayer(Red);
		BlueInvoker = Sim.AddPlayer(Blue);
	}

	static LanePlayer Player(int id, PlayerTeam team)
	{
		var army = new Army { heroes = { "invoker", "knight", "archer", "mage", "golem" } };
		var profile = new PlayerProfileData();
		profile.pub.id = "player" + id;
		return new LanePlayer(id, team, army, profile);
	}

	public Common.GameObject Add(string unitId, PlayerTeam team, float posx, int lane = 0)
	{
		return Sim.Create(unitId, team, lane, posx);
	}

	/// <summary>
	/// A player's hero standing at posx, as its summoner makes it.
	/// </summary>
	public Common.GameObject Hero(string unitId, LanePlayer player, UnitType slot, float posx, int lane = 0)
	{
		var hero = Sim.Create(unitId, player.GetTeam(), lane, posx, player.GetProfile().pub.id, slot);
		hero.PowerupComponent.playerId = player.GetId();
		return hero;
	}

	public bool Command(LanePlayer player, GameButton button, UnitType slot, int lane = 0)
	{
		var command = new PlayerCommand { frame = Sim.GetFrame(), playerId = player.GetId(), buttonId = button, key = (int)slot, laneId = lane };
		return InGame.Input.CommandHandler.Apply(Sim, command);
	}

	public void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Simulation.FrameTime); i++)
		{
			Sim.Step();
		}
	}

	/// <summary>
	/// Steps until done holds, failing after maxSeconds.
	/// </summary>
	public void RunUntil(Func<bool> done, float maxSeconds)
	{
		for (int i = 0; !done(); i++)
		{
			if (i * Simulation.FrameTime > maxSeconds) throw new TimeoutException();
			Sim.Step();
		}
	}

	public bool Dead(Common.GameObject o)
	{
		return Sim.GetPool().Contains(o);
	}
}
