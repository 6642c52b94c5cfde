using UnityEngine;

/// <summary>
/// One reward row: its text, its icon and the tid of its tooltip.
/// </summary>
public class ShopItemInfo : MonoBehaviour
{
	public UILabel label;
	public UISprite icon;
	public string tooltip;

	public void init(string text, string icon, string tooltip)
	{
		label.text = text;
		this.icon.spriteName = icon;
		this.tooltip = tooltip;
	}
}
