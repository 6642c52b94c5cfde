using UnityEngine;

/// <summary>
/// The hints of a unit's targets.
/// </summary>
public class HintViewer : MonoBehaviour
{
	public GameObject targets;

	public bool ShowTargets
	{
		set
		{
			if (targets)
			{
				targets.SetActive(value);
			}
		}
	}
}
