// The menu scenes: "MainMenu3D" (the 3D main menu the camera flies through), "Planeta" (the stage-select planet,
// Scenes.Menus.Planet.cs), "Progress" and "EndGame" (the gem constellations and the finale, Scenes.Menus.Finale.cs).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterMenus()
	{
		StandInDriver.RegisterScene("MainMenu3D", BuildMainMenu);
		StandInDriver.RegisterScene("Planeta", BuildPlanet);
		StandInDriver.RegisterScene("Progress", BuildProgress);
		StandInDriver.RegisterScene("EndGame", BuildEndGame);
	}

	// The main dialog's buttons, named as MainMenuCameraScript's switch expects, and their labels.
	private static readonly string[] s_MenuButtons = { "1.Start Game", "2.HiScore", "3.Credits", "4.Help", "5.More Games", "6.IDcopyright", "7.GameProgress", "8. Achievements", "9.Exit (Mac)", "10.News" };
	/// <summary>
	/// This array runs parallel to s_MenuButtons. The build loop indexes it by that array's length,
	/// so a shorter array here throws.
	/// </summary>
	private static readonly string[] s_MenuLabels = { "Start Game", "Hi-Scores", "Credits", "Help", "More Games", "(c) Studio", "Game Progress ", "Achievements", "Exit", "News" };
	private static readonly string[] s_HelpPages = { "Build towers on the tower places.", "Red towers hit red jellies, blue towers blue ones.", "Tap coins to collect them.", "Jellies that reach the end steal gems.", "Power-ups: drag them from the button." };

	// The camera flies along RNS paths between dialogs set far apart in one plane (z = 0), looking down +z.
	private static void BuildMainMenu()
	{
		// The camera starts where PathToMain begins: (0, 600, 0) moved 100 toward it in z.
		Camera cam = Build.Camera("Main Camera", null, new Vector3(0, 600, -100), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));
		Build.Add<AntiFullScreen>(Build.Go("AntiFullScreen"));
		// The dialogs are 2000 or more apart, far more than the 480-high view, so only one is on
		// screen at a time.
		Vector3 main = Vector3.zero, about = new Vector3(2000, 0, 0), help = new Vector3(-4000, 0, 0), options = new Vector3(0, -2000, 0);

		// the main dialog: ten buttons in a column, each with its glow and click sound
		GameObject dlgMain = Build.Go("DialogMain", null, main);
		GameObject[] btn = new GameObject[s_MenuButtons.Length];
		for (int i = 0; i < btn.Length; i++)
		{
			// Rows go from y 175 (i = 0) down to y -185 (i = 9). Buttons are 34 high, leaving 6
			// between them.
			btn[i] = Button(s_MenuButtons[i], dlgMain, new Vector3(0, 175 - 40 * i, 0), new Vector2(160, 34), s_MenuLabels[i]);
			Build.Add<FadeInOutItem>(Build.Quad("plane_xy_GLOW", btn[i], new Vector3(0, 0, 0.5f), new Vector2(180, 44)));
			Build.Audio(btn[i], "SfxButtonPress");
		}
		TextMesh rank = Build.Text("GlobalRank", dlgMain, new Vector3(-100, 215, 0));
		GameObject line = Build.Quad("JellypediaLine", dlgMain, new Vector3(0, 232, 1), new Vector2(320, 8));
		DialogMoveFromToLinear jellypediaLine = Build.Add<DialogMoveFromToLinear>(line, d =>
		{
			d._PositionFrom = new Vector3(-400, 232, 1);
			// dlgMain is at the origin, so the line slides from x -400 to its own spot at (0, 232,
			// 1).
			d._PositionTo = line.transform.position;
			d._Anim = AnimationCurve.Linear(0, 0, 1, 1);
			d._HideOnAwake = false;
		});

		// the credits (About), help and options dialogs, each with its back button
		GameObject dlgAbout = Build.Go("DialogAbout", null, about);
		GameObject aboutBack = Button("GoBack", dlgAbout, new Vector3(-110, 200, 0), new Vector2(80, 34), "Back");
		Build.Audio(aboutBack, "SfxButtonPress");
		GameObject credits = Build.Go("Credits", dlgAbout, new Vector3(0, -20, 0));
		KineticScroll creditsScroll = CreditsScroll(credits, new Vector2(300, 380));
		ParticleEmitter creditsStars = Build.Add<ParticleEmitter>(Build.Go("CreditsStars", credits));
		GameObject creditsBgr = Build.Quad("CreditsBackground", credits, new Vector3(0, 0, 5), new Vector2(320, 480));

		GameObject dlgHelp = Build.Go("DialogHelp", null, help);
		dlgHelp.AddComponent<BoxCollider>().size = new Vector3(300, 360, 1);
		GameObject helpBack = Button("GoBack", dlgHelp, new Vector3(-110, 200, 0), new Vector2(80, 34), "Back");
		Build.Audio(helpBack, "SfxButtonPress");
		Button("NextImg", dlgHelp, new Vector3(110, -200, 0), new Vector2(60, 34), ">");
		Button("PrevImg", dlgHelp, new Vector3(-110, -200, 0), new Vector2(60, 34), "<");
		Build.Add<MenuMonsterEye>(Build.Quad("EyeOfTheBird", dlgHelp, new Vector3(110, 200, 0), new Vector2(20, 20)), e => e._Radius = 5);
		TextMesh pageNumber = Build.Text("PageNumber", dlgHelp, new Vector3(0, -200, 0));
		GameObject[] pages = new GameObject[s_HelpPages.Length];
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i] = Build.Go("Page" + (i + 1), dlgHelp, Vector3.zero);
			Build.Quad("Image", pages[i], new Vector3(0, 0, 1), new Vector2(280, 320));
			Build.Text("Text", pages[i], Vector3.zero, s_HelpPages[i]);
		}

		GameObject dlgOptions = Build.Go("DialogOptions", null, options);
		Button("GoBack", dlgOptions, new Vector3(-110, 200, 0), new Vector2(80, 34), "Back");

		// the menu's own dialogs, opened by name: the quit question, the news and the extra-stage download
		GameObject confirm = ConfirmDialog(new Vector3(0, -210, -50), "Quit Jelly Defenders?");
		GameObject news = Build.Go("DialogNews", null, new Vector3(0, 214, -50));
		Build.Text("NewsText", news, Vector3.zero, "News: new stages wait on the planet!");
		DialogNews dlgNews = Build.Add<DialogNews>(news, d => d._Buttons = new Collider[0]);
		// it slides in from above the screen and back out, as the download dialog does (hidden at its Start)
		dlgNews._DialogInOut = Build.Add<DialogMoveFromToLinear>(news, m =>
		{
			// The news starts at 694 = 214 + 480, exactly one 480-high screen above its resting
			// place.
			m._PositionFrom = new Vector3(0, 694, -50);
			m._PositionTo = news.transform.position;
			m._Anim = AnimationCurve.Linear(0, 0, 1, 1);
		});
		GameObject download = Build.Go("DialogDownload", null, new Vector3(0, 214, -50));
		GameObject yes = Button("YES", download, new Vector3(-120, -30, 0), new Vector2(60, 30), "Yes");
		GameObject no = Button("NO", download, new Vector3(120, -30, 0), new Vector2(60, 30), "No");
		DialogDownload dlgDownload = Build.Add<DialogDownload>(download, d =>
		{
			d._Buttons = new[] { yes.collider, no.collider };
			d._TextStartDownload = "Download the new stages?";
			d._TextAllDownloaded = "All stages are downloaded.";
			d._BtnYes = yes.GetComponentInChildren<MeshRenderer>();
			d._BtnNo = no.GetComponentInChildren<MeshRenderer>();
			// _TextStartDownload is assigned above and read here, so these two lines must stay in
			// this order.
			d._StartTextMesh = Build.Text("StartText", download, Vector3.zero, d._TextStartDownload);
			d._DownloadTextMesh = Build.Text("DownloadText", download, Vector3.zero);
			d._Bundles = NewsBundles();
			// it slides in from above the screen and back out (hidden at its Start), so that the texts it turns
			// back on when it has hidden stay off the screen
			d._DialogInOut = Build.Add<DialogMoveFromToLinear>(download, m =>
			{
				m._PositionFrom = new Vector3(0, 694, -50);
				m._PositionTo = download.transform.position;
				m._Anim = AnimationCurve.Linear(0, 0, 1, 1);
			});
		});
		DialogManager manager = Build.Add<DialogManager>(Build.Go("DialogManager"), m => m._Dialogs = new TDialog[] { confirm.GetComponent<DialogConfirm>(), dlgNews, dlgDownload });
		confirm.SetActiveRecursively(false);

		// the title image fading over the menu when it comes straight from the title scene
		GameObject fromTitle = Build.Go("FromTitleScreen");
		Build.Add<FromTitileScreen>(fromTitle, f =>
		{
			f._GUITextureImage = Build.Go("TitleImage", fromTitle).AddComponent<GUITexture>();
			f._GUITextureImage.texture = Build.Tex("TitleJellyDefenders");
			f._GUITextureBgrnd = Build.Go("TitleBackground", fromTitle).AddComponent<GUITexture>();
			f._GUITextureBgrnd.texture = Build.Tex("TitleBackground");
		});
		fromTitle.SetActiveRecursively(false);

		MainMenuCameraScript menu = Build.Add<MainMenuCameraScript>(cam.gameObject, m =>
		{
			// Every button index used below refers to s_MenuButtons: 0 Start, 1 HiScore, 2
			// Credits, 4 More Games, 6 Game Progress, 7 Achievements, 8 Exit. Inserting a button
			// shifts them all.
			m.PathToMain = MenuPath("PathToMain", new Vector3(0, 600, 0), main);
			m.PathToAbout = MenuPath("PathToAbout", main, about);
			m.PathToHelp = MenuPath("PathToHelp", main, help);
			m.PathToOptions = MenuPath("PathToOptions", main, options);
			m.MainDialog = Build.Add<GUIDialog3DScript>(dlgMain);
			m.AboutDialog = Build.Add<GUIDialog3DScript>(dlgAbout);
			m.HelpDialog = Build.Add<GUIDialog3DScript>(dlgHelp);
			m.OptionsDialog = Build.Add<GUIDialog3DScript>(dlgOptions);
			m._GlobalRank = Build.Add<GUILeaderboardRank>(rank.gameObject, r => { r._TextMesh = rank; r._InitText = "World rank: "; });
			m._GameProgress = btn[6].GetComponentInChildren<TextMesh>();
			m.Speed = 0.03f;
			m._StartGameButton = btn[0];
			m._FromTitleScreen = fromTitle;
			m._BtnHiScore = btn[1];
			m._BtnCredits = btn[2];
			m._BtnMoreGames = btn[4];
			m._BtnAchievements = btn[7];
			m._BtnExitGame = btn[8];
			m._JellypediaLine = jellypediaLine;
			m._AnimMove = AnimationCurve.Linear(0, 0, 1, 1);
			m._DialogManager = manager;
		});
		Build.Add<MenuCreditsNorrivio>(credits, c =>
		{
			c._ArrowBack = Arrow(aboutBack);
			c._KineticScroll = creditsScroll;
			c._ButtonGoBack = aboutBack;
			c._CameraScrypt = menu;
			c._Emitter = creditsStars;
			c._MoveTexture = Build.Add<MoveMaterialOffset>(creditsBgr, o => o._Speed = new Vector2(0, 0.05f));
			c.AutoScrollSpeed = 40;
		});
		Build.Add<MenuHelp>(dlgHelp, h =>
		{
			h.ScrollSpeed = 0.2f;
			h.DistanceBtwPictures = 360;
			h.MouseSensibility = 1;
			h._PageNumber = pageNumber;
			h.HelpImages = pages;
			h._SfxNextPrev = Build.Audio(dlgHelp, "SfxNextPrev");
			h._ArrowBack = Arrow(helpBack);
		});
	}

	//----------------------------
	// A 3D button: an unscaled object with a collider of the button's size, its blank image and its label.
	private static GameObject Button(string name, GameObject parent, Vector3 pos, Vector2 size, string label)
	{
		GameObject go = Build.Go(name, parent, pos);
		go.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);
		Build.Quad("Image", go, Vector3.zero, size);
		// A null label gives a button with no text.
		if (label != null) Build.Text("Label", go, new Vector3(0, 0, -1), label);
		return go;
	}

	// The blinking back arrow of a dialog's back button.
	private static ArrowFlasher Arrow(GameObject button)
	{
		// The back buttons are 80 wide. An arrow 20 wide centred at -50 spans -60 to -40, just
		// left of the button.
		GameObject arrow = Build.Quad("Arrow", button, new Vector3(-50, 0, -0.5f), new Vector2(20, 20));
		return Build.Add<ArrowFlasher>(arrow, a => a._Renderer = arrow.GetComponent<MeshRenderer>());
	}

	// A camera path of the main menu between two dialogs (the camera stays 100 in front of them).
	private static RNS MenuPath(string name, Vector3 from, Vector3 to)
	{
		// The path runs from the start, through the midpoint, to the end, all at z -100. For main
		// to about that is x 0, 1000 and 2000.
		RNS path = Build.Path(name, null, from + new Vector3(0, 0, -100), (from + to) * 0.5f + new Vector3(0, 0, -100), to + new Vector3(0, 0, -100));
		// The size is the same at both ends and matches the menu camera's 240, so the flight never
		// zooms.
		path._StartOrthographicSize = path._EndOrthographicSize = 240;
		path._DrawPath = false;
		return path;
	}

	// A Yes/No question (DialogConfirm), shown and hidden by the scene's DialogManager; it starts hidden.
	private static GameObject ConfirmDialog(Vector3 pos, string question)
	{
		GameObject go = Build.Go("DialogConfirm", null, pos);
		TextMesh text = Build.Text("Text", go, Vector3.zero, question);
		GameObject yes = Button("YES", go, new Vector3(-120, -12, 0), new Vector2(60, 30), "Yes");
		GameObject no = Button("NO", go, new Vector3(120, -12, 0), new Vector2(60, 30), "No");
		Build.Add<DialogConfirm>(go, d =>
		{
			d._Buttons = new[] { yes.collider, no.collider };
			d._Text = text;
			d._Texts = new[] { question, "Restart the stage?", "Too hard? Play it easier?" };
			d._SfxButtonPressed = Build.Audio(go, "SfxButtonPress");
		});
		return go;
	}

	// The credits: a text on a quad that KineticScroll drags inside HOLDER (the menu's About page, the finale).
	private static KineticScroll CreditsScroll(GameObject holder, Vector2 size)
	{
		holder.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);
		GameObject text = Build.Quad("CreditsText", holder, Vector3.zero, size, false, true);
		Build.Text("Lines", text, new Vector3(0, 0, -1), "Jelly Defenders\nProgramming, art, music:\nthe Jelly Defenders team\nThanks for playing!");
		return Build.Add<KineticScroll>(holder, k =>
		{
			k.Target = text.transform;
			k.MaxScroll = 600;
			k.Friction = 3;
			k.Sensetivity = 480;
			k.ReturnSpeed = 5;
		});
	}

	// Keeps the 320-pixel-wide layout on screen whatever the aspect (height/width) of the screen.
	private static void AspectFit(Camera cam)
	{
		// Orthographic size is half the view height. In portrait, 160*aspect keeps the width at
		// 320: 1.5 gives 240, 16:9 gives about 284. In landscape, the height stays 480, so 480x320
		// shows 720 wide.
		Build.AspectCamera(cam, aspect => aspect > 1 ? 160 * aspect : 240);
	}
}
