using UnityEngine;

/// <summary>
/// Ends a projectile on impact: its impact effect (impactPrefab, when set) is left where it hit,
/// and the projectile is destroyed.
/// </summary>
public class AutoDestroyOnProjectileImpact : MonoBehaviour
{
	public GameObject impactPrefab;

	public void OnImpact()
	{
		if (impactPrefab)
		{
			var impact = (GameObject)Instantiate(impactPrefab);
			impact.transform.position = transform.position;
		}
		Destroy(gameObject);
	}
}
