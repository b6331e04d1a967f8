// J12 power-ups: a killed monster drops its wave's power-up, a tap catches it, dragging its HUD icon left uses it;
// what each kind does to the monsters, the money and the towers; a power-up left lying is lost.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drops a power-up with Drop, taps it to catch it, then uses it by dragging
/// GUIButtonPowerUp to (200, 90). The first fact shows that the shorter drag to (280, 90) is
/// refused.
/// </summary>
public class PowerUpTests : Game
{
	// A stage loaded as the planet starts it: the table's own, or Stage1.1's layout with a wave carrying KIND.
	private void Play(string stage, string kind = null, float speed = 1)
	{
		// With no KIND, the stage's own registered scene is played. With KIND, STAGE's layout gets
		// a wave of 4 monsters at SPEED, one of them carrying KIND, followed by a wave that waits
		// 100 s.
		Play(stage, kind == null ? null : Layout(stage, stage, new StageWave { Count = 4, Speed = speed, PowerUp = kind }, new StageWave { Wait = 100 }));	// the stage goes on
	}
	/// <summary>
	/// This polls every 0.1 s instead of Game's 0.25 s, so short changes such as a blink are
	/// caught.
	/// </summary>
	private bool Until(Func<bool> done, float seconds) { return Until(done, seconds, 0.1f); }
	/// <summary>
	/// Only active monsters with armour left count, so killed ones drop out of the array at once.
	/// </summary>
	private static Monster[] Monsters() { return UnityEngine.Object.FindObjectsOfType(typeof(Monster)).Cast<Monster>().Where(m => m.gameObject.active && m.DestArmor > 0).ToArray(); }
	/// <summary>
	/// Searching with includeInactive true finds the button even while it is hidden, before a catch
	/// and after use.
	/// </summary>
	private static GUIButtonPowerUp Button() { return GUICamera.instance.GetComponentsInChildren<GUIButtonPowerUp>(true)[0]; }

	// The monster that carries the wave's power-up is killed (as a tower would) once the whole wave walks; its power-up lands.
	private string Drop()
	{
		// The wait lasts until all 4 monsters of the wave are out and one of them has GOPowerUp
		// set; its landed copy takes the prefab's name plus Unity's (Clone).
		Assert.True(Until(() => Monsters().Length == 4 && Monsters().Any(m => m.GOPowerUp), 30));
		string name = Monsters().First(m => m.GOPowerUp).GOPowerUp.name + "(Clone)";
		Monsters().First(m => m.GOPowerUp).Hit(1000);
		// 1.5 s lets the dropped power-up reach the ground before it is tapped.
		Do("wait 1.5");
		return name;
	}

	[Fact]
	public void APowerUpIsCaughtByATapAndUsedByDraggingItsIcon_TheEarthquakeHurtsEveryMonster_KillsTheWeakerOnes()
	{
		// Called without KIND, Stage2.1 plays its own waves, and its carrier drops an earthquake.
		Play("Stage2.1");
		List<PowerUpStage.EPowerUp> caught = new List<PowerUpStage.EPowerUp>();
		PowerUpManager.EventPowerUpCatched += caught.Add;
		Assert.True(Until(() => Monsters().Any(m => m.GOPowerUp), 40));
		Monster carrier = Monsters().First(m => m.GOPowerUp);
		carrier.Hit(1000);
		Do("wait 1.5");
		GameObject powerUp = Commands.Find("PowerUpEarthquake(Clone)");
		Assert.Equal("PowerUps", powerUp.transform.parent.name);
		Assert.False(Button().gameObject.active);
		Do("tap PowerUpEarthquake(Clone)", "wait 1");
		Assert.Equal(new[] { PowerUpStage.EPowerUp.EARTHQUAKE }, caught);
		// A caught power-up is only deactivated, not destroyed: the button holds it as
		// ActivePowerUp until it is used.
		Assert.False(powerUp.active);
		Assert.True(Button().gameObject.active);
		Assert.Equal(powerUp.GetComponent<PowerUpStage>(), Button().ActivePowerUp);

		Do("drag GUIButtonPowerUp 280 90", "wait 0.5");		// too short a drag: the icon goes back, with its hint
		Assert.True(Button().gameObject.active && Button()._Hint.active);
		Do("wait 0.5");
		Monster weak = Monsters()[0];
		// This leaves exactly 5 armour. For example, 40 armour takes a 35 hit, and the quake then
		// computes max(0, 5 - 15) = 0.
		weak.Hit(weak.DestArmor - 5);		// weaker than the quake's 15: it dies
		Monster[] monsters = Monsters();
		// The snapshot is taken after that hit, so the weak monster's entry is 5 and its expected
		// armour clamps to 0.
		float[] armor = monsters.Select(m => m.DestArmor).ToArray();
		Do("drag GUIButtonPowerUp 200 90");
		for (int i = 0; i < monsters.Length; i++)
			if (monsters[i].gameObject.active) Assert.Equal(Mathf.Max(0, armor[i] - 15), monsters[i].DestArmor, 3);	// unless it left the stage meanwhile
		Assert.DoesNotContain(weak, Monsters());
		// Using the power-up destroys its object, so Unity's bool test on it is false.
		Assert.False(powerUp);
		Assert.False(Button().gameObject.active);
		NoExceptions();
	}

	[Fact]
	public void APowerUpLeftLyingBlinksAndIsLost()
	{
		Play("Stage1.1", Prefabs.PUMoneyRain);
		List<PowerUpStage> lost = new List<PowerUpStage>();
		PowerUpStage.EventPowerUpLost += lost.Add;
		GameObject powerUp = Commands.Find(Drop());
		PowerUpStage stage = powerUp.GetComponent<PowerUpStage>();
		// Six seconds on the ground still leave it shown and not lost. The blinking then hides its
		// renderer within 1.5 s, and it is destroyed within 5 s more.
		Do("wait 6");
		Assert.True(powerUp.renderer.enabled && lost.Count == 0);
		Assert.True(Until(() => !powerUp.renderer.enabled, 1.5f));
		Assert.True(Until(() => !powerUp, 5));
		// EventPowerUpLost reported this one power-up exactly once.
		Assert.Equal(stage, lost.Single());
		Assert.False(powerUp);
		Assert.False(Button().gameObject.active);
		NoExceptions();
	}

	[Fact]
	public void TheMoneyRainDropsTenCoinsOverTheStage_ATapBanksOne()
	{
		Play("Stage1.1", Prefabs.PUMoneyRain);
		string name = Drop();
		List<GameObject> coins = new List<GameObject>();
		// Subscribing only after Drop keeps any coin created before the use out of the count.
		CoinsManager.EventCoinCreated += coins.Add;
		// 10.5 s lets the whole rain fall before the coins are counted.
		Do("tap " + name, "wait 0.5", "drag GUIButtonPowerUp 200 90", "wait 10.5");
		Assert.Equal(10, coins.Count);
		Vector3 lt = Level.instance.LeftTopScreenBound, rb = Level.instance.RightBottomScreenBound;
		// Every coin lands between the level's left and right screen bounds.
		Assert.All(coins, c => Assert.True(c.transform.position.x >= lt.x && c.transform.position.x <= rb.x));
		float money = GameStatus.instance.CurrentMoney;
		Do("tap Coin(Clone)", "wait 3");
		// One tap banks exactly _CoinValue; the 3 s wait covers the coin's collection.
		Assert.Equal(money + CoinsManager.instance._CoinValue, GameStatus.instance.CurrentMoney);
		NoExceptions();
	}

	[Fact]
	public void TheSlowCloudHalvesTheMonstersSpeedWhileItLasts()
	{
		Play("Stage1.1", Prefabs.PUSlowCloud, 0.3f);
		string name = Drop();
		Monster m = Monsters().OrderBy(c => c.SplinePos).First();		// the last out, far from the pool where monsters stop for gems
		// The spline fraction times MaxDistance gives world distance. Moving from 0.10 to 0.12 of
		// a 50-unit path is 1 unit in that second.
		float Step() { float from = m.SplinePos * m.Spline.MaxDistance; Do("wait 1"); return m.SplinePos * m.Spline.MaxDistance - from; }
		float normal = Step();
		Do("tap " + name, "wait 0.5", "drag GUIButtonPowerUp 200 90");
		Assert.True(Commands.Find("SlowCloud(Clone)"));
		// Half speed allows 2% either way: a normal step of 1.0 must fall between 0.48 and 0.52.
		Assert.InRange(Step(), normal * 0.48f, normal * 0.52f);
		// The cloud must be gone within 4.5 s, after which the step is back to normal within 2%.
		Assert.True(Until(() => !Commands.Find("SlowCloud(Clone)"), 4.5f));
		Assert.InRange(Step(), normal * 0.98f, normal * 1.02f);
		NoExceptions();
	}

	[Fact]
	public void AMeteorHitsTheMonstersWhereItFalls()
	{
		// At a speed of 0.001 the monsters barely move, so their distance to the impact point is
		// the one they had when struck.
		Play("Stage1.1", Prefabs.PUMeteors, 0.001f);
		Do("tap " + Drop(), "wait 0.5");
		Monster[] monsters = Monsters();
		float[] armor = monsters.Select(m => m.DestArmor).ToArray();
		Do("drag GUIButtonPowerUp 200 90");
		Assert.True(Until(() => Commands.Find("Meteor(Clone)"), 1.5f));
		PowerUpMeteor meteor = Commands.Find("Meteor(Clone)").GetComponent<PowerUpMeteor>();
		Vector3 at = meteor.Postion;
		Do("wait 1");
		Assert.True(meteor && (meteor.Postion - at).magnitude > 4);		// still falling, nobody hurt yet
		Assert.Equal(armor, monsters.Select(m => m.DestArmor));
		// The loop waits for the first armour drop, then reads where the meteor was at impact.
		Assert.True(Until(() => monsters.Any(m => m.DestArmor < armor[Array.IndexOf(monsters, m)]), 2));
		Vector3 hit = meteor.Postion;
		for (int i = 0; i < monsters.Length; i++)
		{
			Vector3 d = monsters[i].Position - hit;
			// Distance is measured on the ground plane. With a range of 2 and a radius of 0.5, a
			// monster 2.3 away loses exactly _MeteorPower, while one 2.6 away keeps its armour.
			d.y = 0;
			Assert.Equal(d.magnitude < meteor._MeteorRange + monsters[i].Radius ? armor[i] - meteor._MeteorPower : armor[i], monsters[i].DestArmor, 3);
		}
		NoExceptions();
	}

	[Fact]
	public void TheMonsterCrasherRunsThePathBackwardsKillingTheMonstersItMeets()
	{
		Play("Stage1.1", Prefabs.PUCrasher);
		List<PowerUpStage.EPowerUp> ended = new List<PowerUpStage.EPowerUp>();
		PowerUpManager.EventPowerUpEnded += ended.Add;
		string name = Drop();
		Monster[] monsters = Monsters();
		// This is the path the wave walked, which the crasher then runs backwards.
		RNS path = monsters[0].Spline;
		Do("tap " + name, "wait 0.5", "drag GUIButtonPowerUp 200 90", "wait 0.5");
		MonsterCrasher crasher = UnityEngine.Object.FindObjectOfType(typeof(MonsterCrasher)) as MonsterCrasher;
		// The crasher appears within 1 unit of the point at 0.95 along the path, near its end.
		Assert.True((crasher.transform.position - path.GetPosition(0.95f)).magnitude < 1);
		Vector3 before = crasher.transform.position;
		Do("wait 1");
		Assert.True(crasher.transform.position.z > before.z);		// up the path, towards its start
		// The crasher removes itself within 15 s, leaving no live monster, and EventPowerUpEnded
		// reports it exactly once.
		Assert.True(Until(() => !crasher, 15));
		Assert.Empty(Monsters());
		Assert.Equal(new[] { PowerUpStage.EPowerUp.MONSTER_CRASHER }, ended);
		NoExceptions();
	}

	[Fact]
	public void TheTornadoFollowsTheTiltAndThrowsTheMonstersItTouches()
	{
		Play("Stage1.1", Prefabs.PUTornado, 0.001f);
		List<PowerUpStage.EPowerUp> ended = new List<PowerUpStage.EPowerUp>();
		PowerUpManager.EventPowerUpEnded += ended.Add;
		Do("tap " + Drop(), "wait 0.5", "drag GUIButtonPowerUp 200 90", "wait 1");
		Transform tornado = Commands.Find("Tornado(Clone)").transform;
		// Autorotation is switched off while the tilt steers the tornado, and is back on once it
		// ends.
		Assert.False(Screen.autorotateToLandscapeLeft);
		// The tornado starts over the gem pool's x.
		Assert.Equal(Level.instance.GOMainGemsPool.transform.position.x, tornado.position.x, 2);
		Do("tilt 0.5 -0.87 0", "wait 1");
		// A positive first tilt value moves it to positive x, and a positive third value moves it
		// to negative z.
		Assert.True(tornado.position.x > 0.3f && Mathf.Abs(tornado.position.z) < 0.1f);
		Do("tilt 0 -0.87 0.5", "wait 1");
		Assert.True(tornado.position.z < -0.3f);
		Monster[] monsters = Monsters();
		Monster nearest = monsters.OrderBy(m => (m.Position - tornado.position).sqrMagnitude).First();
		Do("tilt 0 -1 0");
		while (nearest.DestArmor > 0 && tornado)
		{
			Vector3 d = nearest.Position - tornado.position;
			// The tilt is the vector to the monster, each axis clamped to [-1, 1] and z negated
			// for the inverse mapping above: d = (2, 0, -0.4) gives "tilt 1 -1 0.4".
			Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tilt {0} -1 {1}", Mathf.Clamp(d.x, -1, 1), -Mathf.Clamp(d.z, -1, 1)), "wait 0.1");
		}
		// A monster the tornado throws loses all its armour.
		Assert.Equal(0, nearest.DestArmor);
		Assert.True(Until(() => !tornado, 10));
		Assert.Equal(new[] { PowerUpStage.EPowerUp.TORNADO }, ended);
		Assert.True(Screen.autorotateToLandscapeLeft);
		NoExceptions();
	}

	[Fact]
	public void TheStormCloudStrikesTheMonstersUnderItWithLightning()
	{
		Play("Stage1.1", Prefabs.PUStorm, 0.001f);
		Do("tap " + Drop(), "wait 0.5", "tilt 0 -1 0");
		Monster[] monsters = Monsters();
		float[] armor = monsters.Select(m => m.DestArmor).ToArray();
		Do("drag GUIButtonPowerUp 200 90");
		Transform cloud = Commands.Find("StormCloud(Clone)").transform;
		PiorunJelly lightning = UnityEngine.Object.FindObjectOfType(typeof(PiorunJelly)) as PiorunJelly;
		Assert.False(Screen.autorotateToLandscapeLeft);
		Do("tilt 0 -0.87 -0.5", "wait 2");		// up the screen, over the monsters at the top of the path
		// Exactly one monster is struck. The bolt runs from the cloud (PunktA) to that monster
		// (PunktB) and takes _StormPower off its armour.
		Assert.True(Until(() => lightning.Enable, 3));
		Assert.Equal(cloud, lightning.PunktA);
		int struck = Array.FindIndex(monsters, m => m.DestArmor < armor[Array.IndexOf(monsters, m)]);
		Assert.Equal(1, monsters.Count(m => m.DestArmor < armor[Array.IndexOf(monsters, m)]));
		Assert.Equal(armor[struck] - PowerUpManager.singleton._StormPower, monsters[struck].DestArmor, 3);
		Assert.True((monsters[struck].Position - lightning.PunktB).magnitude < 0.01f);
		Vector3 d = monsters[struck].Position - cloud.position;
		// The struck monster lies within _StormRange plus its Radius of the cloud, measured in x
		// and z only.
		Assert.True(new Vector2(d.x, d.z).magnitude < PowerUpManager.singleton._StormRange + monsters[struck].Radius);
		NoExceptions();
	}

	[Fact]
	public void UpgradeAllRaisesEveryTowerOneLevel()
	{
		Play("Stage1.1", Prefabs.PUUpgradeAll, 0.001f);
		Do("drag IconTowerRed TowerPlace5", "drag IconTowerBlue TowerPlace6");
		string name = Drop();
		Tower[] towers = UnityEngine.Object.FindObjectsOfType(typeof(Tower)).Cast<Tower>().ToArray();
		Assert.Equal(2, towers.Length);
		// Both towers are built and at upgrade 0 before use; with no wait afterwards, both read 1.
		Assert.All(towers, t => Assert.True(t.IsActive && t.TowerUpgrade == 0));
		Do("tap " + name, "wait 0.5", "drag GUIButtonPowerUp 200 90");
		Assert.All(towers, t => Assert.Equal(1, t.TowerUpgrade));
		NoExceptions();
	}
}
