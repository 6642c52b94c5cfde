using UnityEngine;

/// <summary>
/// Android's back key clicks this button while the component is enabled.
/// </summary>
public class ButtonBackAndroid : MonoBehaviour
{
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SendMessage("OnClick");
		}
	}
}
