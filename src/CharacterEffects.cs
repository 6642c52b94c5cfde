using UnityEngine;

/// <summary>
/// A unit view's effects: where hits land (anchorTargetHit), the hit effects shown there, and
/// whether the unit is gone.
/// </summary>
public class CharacterEffects : MonoBehaviour
{
	public Transform anchorTargetHit;
	public float hitEffectTime = 1f;
	public bool isDestroyed;

	/// <summary>
	/// Shows the effect fxName (the prefab "Fx/" + fxName) of the power powerId at the hit anchor,
	/// for hitEffectTime seconds, or for as long as the unit's view lives when keep is true.
	/// </summary>
	public void AddHitEffect(string fxName, string powerId, bool keep)
	{
		var effect = (GameObject)Instantiate(Resources.Load("Fx/" + fxName));
		effect.name = fxName + "_" + powerId;
		effect.transform.SetParent(anchorTargetHit ? anchorTargetHit : transform, false);
		if (!keep)
		{
			Destroy(effect, hitEffectTime);
		}
	}
}
