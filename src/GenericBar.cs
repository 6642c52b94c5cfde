using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar of 0 to 1. slider shows the value; with the lost bar in use, sliderLost trails from the
/// value the bar had to the new one at trailSpeed per second, while the bar is in the update list.
/// Inverted (a gain), the two swap: sliderLost takes the value and slider trails. Division ticks
/// mark every divisionStep units of the bar's full scale, every bigDivisionEvery-th a big one.
/// </summary>
public class GenericBar : MonoBehaviour
{
	private static readonly List<GenericBar> updating = new List<GenericBar>();

	public UISlider slider;
	public UISlider sliderLost;
	public GameObject divisionPrefab;
	public GameObject divisionBigPrefab;
	public UISprite backdrop;
	public float trailSpeed = 0.5f;
	public float divisionStep = 100f;
	public int bigDivisionEvery = 5;

	protected bool awoken;
	protected bool useLostBar;
	protected bool inverted;

	private float? pastValue;
	private readonly List<GameObject> divisions = new List<GameObject>();

	protected virtual void Awake()
	{
		awoken = true;
	}

	protected virtual void OnValueAdjusted(float value, float? pastValue)
	{
	}

	private UISlider Front
	{
		get { return inverted ? sliderLost : slider; }
	}

	private UISlider Trail
	{
		get { return inverted ? slider : sliderLost; }
	}

	protected void AdjustCurrentValue(float value)
	{
		value = Mathf.Clamp01(value);
		var past = pastValue;
		pastValue = value;
		OnValueAdjusted(value, past);
		if (Front)
		{
			Front.value = value;
		}
		if (past.HasValue && past.Value != value && useLostBar && Trail && !updating.Contains(this))
		{
			Trail.value = past.Value;
			updating.Add(this);
		}
	}

	/// <summary>
	/// The next value is the first again: it starts no trail.
	/// </summary>
	public void ResetMemory()
	{
		pastValue = null;
	}

	public void RemoveFromList()
	{
		updating.Remove(this);
	}

	private void Update()
	{
		if (updating.Contains(this) && Front)
		{
			float step = trailSpeed * Time.deltaTime, left = Front.value - Trail.value;
			Trail.value = Math.Abs(left) <= step ? Front.value : Trail.value + Math.Sign(left) * step;
			if (Trail.value == Front.value)
			{
				RemoveFromList();
			}
		}
	}

	private void OnDestroy()
	{
		RemoveFromList();
	}

	/// <summary>
	/// One tick every divisionStep units of max, placed along the bar's width.
	/// </summary>
	protected void AdjustDivisionBars(float max)
	{
		if (!divisionPrefab || divisionStep <= 0f)
		{
			return;
		}
		int count = Math.Max(0, (int)Math.Ceiling(max / divisionStep) - 1);
		while (divisions.Count > count)
		{
			Destroy(divisions[divisions.Count - 1]);
			divisions.RemoveAt(divisions.Count - 1);
		}
		while (divisions.Count < count)
		{
			bool big = divisionBigPrefab && (divisions.Count + 1) % bigDivisionEvery == 0;
			divisions.Add(NGUITools.AddChild(gameObject, big ? divisionBigPrefab : divisionPrefab));
		}
		var widget = GetComponent<UIWidget>();
		float width = widget ? widget.width : 0f;
		for (int i = 0; i < divisions.Count; i++)
		{
			divisions[i].transform.localPosition = new Vector3(((i + 1) * divisionStep / max - 0.5f) * width, 0f, 0f);
		}
	}

	/// <summary>
	/// Draws the backdrop, then the trailing bar, the front bar and the ticks, each above the one
	/// before.
	/// </summary>
	protected void NormalizeDepths()
	{
		int depth = backdrop ? backdrop.depth : 0;
		foreach (var bar in new[] { Trail, Front })
		{
			if (bar && bar.foregroundWidget)
			{
				bar.foregroundWidget.depth = ++depth;
			}
		}
		foreach (var division in divisions)
		{
			var sprite = division.GetComponent<UIWidget>();
			if (sprite)
			{
				sprite.depth = depth + 1;
			}
		}
	}
}
