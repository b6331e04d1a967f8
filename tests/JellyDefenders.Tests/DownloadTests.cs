// J4, J23: the extra stages as asset bundles, read (file://) from a folder this test makes in the data folder:
// the download screen of a streamed build, the news dialog, a downloaded stage started on the planet, the errors.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DownloadTests : Game
{
	private readonly string m_strBundles;

	public DownloadTests()
	{
		// the bundles' default place: the folder AssetBundles in the data folder
		Environment.SetEnvironmentVariable("JELLY_BUNDLES", null);
		m_strBundles = Path.Combine(StandInDriver.DataFolder, "AssetBundles");
		Directory.CreateDirectory(m_strBundles);
		// Two extra stages and the sounds bundle; each file's text is only its own name.
		foreach (string name in new[] { "Stage0.1", "Stage0.2", "MusicAndSfx" })
			File.WriteAllText(Path.Combine(m_strBundles, name + ".assetbundle"), name);
	}

	private static string Text(string name) { return Commands.Find(name).GetComponent<TextMesh>().text; }
	private static void Restart(string firstScene)
	{
		StandInDriver.Reset();
		Scenes.LoadFirst(firstScene);
	}
	// A player far enough on for the extra stages (they wait for 14 and 15 perfect stages).
	private static void ExtraStagesOpen()
	{
		// Both extra stages are set available directly, without the perfect-stage counts, and the
		// landing is marked seen so the planet skips it.
		InitSaveGame.StaticClearSave();
		SecurePrefs.SetInt("PlanetAnimStartGame", 1);
		SecurePrefs.SetInt("Stage0.1State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE);
		SecurePrefs.SetInt("Stage0.2State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE);
	}

	[Fact]
	public void TheDownloadScreenFetchesItsBundlesThenGoesToTheMenu_OnceCachedTheyAreNotFetchedAgain()
	{
		Scenes.LoadFirst(Scenes.Downloader);
		Do("wait 1");
		Assert.Contains("Begin Download", StandInDriver.GuiTexts);
		Do("gui Begin Download");
		Assert.Contains(StandInDriver.GuiTexts, t => t.StartsWith("Total : "));   // its progress
		Do("wait 2");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		// The fetched bundle is copied to Documents in the data folder, the cache.
		Assert.True(File.Exists(Path.Combine(StandInDriver.DataFolder, "Documents", "MusicAndSfx.assetbundle")));
		// With the source gone, the second boot can reach the menu only from the cache.
		Directory.Delete(m_strBundles, true);
		Restart(Scenes.Downloader);
		Do("wait 1");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		NoExceptions();
	}

	[Fact]
	public void TheNewsDownloadsTheExtraStages_TheirIconsThenStartThemFromTheCache()
	{
		ExtraStagesOpen();
		Scenes.LoadFirst();
		Do("wait 8", "tap 1.Start Game", "wait 8", "tap Stage0.1", "wait 1");
		Assert.True(Commands.Find("StageDownload"));
		// A stage not yet downloaded offers its download instead of a start.
		Assert.False(Commands.Find("ButtonStartStage"));
		Directory.Move(m_strBundles, m_strBundles + "-gone");		// a first try fails, a second one shows its progress
		Do("tap ButtonBack", "wait 5", "tap 10.News", "wait 1", "tap DialogDownload/YES", "wait 1", "tap DialogDownload/YES", "wait 1");
		Directory.Move(m_strBundles + "-gone", m_strBundles);
		Do("tap 10.News", "wait 1");
		Assert.Equal("Download the new stages?", Text("StartText"));
		Do("tap DialogDownload/YES", "wait 1");
		Assert.Equal("All stages are downloaded.", Text("StartText"));
		// The counter ends on the second of two files.
		Assert.StartsWith("File 2/2", ((DialogDownload)UnityEngine.Object.FindObjectOfType(typeof(DialogDownload)))._DownloadTextMesh.text);
		// Once everything is downloaded, News opens DialogNews instead of the download question.
		Do("tap DialogDownload/YES", "wait 1", "tap 10.News", "wait 1");
		Assert.True(Commands.Find("DialogNews"));
		Do("tap DialogNews", "wait 1");
		// The source is removed again, so the stage below loads from the cache.
		Directory.Delete(m_strBundles, true);
		Do("tap 1.Start Game", "wait 8", "tap Stage0.1", "wait 1", "tap ButtonStartStage", "wait 12");
		Assert.True(Logged("[scene] adding Stage0.1"));
		Assert.Equal("Stage0.1", Level.instance.StageName);
		Assert.Equal(Level.EGameState.MODE_NORMAL, Level.instance.StageState);
		NoExceptions();
	}

	[Fact]
	public void AFailedDownloadSaysSo_OnTheLoadingScreenATapReturnsToTheMenu()
	{
		ExtraStagesOpen();
		Directory.Delete(m_strBundles, true);
		Scenes.LoadFirst();
		Do("wait 8", "tap 10.News", "wait 1", "tap DialogDownload/YES", "wait 1");
		Assert.Equal("Unable to connect !", Text("DownloadText"));
		// a game saved in a downloaded stage whose bundle has gone from the cache
		SecurePrefs.SetInt("IsSaveGame", 1);
		SecurePrefs.SetString("SaveGameStageName", "Stage0.1");
		SecurePrefs.SetInt("DownloadStage", 1);
		SecurePrefs.SetString("DownloadURL", Scenes.BundleUrl("Stage0.1"));
		// Continuing the saved game tries the missing bundle and stops on the loading screen's
		// error.
		Do("tap DialogDownload/YES", "wait 1", "tap 1.Start Game", "wait 6");
		Assert.Equal("Error Downloading Stage!\nTap to return", Text("GameTip"));
		Assert.False(Logged("[scene] adding Stage0.1"));
		// A tap on the error goes back to the main menu.
		Do("tap GameTip", "wait 6");
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		NoExceptions();
	}
}
