using UnityEngine;

/// <summary>
/// An effect part that faces a hit anchor (AttackData.lookAtHitAnchor).
/// </summary>
public class LookAtTransform : MonoBehaviour {
}
