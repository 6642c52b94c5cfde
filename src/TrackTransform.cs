using UnityEngine;

/// <summary>
/// An effect part that follows a hit anchor (AttackData.trackHitAnchor).
/// </summary>
public class TrackTransform : MonoBehaviour {
}
