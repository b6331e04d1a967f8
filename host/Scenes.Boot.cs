// The first scene (the title images, with the objects that live from boot: save init, loading screen, Game Center)
// and "LoadingScreen".
using UnityEngine;

public static partial class Scenes
{
	private static void RegisterBoot()
	{
		StandInDriver.RegisterScene(First, BuildTitle);
		StandInDriver.RegisterScene("LoadingScreen", BuildLoadingScreen);
	}

	private static void BuildTitle()
	{
		Build.Camera("Main Camera", null, new Vector3(0, 0, -10), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		GameObject title = Build.Go("TitileScreen");
		Build.Add<TitileScreen>(title, t =>
		{
			t._GUITexture = title.AddComponent<GUITexture>();
			t.TitleImages = new[] { Build.Tex("TitleStudio"), Build.Tex("TitleJellyDefenders") };
		});
		Build.Add<InitSaveGame>(Build.Go("InitSaveGame"));
		LoadingScreen();
		Build.Add<JDGameCenter>(Build.Go("JDGameCenter"));
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));
	}

	// GUILoadingScreen2 keeps itself from boot on (DontDestroyOnLoad), drawn by its own camera on its own layer.
	private static void LoadingScreen()
	{
		GameObject root = Build.Go("GUILoadingScreen", null, new Vector3(0, -2000, 0), Build.LayerLoading);
		Camera cam = Build.Camera("LoadingCamera", root, new Vector3(0, 0, -10), 240, 10, 1 << Build.LayerLoading);
		GameObject screen = Build.Quad("Screen", root, Vector3.zero, new Vector2(320, 480));
		GameObject background = Build.Quad("Background", screen, new Vector3(0, 0, 1), Vector2.one);
		// the bar in the screen's units (the screen is a quad scaled to 320x480): 224x24 at y -180
		GameObject bar = Build.Quad("ProgressBar", screen, new Vector3(0, -180 / 480f, -1), new Vector2(0.7f, 0.05f));
		Build.Quad("ProgressBarFill", bar, new Vector3(0, 0, -0.1f), Vector2.one);
		TextMesh tip = Build.TextOn("GameTip", screen, new Vector3(0, -210, -1));
		Build.Add<GUILoadingScreen2>(root, l =>
		{
			l._Screen = screen;
			l._Background = background;
			l._ProgressBar = bar;
			l._Camera = cam;
			l._StrGameTip = tip;
			l._GameTips = new[] { "Tap coins before they vanish.", "Monsters that reach the end of the path take your gems.", "Hold the sell button to sell a tower." };
		});
	}

	private static void BuildLoadingScreen()
	{
		Build.Camera("Main Camera", null, new Vector3(0, 0, -10), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		Build.Add<LoadingTexts>(Build.Go("LoadingTexts"));
	}
}
