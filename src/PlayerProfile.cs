using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The local player's profile, as the server last sent it (ProfileLoaded); null until then.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
	public static PlayerProfile Instance { get; private set; }

	public PlayerProfileData data;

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

	void Start()
	{
		ClientSession.instance.OnMessage += OnMessage;
	}

	void OnDestroy()
	{
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	/// <summary>
	/// Sends the whole profile to the server, which keeps it (ProfileSave).
	/// </summary>
	public void SaveAll()
	{
		Message message = Message.Create("ProfileSave");
		data.Serialize(message);
		ClientSession.instance.Send(message);
	}

	void OnMessage(Message message)
	{
		if (message.Type == "ProfileLoaded")
		{
			if (data == null)
			{
				data = new PlayerProfileData();
			}
			data.ParseFromMessage(message);
		}
	}
}
