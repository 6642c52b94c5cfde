using UnityEngine;

/// <summary>
/// Marks a projectile that is not destroyed on impact (a hook stays on what it caught).
/// </summary>
public class Hook : MonoBehaviour
{
}
