// The power-up prefabs (one a kind, dropped by a wave's monster, tapped to catch) and the objects they create:
// meteors, the slow cloud, the monster crasher ("Buka"), the tornado, the storm cloud and its lightning.
// The money rain's coins are CoinsManager's coin.
using System;
using UnityEngine;

public static partial class Prefabs
{
	public const string PUEarthquake = "PowerUpEarthquake", PUMoneyRain = "PowerUpMoneyRain", PUUpgradeAll = "PowerUpUpgradeAllTowers",
		PUMeteors = "PowerUpMeteorShower", PUSlowCloud = "PowerUpSlowCloud", PUStorm = "PowerUpStormCloud",
		PUCrasher = "PowerUpMonsterCrasher", PUTornado = "PowerUpTornado";

	static partial void RegisterPowerUps()
	{
		PowerUps[PUEarthquake] = () => PowerUp<PowerUpEarthquake>(PUEarthquake, p => p._PowerUpData = new PowerUpEarthquake.PowerUpDataEarthquake());
		PowerUps[PUMoneyRain] = () => PowerUp<PowerUpMoneyRain>(PUMoneyRain, p => p._PowerUpData = new PowerUpMoneyRain.PowerUpDataMoneyRain());
		PowerUps[PUMeteors] = () => PowerUp<PowerUpMeteorShower>(PUMeteors, p => p._PowerUpData = new PowerUpMeteorShower.PowerUpDataMeteorShower { _Meteor = Meteor() });
		PowerUps[PUSlowCloud] = () => PowerUp<PowerUpSlowCloud>(PUSlowCloud, p => p._PowerUpData = new PowerUpSlowCloud.PowerUpDataSlowClound { _SlowCloud = SlowCloud() });
		PowerUps[PUCrasher] = () => PowerUp<PowerUpMonsterCrasher>(PUCrasher, p => p._PowerUpData = new PowerUpMonsterCrasher.PowerUpDataMonsterCrasher { _MonsterCrasher = MonsterCrasher() });
		// the kinds without a class of their own
		PowerUps[PUUpgradeAll] = () => PowerUp<PowerUpStage>(PUUpgradeAll, p => p._PowerUpType = PowerUpStage.EPowerUp.UPGRADE_ALL_TOWERS);
		PowerUps[PUStorm] = () => PowerUp<PowerUpStage>(PUStorm, p => p._PowerUpType = PowerUpStage.EPowerUp.STORM_CLOUD);
		PowerUps[PUTornado] = () => PowerUp<PowerUpStage>(PUTornado, p => p._PowerUpType = PowerUpStage.EPowerUp.TORNADO);
	}

	// A power-up as it lies on the field: a tappable blank icon (layer 13).
	private static GameObject PowerUp<T>(string name, Action<T> fill) where T : PowerUpStage
	{
		return QuadPrefab(name, 0.5f, go =>
		{
			go.layer = Build.LayerPickups;
			go.AddComponent<SphereCollider>().radius = 0.6f;
			Build.Add<T>(go, fill);
		});
	}

	// The stage's PowerUpManager: the tornado and storm cloud prefabs, and the storm's lightning in the scene.
	static partial void PowerUpManagerParts(PowerUpManager manager)
	{
		manager._Tornado = QuadPrefab("Tornado", 1f, go => Build.Add<Tornado>(go));
		manager._StormCloud = QuadPrefab("StormCloud", 1.2f, go => Build.Add<Tornado>(go, t => t._BSRadius = 0.1f));
		GameObject lightning = Build.Go("StormLightning");
		lightning.AddComponent<MeshFilter>();
		lightning.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "Lightning", mainTexture = Build.Tex("Lightning") };
		FastRNS spine = lightning.AddComponent<FastRNS>();
		manager._StormLightning = Build.Add<PiorunJelly>(lightning, p =>
		{
			p.Spine = spine;
			p.Radius = AnimationCurve.Linear(0, 0.1f, 1, 0.02f);
			p.PunktA = lightning.transform;
		});
	}

	// A meteor: falls at a slant onto its spot, hits the monsters around it, fades.
	private static GameObject Meteor()
	{
		return QuadPrefab("Meteor", 0.6f, go => Build.Add<PowerUpMeteor>(go));
	}

	// The slow cloud over the field, for the time the monsters are slowed.
	private static GameObject SlowCloud()
	{
		return QuadPrefab("SlowCloud", 6f, go => { });
	}

	// The monster crasher: runs its path backwards and kills the monsters it meets until its health is used up.
	private static GameObject MonsterCrasher()
	{
		return QuadPrefab("MonsterCrasher", 0.6f, go =>
		{
			AudioSource a = Build.Audio(go, "BukaRun", 1f);
			a.loop = true;
			a.playOnAwake = true;
			AnimationClip run = Build.Clip("Run", 1f);
			run.wrapMode = WrapMode.Loop;
			AnimationClip dead = Build.Clip("Dead", 0.5f);
			dead.wrapMode = WrapMode.ClampForever;
			Build.Anim(go, true, run, dead);
			Build.Add<MonsterCrasher>(go, c => { c._SplineSpeed = 150; c._Health = 200; });	// Awake divides the speed by 100: 1.5 units a second
		});
	}
}
