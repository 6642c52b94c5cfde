// The start: plays Unity's part and no more. It starts the game server stand-in on free loopback
// ports, registers the scenes (GameFlow, the game's managers, and the battle scenes), runs the
// first scene (Splash), which loads GameFlow, runs frames until the session is logged in and the
// content, the profile, the social wall and the shop offers are loaded, and prints what happened.
using System;
using Lanes;
using UnityEngine;

static class Program
{
	static int Main()
	{
		using (var server = new GameServer.Server())
		{
			server.Start();
			Console.WriteLine("Game server stand-in on 127.0.0.1:" + server.Port + ", content at " + server.ContentURL);
			Scenes.RegisterGameFlow(server.Port, server.ContentURL);
			Scenes.RegisterBattle();
			Scenes.Splash(1f);
			bool ready = EngineHost.RunUntil(() => ClientSession.IsConnected && Content.Downloaded
				&& PlayerProfile.Instance != null && PlayerProfile.Instance.data != null
				&& FeedsDownloader.Instance.feedsDownloaded && ShopOffersDownloader.Instance.offersDownloaded, 30f);
			if (!ready)
			{
				Console.WriteLine("Not ready after 30 s.");
				return 1;
			}
			var profile = PlayerProfile.Instance.data;
			Console.WriteLine("Logged in as " + profile.pub.username + " (" + profile.pub.id + ", code " + profile.pub.usercode + "), "
				+ profile.gems + " gems, rank " + profile.pub.rank + ", server time " + CurrentServerTime.Instance.now());
			Console.WriteLine("Content: " + Content.UnitsData.Count + " heroes, " + Content.Bundles.Count + " bundles, " + CoreContent.Units.Count + " battle units");
			Console.WriteLine("Social wall:");
			foreach (NewFeed feed in FeedsDownloader.Instance.SocialWall())
			{
				Console.WriteLine("  " + feed.order + " " + feed.title + ": " + feed.body);
			}
			Console.WriteLine("Shop offers for this player:");
			foreach (ShopOffer offer in ShopOffersDownloader.Instance.validOffers)
			{
				Console.WriteLine("  " + offer.offer_id + ": " + offer.title);
			}
			return 0;
		}
	}
}
