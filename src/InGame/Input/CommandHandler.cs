using System.Linq;
using Common;
using Messages;

namespace InGame.Input
{
	/// <summary>
	/// Carries out a player's command on the running simulation, for the player whose invoker's
	/// summoner has command.playerId. SpawnUnit summons the hero of slot key into lane laneId.
	/// Powerup charges the active power of that player's hero of slot key, paid with the team's
	/// mana; for slot Invoker, the invoker's own power, paid with its super-charge. SpawnBonus, the
	/// server's, schedules the bonus it announces. DevelopmentKill, the debug panel's, kills the
	/// object whose id is key.
	/// </summary>
	public static class CommandHandler
	{
		/// <summary>
		/// Gives whether the command took effect.
		/// </summary>
		public static bool Apply(Simulation simulation, PlayerCommand command)
		{
			if (command.buttonId == GameButton.SpawnBonus)
			{
				simulation.ScheduleBonus(command);
				return true;
			}
			if (command.buttonId == GameButton.DevelopmentKill)
			{
				var target = simulation.GetObjectById(command.key);
				if (target != null)
				{
					GameUtils.OnUnitDied(new AttackContext(null, target, simulation, new HitParams()));
				}
				return target != null;
			}
			var invoker = simulation.GetObjects().FirstOrDefault(o => o.SummonerComponent != null && o.SummonerComponent.playerId == command.playerId);
			if (invoker == null)
			{
				return false;
			}
			var unitType = (UnitType)command.key;
			if (command.buttonId == GameButton.SpawnUnit)
			{
				return invoker.SummonerComponent.Summon(unitType, command.laneId) != null;
			}
			var unit = invoker.SummonerComponent.GetHero(unitType);
			if (unit == null || !unit.PowerupComponent.CanDeployActive()
				|| !invoker.ManaComponent.Drain(unit.PowerupComponent.GetActivePowerup().cost, unitType == UnitType.Invoker))
			{
				return false;
			}
			unit.PowerupComponent.Charge(PowerType.Active);
			return true;
		}
	}
}
