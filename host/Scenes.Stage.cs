// The stage scenes (one builder, the differences in Stages.cs), loaded additively into "GUIpanel" by GUICamera,
// and the stage's lines of `show`.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterStage()
	{
		RegisterGUIpanel();
		foreach (StageData stage in Stages.All.Values)
		{
			StageData s = stage;
			StandInDriver.RegisterScene(s.Name, () => BuildStage(s));
		}
	}

	static partial void StageStatus(List<string> lines)
	{
		if (!Level.instance || !GameStatus.instance || !WaveManager.instance) return;
		GameStatus status = GameStatus.instance;
		WaveManager waves = WaveManager.instance;
		lines.Add("stage " + Level.instance.StageName + ": " + Level.instance.StageState + (LogicManager.speedUp > 1 ? " x" + LogicManager.speedUp : ""));
		lines.Add("money " + (int)status.CurrentMoney + "   life " + status.CurrentLife + "/" + Level.instance.initLife
			+ "   wave " + waves.NumActivated + "/" + waves.NumWaves + " (" + waves.NumWavesLeft + " left)   monsters " + MonsterManager.instance.NumMonsters
			+ "   towers " + TowerManager.instance.NumTowers + "   points " + status.TotalPoints);
	}

	// (public: a test registers a stage of its own waves under a stage's name)
	public static void BuildStage(StageData s)
	{
		// the stage camera looks down at the field (x to the right, z up the screen); its zoom out starts the stage
		Camera cam = Build.Camera("Main Camera", null, new Vector3(0, 20, 0), 5, 0, ~((1 << Build.LayerGUI) | (1 << Build.LayerLoading)), "MainCamera");
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		Build.Add<CameraStageEnter>(cam.gameObject);
		Build.Add<CameraData>(cam.gameObject, c => c._Camera = cam);
		Build.AspectCamera(cam, StageView);
		Build.Quad("Ground", null, new Vector3(0, -0.05f, 0), new Vector2(7, 10), true);

		// managers
		Build.Add<LogicManager>(Build.Go("LogicManager"));
		Build.Add<HelperClass>(Build.Go("HelperClass"));
		Build.Add<MonsterManager>(Build.Go("MonsterManager"));
		Build.Add<TowerManager>(Build.Go("TowerManager"));
		Build.Add<GameInput>(Build.Go("GameInput"));
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));
		StageConsole();
		Prefabs.AddPowerUpParts(Build.Add<PowerUpManager>(Build.Go("PowerUpManager")));
		GameObject status = Build.Go("GameStatus");
		status.AddComponent(s.Status);
		if (s.Tutorial != null) Build.Go("Tutorial").AddComponent(s.Tutorial);
		SoundManagers();
		SpriteManagers();
		GameObject coins = Build.Go("CoinsManager");
		Build.Add<CoinsManager>(coins, c =>
		{
			c._LevelCoin = Prefabs.Coin();
			c._CoinsParent = Build.Go("Coins", coins);
			c._PowerUpsParent = Build.Go("PowerUps", coins);
		});

		// the daddies walk in from the top and out to the top left; the monster paths lead through the pool
		RNS enter = Build.Path("WavePathEnter", null, new Vector3(0, 0, 7), new Vector3(0, 0, 5.5f), new Vector3(0, 0, 4.2f));
		RNS leave = Build.Path("WavePathLeave", null, new Vector3(0, 0, 4.2f), new Vector3(-2, 0, 5.5f), new Vector3(-4, 0, 7));
		RNS[] paths = new RNS[s.Paths.Length];
		for (int i = 0; i < paths.Length; i++)
		{
			paths[i] = Build.Path("MonstersPath" + (i + 1), null, s.Paths[i]);
			Build.Add<MonsterOutAngle>(paths[i].gameObject, a => a.MonsterOutAngles = new AngleRange[0]);
		}
		GameObject pool = GemsPool(s);

		// the waves, in order
		GameObject daddy = Prefabs.Daddy();
		GameObject waves = Build.Go("WaveManager");
		Build.Add<WaveManager>(waves);
		for (int i = 0; i < s.Waves.Length; i++)
		{
			StageWave w = s.Waves[i];
			GameObject monster = Prefabs.Monster(w.Monster == Monster.EMonsterType.MONSTER_BLUE ? "MonsterBlue" : "MonsterRed", w.Monster, w.Speed, w.Armor);
			AddWave(s, Build.Go("Wave" + (i + 1), waves, enter.transform.GetChild(0).position), c =>
			{
				c.MonstersToSpawn = monster;
				c.NumMonstersToSpawn = w.Count;
				c.MonstersPath = paths[w.Path].gameObject;
				c.WavePathEnter = enter.gameObject;
				c.WavePathLeave = leave.gameObject;
				c.MonstersDaddy = daddy;
				c.WaitTimeToMove = w.Wait;
				c.TimeToReachPortal = 3;
				c.TimeBtwEmitMonsters = 10;		// a tenth of it between two monsters
				c.WaveDestroyMoney = w.Money;
				c.MonstersBoss = w.Boss ? Prefabs.Boss(w.Speed * 0.6f, w.Armor * 4) : null;
				c.PowerUp = w.PowerUp != null && Prefabs.PowerUps.ContainsKey(w.PowerUp) ? Prefabs.PowerUps[w.PowerUp]() : null;
				c._ExtraWaves = new Wave.WaveData[0];
				c.AddWaveEnterPath = new GameObject[0];
			});
		}
		TextMesh left = Build.Text("WavesLeft", null, new Vector3(-2.8f, 0.5f, 4.6f));
		left.transform.rotation = Quaternion.Euler(90, 0, 0);
		WavesText(s, left);
		Build.AspectPlace(left.gameObject, a => new Vector3(0.53f - StageView(a) / a, 0.5f, StageView(a) - 0.4f));	// in the top left corner

		// the tower places: triggers a dragged tower is dropped on
		GameObject places = Build.Go("TowerPlaces");
		for (int i = 0; i < s.Places.Length; i++)
		{
			GameObject place = Build.Quad("TowerPlace" + (i + 1), places, s.Places[i], new Vector2(0.8f, 0.8f), true, true);
			place.tag = "TowerPlace";
			place.collider.isTrigger = true;
			Build.Add<TowerPlace>(place);
		}
		Build.Add<TowerPlaceManager>(Build.Go("TowerPlaceManager"));

		if (s.Research != null && s.Research.Length > 0) Prefabs.BrainTower(new Vector3(2.5f, 0, -1.9f), s.Research);

		List<GameObject> towers = new List<GameObject>();
		foreach (string name in s.Towers) if (Prefabs.Towers.ContainsKey(name)) towers.Add(Prefabs.Towers[name]());
		GameObject level = Build.Go("Level");
		Build.Add<Drag>(level);
		Build.Add<Level>(level, l =>
		{
			l.initLife = s.Life;
			l.initMoney = s.Money;
			l.IsBonusStage = s.Bonus;
			l.m_tAvailableTowers = towers.ToArray();
			l.defaultMonstersPath = paths[0].gameObject;
			l.defaultWavePathIn = enter.gameObject;
			l.defaultWavePathOut = leave.gameObject;
			l.GOMainGemsPool = pool;
		});
		StageVariant(s);
	}

	// The stage camera's ortho size at an aspect (height/width): the field's 6.7 width in portrait, its 10 height in landscape.
	private static float StageView(float aspect) { return Mathf.Max(5, 10 / 3f * aspect); }

	// The pool of gems (the stage's lives) with the money floating in it and the end-of-stage effects.
	private static GameObject GemsPool(StageData s)
	{
		GameObject pools = Build.Go("GemsPools");
		GameObject pool = Build.Go("GemsPool", pools, s.Pool);
		Build.Quad("Water", pool, new Vector3(0, -0.02f, 0), new Vector2(1.6f, 1), true);
		Build.Go("Particle System - END", pool).AddComponent<ParticleEmitter>();
		Build.Go("Particle System - END-Perfect", pool).AddComponent<ParticleEmitter>();
		TextMesh money = Build.Text("Money", pool, new Vector3(0, 0.3f, -0.7f));
		money.transform.rotation = Quaternion.Euler(90, 0, 0);
		AudioSource[] taken = new AudioSource[s.Life];
		for (int i = 0; i < taken.Length; i++) taken[i] = Build.Audio(Build.Go("SfxGemTaken" + i, pool), "GemTaken" + i);
		Build.Add<GemsPool>(pool, p =>
		{
			p.PoolGem = Prefabs.Gem();
			p.GemsNum = s.Life;
			p.PoolRadius = 0.6f;
			p.BSRadius = 0.5f;
			p._SfxGemsTaken = taken;
		});
		return pool;
	}

	// SoundManager with a sound for every id (PlaySound throws on a missing one), the music, the particle effects.
	private static void SoundManagers()
	{
		List<SfxData> sounds = new List<SfxData>();
		foreach (SoundManager.ESoundID id in System.Enum.GetValues(typeof(SoundManager.ESoundID)))
			sounds.Add(new SfxData { Sfx = Prefabs.Sfx(id.ToString()), SfxId = id });
		Build.Add<SoundManager>(Build.Go("SoundManager"), m => m.Sounds = sounds.ToArray());

		GameObject music = Build.Go("MusicManager");
		AudioSource song = Build.Audio(music, "StageSong", 120);
		song.playOnAwake = true;
		song.loop = true;
		Build.Add<MusicManager>(music, m =>
		{
			m._FadeInOutCurve = AnimationCurve.Linear(0, 0, 1, 1);
			m._Ambient = Build.Sound("StageAmbient", 60);
			m._Songs = new AudioClip[0];
		});

		List<FxData> fxs = new List<FxData>();
		foreach (FxManager.EFxId id in System.Enum.GetValues(typeof(FxManager.EFxId)))
			if (id != FxManager.EFxId.NONE) fxs.Add(new FxData { _Fx = Prefabs.Fx(id.ToString()), _FxId = id });
		Build.Add<FxManager>(Build.Go("FxManager"), m => m._Fxs = fxs.ToArray());
	}

	// The batched sprites (shadows of coins and monsters, bullets): each an atlas of 8x4 cells.
	private static void SpriteManagers()
	{
		Build.Add<SpriteManager>(Atlas("SpriteManager", "Sprites"), m => { m.sprajty = Cells((uv, size) => new SpriteManager.Sprite { UvStart = uv, UvSize = size }); m.SpritesNumber = 100; m.Zaczepienie = SpriteManager.eZaczepienie.Center; });
		Build.Add<BulletsSpriteManager>(Atlas("BulletsSpriteManager", "Bullets"), m => { m.sprajty = Cells((uv, size) => new BulletsSpriteManager.Sprite { UvStart = uv, UvSize = size }); m.SpritesNumber = 100; m.Zaczepienie = BulletsSpriteManager.eZaczepienie.Center; });
	}
	private static GameObject Atlas(string name, string texture)
	{
		GameObject go = Build.Go(name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = texture, mainTexture = Build.Tex(texture) };
		return go;
	}
	private static T[] Cells<T>(System.Func<Vector2, Vector2, T> cell)
	{
		T[] cells = new T[32];
		for (int i = 0; i < cells.Length; i++) cells[i] = cell(new Vector2(i % 8 / 8f, i / 8 / 4f), new Vector2(1 / 8f, 1 / 4f));
		return cells;
	}
}
