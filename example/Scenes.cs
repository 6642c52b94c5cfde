// The scenes, built as Unity would load them (scenes are not written: each builder creates the
// scene's objects inactive, sets their inspector fields, then activates them).
using Lanes;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The first scene: the splash, which loads GameFlow after its delay.
	/// </summary>
	public static Splash Splash(float delay)
	{
		var go = new GameObject("Splash");
		go.SetActive(false);
		var splash = go.AddComponent<Splash>();
		splash.delay = delay;
		go.SetActive(true);
		return splash;
	}

	/// <summary>
	/// Registers the GameFlow scene: the game's managers, with the session's settings pointing at
	/// the game server (port) and its content (contentURL).
	/// </summary>
	public static void RegisterGameFlow(int port, string contentURL)
	{
		EngineHost.RegisterScene("GameFlow", () => {
			var session = Manager<ClientSession>("ClientSession");
			session.serverPort = port;
			session.contentURL = contentURL;
			session.gameObject.SetActive(true);
			Manager<PlayerProfile>("PlayerProfile").gameObject.SetActive(true);
			Manager<FeedsDownloader>("FeedsDownloader").gameObject.SetActive(true);
			Manager<ShopOffersDownloader>("ShopOffersDownloader").gameObject.SetActive(true);
			Manager<FriendsManager>("FriendsManager").gameObject.SetActive(true);
			Manager<FriendsController>("FriendsController").gameObject.SetActive(true);
			Manager<IAPManager>("IAPManager").gameObject.SetActive(true);
			Manager<ClanManager>("ClanManager").gameObject.SetActive(true);
		});
	}

	static T Manager<T>(string name) where T : MonoBehaviour
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}
}
