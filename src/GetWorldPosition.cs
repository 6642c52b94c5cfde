using UnityEngine;

/// <summary>
/// Marks a place of the screen that collectable items fly to.
/// </summary>
public class GetWorldPosition : MonoBehaviour
{
	/// <summary>
	/// Custom: the item is given its destination (CollectableItem.SetDestination).
	/// </summary>
	public enum Objects
	{
		Custom,
	}

	public Objects obj;
}
