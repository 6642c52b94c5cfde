/*
 * Shows progress through a chain of active powerups for a model. Depths below powerupChainFirst
 * form the charge phase, where the bar fills in the charge colour. Depths from first to last form
 * the deploy phase, where the bar drains in the discharge colour. MustShow decides visibility, and
 * FixedUpdate turns the component's depth, state and state time left into a fraction. It uses
 * GetPowerupTime to sum the charge, recover and repeat durations over ranges of depths.
 */
using System.Linq;
using Common;
using Messages;
using UnityEngine;

public class PowerBar : GenericBar
{
	public UISprite overlay;
	
	private Common.GameObject model;
	private int powerupChainFirst;
	private int powerupChainLast;

	/// <summary>
	/// A last index below the first is raised to the first, so (3, 1) becomes a chain of 3 to 3.
	/// </summary>
	public void Initialize(Common.GameObject model, int powerupChainNumber, int powerupChainLast)
	{
		this.model = model;
		this.powerupChainFirst = powerupChainNumber;
		this.powerupChainLast = powerupChainLast >= powerupChainFirst ? powerupChainLast : powerupChainFirst;

		ResetValue();
		ResetMemory();
	}
	
	public void ResetValue()
	{
		if (overlay)
		{
			overlay.color = ViewEffectsData.ColorData.PowerupBarCharge;
		}

		AdjustCurrentValue(0);
	}

	/// <summary>
	/// Shown only for the currently selected unit type while attacking. Any depth below the chain
	/// shows, and so does any chain depth before the last. At the last depth, visibility depends on
	/// the current state.
	/// </summary>
	public bool MustShow()
	{
		if (model != null && model.unitType == Hud_HeroDeploy.UnitSelected)
		{
			var powerComp = model.PowerupComponent;
	
			if (powerComp.Attacking)
			{
				if (powerComp.Depth >= powerupChainFirst && powerComp.Depth <= powerupChainLast)
				{
					if (powerComp.Depth == powerupChainLast)
					{
						switch (powerComp.CurrentState)
						{
							case  PowerupComponent.State.Charging:
								return true;
							case PowerupComponent.State.Recovering:
							case PowerupComponent.State.Deploying:
								var pow = powerComp.GetPowerup(PowerType.Active, powerupChainLast);

								// At the last depth, repeating powerups hide. Others show if they
								// have a fraction parameter, or while recover minus the state time
								// left stays within ChargedPowerBarTime.
								return !Parameter.Has(pow.parameters, "repeat") && (Parameter.Has(pow.parameters, "fraction") || (pow.recover - powerComp.GetStateTimeLeft() <= ViewEffectsData.ChargedPowerBarTime));
							default:
								return false;
						}
					}

					return true;
				}
				else
				{
					return powerComp.Depth < powerupChainFirst;
				}
			}
		}

		return false;
	}
	
	void FixedUpdate()
	{
		if (model != null)
		{
			var powerComp = model.PowerupComponent;

			if (powerComp != null && powerComp.Attacking)
			{
				var currentPower = powerComp.GetPowerup(PowerType.Active, powerComp.Depth);
				var powerupChainFirstActive = powerComp.GetPowerup(PowerType.Active, powerupChainFirst);
				// Before covers the full times of depths 0..Depth-1, and after covers
				// Depth..first-1, so total spans the whole charge phase plus the first chain
				// power's charge. Example: depths 0 and 1 each with charge 1 and recover 1, and
				// first = 2 with charge 2, give before 2, after 2 and total 6 at depth 1.
				var cooldownTimeBeforeThis = GetPowerupTime(powerComp, 0, powerComp.Depth - 1);
				var cooldownTimeAfterThis = GetPowerupTime(powerComp, powerComp.Depth, powerupChainFirst - 1);
				var totalCalc = powerupChainFirstActive.charge + cooldownTimeBeforeThis + cooldownTimeAfterThis;

				if (powerComp.Depth < powerupChainFirst)
				{
					// Progress is the completed earlier depths plus the elapsed part of this one.
					// Continuing the example, charging at depth 1 with 0.5 s left gives (0.5 + 2)
					// / 6, about 0.42.
					var thisChannelCalc = 0f;
					var thisPower = powerComp.GetPowerup(PowerType.Active, powerComp.Depth);
					var timeLeft = powerComp.GetStateTimeLeft();

					switch (powerComp.CurrentState)
					{
						case PowerupComponent.State.Charging:
							thisChannelCalc = (thisPower.charge - timeLeft);
							break;
						case PowerupComponent.State.Recovering:
							cooldownTimeBeforeThis += thisPower.charge;
							thisChannelCalc = thisPower.recover - timeLeft;
							break;
						case PowerupComponent.State.Deploying:
							cooldownTimeBeforeThis += thisPower.charge;
							break;
					}

					if (overlay)
					{
						overlay.color = ViewEffectsData.ColorData.PowerupBarCharge;
					}

					if (backdrop)
					{
						backdrop.color = Color.white;
					}
					
					AdjustCurrentValue((thisChannelCalc + cooldownTimeBeforeThis) / totalCalc);
				}
				else if (powerComp.Depth >= powerupChainFirst && powerComp.Depth <= powerupChainLast)
				{
					switch (powerComp.CurrentState)
					{
						case PowerupComponent.State.Charging:
							// After the chain's first charge, either at a later depth or on a
							// repeat, the bar drains instead of filling.
							if (powerComp.Depth > powerupChainFirst || powerComp.RepeatCount > 0)
							{
								if (overlay)
								{
									overlay.color = ViewEffectsData.ColorData.PowerupBarDischarge;
								}

								// The repeat cooldown defaults to 1. With restOfChain 4,
								// RepeatCount 2 and 0.25 s left, spent is 1 and progress is 0.75.
								// That leaves 2.25 of the total deploy time.
								var repeatCooldown = Parameter.ParseFloat(currentPower.parameters, "repeat_cooldown", 1);
								var repeatsSpent = repeatCooldown * (powerComp.RepeatCount - 1);
								var repeatProgress = repeatCooldown - powerComp.GetStateTimeLeft();
								var totalDeployTime = GetTotalDeployTime(powerComp);
								var restOfChain = GetPowerupTime(powerComp, powerComp.Depth, powerupChainLast, true, true);
								var deployTimeLeft = restOfChain - (repeatsSpent + repeatProgress);

								AdjustCurrentValue(deployTimeLeft / totalDeployTime);
							}
							else
							{
								if (overlay)
								{
									overlay.color = ViewEffectsData.ColorData.PowerupBarCharge;
								}
								
								// The first chain power's initial charge still counts toward the
								// fill, ending the charge phase at 1.
								AdjustCurrentValue(((currentPower.charge - powerComp.GetStateTimeLeft()) + cooldownTimeBeforeThis) / totalCalc);
							}

							break;
						case PowerupComponent.State.Recovering:
							if (overlay)
							{
								overlay.color = ViewEffectsData.ColorData.PowerupBarDischarge;
							}
							
							// At the last depth, a fraction power drains over its remaining
							// recover time; any other power holds the bar full.
							if (powerComp.Depth == powerupChainLast)
							{
								if (Parameter.Has(currentPower.parameters, "fraction"))
								{
									AdjustCurrentValue(powerComp.GetStateTimeLeft() / GetTotalDeployTime(powerComp));
								}
								else
								{
									AdjustCurrentValue(1f);
								}
							}
							else
							{
								var totalDeployTime = GetTotalDeployTime(powerComp);
								// Mid-chain, the remaining time is this recover's time left plus
								// the later depths, without their first charge or the final
								// recover.
								var deployTimeLeft = powerComp.GetStateTimeLeft() + GetPowerupTime(powerComp, powerComp.Depth + 1, powerupChainLast, true, true);

								AdjustCurrentValue(deployTimeLeft / totalDeployTime);
							}

							break;
						case PowerupComponent.State.Deploying:
							if (overlay)
							{
								overlay.color = ViewEffectsData.ColorData.PowerupBarDischarge;
							}

							AdjustCurrentValue(1f);
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums charge + recover + repeat_cooldown × repeat over depths from..to inclusive. It gives 0
	/// when from &gt; to or either end exceeds MaxActiveDepth. noFirstCharge drops the charge of
	/// from, and noLastRecover drops the recover of to unless that power has fraction. Example: one
	/// depth with charge 2, recover 1, repeat_cooldown 0.5 and repeat 2 gives 4, or 1 with both
	/// flags set.
	/// </summary>
	private float GetPowerupTime(PowerupComponent powerComp, int from, int to, bool noFirstCharge = false, bool noLastRecover = false)
	{
		return from <= to ? (from <= powerComp.MaxActiveDepth && to <= powerComp.MaxActiveDepth ? (Enumerable.Range(from, to - from + 1).Select((n) =>
	          {
			var power = powerComp.GetPowerup(Common.PowerType.Active, n);
			var repeat = Parameter.ParseFloat(power.parameters, "repeat_cooldown", 0) * Parameter.ParseInt(power.parameters, "repeat", 0);

			return (noFirstCharge && n == from ? 0 : power.charge) + (noLastRecover && (n == to) && !Parameter.Has(power.parameters, "fraction") ? 0 : power.recover) + repeat;
		 })).Sum() : 0) : 0;
	}
	
	/// <summary>
	/// The full deploy-phase length of the chain, excluding the first charge and the final
	/// non-fraction recover.
	/// </summary>
	private float GetTotalDeployTime(PowerupComponent powerComp)
	{
		return GetPowerupTime(powerComp, powerupChainFirst, powerupChainLast, true, true);
	}
}
