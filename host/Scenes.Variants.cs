// The stage variants (jobs.md J17-J19, J26). StageVariants.Apply gives the stages of the table (Stages.cs) their kind:
// Stage1.0 the first tutorial (TutorialFirstStage2, GameStatusTutorial), Stage1.3 the earthquake tutorial, the bonus
// fields (GameStatusBonusStage: money rain and meteor fields with their timed tutorials, tornado and storm fields), the
// tower stages (one tower kind, TutorialGeneral/TutorialLaser), Stage0.2 Christmas (GameStatusChristmas), Stage0.3
// endless (GameStatusEndless, WaveEndless). The stage builder then calls the hooks below: the wave component and the
// waves text of the stage's kind, the tutorial's Inspector data, and the decorations (secrets, the hut, splashes).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using EMonsterType = Monster.EMonsterType;

public static class StageVariants
{
	public static void Apply(Dictionary<string, StageData> all)
	{
		// the first tutorial: towers unlocked one by one; the first wave walks in when the intro has been read
		StageData s = all["Stage1.0"];
		s.Status = typeof(GameStatusTutorial);
		s.Tutorial = typeof(TutorialFirstStage2);
		s.Towers = new string[0];
		s.Money = 250;
		s.Waves = new[]
		{
			Wave(EMonsterType.MONSTER_RED, 3, 0, 1000, 0.6f, 4), Wave(EMonsterType.MONSTER_RED, 4, 1, 2, 0.6f, 4),
			Wave(EMonsterType.MONSTER_RED, 4, 0, 2, 0.6f, 5), Wave(EMonsterType.MONSTER_RED, 5, 1, 2, 0.6f, 5),
			Wave(EMonsterType.MONSTER_BLUE, 4, 0, 2, 0.6f, 5), Wave(EMonsterType.MONSTER_BLUE, 5, 1, 2, 0.6f, 6),
		};

		// the Tesla and the Laser hit blue jellies only: the stages where they first come start with blue jellies
		foreach (string name in new[] { "Stage3.2", "Stage4.2" })
			foreach (StageWave w in all[name].Waves) w.Monster = w.Monster == EMonsterType.MONSTER_RED ? EMonsterType.MONSTER_BLUE : EMonsterType.MONSTER_RED;

		// Jelly Peaks: one of its jellies carries the earthquake its tutorial tells about
		all["Stage1.3"].Tutorial = typeof(TutorialStage13);
		all["Stage1.3"].Waves[1].PowerUp = Prefabs.PUEarthquake;

		// the bonus fields: no gems to win, points only
		s = Bonus(all["BonusStage_Money"], typeof(TutorialMoneyRain), 0);
		s.Waves = new StageWave[0];			// nothing but the money rain
		s = Bonus(all["BonusStage_Meteor"], typeof(TutorialMeteors), 10);
		for (int i = 0; i < s.Waves.Length; i++) s.Waves[i].Speed = 0.5f;
		Bonus(all["BonusStage_Tornado"], typeof(TutorialStageTalk), 8, Prefabs.PUTornado).Towers = new[] { Prefabs.TowerRed, Prefabs.TowerRedBlue, Prefabs.TowerBlue };
		Bonus(all["BonusStage_Storm"], typeof(TutorialStageTalk), 8, Prefabs.PUStorm).Towers = new[] { Prefabs.TowerRed, Prefabs.TowerRedBlue, Prefabs.TowerBlue };

		// the tower stages: one tower kind (the general leads the three first towers), jellies of the colour it hits
		TowerStage(all["TowerStage_Tesla"], typeof(TutorialGeneral), EMonsterType.MONSTER_BLUE, Prefabs.TowerTesla);
		TowerStage(all["TowerStage_Laser"], typeof(TutorialLaser), EMonsterType.MONSTER_BLUE, Prefabs.TowerLaser);
		TowerStage(all["TowerStage_Twin"], typeof(TutorialGeneral), EMonsterType.MONSTER_RED, Prefabs.TowerTwin);
		TowerStage(all["TowerStage_General"], typeof(TutorialGeneral), null, Prefabs.TowerGeneral, Prefabs.TowerRed, Prefabs.TowerRedBlue, Prefabs.TowerBlue);
		all["TowerStage_General"].Money = 600;		// the general, which doesn't shoot, and the towers it leads

		// Fluffyville, the Christmas stage
		all["Stage0.2"].Status = typeof(GameStatusChristmas);
		all["Stage0.2"].Tutorial = typeof(TutorialStageTalk);

		// the Inexhaustible Jar Of Jellies: endless waves, each a jelly bigger and tougher than the last
		s = all["Stage0.3"];
		s.Status = typeof(GameStatusEndless);
		s.Tutorial = typeof(TutorialStageEndless);
		s.Money = 300;
		s.Waves = new StageWave[40];
		for (int i = 0; i < s.Waves.Length; i++)
			s.Waves[i] = Wave(i % 2 == 0 ? EMonsterType.MONSTER_RED : EMonsterType.MONSTER_BLUE, 3 + i, i % 2, i == 0 ? 1 : 4, 0.8f + 0.01f * i, 10);
	}

	private static StageWave Wave(EMonsterType monster, int count, int path, float wait, float speed, float armor)
	{
		return new StageWave { Monster = monster, Count = count, Path = path, Wait = wait, Speed = speed, Armor = armor };
	}

	private static StageData Bonus(StageData s, Type tutorial, int numWaves, string powerUp = null)
	{
		s.Status = typeof(GameStatusBonusStage);
		s.Tutorial = tutorial;
		s.Bonus = true;
		s.Money = powerUp != null ? 300 : 0;	// the money field's points are the money made there
		s.Towers = new string[0];
		s.Research = null;
		s.Waves = new StageWave[numWaves];
		for (int i = 0; i < numWaves; i++)
		{
			s.Waves[i] = Wave(i % 2 == 0 ? EMonsterType.MONSTER_RED : EMonsterType.MONSTER_BLUE, 5, i % 2, i == 0 ? 1 : 3, 0.7f, 10 + 2 * i);
			s.Waves[i].PowerUp = powerUp;
		}
		return s;
	}

	private static void TowerStage(StageData s, Type tutorial, EMonsterType? monster, params string[] towers)
	{
		s.Status = typeof(GameStatusBonusStage);
		s.Tutorial = tutorial;
		s.Bonus = s.TowerStage = true;
		s.Towers = towers;
		s.Research = null;
		s.Money = 400;
		s.Waves = new StageWave[5];
		for (int i = 0; i < s.Waves.Length; i++)
			s.Waves[i] = Wave(monster ?? (i % 2 == 0 ? EMonsterType.MONSTER_RED : EMonsterType.MONSTER_BLUE), 4 + i, i % 2, i == 0 ? 1 : 5, 0.8f, 12 + (monster != null ? 3 : 2) * i);	// of both colours: each tower hits half of them
	}
}

public static partial class Scenes
{
	//---------------------------- hooks of the stage builder
	// The stage's wave: an endless stage's waves are WaveEndless.
	private static Wave AddWave(StageData s, GameObject go, Action<Wave> init)
	{
		Wave wave = (Wave)go.AddComponent(s.Status == typeof(GameStatusEndless) ? typeof(WaveEndless) : typeof(Wave));
		init(wave);
		return wave;
	}

	// The waves text: the waves left, or on an endless stage the number of the wave that comes.
	private static void WavesText(StageData s, TextMesh text)
	{
		if (s.Status == typeof(GameStatusEndless)) Build.Add<TextWavesNumEndless>(text.gameObject, t => t._TextNumWaves = text);
		else Build.Add<TextWavesNum>(text.gameObject, t => t._TextNumWaves = text);
	}

	// After the stage is built: its tutorial's Inspector data and its decorations.
	private static void StageVariant(StageData s)
	{
		TTutorial tutorial = (TTutorial)Object.FindObjectOfType(typeof(TTutorial));
		if (tutorial is TutorialFirstStage2 first) FirstTutorial(first);
		else if (tutorial is TutorialGeneral general) general._TutorialData = new[] { GeneralData(s) };
		else if (tutorial is TutorialLaser laser) laser._TutorialData = new[] { LaserData() };
		else if (tutorial is TutorialStageTalk talk) talk._TutorialData = new[] { new TutorialStageTalk.TutorialData { _Name = s.Name, _ThingsToDo = s_Talks[s.Name] } };
		else if (tutorial is TutorialStage13 quake) quake._TutorialData = new[] { new TutorialStage13.TutorialData { _Name = "Earthquake",
			_ThingsToDo = new[] { "You caught an earthquake!", "Drag its icon to the left: the ground shakes and every jelly is hurt." } } };
		else if (tutorial is TutorialStageEndless endless) endless._TutorialData = new[]
		{
			new TutorialStageEndless.TutorialData { _WaveIndex = 0, _Message = "The Inexhaustible Jar Of Jellies: the waves never stop." },
			new TutorialStageEndless.TutorialData { _WaveIndex = 0, _Message = "Each wave is bigger than the last. Hold out as long as you can!" },
			new TutorialStageEndless.TutorialData { _WaveIndex = 10, _Message = "Wave 11! The jar is still full..." },
			new TutorialStageEndless.TutorialData { _WaveIndex = 20, _Message = "Wave 21! You are a legend of the Jelly Planet." },
		};
		else if (tutorial is TutorialMoneyRain money) MoneyField(money);
		else if (tutorial is TutorialMeteors meteors) MeteorField(meteors);

		if (s_Decorations.TryGetValue(s.Name, out (string kind, int id, Vector3 pos)[] decorations))
			foreach ((string kind, int id, Vector3 pos) in decorations) Decoration(kind, id, pos);
	}

	//---------------------------- tutorials
	private static readonly Dictionary<string, string[]> s_Talks = new Dictionary<string, string[]>
	{
		{ "BonusStage_Tornado", new[] { "Tornado Field! The jellies here carry tornadoes.", "Burst a carrier, catch its tornado, drag its icon to the left and tilt to steer it." } },
		{ "BonusStage_Storm", new[] { "Storm Field! The jellies carry storm clouds.", "Burst a carrier, catch its cloud, let it loose and tilt to strike the jellies." } },
		{ "Stage0.2", new[] { "Merry Christmas! Even the jellies came for the holidays.", "Tap the decorations: some of them hide surprises." } },
	};

	// A tower stage's messages name the towers it offers.
	private static TutorialGeneral.TutorialData GeneralData(StageData s)
	{
		string[] towers = Array.ConvertAll(s.Towers, t => t.Substring("Tower ".Length));
		string last = towers[towers.Length - 1], others = string.Join(", ", towers, 0, towers.Length - 1);
		List<string> things = new List<string> { "Build a " + (others != "" ? others + " or " : "") + last + " tower: the jellies wait for it.",
			"Only " + (others != "" ? others + " and " : "") + last + " towers here. No selling, no upgrades: place them well!" };
		if (towers[0] == "General") things.Insert(1, "The General doesn't shoot: the towers in its range shoot harder, faster and further.");
		return new TutorialGeneral.TutorialData
		{
			_Name = s.Name,
			_ThingsToDo = things.ToArray(),
			_ToDoSuccess = "Here they come!",
		};
	}
	private static TutorialLaser.TutorialData LaserData()
	{
		return new TutorialLaser.TutorialData
		{
			_Name = "TowerStage_Laser",
			_ThingsToDo = new[] { "Build a Laser tower: the jellies wait for it.", "The beam burns every blue jelly in its line. No selling, no upgrades here!" },
			_ToDoSuccess = "Here they come!",
		};
	}

	// TutorialFirstStage2: its three tower places, the towers it unlocks (the HUD icons' prefabs), the pointing
	// animations, and its eight steps of messages.
	private static void FirstTutorial(TutorialFirstStage2 t)
	{
		t._BlinkSpeed = 4;
		t._TowerPlaceText = Build.Prefab("TowerPlaceText", go =>
		{
			go.transform.rotation = Quaternion.Euler(90, 0, 0);
			Build.Text("Text", go, Vector3.zero, "Build here!");
		});
		t._TextOffset = new Vector3(0, 0.1f, -0.6f);
		t._AnimPlaceTower = Pointer("AnimPlaceTower", new Vector3(0.5f, 0.5f, -3.5f), false);
		t._AnimPlaceTower.transform.parent = t.transform;
		t._AnimPressTower = Pointer("AnimPressTower", new Vector3(0, 0.5f, -0.5f), true);
		t._AnimPressCoin = Pointer("AnimPressCoin", new Vector3(0, 0.2f, -0.3f), true);
		t._AnimHealthpool = Pointer("AnimHealthpool", Vector3.zero, true);
		t._AnimOffsetGemsPool = new Vector3(0, 0.5f, 0.9f);
		t._AnimOffsetCoinsHealthPool = new Vector3(0.8f, 0.5f, 0.6f);
		t._AnimPause = Pointer("AnimPause", new Vector3(135, 2175, 9), true);		// under the HUD's pause button
		t._AnimPause.layer = Build.LayerGUI;
		HudEdge(t._AnimPause, 1, 1);
		t._TowerRBToUnlock = HudTower(Prefabs.TowerRedBlue);
		t._TowerRToUnlock = HudTower(Prefabs.TowerRed);
		t._TowerBToUnlock = HudTower(Prefabs.TowerBlue);
		t._TowerPlaceFor1RB = GameObject.Find("TowerPlace3").GetComponent<TowerPlace>();
		t._TowerPlaceFor2RB = GameObject.Find("TowerPlace4").GetComponent<TowerPlace>();
		t._TowerPlaceForR = GameObject.Find("TowerPlace7").GetComponent<TowerPlace>();
		t._TutorialData = new[]
		{
			Step("Intro", "Well done! Your first tower.",
				"Welcome to the Jelly Planet! Jelly monsters are coming for its gems.",
				"Need a rest? The pause button is up here.",
				"This pool holds your gems. Each gem the jellies carry away is a life lost.",
				"Towers stop the jellies. Red shots hurt red jellies, blue shots blue ones.",
				"Here they come!",
				"Drag the Red Blue tower onto the blinking place."),
			Step("Coins", null, "The jellies drop coins when they burst.", "Tap the coins to collect them.", "Collected coins fly into the pool: that's your money."),
			Step("Second tower", "Great! Two towers now.", "The next wave is bigger.", "Build another Red Blue tower on the blinking place."),
			Step("New monster", null, "Look out, a new jelly!", "When a new jelly comes, this button lights up.", "Tap it to see who is coming."),
			Step("Red tower", "Pop! The Red tower hits red jellies hard.", "Drag the Red tower onto the blinking place."),
			Step("Sell", "Now build a Blue tower on the empty place.",
				"Blue jellies are coming, and red shots don't hurt them.", "A tower can be sold for some of its price.",
				"The Blue tower is yours now.", "Let's sell the first tower and put a Blue one there.", "Tap the first tower, then hold the sell button."),
			Step("Upgrade", "Upgraded! It shoots harder and further now.",
				"Towers get better with upgrades.", "An upgrade costs money, but it pays off.", "Tap the Blue tower, then tap the upgrade button."),
			Step("The end", null, "You did it! The gems are safe.", "The planet is waiting for you. Good luck!"),
		};
	}
	private static TutorialFirstStage2.TutorialData Step(string name, string success, params string[] things)
	{
		return new TutorialFirstStage2.TutorialData { _Name = name, _ThingsToDo = things, _ToDoSuccess = success };
	}

	// A pointing finger looping a blank clip: a prefab, or a scene object the tutorial clones.
	private static GameObject Pointer(string name, Vector3 pos, bool prefab)
	{
		using (prefab ? StandInDriver.Prefabs() : null)
		{
			GameObject go = Build.Quad(name, null, pos, new Vector2(0.5f, 0.5f), true);
			AnimationClip point = Build.Clip("Point", 1);
			point.wrapMode = WrapMode.Loop;
			Build.Anim(go, true, point);
			return go;
		}
	}

	// The HUD's prefab of a tower kind: the stage's tutorial names the same prefab as the HUD's icon, as in Unity.
	private static GameObject HudTower(string name)
	{
		foreach (GUITowerButton b in GameObject.Find("_TowerIcons").GetComponentsInChildren<GUITowerButton>(true))
			if (b.AvailableTower.name == name) return b.AvailableTower;
		return null;
	}

	// Fortune Field: catch the money rain, tap its coins for 30 s.
	private static void MoneyField(TutorialMoneyRain t)
	{
		t._PowerUpMoneyRain = Prefabs.PowerUps[Prefabs.PUMoneyRain]();
		t._InitPos = new Vector3(1, 0, 1);
		t._PlayingTime = 30;
		t._TutorialData = new[]
		{
			new TutorialMoneyRain.TutorialData { _Name = "Greetings", _ThingsToDo = new[] { "Fortune Field! No jellies here, only money." } },
			new TutorialMoneyRain.TutorialData { _Name = "Catch", _ThingsToDo = new[] { "Catch the money rain and let it loose: you have 30 seconds to tap its coins!" },
				_ToDoFail = "Too late! Here is another one." },
			new TutorialMoneyRain.TutorialData { _Name = "End", _ToDoSuccess = "Time! You caught X coins.", _ToDoFail = "Time! Only X coins. Be quicker next time." },
		};
	}

	// Meteor Field: a meteor shower every 3 s for 30 s; each jelly it bursts is 10 points.
	private static void MeteorField(TutorialMeteors t)
	{
		t._PowerUpMeteor = Prefabs.PowerUps[Prefabs.PUMeteors]();
		t._InitPos = new Vector3(1, 0, -1);
		t._TimeSpawnBonus = 3;
		t._PlayingTime = 30;
		t._TutorialData = new[]
		{
			new TutorialMeteors.TutorialData { _Name = "Greetings", _ThingsToDo = new[] { "Meteor Field! No towers here.", "Meteor showers will fall for 30 seconds." } },
			new TutorialMeteors.TutorialData { _Name = "Catch", _ThingsToDo = new[] { "Catch the meteor showers and let them loose on the jellies!" }, _ToDoFail = "Too late! Catch the next one." },
			new TutorialMeteors.TutorialData { _Name = "End", _ThingsToDo = new[] { "Time! Well aimed.", "Your meteors burst X jellies." }, _ToDoFail = "Time! Only a few jellies burst." },
		};
	}

	//---------------------------- decorations
	// Each stage's decorations: what, its secret (SGOSecret<id>; 10 found: JD_S01), where: at the field's sides, clear of
	// the paths, the places, the HUD and the messages' box (a decoration takes every tap on it, even through the box).
	private static readonly Dictionary<string, (string kind, int id, Vector3 pos)[]> s_Decorations = new Dictionary<string, (string, int, Vector3)[]>
	{
		{ "Stage1.1", new[] { ("House", 1, new Vector3(-3, 0, -2)) } },
		{ "Stage1.2", new[] { ("Flower", 2, new Vector3(3, 0, 0.4f)) } },
		{ "Stage1.3", new[] { ("Tree", 3, new Vector3(3, 0, -2)) } },
		{ "Stage2.1", new[] { ("Flower", 4, new Vector3(-3, 0, 0.4f)) } },
		{ "Stage2.2", new[] { ("Tree", 5, new Vector3(-3, 0, -2)) } },
		{ "Stage2.3", new[] { ("House", 6, new Vector3(-3, 0, 0.4f)) } },
		{ "Stage3.1", new[] { ("Tree", 7, new Vector3(-3, 0, 0.4f)) } },
		{ "Stage4.1", new[] { ("Flower", 8, new Vector3(-3, 0, -2)) } },
		{ "Stage5.1", new[] { ("Tree", 9, new Vector3(-3, 0, 0.4f)) } },
		{ "Stage0.1", new[] { ("Splashes", 0, Vector3.zero) } },
		{ "Stage0.2", new[] { ("Hut", 10, new Vector3(-3, 0, -2)), ("Reindeer", 11, new Vector3(3, 0, 0.4f)), ("TowerPlaceSnow", 12, new Vector3(-3, 0, 0.6f)) } },
		{ "Stage0.3", new[] { ("Splashes", 0, Vector3.zero) } },
	};

	private static void Decoration(string kind, int id, Vector3 pos)
	{
		GameObject decos = GameObject.Find("Decorations") ?? Build.Go("Decorations");
		switch (kind)
		{
		case "Tree":		// shakes and rustles
			Deco(Toy(kind + id, decos, pos, "TreeShake"), id, d => d._PlayAnimation = d._PlayAudio = true);
			break;
		case "Flower":		// puffs pollen
			{
				GameObject go = Toy(kind + id, decos, pos, null);
				go.AddComponent<ParticleEmitter>().emit = false;
				Deco(go, id, d => { d._EmitParticles = 15; d._PlayAudio = true; });
				break;
			}
		case "House":		// someone (or no one) at the window; the house wobbles
			{
				GameObject go = Toy(kind + id, decos, pos, "HouseWobble");
				Window(go, new Vector3(0, 0.05f, 0));
				Deco(go, id, d => d._PlayAnimation = d._PlayAudio = true);
				break;
			}
		case "Reindeer":	// jumps and bellows
			Deco(Toy(kind + id, decos, pos, "ReindeerJump"), id, d =>
			{
				d._PlayAnimation = true;
				d._UseSoundManager = true;
				d._SoundManagerSampleID = SoundManager.ESoundID.RENIFER_HIT;
			});
			break;
		case "Hut":			// a meteor falls on the hut: once
			Hut(decos, pos, id);
			break;
		case "TowerPlaceSnow":	// a tower place under snow: the snow puffs off when a tower lands (or at a tap)
			{
				GameObject place = Build.Quad(kind, GameObject.Find("TowerPlaces"), pos, new Vector2(0.8f, 0.8f), true, true);
				place.tag = "TowerPlace";
				place.collider.isTrigger = true;
				place.AddComponent<ParticleEmitter>().emit = false;
				Build.Audio(place, "SnowPuff");
				InteractiveDecoStarter snow = Deco(place, id, d => { d._EmitParticles = 20; d._PlayAudio = true; });
				Build.Add<TowerPlaceAnim>(place, p => p._DecoStarter = snow);
				break;
			}
		case "Splashes":	// splashes of burst jellies strewn over the field when the stage starts
			{
				GameObject[] splashes = new GameObject[6];
				for (int i = 0; i < splashes.Length; i++)
				{
					string name = "Splash" + (i % 3 + 1);
					using (StandInDriver.Prefabs()) splashes[i] = Build.Quad(name, null, Vector3.zero, new Vector2(0.5f, 0.5f), true);
				}
				Build.Add<DeathSplashManager>(Build.Go("DeathSplashManager", decos), m => { m._Splashes = splashes; m._SpawnSize = new Vector3(6, 0, 9); m._Delay = 0.5f; });
				break;
			}
		}
	}

	// A tappable toy on the ground (its collider fits its quad) with its sound, set on the ground's height at start.
	private static GameObject Toy(string name, GameObject parent, Vector3 pos, string clip)
	{
		GameObject go = Build.Quad(name, parent, pos, new Vector2(0.6f, 0.6f), true, true);
		if (clip != null) Build.Anim(go, false, Build.Clip(clip, 1));
		Build.Audio(go, name + "Sound");
		Build.Add<AutoStartPlaceObj>(go);
		return go;
	}
	private static InteractiveDecoStarter Deco(GameObject go, int id, Action<InteractiveDecoStarter> init)
	{
		return Build.Add<InteractiveDecoStarter>(go, d => { d._Message = string.Empty; d._ID = id; init(d); });
	}

	// A window with a random inhabitant, or none.
	private static void Window(GameObject house, Vector3 pos)
	{
		GameObject window = Build.Quad("Window", house, pos, new Vector2(0.3f, 0.3f), true);
		Build.Add<HutInhabitantRandomizer>(window, h =>
		{
			h._Textures = new[] { (Texture2D)Build.Tex("Inhabitant1"), (Texture2D)Build.Tex("Inhabitant2"), (Texture2D)Build.Tex("Inhabitant3") };
			h._Probability = 0.6f;
		});
	}

	// The Christmas hut: a tap sends it AnimationStart (once: it has no freeze time); its clip drops a meteor
	// on it and, at EventPoint1, the hut burns: its walls and windows swap for ruins.
	private static void Hut(GameObject parent, Vector3 pos, int id)
	{
		GameObject hut = Build.Go("Hut" + id, parent, pos);
		hut.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.1f, 0.9f);
		Animation anim = Build.Anim(hut, false, Build.Clip("DestructionOfTheHut", 2, (1.2f, "EventPoint1")));
		AudioSource meteor = Build.Audio(hut, "MeteorFalling", 1.5f);
		GameObject walls = Build.Quad("HutWalls", hut, Vector3.zero, new Vector2(0.9f, 0.9f), true);
		GameObject ruins = Build.Quad("HutRuins", hut, Vector3.zero, new Vector2(0.9f, 0.9f), true);
		ruins.renderer.enabled = false;
		Window(walls, new Vector3(0, 0.05f, 0));
		ParticleEmitter trail = Build.Go("MeteorTrail", hut, new Vector3(0, 2, 0)).AddComponent<ParticleEmitter>();
		ParticleEmitter fire = Build.Go("Fire", hut).AddComponent<ParticleEmitter>();
		trail.emit = fire.emit = false;
		Build.Add<DestructionOfTheHut>(hut, d =>
		{
			d._Animation = anim;
			d.MeteorSound = meteor;
			d.EmittersToEnable = new[] { fire };
			d.EmittersToDisable = new[] { trail };
			d.MeshesToEnable = new[] { (MeshRenderer)ruins.renderer };
			d.MeshesToDisable = new[] { (MeshRenderer)walls.renderer, (MeshRenderer)walls.transform.GetChild(0).renderer };
		});
		Build.Add<InteractiveDecoStarter>(hut, d => { d._Message = "AnimationStart"; d._FreezeTime = 0; d._ID = id; });
		Build.Add<AutoStartPlaceObj>(hut);
	}
}
