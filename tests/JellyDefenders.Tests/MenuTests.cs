// J2, J20, J24: the main menu's buttons, its quit question, the progress screen of saved gems; J21: the finale.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Game
{
	/// <summary>
	/// True only when Commands.Find returns a live object.
	/// </summary>
	private static bool Shown(string name) { return Commands.Find(name); }
	private static string Text(string name) { return Commands.Find(name).GetComponent<TextMesh>().text; }

	[Fact]
	public void CreditsHelpAndNewsOpenAndCloseFromTheMenu()
	{
		Scenes.LoadFirst();
		// 17 s lets the credits run to their end.
		Do("wait 8", "tap 3.Credits", "wait 17");
		Assert.Equal(1, SecurePrefs.GetInt("JD_S04", 0));   // the credits ran to their end
		Do("tap DialogAbout/GoBack", "wait 2", "tap 4.Help", "wait 2", "tap NextImg", "wait 1");
		// One Next turns to page 2 of 5.
		Assert.Equal("(2/5)", Text("PageNumber"));
		Do("tap DialogHelp/GoBack", "wait 2", "tap 10.News", "wait 0.5");
		Assert.Equal("Download the new stages?", Text("StartText"));   // news offers the stages not downloaded yet
		Do("tap DialogDownload/NO", "wait 1", "tap 6.IDcopyright");
		Assert.True(Logged("Application.OpenURL http://www.studio.example/"));   // the menu takes its buttons again
		NoExceptions();
	}

	[Fact]
	public void HiScoreAchievementsAndMoreGamesShowOnlyOnceUnlocked()
	{
		Scenes.LoadFirst();
		Do("wait 8");
		// A first-run save hides these four buttons.
		Assert.False(Shown("2.HiScore") || Shown("8. Achievements") || Shown("5.More Games") || Shown("9.Exit (Mac)"));
		SecurePrefs.SetInt("UnlockBtnHiScore", 1);
		SecurePrefs.SetInt("UnlockBtnMoreGames", 1);
		StandInDriver.Reset();
		Scenes.LoadFirst();
		Do("wait 8");
		Assert.False(Shown("5.More Games"));   // the menu opens the buttons one visit at a time
		StandInDriver.Reset();
		Scenes.LoadFirst();
		// On the third visit, More Games shows as well.
		Do("wait 8", "tap 5.More Games", "tap 2.HiScore", "tap 8. Achievements", "wait 0.1");
		Assert.True(Logged("Application.OpenURL http://www.studio.example/redirect/JellyDefense_android_market.html"));
		// Tapping HiScore lights its glow.
		Assert.True(Commands.Find("2.HiScore/plane_xy_GLOW").renderer.enabled);
		NoExceptions();
	}

	[Fact]
	public void EscapeAsksToQuit_NoGoesBackToTheMenu_YesQuits()
	{
		Scenes.LoadFirst();
		Do("wait 8", "key Escape");
		// Escape opens the quit question rather than quitting.
		Assert.True(Shown("DialogConfirm"));
		Do("tap NO", "tap 6.IDcopyright");
		// NO closes the question without quitting.
		Assert.False(Shown("DialogConfirm") || StandInDriver.QuitRequested);
		Assert.True(Logged("Application.OpenURL"));   // the menu takes its buttons again
		Do("key Escape", "tap YES");
		Assert.True(StandInDriver.QuitRequested);
		NoExceptions();
	}

	[Fact]
	public void ProgressWaitsForTheTutorialThenShowsTheSavedGemsAsStars()
	{
		Scenes.LoadFirst();
		SecurePrefs.SetInt("TotalGemHiScore", 25);
		SecurePrefs.SetInt("JustUnlockedGems", 5);
		// Until tutorial 1 is completed, the progress button leaves the menu in place.
		Do("wait 8", "tap 7.GameProgress", "wait 3");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		SecurePrefs.SetInt("CompletedTut1", 1);
		Do("tap 7.GameProgress", "wait 12");
		Assert.Equal("Progress", StandInDriver.SceneName);
		int lit = Object.FindObjectsOfType(typeof(StarProgress)).Cast<StarProgress>().Count(s => s.renderer.material.GetColor("_TintColor") == s._ColorActive);
		Assert.Equal(25, lit);   // 20 saved before, and the 5 new gems flown from the pool
		// The new gems are used up once shown.
		Assert.Equal(0, SecurePrefs.GetInt("JustUnlockedGems", -1));
		Do("tap ButtonBack", "wait 1", "key Escape", "wait 1");
		Assert.NotEqual("Progress", StandInDriver.SceneName);	// Escape while the screen fades does not start the fade over
		Do("wait 2");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		NoExceptions();
	}

	[Fact]
	public void TheFinaleEndsWithAQuestion_NoKeepsTheSave_YesStartsOverKeepingTheScores()
	{
		Scenes.LoadFirst();
		Do("wait 8");
		SecurePrefs.SetInt("Stage2.1State", 1);
		SecurePrefs.SetInt("Stage2.1HiScore", 500);
		Finale();
		Assert.Equal(1, SecurePrefs.GetInt("JD_H04", 0));   // finished the game
		Do("tap ButtonBackToMainMenu", "tap NO", "wait 4");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		// NO leaves the save as it was.
		Assert.Equal(1, SecurePrefs.GetInt("Stage2.1State", -1));
		Finale();
		Do("tap ButtonBackToMainMenu", "tap YES", "wait 4");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		// YES clears the stage states but keeps the high scores, and counts one finished game.
		Assert.Equal(0, SecurePrefs.GetInt("Stage2.1State", -1));
		Assert.Equal(500, SecurePrefs.GetInt("Stage2.1HiScore", -1));
		Assert.Equal(1, SecurePrefs.GetInt("NumFinishedGame", 0));
		NoExceptions();
	}

	// The last stage won (one wave), then its Next: on to the finale, until its credits run.
	private void Finale()
	{
		// A single default wave makes the last stage quick to win.
		Play("Stage6.3", Layout("Stage6.3", "Stage6.3", new StageWave()));
		Assert.True(Until(() => GUICamera.instance.IsEndGameMenuVisible(), 60));
		// Next on the won last stage leads to EndGame.
		Do("wait 8", "tap ButtonNext", "wait 8");
		Assert.Equal("EndGame", StandInDriver.SceneName);
		Assert.False(Commands.Find("ButtonBackToMainMenu"));   // the photo is not taken yet
		// Ten seconds on, the button shows.
		Do("wait 10");
		Assert.True(Commands.Find("ButtonBackToMainMenu").renderer.enabled);
	}
}
