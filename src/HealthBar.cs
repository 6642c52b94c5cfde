using UnityEngine;

/// <summary>
/// A unit's health bar: its health over its max hp, a tick every divisionStep hp; green for the
/// player's team, red for the enemy's.
/// </summary>
public class HealthBar : StatBar
{
	protected override void Awake()
	{
		base.Awake();
		PlayerColor = new Color(0.2f, 0.8f, 0.2f);
		EnemyColor = new Color(0.9f, 0.2f, 0.2f);
		DivisionPlayerColor = DivisionEnemyColor = new Color(0f, 0f, 0f);
		LostPlayerColor = LostEnemyColor = Color.white;
		GainedPlayerColor = GainedEnemyColor = Color.white;
	}

	void FixedUpdate()
	{
		if (model != null && model.Stats != null && model.Stats.hp > 0)
		{
			AdjustCurrentValue(model.health / model.Stats.hp);
			AdjustDivisionBars(model.Stats.hp);
			NormalizeDepths();
		}
	}
}
