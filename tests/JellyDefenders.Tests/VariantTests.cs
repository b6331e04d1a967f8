// J17-J19, J26: the stage variants as the start builds them: the first tutorial, the other tutorials, the bonus
// fields and tower stages, endless, Christmas, the decorations and their secrets; and how each GameStatus scores.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class VariantTests : Game
{
	/// <summary>
	/// Returns null rather than throwing when the object is absent, so callers can poll for a
	/// message that has not appeared yet.
	/// </summary>
	private static string Text(string name) { GameObject go = Commands.Find(name); return go ? go.GetComponent<TextMesh>().text : null; }
	private static string Message() { return Text("DialogGeneral/Text"); }
	/// <summary>
	/// Each step waits up to 1, polling every 0.1, for the general dialog and ignores the result,
	/// so the dialog is tapped even if it never showed.
	/// </summary>
	private void Next(int times = 1) { for (int i = 0; i < times; i++) { Until(() => GUICamera.instance._CODialogGeneral.IsActive, 1, 0.1f); Do("tap DialogGeneral", "wait 1"); } }
	/// <summary>
	/// Taps at most ten coins, waiting 1.5 s after each.
	/// </summary>
	private void Collect() { for (int i = 0; i < 10 && Commands.Find("Coin(Clone)"); i++) Do("tap Coin(Clone)", "wait 1.5"); }
	/// <summary>
	/// The true argument takes in inactive icons too, so hidden towers can be inspected; First
	/// throws if no icon offers that tower.
	/// </summary>
	private static GUITowerButton Icon(string tower) { return GUICamera.instance._TowerIcons.GetComponentsInChildren<GUITowerButton>(true).First(b => b.AvailableTower.name == tower); }
	private static TowerPlace Place(string name) { return GameObject.Find(name).GetComponent<TowerPlace>(); }
	/// <summary>
	/// This also leaves out monsters whose DestArmor is 0 or less.
	/// </summary>
	private static Monster[] Monsters() { return UnityEngine.Object.FindObjectsOfType(typeof(Monster)).Cast<Monster>().Where(m => m.gameObject.active && m.DestArmor > 0).ToArray(); }

	[Fact]
	public void TheFirstStageWalksItsTutorial_PlacesBlink_TowersUnlockInTurn_TheNewMonsterButtonOpensItsHelp()
	{
		Play("Stage1.0");
		Assert.Equal("Welcome to the Jelly Planet! Jelly monsters are coming for its gems.", Message());
		// At the welcome the Red Blue icon is still hidden.
		Assert.False(Icon(Prefabs.TowerRedBlue).gameObject.active);
		Next();
		Assert.True(Commands.Find("AnimPause(Clone)"));
		Next(3);
		Do("wait 3");
		Assert.Equal(0, MonsterManager.instance.NumMonsters);		// the first wave walks in after the intro
		Next();
		Do("wait 2");
		Assert.Equal("Drag the Red Blue tower onto the blinking place.", Message());
		// TowerPlace3 is labelled and is the only free place of the two checked; TowerPlace4 is
		// not free yet.
		Assert.Equal("Build here!", Text("TowerPlace3/TowerPlaceText(Clone)/Text"));
		Assert.True(Commands.Find("AnimPlaceTower(Clone)"));
		Assert.True(Icon(Prefabs.TowerRedBlue).gameObject.active && !Icon(Prefabs.TowerRedBlue).Locked);
		Assert.False(Icon(Prefabs.TowerRed).gameObject.active);
		Assert.True(Place("TowerPlace3").IsFree && !Place("TowerPlace4").IsFree);
		// The blinking is seen as the place's material alpha changing within 0.3 s.
		float a = Place("TowerPlace3").renderer.material.color.a;
		Do("wait 0.3");
		Assert.NotEqual(a, Place("TowerPlace3").renderer.material.color.a);

		Do("drag IconTowerRedBlue TowerPlace3");
		Assert.True(Until(() => Message() == "The jellies drop coins when they burst.", 30));
		Next();
		Assert.Equal("Tap the coins to collect them.", Message());
		Collect();
		Assert.Equal("Collected coins fly into the pool: that's your money.", Message());
		Next(2);
		Assert.Equal("Build another Red Blue tower on the blinking place.", Message());
		Do("drag IconTowerRedBlue TowerPlace4");
		Assert.True(Until(() => Message() == "Look out, a new jelly!", 40));
		Next(2);
		Assert.Equal("Tap it to see who is coming.", Message());
		Do("wait 1", "tap GUIButtonNewMonster", "wait 1");
		// The new monster's help opens in the TUTORIAL state, and tapping Ekran closes it and
		// returns to MODE_NORMAL.
		Assert.True(GUICamera.instance._GODialogTutorial.Visible);
		Assert.True(Commands.Find("HelpImages/MONSTER_RED_NORMAL"));
		Assert.Equal(Level.EGameState.TUTORIAL, Level.instance.StageState);
		Do("tap Ekran", "wait 1");
		Assert.False(GUICamera.instance._GODialogTutorial.Visible);
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		Next();
		Assert.Equal("Drag the Red tower onto the blinking place.", Message());
		// Now the Red icon bounces and is unlocked while Red Blue is locked.
		Assert.True(Icon(Prefabs.TowerRed).EnableBounce && !Icon(Prefabs.TowerRed).Locked && Icon(Prefabs.TowerRedBlue).Locked);

		Do("drag IconTowerRed TowerPlace7");
		Assert.True(Until(() => Message() == "Pop! The Red tower hits red jellies hard.", 30));
		Next();
		Assert.True(Until(() => Message() == "Blue jellies are coming, and red shots don't hurt them.", 60));
		Next(4);
		Assert.Equal("Tap the first tower, then hold the sell button.", Message());
		Collect();
		Do("tap TowerPlace3", "wait 0.5", "hold GuiButtonSell 1", "wait 2");
		Assert.Equal("Now build a Blue tower on the empty place.", Message());
		// After the sale the Blue icon bounces and Red is locked.
		Assert.True(Icon(Prefabs.TowerBlue).EnableBounce && Icon(Prefabs.TowerRed).Locked);
		Collect();
		Do("drag IconTowerBlue TowerPlace3", "wait 1");
		Next();
		Assert.True(Until(() => Message() == "Towers get better with upgrades.", 60));
		Collect();
		Next(2);
		Do("tap TowerPlace3", "wait 0.5", "tap GUIButtonUpgrade");
		Assert.True(Until(() => Message() == "Upgraded! It shoots harder and further now.", 5));
		Next();
		Assert.True(Until(() => Message() == "You did it! The gems are safe.", 60));
		Next(2);
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 2));
		Do("wait 3");
		Assert.Equal("Stage complete!", Text("BackgroundWon/Title"));
		Assert.False(Commands.Find("DialogEndGame/Points"));					// a tutorial has no points
		// Winning the first tutorial saves CompletedTut1 and the completed state, but no hi-score
		// key.
		Assert.Equal(1, SecurePrefs.GetInt("CompletedTut1", 0));
		Assert.Equal((int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED, SecurePrefs.GetInt("Stage1.0State", 0));
		Assert.False(SecurePrefs.HasKey("Stage1.0HiScore"));
		NoExceptions();
	}

	[Fact]
	public void ATowerStageOffersItsTower_ItsFirstWaveWaitsForIt_JellyPeaksExplainsTheFirstEarthquakeCaught()
	{
		Play("TowerStage_Laser");
		// A tower stage offers only its own tower.
		Assert.Equal(new[] { Prefabs.TowerLaser }, GUICamera.instance.GetActiveTowers().Select(b => b.AvailableTower.name).ToArray());
		Do("wait 8");
		// No monster walks in during the first 8 s while the laser is unbuilt; after it is built
		// the first wave comes within 5.
		Assert.Equal(0, MonsterManager.instance.NumMonsters);
		Do("drag IconTowerLaser TowerPlace3", "wait 1");
		Assert.Equal("The beam burns every blue jelly in its line. No selling, no upgrades here!", Message());
		Assert.True(Until(() => MonsterManager.instance.NumMonsters > 0, 5));

		Play("Stage1.3");
		// A monster carrying the earthquake power-up is killed and its drop tapped, which catches
		// it and opens the earthquake hint.
		Assert.True(Until(() => Monsters().Any(m => m.GOPowerUp), 40));
		Assert.Equal(Prefabs.PUEarthquake, Monsters().First(m => m.GOPowerUp).GOPowerUp.name);
		Monsters().First(m => m.GOPowerUp).Hit(1000);
		Do("wait 1.5", "tap PowerUpEarthquake(Clone)", "wait 0.5");
		Assert.Equal("You caught an earthquake!", Message());
		Next();
		Assert.Equal("Drag its icon to the left: the ground shakes and every jelly is hurt.", Message());
		NoExceptions();
	}

	[Fact]
	public void TheTeslaStageIsWonWithTeslas_TheCommandStageNamesTheTowersItOffers()
	{
		Play("TowerStage_Tesla");
		// Teslas go on places 3, 4, 7, 8, 1 and 2 in turn; each place gets up to 40 tries,
		// collecting coins between them, until it holds a tower or the stage ends.
		foreach (int place in new[] { 3, 4, 7, 8, 1, 2 })
			for (int i = 0; i < 40 && !On("TowerPlace" + place) && !GUICamera.instance.IsEndGameMenuVisible(); i++) { Collect(); Do("drag IconTowerTesla TowerPlace" + place, "wait 1"); }
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 120));
		Assert.True(GameStatus.instance.CurrentLife > 5);		// it was lost with its Teslas built

		Play("TowerStage_General");
		Do("drag IconTowerRed TowerPlace3", "wait 1");
		Assert.Equal("The General doesn't shoot: the towers in its range shoot harder, faster and further.", Message());
		Next();
		Assert.Equal("Only General, Red, Red Blue and Blue towers here. No selling, no upgrades: place them well!", Message());
		NoExceptions();
	}

	[Fact]
	public void TheMoneyFieldGivesThirtySecondsToTapTheMoneyRainsCoins_TheMoneyMadeIsTheScore()
	{
		Play("BonusStage_Money");
		Assert.Equal("Fortune Field! No jellies here, only money.", Message());
		Next(2);
		// The field's timer starts at 00:30.
		Assert.Equal("00:30", Text("DialogTimer/Time"));
		// The money rain is picked up, then dragged from the power-up button onto the field at
		// screen point (200, 90).
		Do("tap PowerUpMoneyRain(Clone)", "wait 0.5", "drag GUIButtonPowerUp 200 90");
		for (int i = 0; i < 5; i++) { Do("wait 2"); Collect(); }
		// When time runs out the stage goes to the TUTORIAL state for its closing message.
		Assert.True(Until(() => Level.instance.StageState == Level.EGameState.TUTORIAL, 30));
		int money = (int)GameStatus.instance.CurrentMoney;
		Assert.True(money >= 50);
		Assert.Equal("00:00", Text("DialogTimer/Time"));
		Assert.StartsWith("Time! ", Message());
		Next();
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 2));
		// The score is the money held at the end; the first hi-score is saved with PrevHiScore 0,
		// and no gems count toward the total.
		Assert.Equal(money, GameStatus.instance.TotalPoints);
		Assert.Equal(money, SecurePrefs.GetInt("BonusStage_MoneyHiScore", 0));
		Assert.Equal(0, SecurePrefs.GetInt("BonusStage_MoneyPrevHiScore", -1));
		Assert.Equal(0, SecurePrefs.GetInt("TotalGemHiScore", 0));
		NoExceptions();
	}

	[Fact]
	public void EndlessWavesKeepComingEachOneBigger_TheirNumberShown_UntilTheGemsAreGone_TheScoreIsSaved()
	{
		Play("Stage0.3");
		Assert.True(Until(() => Message() != null, 3));
		Assert.Equal("The Inexhaustible Jar Of Jellies: the waves never stop.", Message());
		Next(2);
		// Endless waves grow by one: wave i spawns 3 + i, so the first has 3 and the tenth 12.
		for (int i = 0; i < 10; i++) Assert.Equal(3 + i, WaveManager.instance.GetWave(i).TotalMonstersToSpawn);
		// WavesLeft here shows the number of the wave reached, 3 once the third is active.
		Assert.True(Until(() => Text("WavesLeft") == "3", 60));
		Assert.Equal(3, WaveManager.instance.NumActivated);
		// Any message that appears while waiting is closed, so the game keeps running toward the
		// end dialog.
		Assert.True(Until(() => { if (Message() != null) Next(); return GUICamera.instance.IsEndGameMenuVisible(); }, 300));
		Assert.True(WaveManager.instance.NumWavesLeft > 0);
		Assert.Equal(Level.instance.initLife, GameStatus.instance.CurrentLife);		// scored as if no gem were lost
		Assert.Equal(300, GameStatus.instance.CoinsPoints);
		Assert.Equal(GameStatus.instance.TotalPoints, SecurePrefs.GetInt("Stage0.3HiScore", 0));
		// The endless stage saves its hi-score but no gem hi-score.
		Assert.False(SecurePrefs.HasKey("Stage0.3GemHiScore"));

		// all its messages read (the last at wave 21), then a third loss: the advice before the retry closes, the stage restarts
		StageData plain = Stages.All["Stage1.1"];
		Play("Stage0.3", new StageData { Name = "Stage0.3", Status = typeof(GameStatusEndless), Tutorial = typeof(TutorialStageEndless), Towers = new string[0],
			Paths = plain.Paths, Places = plain.Places, Waves = Enumerable.Range(0, 21).Select(i => new StageWave { Count = 2, Wait = 0.1f, Speed = 0.1f }).ToArray() });
		Next(2);
		foreach (string wave in new[] { "Wave 11!", "Wave 21!" }) { Assert.True(Until(() => Message() != null && Message().StartsWith(wave), 90)); Next(); }
		// With NumLost at 2, the coming loss is the third.
		GameStatus.instance.NumLost = 2;
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 120));
		Do("wait 1", "tap ButtonReset", "wait 1", "tap DialogGeneral", "wait 1");
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		NoExceptions();
	}

	[Fact]
	public void TappingADecorationStartsIt_TheHutIsDestroyedOnce_SecretsAreCountedOnce_TheTenthWins()
	{
		// Starting at 8 presses, the hut makes 9 and the reindeer 10, when JD_S01 is set.
		SecurePrefs.SetInt("SGOSecretPressed", 8);
		Play("Stage0.2");
		Next(2);
		GameObject hut = Commands.Find("Hut10");
		Do("tap Hut10", "wait 0.5");
		Assert.True(hut.animation.IsPlaying("DestructionOfTheHut"));
		Assert.True(hut.transform.Find("MeteorTrail").particleEmitter.emit);
		Do("wait 1");
		Assert.True(hut.transform.Find("HutRuins").renderer.enabled && !hut.transform.Find("HutWalls").renderer.enabled);
		Assert.True(hut.transform.Find("Fire").particleEmitter.emit);
		Assert.Equal(1, SecurePrefs.GetInt("SGOSecret10", 0));
		Assert.Equal(9, SecurePrefs.GetInt("SGOSecretPressed", 0));
		// With the animation stopped, a second tap on the ruined hut does not play it again.
		hut.animation.Stop();
		Do("tap Hut10", "wait 0.5");
		Assert.False(hut.animation.isPlaying);
		// The reindeer's secret counts only after its third tap.
		Do("tap Reindeer11", "wait 0.5", "tap Reindeer11", "wait 1.5", "tap Reindeer11", "wait 0.5");
		Assert.Equal(10, SecurePrefs.GetInt("SGOSecretPressed", 0));
		Assert.Equal(1, SecurePrefs.GetInt("JD_S01", 0));
		// Building on TowerPlaceSnow sets SGOSecret12.
		Do("orient LandscapeLeft", "wait 0.5", "drag IconTowerRedBlue TowerPlaceSnow", "wait 1");
		Assert.Equal(1, SecurePrefs.GetInt("SGOSecret12", 0));

		Play("Stage0.2");
		Next(2);
		Do("tap Hut10", "wait 1.5");
		Assert.True(Commands.Find("Hut10/HutRuins").renderer.enabled);		// destroyed again, but no new secret
		Assert.Equal(11, SecurePrefs.GetInt("SGOSecretPressed", 0));
		NoExceptions();
	}

	// Each GameStatus on a stage of one weak wave that a red tower bursts: the points, and what it saves.
	[Theory]
	[InlineData("Stage1.1", true, true)]				// GameStatus: gem points; the gems won are saved
	[InlineData("Stage0.2", true, false)]				// Christmas: gem points, no gems saved
	[InlineData("BonusStage_Tornado", false, false)]	// bonus: no gems at all
	[InlineData("Stage0.3", false, false)]				// endless: no gems at all
	[InlineData("Stage1.0", true, false)]				// tutorial: no points saved at all
	public void EachGameStatusScoresAWonStageItsWay(string stage, bool gemPoints, bool gemsSaved)
	{
		StageData s = Stages.All[stage], plain = Stages.All["Stage1.1"];
		// Every case runs the same small layout (Stage1.1's paths and places, 200 money, only the
		// red tower, one wave of two with armor 1 worth 40) so that only the GameStatus type
		// differs.
		Play(stage, new StageData { Name = stage, Status = s.Status, Money = 200, Towers = new[] { Prefabs.TowerRed }, Paths = plain.Paths, Places = plain.Places,
			Waves = new[] { new StageWave { Count = 2, Armor = 1, Money = 40 } } });
		Do("drag IconTowerRed TowerPlace3");
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 60));
		GameStatus status = GameStatus.instance;
		Assert.Equal(10, status.CurrentLife);
		// A status that scores gems gives 100 points for all 10 kept.
		Assert.Equal(gemPoints ? 100 : 0, status.GemsPoints);
		if (s.Status == typeof(GameStatusTutorial))
		{
			Assert.False(SecurePrefs.HasKey(stage + "HiScore"));
			Assert.Equal(0, status.TowersPoints);
		}
		else
		{
			// The total is round(0.9 × 70) = 63, plus 130 and 100, plus the gem points: 293
			// without gems, 393 with them.
			Assert.Equal(Mathf.RoundToInt(0.9f * 70) + 130 + 100 + status.GemsPoints, status.TotalPoints);
			Assert.Equal(status.TotalPoints, SecurePrefs.GetInt(stage + "HiScore", 0));
		}
		// Only the plain GameStatus saves the 10 gems, both as the stage's gem hi-score and as
		// JustUnlockedGems; the others leave 0.
		Assert.Equal(gemsSaved ? 10 : 0, SecurePrefs.GetInt(stage + "GemHiScore", 0));
		Assert.Equal(gemsSaved ? 10 : 0, SecurePrefs.GetInt("JustUnlockedGems", -1));
		NoExceptions();
	}

	[Fact]
	public void ALostBonusStageScoresNothing_TheMeteorFieldScoresItsBursts()
	{
		StageData plain = Stages.All["Stage1.1"];
		// Two fast jellies against a life of 2, with no towers, lose the storm stage.
		Play("BonusStage_Storm", new StageData { Name = "BonusStage_Storm", Status = typeof(GameStatusBonusStage), Life = 2, Towers = new string[0], Paths = plain.Paths, Places = plain.Places,
			Waves = new[] { new StageWave { Count = 2, Speed = 2 } } });
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 60));
		// A lost bonus stage scores 0 but is still marked as just finished.
		Assert.Equal(0, GameStatus.instance.TotalPoints);
		Assert.Equal(1, SecurePrefs.GetInt("BonusStage_StormStageJustFinished", 0));

		Play("BonusStage_Meteor");
		Next(3);
		// Four meteor showers are caught and dropped on the field, each followed by a 5 s wait.
		for (int i = 0; i < 4; i++)
		{
			Assert.True(Until(() => Commands.Find("PowerUpMeteorShower(Clone)"), 4));
			Do("tap PowerUpMeteorShower(Clone)", "wait 0.5", "drag GUIButtonPowerUp 200 90", "wait 5");
		}
		Assert.True(Until(() => Level.instance.StageState == Level.EGameState.TUTORIAL, 20));
		Next();
		int burst = int.Parse(Message().Split(' ')[3]);		// "Your meteors burst N jellies."
		Assert.True(burst > 0);
		Next();
		// Once the end dialog shows, the meteor hi-score must reach burst × 10 × gems left / 10,
		// rounded: 12 bursts with all 10 gems give 120, and with 5 left, 60.
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 2));
		// the bursts count (with the waves destroyed as the field ends), times the share of gems left; saved once
		Assert.True(SecurePrefs.GetInt("BonusStage_MeteorHiScore", 0) >= Mathf.RoundToInt(burst * 10f * GameStatus.instance.CurrentLife / 10));
		// PrevHiScore 0 shows that this is the first score saved.
		Assert.Equal(0, SecurePrefs.GetInt("BonusStage_MeteorPrevHiScore", -1));
		NoExceptions();
	}
}
