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
		Instance = this;
		DontDestroyOnLoad(gameObject);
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
