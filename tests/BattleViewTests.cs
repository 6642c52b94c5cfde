using UnityEngine;
using Xunit;

public class BattleViewTests
{
	[Fact]
	public void CharacterPoolHandsBackThePrewarmedUnitInItsFirstState()
	{
		EngineHost.Reset();
		const string path = "Prefabs/Lanes/Hero";
		var prefab = new GameObject("Hero");
		var glow = new GameObject("Glow");
		glow.transform.parent = prefab.transform;
		glow.SetActive(false);
		new GameObject("Dust").AddComponent<ParticleSystem>().transform.parent = prefab.transform;
		EngineHost.RegisterResource(path, prefab);
		var pool = new CharacterPool();
		pool.Add(path);

		var unit = pool.GetResource(path);
		Assert.Equal("Hero(Clone)", unit.name);
		Assert.True(unit.activeSelf);
		unit.transform.Find("Glow").gameObject.SetActive(true);
		new GameObject("RetreatIcon").transform.parent = unit.transform;
		unit.GetComponentInChildren<ParticleSystem>().Simulate(3f, false, false);
		unit.SetActive(false);
		EngineHost.Frame();

		var reused = pool.GetResource(path);
		EngineHost.Frame();
		Assert.Same(unit, reused);
		Assert.True(reused.activeSelf);
		Assert.False(reused.transform.Find("Glow").gameObject.activeSelf);
		Assert.Null(reused.transform.Find("RetreatIcon"));
		Assert.Equal(0f, reused.GetComponentInChildren<ParticleSystem>().time);
		Assert.NotSame(reused, pool.GetResource(path));
	}
}
