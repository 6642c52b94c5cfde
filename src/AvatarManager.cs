using UnityEngine;

/// <summary>
/// Shows players' avatars.
/// </summary>
public class AvatarManager
{
	public enum Type
	{
		sprite
	}

	public static readonly AvatarManager Instance = new AvatarManager();

	/// <summary>
	/// A sprite avatar is the target's UISprite, the atlas sprite named after the avatar id.
	/// </summary>
	public void Show(GameObject target, string avatarId, Type type)
	{
		target.GetComponent<UISprite>().spriteName = avatarId;
	}
}
