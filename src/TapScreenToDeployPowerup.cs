/*
 * Turns lane clicks into a powerup deployment for the unit chosen in the deploy HUD. It listens
 * for lane-click messages only while enabled and rejects some clicks with feedback messages. After
 * it calls DeployPowerup, it shows mana, cooldown or lane-highlight feedback.
 */
using UnityEngine;
using System.Linq;

using Common;

internal class TapScreenToDeployPowerup : MonoBehaviour
{
    private LaneSelectionController laneSelection;

    private void OnEnable()
    {
        Messenger<int>.AddListener(MessengerEventsEnum.LANE_CLICK, OnLaneClick);
    }

    private void OnDisable()
    {
        Messenger<int>.RemoveListener(MessengerEventsEnum.LANE_CLICK, OnLaneClick);
    }

    private void OnLaneClick(int lane)
    {
        if (Hud_HeroDeploy.UnitSelected == UnitType.None)
        {
            Messenger.Broadcast(MessengerEventsEnum.FEEDBACK_NO_UNIT_SELECTED);
            return;
        }

        Simulation simulation = GameManager.Instance.GetSimulation();
        if (simulation == null)
        {
            return;
        }

        // The lane rule below uses the first of the player's units of the selected type; if there
        // are none, the click is ignored without feedback.
        var units = simulation.GetObjectsByType(GameObjectType.Unit, GameManager.Instance.GetPlayerTeam()).Where(o => o.unitType == Hud_HeroDeploy.UnitSelected);
        if (units.Count() == 0)
        {
            return;
        }

        // Red must tap that unit's lane and Blue must tap any other lane. With the unit on lane 1,
        // Red tapping 1 deploys, while Blue tapping 1 gets wrong-lane feedback.
        if ((lane != units.First().lane && GameManager.Instance.GetPlayerTeam() == Common.PlayerTeam.Red)
            || (lane == units.First().lane && GameManager.Instance.GetPlayerTeam() == Common.PlayerTeam.Blue))
        {
            Messenger.Broadcast(MessengerEventsEnum.FEEDBACK_POWERUP_DEPLOY_WRONG_LANE);
            return;
        }

        GameManager.Instance.DeployPowerup(Hud_HeroDeploy.UnitSelected);

        ShowFeedback(lane);
    }

    private void ShowFeedback(int lane)
    {
        // Mana is checked before cooldown, so at most one message is sent; the lane highlight
        // appears only when neither check applies.
        if (GameManager.Instance.GetPlayerMana() < GameManager.Instance.GetPowerupMana(Hud_HeroDeploy.UnitSelected))
        {
            Messenger.Broadcast(MessengerEventsEnum.FEEDBACK_NO_MANA);
            return;
        }

        if (GameManager.Instance.GetPowerupCooldown(Hud_HeroDeploy.UnitSelected) > 0)
        {
            Messenger.Broadcast(MessengerEventsEnum.FEEDBACK_POWERUP_COOLDOWN);
            return;
        }

        ShowDeployFeedback(lane);
    }

    private void ShowDeployFeedback(int lane)
    {
        // Found on first use and kept for later clicks.
        if (laneSelection == null)
        {
            laneSelection = FindObjectOfType<LaneSelectionController>();
        }

        laneSelection.Show();
        laneSelection.SelectLane(lane, false);
    }
}
