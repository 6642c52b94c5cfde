using UnityEngine;

/// <summary>
/// An item (gems, coins) that flies, once its object is activated, from where it is to the place
/// marked as its target, or to the destination it was given (its TweenPosition, added when missing,
/// gives the flight's time), then broadcasts its message, hides and goes back.
/// </summary>
public class CollectableItem : MonoBehaviour
{
	public enum Type
	{
		None,
	}

	GetWorldPosition.Objects target;
	GameObject destination;
	MessengerEventsEnum? message;
	TweenPosition flight;

	/// <summary>
	/// The item flies to target's object (unless a destination is set); the type and the two texts
	/// the clan rewards also give are not shown.
	/// </summary>
	public void init(GetWorldPosition.Objects target, Type type, string text = "", string extra = "")
	{
		this.target = target;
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
		Transform place = destination ? destination.transform : GetWorldPosition.Find(target);
		flight.to = place ? place.position : transform.position;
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
		flight.ResetToBeginning();
		gameObject.SetActive(false);
	}
}
