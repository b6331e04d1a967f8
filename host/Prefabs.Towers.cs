// The tower prefabs by name (Prefabs.Towers), built in code with blank art: each kind with its four upgrade levels
// (cost, weapon, model), its ranges and the bullets its weapons fire; and the brain tower that researches towers.
using System;
using UnityEngine;
using ETowerType = Tower.ETowerType;
using EFxId = FxManager.EFxId;
using ESoundID = SoundManager.ESoundID;

public static partial class Prefabs
{
	/// <summary>
	/// These are the keys in Towers and the names of the prefabs.
	/// </summary>
	public const string TowerSlow = "Tower Slow", TowerDropCoins = "Tower Drop Coins", TowerTesla = "Tower Tesla",
		TowerGeneral = "Tower General", TowerLaser = "Tower Laser", TowerTwin = "Tower Twin";

	/// <summary>
	/// Each entry is a factory: the prefab, its weapons, models and bullets are built anew at every
	/// call, and nothing is built until asked.
	/// </summary>
	static partial void RegisterTowers()
	{
		// red: shells, lobbed gas bombs from level 3
		Towers[TowerRed] = () => Tower(TowerRed, typeof(Tower), ETowerType.TOWER_RED, ESoundID.TOWER_SHOOT_RED_SLOW, new[] { 70, 60, 90, 120 },
			Weapon("Red L1", BulletShell("BulletRed", EFxId.RED_HIT), 3.0f, 6, 1.2f, EFxId.RED_FIRE),
			Weapon("Red L2", BulletShell("BulletRed", EFxId.RED_LV2_HIT), 3.2f, 8, 1.3f, EFxId.RED_FIRE),
			Weapon("Red L3", BulletLob("BulletRedLob", EFxId.RED_LV3_HIT), 3.2f, 14, 0.8f, EFxId.RED_FIRE, w => { w.BulletSpeed = 0.4f; w.BulletActiveTime = 0.3f; w.BulletScaleRadius = 2; }),
			Weapon("Red L4", BulletLob("BulletRedLob", EFxId.RED_LV4_HIT), 3.4f, 20, 0.9f, EFxId.RED_FIRE, w => { w.BulletSpeed = 0.4f; w.BulletActiveTime = 0.3f; w.BulletScaleRadius = 2; }));
		// red and blue: a spark, then a red and a blue shot together, then twin beams
		Towers[TowerRedBlue] = () => Tower(TowerRedBlue, typeof(Tower), ETowerType.TOWER_RED_BLUE, ESoundID.TOWER_SHOOT_RED_BLUE, new[] { 100, 80, 110, 150 },
			Weapon("RedBlue L1", Bullet<TowerBulletSingle>("BulletSingle", b => b._FxID = EFxId.RB_FIRE), 2.6f, 4, 1.2f, EFxId.RB_FIRE),
			Weapon("RedBlue L2", Bullet<TowerBulletSingle>("BulletSingle", b => b._FxID = EFxId.RB_FIRE), 2.8f, 6, 1.2f, EFxId.RB_LV2_FIRE),
			Weapon("RedBlue L3", Bullet<TowerBulletDual>("BulletDual"), 3.0f, 12, 1.0f, EFxId.RB_LV3_FIRE),
			Weapon("RedBlue L4", BulletRB(), 3.2f, 16, 1.0f, EFxId.RB_LV4_FIRE, w => w.BulletActiveTime = 0.3f));
		// blue: very fast hits, a sniper shot from level 3
		Towers[TowerBlue] = () => Tower(TowerBlue, typeof(Tower), ETowerType.TOWER_BLUE, ESoundID.TOWER_SHOOT_BLUE_V_FAST, new[] { 70, 60, 90, 120 },
			Weapon("Blue L1", Bullet<TowerBulletInstantHit>("BulletBlue", b => b._FxID = EFxId.BLUE_HIT), 2.8f, 4, 2.0f, EFxId.BLUE_FIRE),
			Weapon("Blue L2", Bullet<TowerBulletInstantHit>("BulletBlue", b => b._FxID = EFxId.BLUE_HIT), 3.0f, 5, 2.4f, EFxId.BLUE_LV2_FIRE),
			Weapon("Blue L3", BulletSniper(), 3.6f, 12, 0.8f, EFxId.BLUE_LV3_FIRE, w => w.BulletSpeed = 4),
			Weapon("Blue L4", BulletSniper(), 4.0f, 16, 0.8f, EFxId.BLUE_LV4_FIRE, w => w.BulletSpeed = 4));
		// slow: a bursting shell that slows every jelly it touches
		Towers[TowerSlow] = () => Tower(TowerSlow, typeof(Tower), ETowerType.TOWER_RED_BLUE, ESoundID.TOWER_SHOOT_RED_GASS, new[] { 90, 70, 100, 130 },
			Weapon("Slow L1", BulletShell("BulletSlow", EFxId.SLOW_HIT, true), 2.6f, 2, 0.8f, EFxId.SLOW_FIRE, w => Slows(w, 0.4f, 1.5f)),
			Weapon("Slow L2", BulletShell("BulletSlow", EFxId.SLOW_HIT, true), 2.8f, 3, 0.8f, EFxId.SLOW_FIRE, w => Slows(w, 0.5f, 2.0f)),
			Weapon("Slow L3", BulletShell("BulletSlow", EFxId.SLOW_HIT, true), 3.0f, 4, 0.9f, EFxId.SLOW_FIRE, w => Slows(w, 0.6f, 2.5f)),
			Weapon("Slow L4", BulletShell("BulletSlow", EFxId.SLOW_HIT, true), 3.2f, 5, 1.0f, EFxId.SLOW_FIRE, w => Slows(w, 0.7f, 3.0f)));
		// tesla: lightning that stuns blue jellies
		Towers[TowerTesla] = () => Tower(TowerTesla, typeof(Tower), ETowerType.TOWER_BLUE, ESoundID.TOWER_SHOOT_BLUE_TESLA, new[] { 130, 100, 130, 170 },
			Weapon("Tesla L1", BulletTesla(1.2f), 2.4f, 6, 1.4f, EFxId.TESLA_FIRE),
			Weapon("Tesla L2", BulletTesla(1.3f), 2.6f, 8, 1.6f, EFxId.TESLA_FIRE),
			Weapon("Tesla L3", BulletTesla(1.4f), 2.8f, 11, 1.8f, EFxId.TESLA_FIRE),
			Weapon("Tesla L4", BulletTesla(1.5f), 3.0f, 14, 2.0f, EFxId.TESLA_FIRE));
		// laser: a blue beam through every jelly in its line (its power is taken each logic step a jelly stays in it)
		Towers[TowerLaser] = () => Tower(TowerLaser, typeof(TowerLaser), ETowerType.TOWER_BLUE, ESoundID.TOWER_SHOOT_BLUE_LASER, new[] { 140, 100, 140, 180 },
			Weapon("Laser L1", BulletLaser(1.5f), 3.0f, 0.4f, 0.6f, EFxId.LASER_FIRE, w => w.BulletActiveTime = 0.6f),
			Weapon("Laser L2", BulletLaser(1.6f), 3.2f, 0.5f, 0.6f, EFxId.LASER_FIRE, w => w.BulletActiveTime = 0.6f),
			Weapon("Laser L3", BulletLaser(1.7f), 3.4f, 0.7f, 0.7f, EFxId.LASER_FIRE, w => w.BulletActiveTime = 0.6f),
			Weapon("Laser L4", BulletLaser(1.8f), 3.6f, 1.0f, 0.7f, EFxId.LASER_FIRE, w => w.BulletActiveTime = 0.6f));
		// twin: a red trail beam, a red line beam from level 3
		Towers[TowerTwin] = () => Tower(TowerTwin, typeof(TowerTwin), ETowerType.TOWER_RED, ESoundID.TOWER_SHOOT_TWIN, new[] { 150, 110, 150, 200 },
			Weapon("Twin L1", BulletTwin(), 3.0f, 14, 0.8f, EFxId.TWIN_FIRE, w => w.BulletActiveTime = 0.4f),
			Weapon("Twin L2", BulletTwin(), 3.2f, 20, 0.8f, EFxId.TWIN_FIRE, w => w.BulletActiveTime = 0.4f),
			Weapon("Twin L3", BulletTwin1(), 3.4f, 0.6f, 0.8f, EFxId.TWIN_FIRE, w => w.BulletActiveTime = 0.6f),
			Weapon("Twin L4", BulletTwin1(), 3.6f, 0.9f, 0.8f, EFxId.TWIN_FIRE, w => w.BulletActiveTime = 0.6f));
		// general: doesn't shoot; the towers in its range get its range, firing speed, power and slow time multipliers
		Towers[TowerGeneral] = () => Tower(TowerGeneral, typeof(TowerGeneral), ETowerType.TOWER_RED_BLUE, ESoundID.TOWER_SHOOT_RED_SLOW, new[] { 160, 120, 160, 200 },
			Weapon("General L1", null, 3.4f, 1.5f, 1.5f, EFxId.NONE, w => Buffs(w, 1.15f)),
			Weapon("General L2", null, 3.6f, 1.55f, 1.55f, EFxId.NONE, w => Buffs(w, 1.2f)),
			Weapon("General L3", null, 3.8f, 1.6f, 1.6f, EFxId.NONE, w => Buffs(w, 1.25f)),
			Weapon("General L4", null, 4.0f, 1.7f, 1.7f, EFxId.NONE, w => Buffs(w, 1.3f)));
		// drop coins: after every destroyed wave spits coins worth its power (a share) of the money
		Towers[TowerDropCoins] = () => Tower(TowerDropCoins, typeof(TowerDropCoins), ETowerType.TOWER_RED_BLUE, ESoundID.STAGE_COIN_DROP, new[] { 120, 90, 120, 160 },
			Weapon("DropCoins L1", null, 2.0f, 0.05f, 1, EFxId.NONE),
			Weapon("DropCoins L2", null, 2.0f, 0.07f, 1, EFxId.NONE),
			Weapon("DropCoins L3", null, 2.0f, 0.09f, 1, EFxId.NONE),
			Weapon("DropCoins L4", null, 2.0f, 0.11f, 1, EFxId.NONE));
	}

	//---------------------------- towers
	// A tower: tapped on layer 14 (its collider), dragged with a rigidbody; the child ObjectDetectionRng tells it which
	// tower place it is over; two ranges (a place is free / not); the model and weapon of each level are made by the tower.
	private static GameObject Tower(string name, Type kind, ETowerType type, ESoundID sfxShoot, int[] costs, params GameObject[] weapons)
	{
		// Models, costs and weapons are indexed by level together, so each needs one entry a
		// level. The model grows 0.05 a level, from 0.6 at L1 to 0.75 at L4.
		GameObject[] models = new GameObject[weapons.Length];
		for (int i = 0; i < models.Length; i++) models[i] = TowerModel(name + " L" + (i + 1), 0.6f + 0.05f * i);
		// Made once for the prefab, not per level.
		GameObject building = UnderConstruction();
		GameObject order = Build.Prefab("Order", go => Build.Quad("Medal", go, Vector3.zero, new Vector2(0.2f, 0.2f), true));
		return Build.Prefab(name, go =>
		{
			// The root is on layer 14 with the sphere below, so a tap finds the tower by its body.
			go.layer = Build.LayerTowers;
			Rigidbody body = go.AddComponent<Rigidbody>();
			// A rigidbody is what lets the trigger below report overlaps; kinematic and without
			// gravity, it moves only where the code puts it.
			body.isKinematic = true;
			body.useGravity = false;
			go.AddComponent<SphereCollider>().radius = 0.35f;		// also ends the overlap with a place (OnTriggerExit)
			// Layer 0 is given outright, since -1 would inherit the tower's layer 14 and make the
			// trigger part of what a tap hits.
			GameObject detection = Build.Go("ObjectDetectionRng", go, Vector3.zero, 0);
			SphereCollider trigger = detection.AddComponent<SphereCollider>();
			trigger.radius = 0.3f;
			trigger.isTrigger = true;
			detection.AddComponent<ObjectDetectionRng>();
			TowerRange active = Range("RangeActive", go, new Color(0.3f, 1, 0.3f, 0.5f));
			TowerRange notActive = Range("RangeNotActive", go, new Color(1, 0.3f, 0.3f, 0.5f));
			// kind must be Tower or a subclass, or the cast fails.
			Tower t = (Tower)go.AddComponent(kind);
			t.m_eTowerType = type;
			t.SfxShoot = sfxShoot;
			// The build effect follows the colour: red, blue, else red-blue.
			t._FxUnderConstraction = type == ETowerType.TOWER_RED ? EFxId.FX_UNDERCONSTRACTION_RED
				: type == ETowerType.TOWER_BLUE ? EFxId.FX_UNDERCONSTRACTION_BLUE : EFxId.FX_UNDERCONSTRACTION_RED_BLUE;
			t.TowerCost = costs;
			t.Tower_Weapon = weapons;
			t.Tower_Vectors = models;
			t._TowerRangeActive = active;
			t._TowerRangeNotActive = notActive;
			t._ObjUnderConstraction = building;
			t._Order = order;
			// One medal place a level, moving out as the model grows.
			t._OrderLocalPos = new[] { new Vector3(0.25f, 0.1f, 0.25f), new Vector3(0.27f, 0.1f, 0.27f), new Vector3(0.3f, 0.1f, 0.3f), new Vector3(0.32f, 0.1f, 0.32f) };
			t._WaitTimeToCreateBullet = 0.2f;
			t._UpgradeTime = 1.5f;
		});
	}

	// The disc of a tower's range on the ground (its mesh is built by TowerRange); not on the towers' layer, so a tap
	// inside the range doesn't take it for the tower.
	private static TowerRange Range(string name, GameObject tower, Color color)
	{
		GameObject go = Build.Go(name, tower, new Vector3(0, 0.02f, 0), 0);
		TowerRange range = Build.Add<TowerRange>(go);
		// Relies on TowerRange having put a MeshRenderer on the object by now.
		go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = name, mainTexture = Build.Tex(name), color = color };
		return range;
	}

	// The model of one level: body, the eye and its lid under joint1/joint2 (TowerAnimation blinks and moves them),
	// the firing bar (reload), and the clips TowerAnimation plays by index: 0 shoot, 1 idle, 2 sleep.
	private static GameObject TowerModel(string name, float size)
	{
		return Build.Prefab(name, go =>
		{
			go.layer = Build.LayerTowers;
			Build.Quad("Body", go, Vector3.zero, new Vector2(size, size), true);
			// joint2 sits under joint1, so moving joint1 carries the eye and lid with it.
			GameObject joint2 = Build.Go("joint2", Build.Go("joint1", go, new Vector3(0, 0.05f, 0)), new Vector3(0, 0.05f, 0.05f));
			Build.Quad("Eye", joint2, Vector3.zero, new Vector2(size * 0.4f, size * 0.4f), true);
			Build.Quad("Lid", joint2, new Vector3(0, 0.01f, 0), new Vector2(size * 0.45f, size * 0.45f), true);
			GameObject bar = Build.Quad("FiringBar", go, new Vector3(0, 0.1f, -size * 0.6f), new Vector2(size, size * 0.15f), true);
			Build.Anim(go, false, Build.Clip("shoot", 0.4f), Build.Clip("idle", 1f), Build.Clip("sleep", 2f));
			Build.Add<TowerAnimation>(go, a => a._FiringBar = new[] { new Tower.FiringBar { _FiringBar = bar, _NumColumns = 4 } });
		});
	}

	// Shown while a tower is built: its first child plays "idle" four times over (a frame of the texture each).
	private static GameObject UnderConstruction()
	{
		return Build.Prefab("UnderConstruction", go =>
		{
			GameObject scaffold = Build.Go("Scaffold", go);
			scaffold.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "Born", mainTexture = Build.Tex("Born") };
			Build.Anim(scaffold, false, Build.Clip("idle", 0.5f));
		});
	}

	// One level's weapon: range (diameter), power, shots a second, the bullet it fires and its shoot effect.
	private static GameObject Weapon(string name, GameObject bullet, float range, float power, float rate, EFxId fxShoot, Action<TowerWeapon> init = null)
	{
		return Build.Prefab("Weapon " + name, go => Build.Add<TowerWeapon>(go, w =>
		{
			w.Bullet = bullet;
			w.ShootOffset = new Vector3(0, 0.3f, 0.1f);
			w.WeaponRange = range;
			// For the general this is the power multiplier, and the rate is the firing speed one
			// (1.5 each at L1). For drop coins it is the share of money: 0.05 of 200 is 10.
			w.WeaponMaxPower = power;
			w.WeaponFiringSpeed = rate;
			w._FxShootID = fxShoot;
			w._FxOffset = new Vector3(0, 0.3f, 0.2f);
			// init runs last, so its values override the defaults above.
			init?.Invoke(w);
		}));
	}
	/// <summary>
	/// The active time and the burst radius make the shell burst and hit all around.
	/// </summary>
	private static void Slows(TowerWeapon w, float slow, float time) { w.Slow = slow; w.SlowTime = time; w.BulletActiveTime = 0.4f; w.BulletScaleRadius = 2; }
	/// <summary>
	/// The same multiplier goes to range and slow time, 1.15 at L1 up to 1.3 at L4.
	/// </summary>
	private static void Buffs(TowerWeapon w, float scale) { w._GeneralScaleRange = scale; w.SlowTime = scale; }

	//---------------------------- bullets
	private static GameObject Bullet<T>(string name, Action<T> init = null) where T : TowerBulletBase
	{
		return Build.Prefab(name, go => Build.Add<T>(go, init));
	}

	// A shell flying to where the jelly was; with an active time it bursts there (ObjExploding) and hits all around.
	private static GameObject BulletShell(string name, EFxId fxDie, bool bursts = false)
	{
		// Each call makes its own moving and burst prefabs; without bursts ObjExploding stays
		// null.
		GameObject moving = FlatPrefab(name + "Moving", 0.3f);
		GameObject exploding = bursts ? FlatPrefab(name + "Burst", 0.4f) : null;
		return Bullet<TowerBullet>(name, b =>
		{
			b.ObjMoving = moving;
			b.ObjExploding = exploding;
			b.TimeExplosionScale = 0.2f;
			b.ObjectTrail = Trail(name + "Trail");
			b._FxDie = fxDie;
			b.TrailLifeTime = 0.3f;
		});
	}

	// A bomb lobbed in an arc (BulletSpeed is its flight time), bursting where it lands.
	private static GameObject BulletLob(string name, EFxId fxDie)
	{
		GameObject moving = FlatPrefab(name + "Moving", 0.3f), exploding = FlatPrefab(name + "Burst", 0.5f);
		GameObject fly = Fx(name + "Fly");
		return Bullet<TowerBulletLob>(name, b =>
		{
			b.FxFly = fly;
			b.ObjMoving = moving;
			b.ObjExploding = exploding;
			b.TimeExplosionScale = 0.1f;
			b._FxDie = fxDie;
		});
	}

	// A shot drawn as a strip whose texture runs along it; it hits where the jelly was when it ends.
	private static GameObject BulletSniper()
	{
		return Build.Prefab("BulletSniper", go =>
		{
			// n cross-sections, 0.4 apart along -X and 0.1 wide, make a strip 3.6 long. That gives
			// 20 vertices and (n - 1) * 6 = 54 triangle indices.
			const int n = 10;
			Vector3[] vertices = new Vector3[n * 2];
			Vector2[] uvs = new Vector2[n * 2];
			Color[] colors = new Color[n * 2];
			int[] triangles = new int[(n - 1) * 6];
			for (int i = 0; i < n; i++)
			{
				vertices[i] = new Vector3(-i * 0.4f, 0, -0.05f);
				vertices[i + n] = new Vector3(-i * 0.4f, 0, 0.05f);
				// U runs from 0 to 0.9 along the strip.
				uvs[i] = new Vector2(i / (float)n, 0);
				uvs[i + n] = new Vector2(i / (float)n, 1);
				colors[i] = colors[i + n] = Color.white;
				// Two triangles per segment, joining section i to section i + 1.
				if (i < n - 1) Array.Copy(new[] { i, i + n, i + 1, i + 1, i + n, i + n + 1 }, 0, triangles, i * 6, 6);
			}
			Mesh mesh = new Mesh { name = "Sniper", vertices = vertices, uv = uvs, colors = colors, triangles = triangles };
			mesh.RecalculateBounds();
			go.AddComponent<MeshFilter>().mesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "Sniper", mainTexture = Build.Tex("Sniper") };
			Build.Add<TowerBulletSniper>(go);
		});
	}

	// A red and a blue line beam from the two sides of the tower.
	private static GameObject BulletRB()
	{
		return Build.Prefab("BulletRB", go =>
		{
			LineRenderer red = Line("Red", go, 0.1f), blue = Line("Blue", go, 0.1f);
			// Four frames of 0.05 s make a cycle of 0.2 s.
			Build.Add<TowerBulletRB>(go, b => { b._LineRendererRed = red; b._LineRendererBlue = blue; b._NumFrames = 4; b._FrameTime = 0.05f; b._FxDie = EFxId.RB_HIT; });
		});
	}

	// Lightning drawn with the bullets' sprites: a longer sprite for a farther jelly.
	private static GameObject BulletTesla(float maxRange)
	{
		return Bullet<TowerBulletTesla>("BulletTesla", b =>
		{
			b._MaxRange = maxRange;
			b._LifeTime = 0.3f;
			b._BulletSprites = new[]
			{
				new TowerBulletTesla.BulletSpriteData { _SpriteID = 8, _NumFrames = 2, _AnimationSpeed = 0.05f, _ScaleH = 0.3f },
				new TowerBulletTesla.BulletSpriteData { _SpriteID = 10, _NumFrames = 2, _AnimationSpeed = 0.05f, _ScaleH = 0.3f },
				new TowerBulletTesla.BulletSpriteData { _SpriteID = 12, _NumFrames = 2, _AnimationSpeed = 0.05f, _ScaleH = 0.4f },
			};
		});
	}

	// A straight beam of _LaserRange toward the jelly.
	private static GameObject BulletLaser(float length)
	{
		return Build.Prefab("BulletLaser", go =>
		{
			LineRenderer line = Line("Beam", go, 0.2f);
			Build.Add<TowerBulletLaser>(go, b => { b._LineRenderer = line; b._LaserRange = length; b._LaserWidth = 0.2f; b._OffsetSpeedX = 2; b._NumFrames = 4; b._FrameSpeed = 0.05f; });
		});
	}

	// A beam drawn by a trail from the tower to the jelly (ObjectTrail's Laser_Start/Laser_End).
	private static GameObject BulletTwin()
	{
		GameObject trail = Trail("TwinTrail");
		return Bullet<TowerBulletTwin>("BulletTwin", b => { b.ObjectTrail = trail; b._FxDie = EFxId.NONE; });
	}

	// The twin tower's line beam, hurting from the tower's _OffsetCollider on.
	private static GameObject BulletTwin1()
	{
		return Build.Prefab("BulletTwin1", go =>
		{
			LineRenderer line = Line("Beam", go, 0.2f);
			Build.Add<TowerBulletTwin1>(go, b => { b._LineRenderer = line; b._LaserWidth = 0.2f; b._OffsetSpeedX = 2; b._NumFrames = 4; b._FrameSpeed = 0.05f; });
		});
	}

	// The trail a shell or beam leaves: Laser_Start at the tower, Laser_End (the trail) following the bullet.
	private static GameObject Trail(string name)
	{
		return Build.Prefab(name, go =>
		{
			// Laser_End is a child of Laser_Start, and only Laser_End carries the trail.
			GameObject end = Build.Go("Laser_End", Build.Go("Laser_Start", go));
			end.AddComponent<TrailRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = name, mainTexture = Build.Tex(name) };
		});
	}

	private static LineRenderer Line(string name, GameObject parent, float width)
	{
		LineRenderer line = Build.Go(name, parent).AddComponent<LineRenderer>();
		line.sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = name, mainTexture = Build.Tex(name) };
		line.SetWidth(width, width);
		return line;
	}

	// A prefab that is a flat blank quad, its renderer on the root (the bullets measure hits by its bounds).
	private static GameObject FlatPrefab(string name, float size)
	{
		return QuadPrefab(name, size, go => { });
	}

	//---------------------------- the brain tower
	// The research tower of a stage (tag BrainTower, layer 14): held, it shows the menu of the towers it can invent
	// (GUIMenuTowerBrain in GUIpanel); paid, it thinks for the research time and the tower's icon unlocks.
	public static TowerBrain BrainTower(Vector3 pos, params (string tower, float time, float cost)[] research)
	{
		// Built straight into the scene, not as a prefab, on the towers' layer so it can be
		// tapped.
		GameObject go = Build.Go("TowerBrain", null, pos, Build.LayerTowers, "BrainTower");
		go.AddComponent<SphereCollider>().radius = 0.4f;
		GameObject model = Build.Go("Brain", go);
		Build.Quad("Body", model, Vector3.zero, new Vector2(0.8f, 0.8f), true);
		AnimationClip think = Build.Clip("think", 1f);
		// Only think loops; idle, the first and so the default clip, plays once.
		think.wrapMode = WrapMode.Loop;
		Build.Anim(model, false, Build.Clip("idle", 1f), think);
		TowerBrain.ResearchData[] data = new TowerBrain.ResearchData[research.Length];
		for (int i = 0; i < data.Length; i++)
			data[i] = new TowerBrain.ResearchData { _Tower = Towers[research[i].tower](), _ResearchTime = research[i].time, _ResearchCost = research[i].cost };
		return Build.Add<TowerBrain>(go, b =>
		{
			b._TowerVector = model;
			b._SfxShowIcons = Build.Audio(go, "BrainShowIcons");
			b._SfxStartThinking = Build.Audio(go, "BrainStartThinking");
			b._SfxEndThinking = Build.Audio(go, "BrainEndThinking");
			b._AvailableTowers = data;
			b._StartUvEureka = new Vector2(0, 0.5f);
			b._EndUvEureka = new Vector2(0.5f, 1);
		});
	}
}
