// J1: boot -> title images -> main menu, with the first-run save.
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drives the game with Do and reads the save back through SecurePrefs, so a key the boot
/// never wrote fails on its -1 or empty default.
/// </summary>
public class BootTests : Game
{
	[Fact]
	public void BootShowsTheTitleImagesThenLoadsTheMainMenuWithAFirstRunSave()
	{
		Scenes.LoadFirst();
		Do("wait 1.5", "show");
		Assert.True(Logged("image TitleStudio alpha"));
		Do("wait 6");
		Assert.True(Logged("MainMenu3D"));
		Assert.Equal(1, SecurePrefs.GetInt("LaunchFirstTime", -1));
		Assert.Equal(2, SecurePrefs.GetInt("Stage1.0State", -1));
		Assert.Equal(0, SecurePrefs.GetInt("Stage1.1State", -1));
		Assert.Equal("TitleScreen", SecurePrefs.GetString("LoadingStageName", ""));
		StandInDriver.Reset();
		Scenes.LoadFirst();
		((TitileScreen)Object.FindObjectOfType(typeof(TitileScreen))).TitleImages = new Texture[0];	// a title with no images goes straight on
		Do("wait 3");
		// With no images, the title reaches MainMenu3D within 3 s. The first boot was given 7.5 s.
		Assert.Equal("MainMenu3D", StandInDriver.SceneName);
		NoExceptions();
	}

	[Fact]
	public void ASecondRunKeepsTheSave()
	{
		Scenes.LoadFirst();
		// Stage1.1 goes from the first run's 0 to 1 before the restart. Still reading 1 after the
		// second boot shows that the boot did not write the first-run save over it.
		SecurePrefs.SetInt("Stage1.1State", 1);
		StandInDriver.Reset();
		Scenes.LoadFirst();
		Do("wait 1");
		Assert.Equal(1, SecurePrefs.GetInt("Stage1.1State", -1));
	}

	[Fact]
	public void EscapeOnTheTitleQuits()
	{
		Scenes.LoadFirst();
		Do("key Escape");
		Assert.True(StandInDriver.QuitRequested);
	}

}
