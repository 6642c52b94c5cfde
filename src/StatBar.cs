/*
 * A bar bound to a game model whose colours depend on whether the model's team is the local
 * player's team. Subclasses supply the colours by overriding the virtual properties. Initialize
 * sets up the sliders and division prefabs for the team, and OnValueAdjusted recolours the main
 * and lost sliders when a value rises, if gained colours are enabled.
 */
using UnityEngine;
using Common;

public class StatBar : GenericBar
{
	public Common.GameObject model;
	public bool useGainedColorsWhenHealed;
	public bool usePastBarForEnemies = true;

	/// <summary>
	/// Unless a subclass overrides them, these start as the default Color with all components zero.
	/// </summary>
	public virtual Color PlayerColor { get; protected set; }
	public virtual Color EnemyColor { get; protected set; }
	public virtual Color DivisionPlayerColor { get; protected set; }
	public virtual Color DivisionEnemyColor { get; protected set; }
	public virtual Color LostPlayerColor { get; protected set; }
	public virtual Color LostEnemyColor { get; protected set; }
	public virtual Color GainedPlayerColor { get; protected set; }
	public virtual Color GainedEnemyColor { get; protected set; }

	/// <summary>
	/// This overload must be used before value changes arrive, because OnValueAdjusted reads
	/// model.team.
	/// </summary>
	public void Initialize(Common.GameObject _model)
	{
		model = _model;
		Initialize(model.team);
		ResetMemory();
	}

	public void Initialize(PlayerTeam team)
	{
		// Awake runs here when awoken is false, so its setup precedes the colour assignments.
		if (!awoken)
		{
			Awake();
		}

		if (team == GameManager.Instance.GetPlayerTeam())
		{
			if (slider)
			{
				slider.foregroundWidget.color = PlayerColor;
				slider.value = 1;
			}

			if (sliderLost)
			{
				sliderLost.foregroundWidget.color = LostPlayerColor;
				sliderLost.value = 0;
			}

			if (divisionPrefab)
			{
				divisionPrefab.GetComponent<UISprite>().color = DivisionPlayerColor;
			}

			if (divisionBigPrefab)
			{
				divisionBigPrefab.GetComponent<UISprite>().color = DivisionPlayerColor;
			}

			// The local player's side always uses the lost bar, while enemies follow
			// usePastBarForEnemies.
			useLostBar = true;
		}
		else
		{
			useLostBar = usePastBarForEnemies;

			if (slider)
			{
				slider.foregroundWidget.color = EnemyColor;
				slider.value = 1;
			}

			if (sliderLost)
			{
				sliderLost.foregroundWidget.color = LostEnemyColor;
				sliderLost.value = 0;
			}

			if (divisionPrefab)
			{
				divisionPrefab.GetComponent<UISprite>().color = DivisionEnemyColor;
			}

			if (divisionBigPrefab)
			{
				divisionBigPrefab.GetComponent<UISprite>().color = DivisionEnemyColor;
			}
		}
	}

	/// <summary>
	/// Acts only when there is a previous value and both sliders exist; an equal value counts as
	/// not healed. When healed, the main slider takes the gained colour and the lost slider the
	/// normal colour, with inverted set to match.
	/// </summary>
	protected override void OnValueAdjusted(float value, float? pastValue)
	{
		if (pastValue.HasValue && slider && sliderLost)
		{
			var healed = value > pastValue;

			if (useGainedColorsWhenHealed)
			{
				inverted = healed;

				if (model.team == GameManager.Instance.GetPlayerTeam())
				{
					slider.foregroundWidget.color = healed ? GainedPlayerColor : PlayerColor;
					sliderLost.foregroundWidget.color = healed ? PlayerColor : LostPlayerColor;
				}
				else
				{
					slider.foregroundWidget.color = healed ? GainedEnemyColor : EnemyColor;
					sliderLost.foregroundWidget.color = healed ? EnemyColor : LostEnemyColor;
				}
			}
		}
	}
}
