using System.Diagnostics;
using UnityEngine;
using Xunit;

public class StartAndSessionTests
{
	[Fact]
	public void SplashLoadsGameFlowOnlyAfterItsDelay()
	{
		EngineHost.Reset();
		bool loaded = false;
		EngineHost.RegisterScene("GameFlow", () => {
			loaded = true;
			new GameObject("Managers");
		});
		var splashScene = new GameObject("Splash");
		splashScene.SetActive(false);
		splashScene.AddComponent<Splash>().delay = 0.5f;
		splashScene.SetActive(true);
		var clock = Stopwatch.StartNew();

		for (int i = 0; i < 5; i++) EngineHost.Frame();
		Assert.False(loaded);
		Assert.True(Screen.autorotateToLandscapeLeft);
		Assert.False(Screen.autorotateToPortrait);

		Assert.True(EngineHost.RunUntil(() => loaded, 5f));
		Assert.True(clock.Elapsed.TotalSeconds >= 0.5);
		Assert.False(splashScene);
		Assert.NotNull(GameObject.Find("Managers"));
	}
}
