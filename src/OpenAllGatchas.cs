using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// Opens boxes one after the other: once clicked (the boxes asked for, GachaThrow), it takes the
/// reward of each box the server opens (GachaThrow, a Bundle) until throws boxes are open; then,
/// with destroyWhenDone, its object goes.
/// </summary>
public class OpenAllGatchas : MonoBehaviour
{
	public bool destroyWhenDone;
	public bool bClicked;
	public int throws;

	void OnEnable()
	{
		ClientSession.instance.OnMessage += OnMessage;
	}

	void OnDisable()
	{
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	void OnMessage(Message message)
	{
		if (bClicked && message.Type == "GachaThrow")
		{
			var reward = new Bundle();
			reward.ParseFromMessage(message);
			throws--;
			Debug.Log("Box " + reward.id + " opened: " + reward.gems + " gems, " + reward.tokens.Count + " tokens, " + reward.materials + " materials");
		}
	}

	void Update()
	{
		if (bClicked && throws <= 0)
		{
			bClicked = false;
			if (destroyWhenDone)
			{
				Destroy(gameObject);
			}
		}
	}
}
