using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;

/// <summary>
/// A hero's button of the battle HUD. A click selects the hero (or clears the selection); a lane
/// tap (LANE_CLICK) then summons the selected hero into that lane when it is not fighting. Lanes
/// are seen from the player's side: a Blue player's lane 0 is the simulation's lane 1.
/// </summary>
public class Hud_HeroDeploy : MonoBehaviour
{
	public static UnitType UnitSelected = UnitType.None;

	private static readonly List<Hud_HeroDeploy> huds = new List<Hud_HeroDeploy>();

	public UnitType unitType;

	public static Hud_HeroDeploy Get(UnitType unitType)
	{
		return huds.FirstOrDefault(h => h.unitType == unitType);
	}

	private void OnEnable()
	{
		huds.Add(this);
		Messenger<int>.AddListener(MessengerEventsEnum.LANE_CLICK, OnLaneClick);
	}

	private void OnDisable()
	{
		huds.Remove(this);
		Messenger<int>.RemoveListener(MessengerEventsEnum.LANE_CLICK, OnLaneClick);
	}

	public void OnClick()
	{
		UnitSelected = UnitSelected == unitType ? UnitType.None : unitType;
	}

	private void OnLaneClick(int lane)
	{
		var gameManager = GameManager.Instance;
		if (UnitSelected != unitType || gameManager == null || gameManager.GetSimulation() == null)
		{
			return;
		}
		var team = gameManager.GetPlayerTeam();
		if (!gameManager.GetSimulation().GetObjectsByType(GameObjectType.Unit, team).Any(o => o.unitType == unitType))
		{
			gameManager.DeployUnit(unitType, team == PlayerTeam.Blue ? 1 - lane : lane);
		}
	}
}
