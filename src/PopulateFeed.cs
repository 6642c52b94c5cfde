/*
 * Fills one feed cell's labels and downloads its image, and its open action tries the main link,
 * then link_alt if the app does not pause within a second.
 */
using System.Collections;
using UnityEngine;

public class PopulateFeed : MonoBehaviour
{
	
	public UITexture image;
	public UILabel icon;
	public UILabel title;
	public UILabel body;
	public UILabel date;
	
	[Header("Only for Feed_big")]
	public UIButtonActivate darkBG;	
	
	NewFeed feed;
	bool leftApp = false;
	
	public void Setup(NewFeed feed)
	{
		this.feed = feed;
		// Coroutines cannot start on an inactive object, so the image is fetched only when active.
		if(this.isActiveAndEnabled) {
			StartCoroutine(LoadTextureFromURL(image, feed.image_url));
		}
		title.text = feed.title;
		body.text = feed.body;
		icon.text = feed.icon;
		date.text = feed.start_date.ToString("dd-MM-yyyy");
	}
	
	IEnumerator LoadTextureFromURL(UITexture image, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		image.mainTexture = www.texture;
		www.Dispose();
	}
	
	public void OpenURL() 
	{
		StartCoroutine(OpenURLRoutine());
	}
	
	IEnumerator OpenURLRoutine() 
	{
		Application.OpenURL(feed.link);
		// Any OnApplicationPause call during this second sets leftApp, which is taken to mean the
		// link opened outside the app.
		yield return new WaitForSeconds(1);
		if (leftApp) {
			leftApp = false;
			/* all good, left the app */
		} else {
			if(!string.IsNullOrEmpty(feed.link_alt)) 
				Application.OpenURL(feed.link_alt);
		}
	}
	
	void OnApplicationPause() 
	{
		leftApp = true;
	}
	
	public void CloseThis(GameObject go)
	{
		if(darkBG) {
			darkBG.target = go;
		}
	}
}
