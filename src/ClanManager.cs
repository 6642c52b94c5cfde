using UnityEngine;

/// <summary>
/// The player's clan: null while the player has none.
/// </summary>
public class ClanManager : MonoBehaviour
{
	public static ClanManager Instance { get; private set; }

	public ServiceMessages.Clan clan;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
