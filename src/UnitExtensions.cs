using UnityEngine;

/// <summary>
/// Pictures of the content's units.
/// </summary>
public static class UnitExtensions
{
	/// <summary>
	/// The unit's picture of that kind, named "unitId_kind" ("dragon_hud"); the art is missing, so it
	/// is a blank placeholder.
	/// </summary>
	public static Sprite GetUnitAvatar(string unitId, Lanes.Avatar avatar)
	{
		return new Sprite { name = unitId + "_" + avatar.ToString().ToLower() };
	}
}
