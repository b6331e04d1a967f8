// J7-J11: build a tower, towers shoot, select/upgrade/sell, coins and gems, research with the brain tower.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerTests : Game
{
	private void Stage(string name, float money)
	{
		Play(name);
		if (name == "Stage0.1") Do("orient LandscapeLeft", "wait 0.5");	// its nine tower icons fit only across a landscape screen
		// Money is set after loading, over whatever the stage starts with.
		GameStatus.instance.CurrentMoney = money;
	}
	private static float Money { get { return GameStatus.instance.CurrentMoney; } }
	private void CollectCoins()
	{
		// At most 30 taps, then a wait so the collected coins reach the money before it is read.
		for (int i = 0; i < 30 && Commands.Find("Coin(Clone)"); i++) Do("tap Coin(Clone)", "wait 0.2");
		Do("wait 1.5");
	}
	// The coins made from now on, each with the point it was made at (a sold tower's, a killed jelly's).
	private static List<KeyValuePair<Coin, Vector3>> CoinsMade()
	{
		List<KeyValuePair<Coin, Vector3>> coins = new List<KeyValuePair<Coin, Vector3>>();
		// The position is read when the coin is made, before it moves or is collected.
		CoinsManager.EventCoinCreated += go => coins.Add(new KeyValuePair<Coin, Vector3>(go.GetComponent<Coin>(), go.transform.position));
		return coins;
	}
	private static float MadeAt(List<KeyValuePair<Coin, Vector3>> coins, Vector3 at)
	{
		// Only x and z are compared, within 0.2, so the coin's height does not matter.
		return coins.Where(c => new Vector2(c.Value.x - at.x, c.Value.z - at.z).magnitude < 0.2f).Sum(c => c.Key.Money);
	}

	[Fact]
	public void InStage11ANewPlayerBuildsTwoKinds_TheWaveDies_ThenUpgradesOneAndSellsTheOther()
	{
		Scenes.LoadFirst();
		Do("wait 8");
		SecurePrefs.SetInt("Stage1.0State", 1);		// the tutorial is won: Stage1.1 is open
		SecurePrefs.SetInt("Stage1.1State", 2);
		SecurePrefs.SetInt("PlanetAnimStartGame", 1);
		Do("tap 1.Start Game", "wait 10", "tap Stage1.1", "wait 3", "tap ButtonStartStage", "wait 6");
		Assert.Equal(220, Money);
		Do("drag IconTowerRed TowerPlace3", "drag IconTowerBlue TowerPlace4", "drag IconTowerRedBlue TowerPlace1");
		Assert.Equal(80, Money);							// 70 + 70; the red-blue one (100) was too dear
		Assert.Equal(2, TowerManager.instance.NumTowers);
		Tower red = On("TowerPlace3"), blue = On("TowerPlace4");
		Do("wait 10");										// the red wave walks past the red tower
		// The three red jellies of the wave all fall to the red tower.
		Assert.Equal(3, red.TotalMonstersKilled);
		CollectCoins();
		Assert.True(Money > 80);
		float money = Money;
		Do("tap TowerPlace3", "wait 0.5", "tap GUIButtonUpgrade", "wait 2");
		Assert.Equal(1, red.TowerUpgrade);
		// The first upgrade of a red tower costs 60.
		Assert.Equal(money - 60, Money);
		CollectCoins();
		// Coins already made were collected above, so only the sale's coins are counted.
		List<KeyValuePair<Coin, Vector3>> coins = CoinsMade();
		Vector3 at = blue.transform.position;
		Do("tap TowerPlace4", "wait 0.5");
		GuiButtonSell.instance.Locked = true;				// as a tutorial step locks it while it shows
		// While the button is locked, holding it sells nothing.
		Do("hold GuiButtonSell 0.8");
		Assert.True(blue);
		GuiButtonSell.instance.Locked = false;
		Do("tap TowerPlace4", "wait 0.5", "hold GuiButtonSell 0.8");
		Assert.False(blue);
		Assert.Equal(1, TowerManager.instance.NumTowers);
		Assert.Equal(50, MadeAt(coins, at));				// 75% of 70, to tens, as coins
		NoExceptions();
	}

	[Fact]
	public void NothingIsBuiltWithTooLittleMoney_OffAPlace_OrOnATakenPlace_UntilItsTowerIsSold()
	{
		Stage("Stage1.1", 60);
		Do("drag IconTowerRed TowerPlace3");
		// 60 is under the red tower's 70, so nothing is built.
		Assert.Equal(0, TowerManager.instance.NumTowers);
		GameStatus.instance.CurrentMoney = 300;
		Do("drag IconTowerRed 160 240");					// beside the pool, on no place
		Assert.Equal(0, TowerManager.instance.NumTowers);
		Do("drag IconTowerRed TowerPlace3", "drag IconTowerBlue TowerPlace3");
		// 300 - 70 = 230: the blue tower on the taken place was not built or charged.
		Assert.Equal(230, Money);
		Assert.Equal(Tower.ETowerType.TOWER_RED, On("TowerPlace3").TowerType);
		// The sold place takes a new tower at once.
		Do("wait 2.5", "tap TowerPlace3", "wait 0.5", "hold GuiButtonSell 0.8", "drag IconTowerBlue TowerPlace3");
		Assert.Equal(Tower.ETowerType.TOWER_BLUE, On("TowerPlace3").TowerType);
		// The animation is destroyed on the prefab, so every later red build has none.
		Object.Destroy(GUICamera.instance.GetTowerPrefab(Prefabs.TowerRed).GetComponent<Tower>()._ObjUnderConstraction.transform.GetChild(0).animation);
		Do("wait 0.1", "drag IconTowerRed TowerPlace2", "wait 0.5");	// a building with no animation: the tower is up at once
		Assert.True(On("TowerPlace2").IsActive);
		NoExceptions();
	}

	[Fact]
	public void UpgradesCostTheNextLevelUpToTheFourth_AndSellingRefundsThreeQuartersOfAllPaid()
	{
		Stage("Stage0.1", 1000);
		Do("drag IconTowerRed TowerPlace2", "wait 2.5");	// the red path passes out of its range: no kills, no coins
		Tower t = On("TowerPlace2");
		for (int level = 1; level <= 4; level++)
		{
			float money = Money;
			Do("tap TowerPlace2", "wait 0.5", "tap GUIButtonUpgrade", "wait 2");
			// Levels 1 to 3 each charge TowerCost at that level. The fourth tap charges nothing
			// and the level stays 3.
			Assert.Equal(level < 4 ? money - t.TowerCost[level] : money, Money);
			Assert.Equal(Mathf.Min(level, 3), t.TowerUpgrade);
		}
		Assert.Equal("Weapon Red L4(Clone)", t.COCurrentWeapon.name);
		Assert.Equal(1.7f, t.Range, 3);
		List<KeyValuePair<Coin, Vector3>> coins = CoinsMade();
		Vector3 at = t.transform.position;
		Do("tap TowerPlace2", "wait 0.5", "hold GuiButtonSell 0.8");
		Assert.Equal(260, MadeAt(coins, at));				// 75% of 70+60+90+120 = 255, to tens
		Do("drag IconTowerBlue TowerPlace4", "wait 2.5");
		Tower second = On("TowerPlace4");
		for (int i = 0; i < 15; i++) second.EvKillMonster(null);
		Assert.Equal(1, second.TowerUpgrade);				// 15 kills: the next level for free
		NoExceptions();
	}

	[Fact]
	public void ATowerShootsOnlyJelliesOfItsColourInItsRange()
	{
		Stage("Stage1.1", 220);								// red jellies walk the left path, blue ones the right
		Do("drag IconTowerRed TowerPlace2", "drag IconTowerRed TowerPlace3");
		Tower far = On("TowerPlace2"), near = On("TowerPlace3");
		bool farFired = false;
		for (int i = 0; i < 300; i++)
		{
			Do("wait 0.1");
			// A bullet under the tower means it fired.
			farFired |= far.GetComponentInChildren<TowerBulletBase>();
		}
		Assert.False(farFired);								// the blue jellies passed in its range, the red ones out of it
		Assert.True(near.TotalMonstersKilled >= 5);
		NoExceptions();
	}

	[Fact]
	public void TheSlowTowersBurstSlowsTheJelliesItHits()
	{
		Stage("Stage2.2", 300);
		Do("drag IconTowerSlow TowerPlace3");
		Dictionary<Monster, float> armor = new Dictionary<Monster, float>();
		Monster hit = null;
		for (int i = 0; i < 300 && !hit; i++)
		{
			Do("wait 0.1");
			foreach (Monster m in Object.FindObjectsOfType<Monster>())
			{
				// Armor that drops but stays above zero marks a jelly that was hit and is still
				// alive.
				if (armor.ContainsKey(m) && m.DestArmor < armor[m] && m.DestArmor > 0) hit = m;
				armor[m] = m.DestArmor;
			}
		}
		Vector3 from = hit.Position;
		Do("wait 0.3");
		// At speed 1, the 0.3 s walk must be between 0.12 and 0.21.
		Assert.InRange((hit.Position - from).magnitude, 0.4f * hit._Speed * 0.3f, 0.7f * hit._Speed * 0.3f);	// slowed by 40%
		NoExceptions();
	}

	[Fact]
	public void EveryTowerKindFiresItsOwnBulletsAtEveryLevel()
	{
		// the red-only kinds beside the red path, the blue-only ones beside the blue path, on the places the jellies reach first
		string[][] groups = { new[] { "Twin", "Blue", "Red", "Tesla" }, new[] { "Slow", "Laser", "RedBlue" } };
		for (int level = 0; level < 4; level++)
		{
			foreach (string[] kinds in groups)
			{
				Stage("Stage0.1", 5000);
				for (int i = 0; i < kinds.Length; i++) Do("drag IconTower" + kinds[i] + " TowerPlace" + (i + 1));
				Do("wait 2.5");
				Tower[] towers = Enumerable.Range(1, kinds.Length).Select(i => On("TowerPlace" + i)).ToArray();
				foreach (Tower t in towers) for (int l = 0; l < level; l++) t.UpgradeTower(true);	// as the upgrade-all power-up does
				// Sniper bullets are slowed to 2 so their steps can be measured each frame.
				foreach (Tower t in towers) if (t.COCurrentWeapon.Bullet.GetComponent<TowerBulletSniper>()) t.COCurrentWeapon.BulletSpeed = 2;
				foreach (TowerBulletLob lob in towers.Select(t => t.COCurrentWeapon.Bullet.GetComponent<TowerBulletLob>()).Where(b => b)) lob.FxFly = null;	// no flying effect
				HashSet<Tower> fired = new HashSet<Tower>();
				TowerBulletSniper shot = null;
				float shotAt = 0;
				// 35 seconds at 30 steps a second.
				for (int f = 0; f < 35 * 30; f++)
				{
					StandInDriver.Step();
					// A kill or a bullet in flight counts as firing.
					foreach (Tower t in towers) if (t.TotalMonstersKilled > 0 || t.GetComponentInChildren<TowerBulletBase>()) fired.Add(t);
					TowerBulletSniper now = (TowerBulletSniper)Object.FindObjectOfType(typeof(TowerBulletSniper));
					// The bullet's position goes down by speed × 1/30 each step: 2/30.
					if (shot && shot == now) Assert.Equal(2 / 30f, shotAt - shot._Position, 3);	// the weapon's speed
					shot = now;
					shotAt = shot ? shot._Position : 0;
				}
				Assert.Equal(kinds.Length, fired.Count);
				Assert.All(towers, t => Assert.Equal(level, t.TowerUpgrade));
				NoExceptions();
			}
		}
	}

	[Fact]
	public void AGeneralLendsItsMultipliersToTowersInRange_AndTheCoinTowerSpitsCoinsAfterAWave()
	{
		Stage("Stage0.1", 1000);
		List<KeyValuePair<Coin, Vector3>> coins = CoinsMade();
		Do("drag IconTowerRed TowerPlace3", "drag IconTowerRed TowerPlace7", "drag IconTowerGeneral TowerPlace4", "drag IconTowerDropCoins TowerPlace2", "wait 3");
		// The general at place 4 multiplies place 3's range by 1.15, from 3.0 to 3.45. Place 7 is
		// out of its range and stays at 3.0.
		Assert.Equal(3.0f * 1.15f, On("TowerPlace3").WeaponRange, 3);
		Assert.Equal(3.0f, On("TowerPlace7").WeaponRange);
		Assert.DoesNotContain(GUICamera.instance.GetActiveTowers(), b => b.name == "IconTowerDropCoins");	// one at a time
		Do("wait 15");										// the first wave is destroyed
		Assert.True(MadeAt(coins, On("TowerPlace2").transform.position) >= 10);
		Do("tap TowerPlace3", "wait 0.5", "hold GuiButtonSell 0.8", "drag IconTowerSlow TowerPlace3", "tap TowerPlace4", "wait 0.5", "hold GuiButtonSell 0.8");
		Assert.Equal(1.5f, On("TowerPlace3").COCurrentWeapon.SlowTime, 3);	// the sold general's slow time is taken back
		NoExceptions();
	}

	[Fact]
	public void TheBrainTowerInventsATowerForItsPrice_ItsIconUnlocksAfterTheResearchTime()
	{
		Stage("Stage2.2", 90);								// its brain invents the coin tower (100) and the tesla (150)
		Do("hold TowerBrain 0.3", "wait 1", "tap BrainTowerDropCoins", "wait 1");
		Assert.Equal(90, Money);							// too little: nothing happens
		GameStatus.instance.CurrentMoney = 300;
		Do("tap BrainTowerDropCoins", "wait 12");
		// 300 - 100 = 200: the coin tower's price is taken when the research starts.
		Assert.Equal(200, Money);
		Assert.DoesNotContain(GUICamera.instance.GetActiveTowers(), b => b.name == "IconTowerDropCoins");	// still thinking
		// 12 s is short of the research time, and 19 s is past it.
		Do("wait 7", "drag IconTowerDropCoins TowerPlace3");
		Assert.IsType<TowerDropCoins>(On("TowerPlace3"));
		NoExceptions();
	}

	[Fact]
	public void UntappedCoinsVanish()
	{
		Stage("Stage0.1", 1000);
		foreach (int place in new[] { 5, 6, 7, 8 }) Do("drag IconTowerRedBlue TowerPlace" + place);	// behind the pool
		List<KeyValuePair<Coin, Vector3>> coins = CoinsMade();
		Assert.True(Until(() => coins.Count > 0, 20));
		Coin[] left = coins.Select(c => c.Key).ToArray();
		float money = Money;
		Do("wait 12");
		Assert.All(left, c => Assert.False(c));				// lost after their time
		// No coin was tapped, so the money is unchanged.
		Assert.Equal(money, Money);
		NoExceptions();
	}
}
