// J27: the stage camera follows the device's orientation (CameraData), turning the screen.
using UnityEngine;
using Xunit;

public class InputTests : Game
{
	[Fact]
	public void TurningTheDeviceTurnsTheStageScreenAndBack()
	{
		Play("Stage1.1");
		Do("orient LandscapeRight", "show");
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Assert.True(Logged("screen 480x320 LandscapeRight"));
		Do("orient Portrait");
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.Equal(320, Screen.width);
		NoExceptions();
	}
}
