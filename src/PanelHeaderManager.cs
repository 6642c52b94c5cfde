using UnityEngine;

/// <summary>
/// The header's row of buttons (toggles named after the screens they open); one is selected.
/// </summary>
public class PanelHeaderManager : MonoBehaviour
{
	public static PanelHeaderManager instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void SetButtonSelected(string buttonName)
	{
		foreach (UIToggle button in GetComponentsInChildren<UIToggle>(true))
		{
			button.value = button.name == buttonName;
		}
	}
}
