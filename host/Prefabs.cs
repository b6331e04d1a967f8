// The prefabs a stage uses, built in code (blank art): monsters and the boss, the wave "daddy", gems, coins, and the
// templates of the sounds and effects. Tower and power-up prefabs come from their own files, through RegisterTowers
// and RegisterPowerUps; a stage offers the towers named in its table, and the HUD has an icon for every tower.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	public const string TowerRed = "Tower Red", TowerRedBlue = "Tower Red Blue", TowerBlue = "Tower Blue";

	// Tower prefabs by their name (the name is what icons, stages and saves match); each call builds a new prefab.
	public static readonly Dictionary<string, Func<GameObject>> Towers = new Dictionary<string, Func<GameObject>>();
	// Power-up prefabs (PowerUpStage) by name, given to a wave to hang on one of its monsters.
	public static readonly Dictionary<string, Func<GameObject>> PowerUps = new Dictionary<string, Func<GameObject>>();
	static partial void RegisterTowers();
	static partial void RegisterPowerUps();
	// The power-up files also give PowerUpManager its prefabs (tornado, storm cloud, lightning).
	static partial void PowerUpManagerParts(PowerUpManager manager);
	public static void AddPowerUpParts(PowerUpManager manager) { PowerUpManagerParts(manager); }
	static Prefabs()
	{
		RegisterTowers();
		RegisterPowerUps();
	}

	// A jelly monster: walks its wave's path; red ones are hit by red towers, blue ones by blue towers.
	public static GameObject Monster(string name, Monster.EMonsterType type, float speed, float armor)
	{
		return Build.Prefab(name, go =>
		{
			GameObject body = Build.Quad("Body", go, Vector3.zero, new Vector2(0.5f, 0.5f), true);
			AnimationClip walk = Build.Clip("Walk", 1f);
			walk.wrapMode = WrapMode.Loop;
			Build.Anim(body, true, walk, Build.Clip("Dead", 0.5f));
			Build.Add<ScaleObjFromZero>(go);
			bool red = type == global::Monster.EMonsterType.MONSTER_RED;
			Build.Add<Monster>(go, m =>
			{
				m._MonsterType = type;
				m._Speed = speed;
				m._Armor = armor;
				m._Radius = 0.25f;
				m._GOMonster = body;
				m._FxDie = red ? FxManager.EFxId.MONSTER_RED_DIE : FxManager.EFxId.MONSTER_BLUE_DIE;
			});
		});
	}

	// The boss that ends a wave: eats gems from the pool one by one, has a dying animation of its own.
	public static GameObject Boss(float speed, float armor)
	{
		GameObject dying = Build.Prefab("BossDying", go => Build.Anim(go, true, Build.Clip("BossDie", 1f)));
		return Build.Prefab("MonsterBoss", go =>
		{
			GameObject model = Build.Go("Model", go);
			GameObject body = Build.Go("Body", model);
			SkinnedMeshRenderer skin = body.AddComponent<SkinnedMeshRenderer>();
			skin.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Boss", mainTexture = Build.Tex("Boss") };
			SkinnedMeshRenderer eye = Build.Go("Eye", model).AddComponent<SkinnedMeshRenderer>();
			eye.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "BossEye" };
			AnimationClip walk = Build.Clip("BossWalk", 2f);
			walk.wrapMode = WrapMode.Loop;
			Animation anim = Build.Anim(model, true, walk);
			GameObject laser = Build.Quad("HitByLaser", go, Vector3.zero, Vector2.one, true);
			Build.Add<ScaleObjFromZero>(go);
			Build.Add<MonsterBoss>(go, m =>
			{
				m._MonsterType = global::Monster.EMonsterType.MONSTER_RED;
				m._Speed = speed;
				m._Armor = armor;
				m._Radius = 0.6f;
				m.SfxHit = SoundManager.ESoundID.ENEMY_BOSS_HIT;
				m._SfxDie = SoundManager.ESoundID.ENEMY_BOSS_DIE;
				m._FxDie = FxManager.EFxId.RED_BIG_DADDY_DIE;
				m._GOMonster = model;
				m._SkinnedMeshBody = skin;
				m._SkinnedMeshEye = eye;
				m._BossAnimation = anim;
				m._AnimDieing = dying;
				m._HitByLaser = laser;
				m._TextureBossNormal = (Texture2D)Build.Tex("BossNormal");
				m._TextureBossSlow = (Texture2D)Build.Tex("BossSlow");
				m._TextureBossLaser = (Texture2D)Build.Tex("BossLaser");
				m._TextureBossGems = (Texture2D)Build.Tex("BossGems");
			});
		});
	}

	// The wave's big daddy: walks in, spits the monsters out, is happy or leaves; its clips by index:
	// 0 enter, 1-2 emit, 3 (unused), 4-5 leave, 6-7 happy.
	public static GameObject Daddy()
	{
		return Build.Prefab("BigDaddy", go =>
		{
			Build.Quad("Body", go, Vector3.zero, new Vector2(1.2f, 1.2f), true);
			Build.Anim(go, false, Build.Clip("Walk", 1f), Build.Clip("Open", 0.5f), Build.Clip("Spit", 0.5f), Build.Clip("Idle", 1f),
				Build.Clip("Turn", 0.5f), Build.Clip("WalkOut", 1f), Build.Clip("Laugh", 0.5f), Build.Clip("Dance", 1f));
			Build.Add<BigDaddyData>(go, d => d.SfxStageEnter = SoundManager.ESoundID.DADDY_NORMAL_ENTER_STAGE);
			Build.Add<BigDaddyAnimation>(go);
		});
	}

	// A gem of the pool (the stage's lives): monsters carry it away; dropped by a killed monster it can be tapped.
	public static GameObject Gem()
	{
		return QuadPrefab("Gem", 0.3f, go =>
		{
			go.layer = Build.LayerPickups;
			Build.Add<GemLikeCoin>(go, g => g.enabled = false);
			Build.Add<Gem>(go);
		});
	}

	// A coin dropped by killed monsters and sold towers; a tap sends it to the gems pool as money.
	public static GameObject Coin()
	{
		return QuadPrefab("Coin", 0.35f, go =>
		{
			go.layer = Build.LayerPickups;
			go.AddComponent<SphereCollider>().radius = 0.5f;
			Build.Add<Coin>(go, c => c._MeshRenderer = go.GetComponent<MeshRenderer>());
		});
	}

	// A prefab that is itself a flat blank quad (its renderer on the root, as the code expects).
	private static GameObject QuadPrefab(string name, float size, Action<GameObject> fill)
	{
		using (StandInDriver.Prefabs())
		{
			GameObject go = Build.Quad(name, null, Vector3.zero, new Vector2(size, size), true);
			fill(go);
			return go;
		}
	}

	// A sound template of SoundManager (instantiated per playing instance).
	public static GameObject Sfx(string name)
	{
		return Build.Prefab(name, go => Build.Audio(go, name));
	}

	// A particle effect template of FxManager.
	public static GameObject Fx(string name)
	{
		return Build.Prefab(name, go =>
		{
			go.AddComponent<ParticleEmitter>();
			go.AddComponent<ParticleAnimator>();
		});
	}
}
