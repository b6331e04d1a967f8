// J-extras: achievements and their pop-up, the debug console of the stages (a tester's build: JELLY_CONSOLE=1)
// and the bot it starts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ExtrasTests : Game, IDisposable
{
	/// <summary>
	/// Re-implementing IDisposable explicitly makes xUnit's Dispose land here, since Game.Dispose
	/// is not virtual; the console switch is cleared so the next test starts without it.
	/// </summary>
	void IDisposable.Dispose()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", null);
		Dispose();
	}

	// STAGE, or Stage1.1's layout with those waves under that name
	private void Play(string stage, params StageWave[] waves) { Play(stage, waves.Length > 0 ? Layout("Stage1.1", stage, waves) : null); }
	/// <summary>
	/// False while no GUICamera instance exists.
	/// </summary>
	private static bool Ended() { return GUICamera.instance && GUICamera.instance.IsEndGameMenuVisible(); }
	private static StageWave Few(int count) { return new StageWave { Count = count, Armor = 5 }; }

	// Red towers only, every coin taken: wins the stage; returns the achievement pages the pop-up showed, in turn.
	private List<string> WinWithRedTowers()
	{
		Do("drag IconTowerRed TowerPlace3", "wait 0.5", "drag IconTowerRed TowerPlace4", "wait 0.5", "drag IconTowerRed TowerPlace5");
		List<string> shown = new List<string>();
		// At most 120 s in 0.25 s steps; it stops once the end menu is up and no achievement
		// dialog remains.
		for (float t = 0; t < 120 && !(Ended() && !Commands.Find("DialogNewAchievement")); t += 0.25f)
		{
			// Every coin is tapped as soon as it shows, as the win above requires.
			Do(Commands.Find("Coin(Clone)") ? "tap Coin(Clone)" : "", "wait 0.25");
			GameObject pages = Commands.Find("DialogNewAchievement/Pages");
			for (int i = 0; pages && i < pages.transform.childCount; i++)
			{
				GameObject page = pages.transform.GetChild(i).gameObject;
				// A page is added only when it differs from the last one added, so a page seen
				// over several steps counts once.
				if (page.active && (shown.Count == 0 || shown.Last() != page.name)) shown.Add(page.name);
			}
		}
		// Won means the end menu is up with life left.
		Assert.True(Ended() && GameStatus.instance.CurrentLife > 0);
		return shown;
	}

	[Fact]
	public void AWonStageShowsTheAchievementsItEarnsOneAfterAnother_OnceEach()
	{
		Play("Stage1.2", Few(2), Few(2));
		// Pages come in the order the pop-up showed them.
		Assert.Equal(new[] { "JD_E01", "JD_E04", "JD_E05" }, WinWithRedTowers());
		Assert.Equal(1, SecurePrefs.GetInt("JD_E04", 0));
		Do("wait 3", "tap ButtonReset", "wait 1");
		// A second win of the same stage earns nothing, because each achievement is awarded once.
		Assert.Empty(WinWithRedTowers());
		// Game Center is out of reach: the awards and the scores wait in its cache, saved on quitting
		StandInDriver.SendToAll("OnApplicationQuit", null);
		int n = SecurePrefs.GetInt("NumCashedAch", 0);
		Assert.Contains("JD_E04", Enumerable.Range(0, n).Select(i => SecurePrefs.GetString("CashedAch" + i, "")));
		n = SecurePrefs.GetInt("SavedHiscoresNum", 0);
		// Scores are cached under id.JD plus the stage name.
		Assert.Contains("id.JD.Stage1.2", Enumerable.Range(0, n).Select(i => SecurePrefs.GetString("SavedHiscoresName" + i, "")));
		NoExceptions();
	}

	[Fact]
	public void TheConsoleUnlocksEveryStageOfThePlanet()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", "1");
		Play("Stage1.1");
		SecurePrefs.SetInt("PlanetAnimStartGame", 1);	// the landing was seen
		Assert.Contains("Unlock All", StandInDriver.GuiTexts);
		Do("gui Unlock All", "tap GUIButtonPause", "wait 1", "tap ButtonQuit", "wait 1", "tap YES", "wait 15");
		Assert.Equal("Planeta", StandInDriver.SceneName);
		// Unlock All opens the last stage and a bonus stage as well.
		Assert.True(Commands.Find("Stage6.3/ico02_available") && Commands.Find("BonusStage_Storm/ico02_available"));
		Do("tap Stage6.3", "wait 1.5");
		Assert.True(Commands.Find("ButtonStartStage"));
		NoExceptions();
	}

	[Fact]
	public void TheConsoleDeletesTheSave()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", "1");
		Play("Stage1.1");
		SecurePrefs.SetInt("Stage1.1State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT);
		SecurePrefs.SetInt("Stage1.1HiScore", 900);
		Do("gui Delete Save");
		// Delete Save brings back the first-run save: 1.1 at 0, 1.0 at 2, and the high score
		// removed.
		Assert.Equal(0, SecurePrefs.GetInt("Stage1.1State", -1));
		Assert.False(SecurePrefs.HasKey("Stage1.1HiScore"));
		Assert.Equal(2, SecurePrefs.GetInt("Stage1.0State", -1));
		NoExceptions();
	}

	[Fact]
	public void TheConsoleCheats_ExtraCoinsCasualGodMode()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", "1");
		Play("Stage1.1");
		float money = GameStatus.instance.CurrentMoney;
		Do("gui Extra Coins");
		// Extra Coins adds exactly 10000.
		Assert.Equal(money + 10000, GameStatus.instance.CurrentMoney);
		Do("gui Casual");
		GameStatus.instance.AddMoney(10);
		// With Casual on, 10 added counts as 20.
		Assert.Equal(money + 10020, GameStatus.instance.CurrentMoney);
		Do("gui God Mode");		// no towers: the jellies take every gem, yet the stage is won with all of them
		Assert.True(Until(() => GameStatus.instance.CurrentLife == 0, 60));
		Assert.True(Until(Ended, 60));
		// Life hit 0, yet the stage ended won and life reads 10 again.
		Assert.Equal(10, GameStatus.instance.CurrentLife);
		Assert.True(Commands.Find("BackgroundWon"));
		NoExceptions();
	}

	[Fact]
	public void TheBotPlaysTheStageToItsEndThenThePlanetStartsItOnTheNext()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", "1");
		Play("Stage1.2");
		Do("gui Enable Bot", "wait 1");
		Assert.True(JellyBot2.instance);
		// The bot runs the game 22 times faster.
		Assert.Equal(22, LogicManager.speedUp);
		Assert.True(Until(() => Logged("[scene] adding Stage1.3"), 120));
		Assert.True(Logged("[scene] loading Planeta"));
		// Either end counts, completed or perfect.
		Assert.True(SecurePrefs.GetInt("Stage1.2State", 0) == (int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED
			|| SecurePrefs.GetInt("Stage1.2State", 0) == (int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT);
		// After the planet, the bot starts again on the next stage.
		Assert.True(Until(() => JellyBot2.instance && Level.instance.StageState == Level.EGameState.MODE_NORMAL, 10));
		Assert.Contains("Disable Bot", StandInDriver.GuiTexts);
		// The LoadBotInLevel key is gone once the bot is back in a stage.
		Assert.False(SecurePrefs.HasKey("LoadBotInLevel"));
		NoExceptions();
	}

	[Fact]
	public void TheBotRetriesALostStage()
	{
		Environment.SetEnvironmentVariable("JELLY_CONSOLE", "1");
		Play("Stage1.1");
		GameStatus.instance.CurrentMoney = 0;		// nothing to build: the jellies take every gem
		Do("gui Enable Bot");
		// The first loss counts one try, and the bot restarts the stage.
		Assert.True(Until(() => JellyBot2.instance.CurrNumTries == 1, 60));
		Do("wait 0.1");
		// Restarted means normal play, the full life of 10, only the first wave out and no end
		// menu.
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		Assert.Equal(10, GameStatus.instance.CurrentLife);
		Assert.Equal(1, WaveManager.instance.NumActivated);
		Assert.False(GUICamera.instance.IsEndGameMenuVisible());
		NoExceptions();
	}

	// JDAchievements: a counter awards at its threshold, a measure at or over its own; each award once, also
	// after the counts and awards went through the save to the next scene.
	[Fact]
	public void CountersAwardAtTheirThresholds_EachAchievementOnce()
	{
		List<string> awarded = new List<string>();
		JDAchievements.delegateString record = id => awarded.Add(id);
		// The event is static and outlives the test, hence the finally below.
		JDAchievements.EventAchievementAwarded += record;
		try
		{
			Scenes.LoadFirst();
			// Each count stays just under its threshold: 99 gems, a slow of 29, 19 red hits.
			for (int i = 0; i < 99; i++) JDAchievements.instance.EvGemsRetrieved();
			JDAchievements.instance.EvPowerupSlow(29);
			JDAchievements.instance.EvBulletRedHit(19);
			Assert.Empty(awarded);
			// The 100th gem awards and the 101st does not again; 31 slowed awards and 40 does not;
			// 20 red hits award; the second credits watch does not.
			JDAchievements.instance.EvGemsRetrieved();
			JDAchievements.instance.EvGemsRetrieved();
			JDAchievements.instance.EvPowerupSlow(31);
			JDAchievements.instance.EvPowerupSlow(40);
			JDAchievements.instance.EvBulletRedHit(20);
			JDAchievements.instance.EvWatchedCredits();
			JDAchievements.instance.EvWatchedCredits();
			// The award order follows the order of the calls.
			Assert.Equal(new[] { "JD_E06", "JD_M07", "JD_H01", "JD_S04" }, awarded);

			Do("wait 8");		// the main menu: the title's counts were saved, the menu's JDAchievements read them
			Assert.Equal(101, SecurePrefs.GetInt("JD_GEMS_RET", 0));
			// After the save nothing is awarded twice, and only the 1000 coin presses add an
			// award.
			JDAchievements.instance.EvPowerupSlow(50);
			JDAchievements.instance.EvWatchedCredits();
			for (int i = 0; i < 1000; i++) JDAchievements.instance.EvCoinPressed(null);
			Assert.Equal(new[] { "JD_E06", "JD_M07", "JD_H01", "JD_S04", "JD_E07" }, awarded);
		}
		finally
		{
			JDAchievements.EventAchievementAwarded -= record;
		}
		NoExceptions();
	}
}
