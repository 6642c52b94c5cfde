using UnityEngine;

/// <summary>
/// The tutorial. Running is true while one of its steps is being played.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public static bool Running { get; internal set; }
}
