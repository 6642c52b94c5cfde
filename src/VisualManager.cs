using UnityEngine;

/// <summary>
/// The battle's looks: the highlight of the selected unit, which is art (missing here).
/// </summary>
public class VisualManager : MonoBehaviour
{
	public static VisualManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Shows the unit as selected, or no longer (selected false).
	/// </summary>
	public void SelectUnit(GameObject unit, bool selected)
	{
	}
}
