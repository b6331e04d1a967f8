// J27: the stage camera follows the device's orientation (CameraData), turning the screen.
using UnityEngine;
using Xunit;

public class InputTests : Game
{
	[Fact]
	public void TurningTheDeviceTurnsTheStageScreenAndBack()
	{
		Play("Stage1.1");
		Do("orient LandscapeRight", "wait 0.1", "show");
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		// Landscape swaps the screen to 480 wide by 320 high.
		Assert.True(Logged("screen 480x320 LandscapeRight"));
		// the HUD at the screen's edges (a tower dragged out, pause tapped: a restart), the field on screen
		Vector2 pause = Commands.ScreenPoint(Commands.Find("GUIButtonPause")), icon = Commands.ScreenPoint(Commands.Find("IconTowerBlue"));
		// Screen y grows upward, so pause sits top right and the tower icon bottom right.
		Assert.True(pause.x > 440 && pause.y > 280 && icon.x > 440 && icon.y < 40);
		Assert.All(Object.FindObjectsOfType(typeof(TowerPlace)), p => Assert.InRange(Commands.ScreenPoint(((TowerPlace)p).gameObject).x, 0, 480));
		Do("drag IconTowerRed TowerPlace1", "wait 0.5");
		Assert.Equal(1, TowerManager.instance.NumTowers);
		// The restart removes the tower built before.
		Do("tap GUIButtonPause", "wait 1", "tap ButtonReset", "wait 1", "tap YES", "wait 6");
		Assert.Equal(0, TowerManager.instance.NumTowers);
		Do("orient Portrait", "wait 0.1");
		// Back in portrait, the HUD lands at these exact points.
		Assert.Equal("(295.0, 455.0)", Commands.ScreenPoint(Commands.Find("GUIButtonPause")).ToString());
		Assert.Equal("(285.0, 33.0)", Commands.ScreenPoint(Commands.Find("IconTowerBlue")).ToString());	// the icons placed in landscape too
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.Equal(320, Screen.width);
		NoExceptions();
	}
}
