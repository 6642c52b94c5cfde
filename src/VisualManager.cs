using UnityEngine;

/// <summary>
/// The battle's looks: the unit shown as selected.
/// </summary>
public class VisualManager : MonoBehaviour
{
	public static VisualManager Instance { get; private set; }

	public GameObject SelectedUnit { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Shows the unit as selected, or no longer (selected false).
	/// </summary>
	public void SelectUnit(GameObject unit, bool selected)
	{
		if (selected)
		{
			SelectedUnit = unit;
		}
		else if (SelectedUnit == unit)
		{
			SelectedUnit = null;
		}
	}
}
