using UnityEngine;

/// <summary>
/// The tuning of the battle views' effects.
/// </summary>
public static class ViewEffectsData
{
	public static class ColorData
	{
		public static Color PowerupBarCharge = new Color(1f, 0.85f, 0.2f);
		public static Color PowerupBarDischarge = new Color(0.3f, 0.6f, 1f);
	}

	/// <summary>
	/// Seconds a charged power bar stays up into the power's recovery.
	/// </summary>
	public static float ChargedPowerBarTime = 0.5f;
}
