/*
 * Tests for battle-view objects driven through EngineHost, which each test resets before building
 * its scene. One test checks that CharacterPool, after a unit is used, changed and deactivated,
 * returns that same object in the prefab's state. The other checks that a PowerBar stays hidden
 * once a hero's power reaches depth 1 while deploying.
 */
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
		// The unit is changed in three ways the pool has to undo: the inactive Glow is turned on,
		// a child the prefab lacks is added, and the particles are advanced 3 seconds.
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
		// The reused unit is active again, so a further request yields a different object.
		Assert.NotSame(reused, pool.GetResource(path));
	}

	[Fact]
	public void APowerBarIsHiddenWhileTheLastDepthOfItsChainRepeats()
	{
		EngineHost.Reset();
		var battle = new Battle();
		var archer = battle.Hero("archer", battle.Red, Common.UnitType.Unit2, 14);
		battle.Add("knight", Common.PlayerTeam.Blue, 16);
		var bar = new GameObject("Bar").AddComponent<PowerBar>();
		bar.Initialize(archer, 0, 1);
		// UnitSelected is static, so it is set back to None at the end.
		Hud_HeroDeploy.UnitSelected = Common.UnitType.Unit2;
		archer.PowerupComponent.Charge(Common.PowerType.Active);
		battle.RunUntil(() => archer.PowerupComponent.Depth == 1 && archer.PowerupComponent.CurrentState == Common.PowerupComponent.State.Deploying, 3);
		Assert.False(bar.MustShow());
		Hud_HeroDeploy.UnitSelected = Common.UnitType.None;
	}
}
