using UnityEngine;

/// <summary>
/// The countdown of a coming bonus on the UI: its icon and the time left (1 to 0).
/// </summary>
public class PickupAnticipationUI : MonoBehaviour
{
	public UISprite icon;
	public UIProgressBar bar;

	public void SetIcon(string unitName)
	{
		if (icon)
		{
			icon.spriteName = unitName;
		}
	}

	public void SetValue(float value)
	{
		if (bar)
		{
			bar.value = value;
		}
	}
}
