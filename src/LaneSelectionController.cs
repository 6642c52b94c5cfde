using UnityEngine;

/// <summary>
/// The lanes of the battle HUD: a tap on a lane's area sends LANE_CLICK with its index, and a
/// selected lane is marked for markTime seconds, or until another is, when it is to stay.
/// </summary>
public class LaneSelectionController : MonoBehaviour
{
	public GameObject[] lanes;
	public GameObject marks;
	public GameObject[] highlights;
	public float markTime = 1f;

	private float hideTime = -1f;

	private void Awake()
	{
		foreach (var lane in lanes)
		{
			UIEventListener.Get(lane).onClick += OnLaneClicked;
		}
	}

	private void OnLaneClicked(GameObject lane)
	{
		Messenger<int>.Broadcast(MessengerEventsEnum.LANE_CLICK, System.Array.IndexOf(lanes, lane));
	}

	public void Show()
	{
		hideTime = -1f;
		marks.SetActive(true);
	}

	public void SelectLane(int lane, bool stay)
	{
		for (int i = 0; i < highlights.Length; i++)
		{
			highlights[i].SetActive(i == lane);
		}
		hideTime = stay ? -1f : Time.time + markTime;
	}

	private void Update()
	{
		if (hideTime >= 0f && Time.time >= hideTime)
		{
			hideTime = -1f;
			marks.SetActive(false);
		}
	}
}
