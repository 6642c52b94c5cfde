/*
 * Holds inspector references to a blue and a red GenericBar.
 */
using UnityEngine;

public class DoubleBar : MonoBehaviour
{
	public GenericBar blueBar;
	public GenericBar redBar;
}
