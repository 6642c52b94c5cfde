/*
 * Specialises StatBar for a shield value. Inspector-set colours back the virtual colour properties
 * that StatBar reads when it initialises and when the value changes. Each physics tick converts
 * the model's current shield into a 0..1 fraction against a computed maximum, then refreshes the
 * division marks and widget depths.
 */
using UnityEngine;
using Common;

public class ShieldBar : StatBar
{
	/// <summary>
	/// By default the player and enemy main colours are the same blue; only the division colours
	/// differ by team.
	/// </summary>
	[SerializeField] private Color playerColor = new Color(0.3f, 0.6f, 0.9f);
	[SerializeField] private Color enemyColor = new Color(0.3f, 0.6f, 0.9f);
	[SerializeField] private Color divisionPlayerColor = new Color(0f, 0.95f, 1f);
	[SerializeField] private Color divisionEnemyColor = new Color(1f, 0.06f, 0f);
	[SerializeField] private Color lostPlayerColor = new Color(1f, 0f, 0f);
	[SerializeField] private Color lostEnemyColor = new Color(1f, 0f, 0f);
	[SerializeField] private Color gainedPlayerColor = new Color(1f, 1f, 1f);
	[SerializeField] private Color gainedEnemyColor = new Color(1f, 1f, 1f);
	
	public override Color PlayerColor { get { return playerColor; } protected set { playerColor = value; } }
	public override Color EnemyColor { get { return enemyColor; } protected set { enemyColor = value; } }
	public override Color DivisionPlayerColor { get { return divisionPlayerColor; } protected set { divisionPlayerColor = value; } }
	public override Color DivisionEnemyColor { get { return divisionEnemyColor; } protected set { divisionEnemyColor = value; } }
	public override Color LostPlayerColor { get { return lostPlayerColor; } protected set { lostPlayerColor = value; } }
	public override Color LostEnemyColor { get { return lostEnemyColor; } protected set { lostEnemyColor = value; } }
	public override Color GainedPlayerColor { get { return gainedPlayerColor; } protected set { gainedPlayerColor = value; } }
	public override Color GainedEnemyColor { get { return gainedEnemyColor; } protected set { gainedEnemyColor = value; } }

	void FixedUpdate()
	{
		if (model != null)
		{
			var shieldComp = model.ShieldComponent;

			if (shieldComp != null)
			{
				// Stats.shield is the scale while it is positive and not exceeded; otherwise the
				// larger of the current shield and hp is used. Example: no stat shield, hp 100 and
				// shield 40 give max 100 and a value of 0.4. A stat shield of 50 with 70 current
				// gives max(70, 100) = 100.
				var max = (model.Stats.shield > 0 && shieldComp.shield <= model.Stats.shield) ? model.Stats.shield : Mathf.Max(shieldComp.shield, (float)model.Stats.hp);
				// A positive shield never exceeds max in either branch, so the fraction stays at
				// most 1, and a non-positive shield shows empty.
				var val = shieldComp.shield <= 0 ? 0 : shieldComp.shield / max;

				AdjustCurrentValue(val);
				AdjustDivisionBars(max);
				NormalizeDepths();
			}
		}
	}
}
