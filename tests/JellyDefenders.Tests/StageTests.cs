// J4-J6, J13-J16: a stage played through the GUIpanel and stage builders: loading, waves and monsters, the HUD
// buttons, the pause menu, the end dialog and what it saves, the save of an interrupted stage and its resume.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : Game
{
	// As the planet does: the stage's name, then the loading screen. With waves: Stage1.1's layout with those waves.
	private void Play(params StageWave[] waves) { Play("Stage1.1", waves.Length > 0 ? Layout("Stage1.1", "Stage1.1", waves) : null); }
	/// <summary>
	/// Callers put the result into Assert.True, so a stage whose end dialog never shows within the
	/// 120 passed to Until fails the test.
	/// </summary>
	private bool Ended() { return Until(() => GUICamera.instance.IsEndGameMenuVisible(), 120); }
	private static string Text(string name) { return Commands.Find(name).GetComponent<TextMesh>().text; }
	private static StageWave Few(int count, float speed = 1) { return new StageWave { Count = count, Speed = speed }; }
	private static Monster[] Monsters() { return UnityEngine.Object.FindObjectsOfType(typeof(Monster)).Cast<Monster>().Where(m => m.gameObject.active).ToArray(); }
	private void TapAt(GameObject go)
	{
		Vector2 p = Commands.ScreenPoint(go);
		// InvariantCulture keeps a dot as the decimal point whatever the machine's locale, so the
		// tap command gets its two numbers as written.
		Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
	}

	[Fact]
	public void AStageStartedOnThePlanetLoadsIntoTheHudAndItsFirstWaveComesAfterTheZoom()
	{
		// Starts from an empty save with the tutorial stage completed and just finished, so the
		// planet lets Stage1.1 be chosen.
		InitSaveGame.StaticClearSave();
		SecurePrefs.SetInt("PlanetAnimStartGame", 1);
		SecurePrefs.SetInt("Stage1.0State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED);
		SecurePrefs.SetInt("Stage1.0StageJustFinished", 1);
		Scenes.LoadFirst();
		Do("wait 8", "tap 1.Start Game", "wait 8", "tap Stage1.1", "wait 1", "tap ButtonStartStage", "wait 4");
		// Skip(4) drops the scene loads made before the stage was picked; the three left are the
		// loading screen, the HUD scene and the stage added to it.
		Assert.Equal(new[] { "[scene] loading LoadingScreen", "[scene] loading GUIpanel", "[scene] adding Stage1.1" }, Log.Where(l => l.StartsWith("[scene]")).Skip(4).ToArray());
		// Right after loading the stage waits in MODE_PAUSED with no wave yet; the first wave must
		// then come within the 5 passed to Until.
		Assert.Equal(Level.EGameState.MODE_PAUSED, Level.instance.StageState);
		Assert.Equal(0, WaveManager.instance.NumActivated);
		Assert.True(Until(() => WaveManager.instance.NumActivated == 1, 5));
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		Assert.False(GUILoadingScreen2.instance.enabled);
		NoExceptions();
	}

	[Fact]
	public void WithoutTowersTheMonstersStealEveryGem_TheStageIsLostAndNothingIsSaved()
	{
		Play();
		Assert.Equal("3", Text("WavesLeft"));
		Assert.True(Until(() => Monsters().Any(m => m.HasGems), 30));
		Monster thief = Monsters().First(m => m.HasGems);
		// The thief must stand on its spline: within 0.3 of the point its own SplinePos gives.
		Assert.True((thief.Position - thief.Spline.GetPosition(thief.SplinePos)).magnitude < 0.3f);
		// By the time a gem is taken the second wave has started, so the counter has gone from 3
		// to 2.
		Assert.Equal("2", Text("WavesLeft"));
		Assert.True(Until(() => GameStatus.instance.CurrentLife < 10, 20));
		// Gems are conserved: the gems lost equal 10 minus those in the pool minus those carried;
		// life 7 with 6 in the pool and 1 carried gives 3 on both sides.
		Assert.Equal(10 - GameStatus.instance.CurrentLife, 10 - Level.instance.COMainGemsPool.NumGemsInThePool - Monsters().Sum(m => m.NumHoldingGems));
		Assert.True(Ended());
		Assert.Equal(0, GameStatus.instance.CurrentLife);
		Assert.Equal("The jellies took all the gems!", Text("BackgroundLost/Title"));
		Do("tap DialogEndGame", "wait 1");
		Assert.Equal("Failed", Text("FailIcon/Label"));
		// A lost stage writes no state and no hi-score, and a quit from the end dialog leaves
		// IsSaveGame at 0, so nothing is resumed later.
		Assert.Equal(0, SecurePrefs.GetInt("Stage1.1State", 0));
		Assert.False(SecurePrefs.HasKey("Stage1.1HiScore"));
		StandInDriver.SendToAll("OnApplicationQuit", null);
		Assert.Equal(0, SecurePrefs.GetInt("IsSaveGame", 0));
		// Reset from the end dialog restarts the stage in place: full life, all 10 gems back in
		// the pool and the first wave already active after the 1 s wait.
		Do("tap ButtonReset", "wait 1");
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		Assert.Equal(10, GameStatus.instance.CurrentLife);
		Assert.Equal(10, Level.instance.COMainGemsPool.NumGemsInThePool);
		Assert.Equal(1, WaveManager.instance.NumActivated);

		Play(Few(1), new StageWave { Count = 1, Boss = true });		// the boss eats a gem a second at the pool
		Assert.True(Until(() => Monsters().Any(m => m.IsBoss && m.HasGems), 40));
		Do("wait 1.5");
		// Within 1.5 s of first holding a gem the boss carries 2.
		Assert.Equal(2, Monsters().Single(m => m.IsBoss).NumHoldingGems);
		NoExceptions();
	}

	[Fact]
	public void WavesComeOneAfterAnother_TheNextCanBeCalledEarlyForTimePoints()
	{
		Play(Few(2), Few(2), Few(2));
		// With waves of two, one monster on the field means the first wave is still emitting and
		// no other has started.
		Assert.True(Until(() => MonsterManager.instance.NumMonsters == 1, 10));
		Assert.Equal(1, WaveManager.instance.NumActivated);
		Assert.True(Until(() => WaveManager.instance.NumActivated == 2, 5));
		Assert.Equal(2, MonsterManager.instance.NumMonsters);
		// When the second wave starts the first has finished emitting, and GetWave(1), the second
		// wave, has both its monsters active.
		Assert.Equal(1, WaveManager.instance.NumEndedEmiting);
		Assert.Equal(2, WaveManager.instance.GetWave(1).NumActiveMonsters);
		Do("tap GUIButtonPlay", "wait 2");
		Assert.Equal(30, GameStatus.instance.TimePoints);		// the 3 s it had to walk in, x10
		// The early call leaves no waves waiting, with 4 monsters on the field after the 2 s wait.
		Assert.Equal(3, WaveManager.instance.NumActivated);
		Assert.Equal(0, WaveManager.instance.NumWavesLeft);
		Assert.Equal(4, MonsterManager.instance.NumMonsters);

		Play(Few(2), Few(2));		// the first daddy walks in once more on an added enter path: the next wave comes then
		WaveManager.instance.GetWave(0).AddWaveEnterPath = new[] { GameObject.Find("WavePathEnter") };
		Assert.True(Until(() => MonsterManager.instance.NumMonsters == 2, 10));
		Do("wait 0.5");
		// Half a second after the first wave's two monsters are out, the second wave is already
		// active.
		Assert.Equal(2, WaveManager.instance.NumActivated);
		Do("wait 4");
		NoExceptions();
	}

	[Fact]
	public void FastForwardDoublesTheGameSpeedUntilPressedAgain_PauseResets()
	{
		Play();
		Do("tap GUIButtonFastForward", "wait 1");
		// Fast forward shows as speedUp 2 and a timeScale of 2; a second tap sets speedUp back to
		// 1.
		Assert.Equal(2, LogicManager.speedUp);
		Assert.Equal(2, Time.timeScale);
		Do("tap GUIButtonFastForward", "wait 1");
		Assert.Equal(1, LogicManager.speedUp);
		// Pausing while fast forward is on also drops speedUp back to 1.
		Do("tap GUIButtonFastForward", "wait 1", "tap GUIButtonPause", "wait 1");
		Assert.Equal(1, LogicManager.speedUp);
		NoExceptions();
	}

	[Fact]
	public void PauseMenuResumes_RestartsAndQuitsOnlyWhenConfirmed_MusicGoesThroughItsThreeStates()
	{
		Play();
		Do("wait 10", "tap GUIButtonPause", "wait 1");
		Assert.Equal(Level.EGameState.PAUSE, Level.instance.StageState);
		// The count and a position are taken while paused; 3 s later the position must be
		// unchanged.
		int monsters = MonsterManager.instance.NumMonsters;
		Vector3 at = Monsters()[0].Position;
		Do("wait 3");
		Assert.Equal(at, Monsters()[0].Position);
		// Each tap of ButtonNoMusic steps MusicEnabled from its default 1 to 0, then -1, then back
		// to 1.
		foreach (int music in new[] { 0, -1, 1 })
		{
			Do("tap ButtonNoMusic", "wait 0.5");
			Assert.Equal(music, PlayerPrefs.GetInt("MusicEnabled", 1));
		}
		Do("tap ButtonResume", "wait 1");
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		// Declining the restart with NO leaves the monster count as it was while paused.
		Do("tap GUIButtonPause", "tap ButtonReset", "wait 0.5", "tap NO", "wait 0.5");
		Assert.Equal(monsters, MonsterManager.instance.NumMonsters);
		// Confirming with YES restarts: MODE_NORMAL again with no monsters yet.
		Do("tap ButtonReset", "wait 0.5", "tap YES", "wait 0.5");
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		Assert.Equal(0, MonsterManager.instance.NumMonsters);
		Do("tap GUIButtonPause", "tap ButtonQuit", "wait 0.5", "tap YES", "wait 0.5");
		StandInDriver.SendToAll("OnApplicationQuit", null);		// the app closed in the quit's fade: the stage stays quit
		Assert.Equal(0, SecurePrefs.GetInt("IsSaveGame", 0));
		Do("wait 5");
		// After the quit's fade the planet scene, Planeta, is loaded.
		Assert.Equal("Planeta", StandInDriver.SceneName);
		NoExceptions();
	}

	[Fact]
	public void AWonStageSavesItsStateAndScores_OnlyBetterScoresReplaceThem_NextGoesToThePlanetOrToTheOpenNextStage()
	{
		// With no towers a single wave of two ends the stage with 8 of the 10 gems left.
		Play(Few(2));
		Assert.True(Ended());
		Assert.Equal(8, GameStatus.instance.CurrentLife);
		Assert.Equal("Stage complete!", Text("BackgroundWon/Title"));
		Do("wait 8");
		int points = GameStatus.instance.TotalPoints;
		Assert.True(points > 0);
		Assert.Equal(points.ToString(), Text("TotalPoints"));
		// A win saves the completed state, the just-finished flag, the points and the 8 gems, for
		// the stage and in total; with gems lost it is not counted perfect.
		Assert.Equal((int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED, SecurePrefs.GetInt("Stage1.1State", 0));
		Assert.Equal(1, SecurePrefs.GetInt("Stage1.1StageJustFinished", 0));
		Assert.Equal(points, SecurePrefs.GetInt("Stage1.1HiScore", 0));
		Assert.Equal(8, SecurePrefs.GetInt("Stage1.1GemHiScore", 0));
		Assert.Equal(8, SecurePrefs.GetInt("TotalGemHiScore", 0));
		Assert.Equal(0, SecurePrefs.GetInt("NumPerfectLevels", 0));
		Do("tap ButtonNext", "wait 5");
		Assert.Equal("Planeta", StandInDriver.SceneName);

		// With Stage1.2 open, Next goes on to that stage instead of the planet.
		SecurePrefs.SetInt("Stage1.2State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE);
		Play(Few(3));		// fewer gems left: a lower score
		Assert.True(Ended());
		Assert.Equal(7, GameStatus.instance.CurrentLife);
		// The lower score does not replace the saved one, which is also copied to PrevHiScore; the
		// total gem best stays 8 and no gems are reported as just unlocked.
		Assert.Equal(points, SecurePrefs.GetInt("Stage1.1HiScore", 0));
		Assert.Equal(points, SecurePrefs.GetInt("Stage1.1PrevHiScore", 0));
		Assert.Equal(8, SecurePrefs.GetInt("TotalGemHiScore", 0));
		Assert.Equal(0, SecurePrefs.GetInt("JustUnlockedGems", -1));
		Do("wait 8", "tap ButtonNext");
		Assert.True(Until(() => Logged("[scene] adding Stage1.2"), 10));
		NoExceptions();
	}

	[Fact]
	public void APerfectStageIsCountedOnce()
	{
		// The same perfect win is played twice, and NumPerfectLevels stays 1 after the second.
		for (int play = 0; play < 2; play++)
		{
			Play(Few(2));
			Do("drag IconTowerRed TowerPlace3", "drag IconTowerRed TowerPlace1");
			Assert.True(Ended());
			Assert.Equal(10, GameStatus.instance.CurrentLife);
			Do("wait 7");
			Assert.Equal("Perfect!", Text("PerfectIcon/Label"));
			Assert.Equal((int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT, SecurePrefs.GetInt("Stage1.1State", 0));
			Assert.Equal(1, SecurePrefs.GetInt("NumPerfectLevels", 0));
		}
		NoExceptions();
	}

	[Fact]
	public void AfterThreeLossesRetryAdvisesOtherTactics_AfterFiveItOffersAnEasierStage()
	{
		// One wave of eleven at speed 4 is lost each time; the loop loses it five times, retrying
		// after each loss.
		Play(Few(11, 4));
		for (int loss = 1; loss <= 5; loss++)
		{
			Assert.True(Ended());
			Assert.Equal(0, GameStatus.instance.CurrentLife);
			Do("wait 1", "tap ButtonReset", "wait 1");
			// Only the retry after the third loss shows the advice, which has to be closed before
			// play goes on.
			if (loss == 3)
			{
				Assert.Equal("Try other towers, or build them nearer the pool.", Text("DialogGeneral/Text"));
				Do("tap DialogGeneral", "wait 1");
			}
		}
		// After the fifth loss the retry offers the easier mode instead.
		Assert.Equal("Too hard? Play it easier?", Text("DialogConfirm/Text"));
		Do("tap YES", "wait 1");
		Assert.True(GameStatus.instance.EasyModeEnabled);
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		// In easy mode the wave holds 11 plus 11 times ExtraMonstersInWave, truncated, and must
		// fall under 8, so the factor is negative: -0.5 would give 11 + (int)(-5.5) = 6.
		Assert.Equal(11 + (int)(11 * WaveManager.instance.ExtraMonstersInWave), WaveManager.instance.GetWave(0).TotalMonstersToSpawn);
		Assert.True(WaveManager.instance.GetWave(0).TotalMonstersToSpawn < 8);
		NoExceptions();
	}

	[Fact]
	public void AKilledMonsterDropsItsGem_ATapPutsItBackInThePool()
	{
		Play(Few(2));
		Assert.True(Until(() => Monsters().Any(m => m.HasGems && m.Position.magnitude > 1.5f), 30));
		// The thief is killed only once it is more than 1.5 from the origin; Single then requires
		// exactly one gem lying FREE.
		Monsters().First(m => m.HasGems).Hit(1000);
		Do("wait 1");
		Gem gem = UnityEngine.Object.FindObjectsOfType(typeof(Gem)).Cast<Gem>().Single(g => g.GemState == Gem.EGemState.FREE);
		TapAt(gem.gameObject);
		Assert.True(Until(() => gem.GemState == Gem.EGemState.IN_THE_POOL, 5));
		Assert.True(Ended());
		// The gem put back counts again, so the stage ends with 9 of the 10.
		Assert.Equal(9, GameStatus.instance.CurrentLife);
		NoExceptions();
	}

	[Fact]
	public void QuittingTheAppMidStageSavesIt_TheNextStartResumesIt()
	{
		Play();
		Do("drag IconTowerRedBlue TowerPlace3", "wait 12");
		Assert.True(Until(() => Monsters().Any(m => m.HasGems), 20));
		Tower tower = On("TowerPlace3");
		tower.UpgradeTower(true);							// level 1, as the upgrade-all power-up does; a kill; the next level bought
		tower.EvKillMonster(null);
		tower.BuyUpgrade();
		GameStatus.instance.CurrentMoney += 110;			// its price back: the money shown stays still
		// Scene status, monster positions sorted by z and the coin count are taken just before the
		// quit, to be compared after the resume.
		string[] before = Scenes.Status().ToArray();
		Vector3[] monsters = Monsters().Select(m => m.Position).OrderBy(p => p.z).ToArray();
		int coins = CoinsManager.instance._CoinsParent.transform.childCount;
		Assert.True(coins > 0 && TowerManager.instance.NumTowers == 1);
		StandInDriver.SendToAll("OnApplicationQuit", null);
		// A quit in mid-stage sets IsSaveGame to 1.
		Assert.Equal(1, SecurePrefs.GetInt("IsSaveGame", 0));

		SecurePrefs.SetInt("SavedHiscoresNum", 0);		// JDGameCenter's cache lives on in this process's statics
		StandInDriver.Reset();
		// A fresh start resumes the saved stage from the planet's start button, landing in
		// MODE_PAUSED.
		Scenes.LoadFirst();
		Do("wait 8", "tap 1.Start Game", "wait 3");
		Assert.Equal(Level.EGameState.MODE_PAUSED, Level.instance.StageState);
		StandInDriver.SendToAll("OnApplicationPause", false);
		StandInDriver.SendToAll("OnApplicationQuit", null);		// the app back from the background and closed in the resume's fade: still saved
		Assert.Equal(1, SecurePrefs.GetInt("IsSaveGame", 0));
		Assert.True(Until(() => Level.instance.StageState == Level.EGameState.MODE_NORMAL, 15));
		tower = On("TowerPlace3");
		Assert.Equal(new[] { 1, 180, 29 }, new[] { tower.TowerUpgrade, tower.TotalCost, tower.MonstersKillToUpgrade });	// as saved, mid-upgrade
		// Both sides of the scene status have the MODE_NORMAL text removed before they are
		// compared line by line.
		Assert.Equal(before.Select(l => l.Replace("MODE_NORMAL", "")), Scenes.Status().Select(l => l.Replace("MODE_NORMAL", "")));
		Vector3[] after = Monsters().Select(m => m.Position).OrderBy(p => p.z).ToArray();
		Assert.Equal(monsters.Length, after.Length);
		// Sorted by z, the monsters are paired up and each must be back within 0.3 of where it
		// stood.
		for (int i = 0; i < after.Length; i++) Assert.True((after[i] - monsters[i]).magnitude < 0.3f);
		Assert.Equal(coins, CoinsManager.instance._CoinsParent.transform.childCount);
		float money = GameStatus.instance.DestMoney;
		// Tapping a coin raises DestMoney and clears IsSaveGame, so once play goes on the save is
		// not resumed again.
		Do("tap Coin(Clone)", "wait 0.25");
		Assert.True(GameStatus.instance.DestMoney > money);
		Assert.Equal(0, SecurePrefs.GetInt("IsSaveGame", 1));
		// The upgrade bought before the quit finishes within 3 s: level 2, with a total cost of
		// 100 + 80 + 110 = 290.
		Assert.True(Until(() => tower.TowerUpgrade == 2, 3));
		Assert.Equal(100 + 80 + 110, tower.TotalCost);
		NoExceptions();
	}
}
