using UnityEngine;

/// <summary>
/// One reward row: its text, its icon and the tid of its tooltip.
/// </summary>
public class ShopItemInfo : MonoBehaviour
{
	public UILabel label;
	public UISprite icon;
	public string tooltip;

	/// <summary>
	/// With a format, the label shows it with its "X" standing for the text ("-X-" shows "-30-").
	/// </summary>
	public void init(string text, string icon, string tooltip, string format = null)
	{
		label.text = format == null ? text : format.Replace("X", text);
		this.icon.spriteName = icon;
		this.tooltip = tooltip;
	}
}
