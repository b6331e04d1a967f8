// J1: boot -> title images -> main menu, with the first-run save; and the saved-data classes it rests on.
using UnityEngine;
using Xunit;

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
		NoExceptions();
	}

	[Fact]
	public void ASecondRunKeepsTheSave()
	{
		Scenes.LoadFirst();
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

	[Fact]
	public void PrefsGiveTheCallersDefaultForAMissingKey()
	{
		Assert.Equal(-1, SecurePrefs.GetInt("NoSuchKey", -1));
		Assert.Equal("none", SecurePrefs.GetString("NoSuchKey", "none"));
		Assert.Null(JellyPrefs.LoadObject("NoSuchKey", typeof(Coin.PrivateData)));
	}

	[Fact]
	public void ASavedPrivateDataComesBackEqual()
	{
		Coin.PrivateData data = new Coin.PrivateData { m_fMoney = 25, m_vPosition = new Vector3(1, 2, 3), m_eCoinState = Coin.ECoinState.STATE_BLINK };
		JellyPrefs.SaveObject("SaveCoin0", data);
		StandInDriver.Reset();
		Coin.PrivateData loaded = JellyPrefs.LoadObject("SaveCoin0", typeof(Coin.PrivateData)) as Coin.PrivateData;
		Assert.Equal(25, loaded.m_fMoney);
		Assert.Equal(new Vector3(1, 2, 3), loaded.m_vPosition);
		Assert.Equal(Coin.ECoinState.STATE_BLINK, loaded.m_eCoinState);
	}
}
