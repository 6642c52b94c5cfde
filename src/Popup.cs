using UnityEngine;

/// <summary>
/// A popup's parts: its panel, texts and buttons.
/// </summary>
public class Popup : MonoBehaviour
{
	public UIPanel panel;
	public UILabel header;
	public UILabel body;
	public UIButton accept;
	public UIButton cancel;
}
