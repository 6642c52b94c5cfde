/*
 * Offers spotlight enable and disable calls whose bodies are empty, so calling them has no effect.
 */
using UnityEngine;

public class SpotlightController : MonoBehaviour
{
	public void EnableSpotlight(GameObject targetObj, Color _color){ }
	public void DisableSpotlight(){ }
}
