using UnityEngine;

/// <summary>
/// On a unit's view (with its collider tagged "Unit"): the simulation object it shows, and the
/// depths of its power chain that its power bar shows.
/// </summary>
public class ModelConnection : MonoBehaviour
{
	public Common.GameObject model;
	public int powerupChainNumber;
	public int powerupChainLast;
}
