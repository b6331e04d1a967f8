// What differs per stage (one builder builds them all, Scenes.Stage.cs): its GameStatus variant and tutorial,
// bonus or tower stage, money and life, the towers on offer, the monster paths through the gems pool, the tower
// places and the waves. Every stage of StagesNames gets a plain layout whose waves grow with the stage number.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageWave
{
	public Monster.EMonsterType Monster = global::Monster.EMonsterType.MONSTER_RED;
	public int Count = 3;
	public int Path;				// index into StageData.Paths
	public float Wait = 1f;			// seconds before the daddy walks in (from the end of the previous wave's emitting)
	public float Speed = 1f;		// of its monsters, units a second
	public float Armor = 10f;
	public int Money = 100;			// paid for its monsters (as coins when they are killed)
	public bool Boss;				// a boss comes after its monsters
	public string PowerUp;			// one of its monsters carries it (a key of Prefabs.PowerUps)
}

public class StageData
{
	public string Name;
	public Type Status = typeof(GameStatus);	// or GameStatusBonusStage, GameStatusTutorial, GameStatusEndless, GameStatusChristmas
	public Type Tutorial;						// a TTutorial subclass, or none
	public bool Bonus, TowerStage;
	public int Life = 10;						// also the number of gems in the pool
	public float Money = 200;
	public string[] Towers;						// names of Prefabs.Towers on offer (the missing ones are left out)
	public (string tower, float time, float cost)[] Research;	// towers a brain tower can invent (none: no brain tower)
	public Vector3 Pool = Vector3.zero;
	public Vector3[][] Paths;					// monster paths, all through the pool; the first is the default
	public Vector3[] Places;
	public StageWave[] Waves;
}

public static class Stages
{
	public static readonly Dictionary<string, StageData> All = new Dictionary<string, StageData>();

	// The towers a stage offers: the first three from the start, the others from the stage that unlocks them (six at most).
	private static readonly (int from, string tower)[] s_Offer =
	{
		(0, Prefabs.TowerRed), (0, Prefabs.TowerRedBlue), (0, Prefabs.TowerBlue), (22, "Tower Slow"), (23, "Tower Drop Coins"),
		(32, "Tower Tesla"), (41, "Tower General"), (42, "Tower Laser"), (51, "Tower Twin"),
	};

	// The power-ups carried by a stage's waves between its first and its last: the ones unlocked by then, in turn from
	// the newest (so each is met in the stage that unlocks it, while monsters are still coming to use it on).
	private static readonly (int from, string powerUp)[] s_PowerUps =
	{
		(21, Prefabs.PUMoneyRain), (21, Prefabs.PUEarthquake), (22, Prefabs.PUUpgradeAll), (23, Prefabs.PUMeteors),
		(41, Prefabs.PUTornado), (41, Prefabs.PUSlowCloud), (51, Prefabs.PUCrasher), (61, Prefabs.PUStorm),
	};

	static Stages()
	{
		Dictionary<int, string>.Enumerator e = StagesNames.GetStageFileNamesEnumerator();
		while (e.MoveNext()) All[e.Current.Value] = Plain(e.Current.Key, e.Current.Value);
		StageVariants.Apply(All);
	}

	// Two paths from the daddy at the top, through the pool in the middle, out at the bottom; places beside them.
	private static StageData Plain(int nr, string name)
	{
		bool campaign = nr >= 10 && nr < 70;
		int k = campaign ? Mathf.Max(1, (nr / 10 - 1) * 3 + nr % 10) : 1 + 6 * StagesNames.GetStageDifficult(nr);
		int numWaves = 3 + k / 4;
		List<string> powerUps = new List<string>();
		foreach ((int from, string powerUp) in s_PowerUps) if (campaign && nr >= from) powerUps.Add(powerUp);
		StageWave[] waves = new StageWave[numWaves];
		for (int i = 0; i < numWaves; i++)
		{
			// the jellies grow more in number than in armour, and pay more: the towers a stage offers, built and
			// upgraded with that money, can burst them
			waves[i] = new StageWave
			{
				Monster = i % 2 == 0 ? Monster.EMonsterType.MONSTER_RED : Monster.EMonsterType.MONSTER_BLUE,
				Count = 3 + i + k / 4,
				Path = i % 2,
				Wait = i == 0 ? 1f : 6f,
				Speed = 0.8f + 0.01f * k,
				Armor = 12.5f + 0.5f * k,
				Money = 100 + 10 * k,
				Boss = i == numWaves - 1 && campaign && nr % 10 == 3,
				PowerUp = i > 0 && i < numWaves - 1 && powerUps.Count > 0 ? powerUps[powerUps.Count - 1 - (i - 1) % powerUps.Count] : null,
			};
		}
		List<string> towers = new List<string>();
		List<(string, float, float)> research = new List<(string, float, float)>();
		foreach ((int from, string tower) in s_Offer)
		{
			if (!campaign || nr >= from) towers.Add(tower);
			else if (nr >= 22 && research.Count < 2) research.Add((tower, 15f, 100f + 50f * research.Count));	// the brain comes in 2.2
		}
		while (campaign && towers.Count > 6) towers.RemoveAt(3);	// six icons fit across the portrait screen: the first three and the newest
		return new StageData
		{
			Name = name,
			Money = 190 + 30 * k,
			Towers = towers.ToArray(),
			Research = research.ToArray(),
			Paths = new[]
			{
				new[] { new Vector3(0, 0, 3.6f), new Vector3(-1.6f, 0, 2f), Vector3.zero, new Vector3(1.6f, 0, -2f), new Vector3(0, 0, -3.5f), new Vector3(0, 0, -6f) },
				new[] { new Vector3(0, 0, 3.6f), new Vector3(1.6f, 0, 2f), Vector3.zero, new Vector3(-1.6f, 0, -2f), new Vector3(0, 0, -3.5f), new Vector3(0, 0, -6f) },
			},
			Places = new[] { new Vector3(-2.2f, 0, 3f), new Vector3(2.2f, 0, 3f), new Vector3(-0.8f, 0, 1.3f), new Vector3(0.8f, 0, 1.3f),
				new Vector3(-2.2f, 0, -0.6f), new Vector3(2.2f, 0, -0.6f), new Vector3(-0.9f, 0, -2.8f), new Vector3(0.9f, 0, -2.8f) },
			Waves = waves,
		};
	}
}
