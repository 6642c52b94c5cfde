using UnityEngine;

/// <summary>
/// The tutorial. Running is true while one of its steps is being played. The tutorials the player
/// has completed are kept in the profile (tutorials), which the server keeps.
/// </summary>
public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Whether the tutorial is on (PlayerPrefs "tutorial") for a player who did not choose.
	/// </summary>
	public static readonly string DefaultEnabledState = bool.TrueString;

	public static bool Running { get; internal set; }

	public static Tutorial Instance { get; private set; }

	void Awake()
	{
		// Keeps a single instance across scene loads; later copies destroy themselves.
		if (Instance != null)
			Destroy(gameObject);
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public bool IsTutorialCompleted(string id)
	{
		return PlayerProfile.Instance.data.tutorials.Contains(id);
	}

	/// <summary>
	/// Marks the tutorial completed, or not, and saves the profile.
	/// </summary>
	public void SetTutorialCompleted(string id, bool completed)
	{
		var tutorials = PlayerProfile.Instance.data.tutorials;
		tutorials.Remove(id);
		if (completed)
		{
			tutorials.Add(id);
		}
		PlayerProfile.Instance.SaveAll();
	}

	/// <summary>
	/// The tutorial of that id, or every one for an empty id, counts as not completed again.
	/// </summary>
	public void ResetTutorial(string id)
	{
		PlayerProfile.Instance.data.tutorials.RemoveAll(tutorial => id.Length == 0 || tutorial == id);
	}
}
