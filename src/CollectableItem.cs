using UnityEngine;

/// <summary>
/// An item (coins, gems) that flies, once its object is activated, from where it is to its
/// destination (its TweenPosition, added when missing, gives the flight's time), then broadcasts
/// its message and hides.
/// </summary>
public class CollectableItem : MonoBehaviour
{
	public enum Type
	{
		None,
	}

	GameObject destination;
	MessengerEventsEnum? message;
	TweenPosition flight;

	/// <summary>
	/// A Custom target flies to the object given to SetDestination.
	/// </summary>
	public void init(GetWorldPosition.Objects target, Type type, string text = "", string extra = "")
	{
		destination = null;
	}

	public void SetDestination(GameObject destination)
	{
		this.destination = destination;
	}

	public void SetCustomMsg(MessengerEventsEnum message)
	{
		this.message = message;
	}

	void OnEnable()
	{
		flight = gameObject.AddMissingComponent<TweenPosition>();
		flight.worldSpace = true;
		flight.from = transform.position;
		flight.to = destination ? destination.transform.position : transform.position;
		flight.onFinished.Clear();
		EventDelegate.Add(flight.onFinished, Arrived);
		flight.ResetToBeginning();
		flight.Play(true);
	}

	void Arrived()
	{
		if (message.HasValue)
		{
			Messenger.Broadcast(message.Value);
		}
		gameObject.SetActive(false);
	}
}
