using UnityEngine;

/// <summary>
/// The handle of a drawer: dragged further than threshold (0 to 1 of the way), the drawer moves to
/// its other state.
/// </summary>
public class DrawerKnob : MonoBehaviour
{
	public float threshold = 0.5f;
}
