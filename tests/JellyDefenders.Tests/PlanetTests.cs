// J3: choosing a stage on the planet: the landing intro, the icons' saved states, the start panel, the unlock rules.
using UnityEngine;
using Xunit;

public class PlanetTests : Game
{
	private static string Text(string name) { return Commands.Find(name).GetComponent<TextMesh>().text; }

	// A save where the stages up to LAST are won and LAST was just finished (the planet shows what it unlocks).
	private static void WonUpTo(string last, int perfects)
	{
		// The save starts cleared, then the landing is marked as seen so that the planet does not
		// play its intro.
		InitSaveGame.StaticClearSave();
		SecurePrefs.SetInt("PlanetAnimStartGame", 1);
		SecurePrefs.SetInt("NumPerfectLevels", perfects);
		// Stages are marked completed in order and the loop breaks after LAST. So
		// WonUpTo("Stage1.0", 0) completes only the tutorial, while WonUpTo("Stage1.3", 1)
		// completes all four.
		foreach (string stage in new[] { "Stage1.0", "Stage1.1", "Stage1.2", "Stage1.3" })
		{
			SecurePrefs.SetInt(stage + "State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED);
			if (stage == last) break;
		}
		SecurePrefs.SetInt(last + "StageJustFinished", 1);
	}
	/// <summary>
	/// This assumes a boot has just started: the first wait covers the title and menu, the second
	/// the switch to Planeta.
	/// </summary>
	private void ToThePlanet() { Do("wait 8", "tap 1.Start Game", "wait 8"); }

	[Fact]
	public void TheFirstVisitPlaysTheLandingAndItsStories()
	{
		Scenes.LoadFirst();
		// The first visit is given 14 s rather than 8, leaving the landing time to play before the
		// stories show.
		Do("wait 8", "tap 1.Start Game", "wait 14");
		Assert.Equal("Planeta", StandInDriver.SceneName);
		Assert.True(Commands.Find("IntroStory1(Clone)"));
		Do("tap IntroStory1(Clone)", "wait 1.5", "tap IntroStory2(Clone)", "wait 3");
		Assert.False(Commands.Find("IntroStory2(Clone)"));
		// Reading the stories sets the same flag that WonUpTo sets to skip the landing.
		Assert.Equal(1, SecurePrefs.GetInt("PlanetAnimStartGame", 0));
		Assert.Equal("Start here!", Text("TextStartHere/Text"));
		Assert.True(Commands.Find("Stage1.0/ico02_available/TextStartHere"));
		InitSaveGame.StaticClearSave();
		Console.UnlockAllStages();		// a tester's Delete Save and Unlock All: the landing plays again, the stages stay open
		Do("tap ButtonBack", "wait 5", "tap 1.Start Game", "wait 14");
		// A cleared save alone leaves Stage1.1 at 0, as BootTests shows, so the 2 here comes from
		// UnlockAllStages.
		Assert.Equal(2, SecurePrefs.GetInt("Stage1.1State", -1));
		NoExceptions();
	}

	[Fact]
	public void IconsShowTheSavedStates_TappingOneShowsTheStageAndStartsIt()
	{
		WonUpTo("Stage1.0", 0);
		SecurePrefs.SetInt("Stage1.1HiScore", 500);
		Scenes.LoadFirst();
		ToThePlanet();
		// WonUpTo("Stage1.0") completed only the tutorial. The next stage is open, the one after
		// shows as not available, and Stage1.3 has no icon at all.
		Assert.True(Commands.Find("Stage1.0/ico06_tutorial") && Commands.Find("Stage1.1/ico02_available") && Commands.Find("Stage1.2/ico03_notavailable"));
		Assert.False(Commands.Find("Stage1.3"));
		Do("tap Stage1.1", "wait 1");
		Assert.Equal("Mountain\nSettlement", Text("StageName"));
		// The start panel prints the saved Stage1.1HiScore of 500 as text.
		Assert.Equal("500", Text("HiScore"));
		Do("tap ButtonStartStage", "wait 3");
		// Starting the stage goes through LoadingScreen with the stage's name in LoadingStageName,
		// the same route Game.Play takes.
		Assert.Equal("Stage1.1", SecurePrefs.GetString("LoadingStageName", ""));
		Assert.True(Logged("[scene] loading LoadingScreen"));
		NoExceptions();
	}

	[Fact]
	public void ALockedStageSaysWhatUnlocksItAndCannotStart()
	{
		WonUpTo("Stage1.0", 0);
		Scenes.LoadFirst();
		ToThePlanet();
		Do("tap Stage1.2", "wait 1");
		// The locked Stage1.2 names Mountain Settlement, the stage whose panel the previous fact
		// opened, as the one to win first.
		Assert.Equal("Mountain\nSettlement", Text("StageToUnlock/Value"));
		Assert.False(Commands.Find("ButtonStartStage"));
		// Tapping start on a locked stage leaves the planet loaded, and LoadingStageName still
		// reads Planeta.
		Do("tap StartStageButton", "wait 3");
		Assert.Equal("Planeta", StandInDriver.SceneName);
		Assert.Equal("Planeta", SecurePrefs.GetString("LoadingStageName", ""));
		NoExceptions();
	}

	[Fact]
	public void ABonusStageWaitsForEnoughPerfectStages()
	{
		WonUpTo("Stage1.3", 1);
		Scenes.LoadFirst();
		ToThePlanet();
		// Completing Stage1.3 opens Stage2.1 at 2, while BonusStage_Money is saved as 5 as long as
		// the one perfect in the save is short of its two.
		Assert.Equal(2, SecurePrefs.GetInt("Stage2.1State", -1));
		Assert.Equal(5, SecurePrefs.GetInt("BonusStage_MoneyState", -1));
		Assert.Equal("New land: Donkey Meadows!", Text("StoryStage2.1(Clone)/Text"));   // 2.1's story, told once
		Do("tap StoryStage2.1(Clone)", "wait 1", "tap BonusStage_Money", "wait 1");
		Assert.Equal("1 of 2", Text("PerfectsToUnlock/Value"));
		// With NumPerfectLevels raised to the two it needs, the next visit saves the bonus stage
		// as 2 and shows its available icon.
		SecurePrefs.SetInt("NumPerfectLevels", 2);
		Do("tap ButtonBack", "wait 5");
		ToThePlanet();
		Assert.Equal(2, SecurePrefs.GetInt("BonusStage_MoneyState", -1));
		Assert.True(Commands.Find("BonusStage_Money/ico02_available"));
		NoExceptions();
	}

	[Fact]
	public void DraggingSpinsThePlanet_NextAndPreviousTurnItStageByStage()
	{
		WonUpTo("Stage1.0", 0);
		Scenes.LoadFirst();
		ToThePlanet();
		Quaternion before = Commands.Find("Planet").transform.rotation;
		Do("drag Planet 250 240");
		Quaternion released = Commands.Find("Planet").transform.rotation;
		Assert.True(Quaternion.Angle(before, released) > 10);
		// After the release the planet keeps turning for more than 10 degrees; the further second
		// shows no change, so it has stopped.
		Do("wait 3");
		Quaternion rest = Commands.Find("Planet").transform.rotation;
		Assert.True(Quaternion.Angle(released, rest) > 10);		// the flick turns it on, then it comes to rest
		Do("wait 1");
		Assert.Equal(rest, Commands.Find("Planet").transform.rotation);
		Do("drag Planet 160 440");		// the finger slides off the planet before it lets go: the flick still turns it
		released = Commands.Find("Planet").transform.rotation;
		Do("wait 0.5");
		Assert.True(Quaternion.Angle(released, Commands.Find("Planet").transform.rotation) > 5);
		// Next shows Mountain Settlement, Stage1.1's name in an earlier fact, and Previous returns
		// to the tutorial.
		Do("tap ButtonNextStage", "wait 1");
		Assert.Equal("Mountain\nSettlement", Text("StageName"));
		Do("tap ButtonPrevStage", "wait 1");
		Assert.Equal("Tutorial", Text("StageName"));
		NoExceptions();
	}
}
