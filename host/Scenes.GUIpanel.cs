// "GUIpanel": the stage's HUD shell. GUICamera (on the GUI camera, layer 8) loads the stage additively and holds
// every HUD button and dialog as its children; the tappable buttons are tagged "GUIButton".
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers BuildGUIpanel under the scene name "GUIpanel", so loading that name runs the
	/// builder.
	/// </summary>
	private static void RegisterGUIpanel()
	{
		StandInDriver.RegisterScene("GUIpanel", BuildGUIpanel);
	}

	/// <summary>
	/// Builds the HUD in a fixed order: the camera, the buttons, the tower icons and tower menus,
	/// the aspect fitting, then the dialogs and DialogManager. GUICamera is added last, so every
	/// object its fields point to already exists when its setup lambda runs.
	/// </summary>
	private static void BuildGUIpanel()
	{
		// the GUI camera: world units are pixels, the screen's centre is the camera's; drawn over the stage camera
		Camera cam = Build.Camera("GUICamera", null, new Vector3(0, 2000, 0), 240, 1, 1 << Build.LayerGUI);
		// The camera's own object is the root of the HUD: every button, menu and dialog below is
		// parented to it. It takes the GUI layer like its children.
		GameObject gui = cam.gameObject;
		gui.layer = Build.LayerGUI;

		// top left: fast forward, next wave, new monster info; top right: pause; bottom: tower icons, power-up
		FastGUITextureC ff = FastQuad("GUIButtonFastForward", gui, new Vector3(-135, 215, 10), new Vector2(40, 40), true);
		// UVs pick a quarter of the GUI atlas: (0.5,0) to (1,0.5) is the right-bottom quarter,
		// shown at first. The normal-speed quarter handed to GUIButtonFastForward below is (0,0)
		// to (0.5,0.5).
		ff.UvStart = new Vector2(0.5f, 0);
		ff.UvEnd = new Vector2(1, 0.5f);
		Build.Audio(ff.gameObject, "BtnFastForward");
		GUIButtonFastForward btnFF = Build.Add<GUIButtonFastForward>(ff.gameObject, b =>
		{
			b._Renderer = ff.GetComponent<MeshRenderer>();
			b._UvStartNormalSpeed = Vector2.zero;
			b._UvEndNormalSpeed = new Vector2(0.5f, 0.5f);
		});
		// Next wave sits 50 units under fast forward (215 to 165), and the new-monster button 50
		// under that (115).
		GameObject play = Button("GUIButtonPlay", gui, new Vector3(-135, 165, 10), new Vector2(40, 40));
		Build.Audio(play, "BtnNextWave");
		GUIButtonPlay btnPlay = Build.Add<GUIButtonPlay>(play, b => b._Renderer = play.GetComponent<MeshRenderer>());
		GameObject pause = Button("GUIButtonPause", gui, new Vector3(135, 215, 10), new Vector2(40, 40));
		Build.Audio(pause, "BtnPause");
		GUIButtonPause btnPause = Build.Add<GUIButtonPause>(pause);
		GameObject info = Button("GUIButtonNewMonster", gui, new Vector3(-135, 115, 10), new Vector2(40, 40));
		// The new-monster button brings its own DialogScaleInOut and shows and hides itself
		// through it, not through DialogManager.
		GUIButtonNewMonster btnInfo = Build.Add<GUIButtonNewMonster>(info, b => b._InOut = Build.Add<DialogScaleInOut>(info));
		FastGUITextureC power = FastQuad("GUIButtonPowerUp", gui, new Vector3(130, -150, 10), new Vector2(48, 48), true);
		// The hint hangs 40 units to the left of the power-up button, toward the screen's middle,
		// since the button sits near the right edge.
		GameObject hint = Build.Quad("Hint", power.gameObject, new Vector3(-40, 0, 0), new Vector2(60, 20));
		Build.Add<GUIButtonPowerUp>(power.gameObject, b =>
		{
			b._COFastGUI = power;
			// EaseInOut from (0,0) to (1,1) eases the button's return in and out over a unit of
			// curve time.
			b._AnimReturn = AnimationCurve.EaseInOut(0, 0, 1, 1);
			b._Hint = hint;
		});
		// one prefab a tower kind, shared by its icon and its research button (GUICamera matches them by object)
		Dictionary<string, GameObject> towers = new Dictionary<string, GameObject>();
		// Each Func builds a new prefab, so it is called once per kind here. Storing the result is
		// what lets the icon and the research button hold the same object. An empty Towers table
		// gives no icons and no research buttons.
		foreach (KeyValuePair<string, System.Func<GameObject>> tower in Prefabs.Towers) towers[tower.Key] = tower.Value();
		// At y -232 the bar sits 8 units above the bottom of a 480-high view (-240); HudEdge below
		// keeps it there as the aspect changes.
		GameObject icons = Build.Go("_TowerIcons", gui, new Vector3(0, -232, 10));
		foreach (KeyValuePair<string, GameObject> tower in towers) TowerIcon(icons, tower.Key, tower.Value);
		TowerMenus(gui, towers);
		// the camera shows 320 wide in portrait, 480 high in landscape; the HUD keeps to the screen's edges
		AspectFit(cam);
		// Signs give the corner: ff, play and info go with the left and top edges, pause with the
		// right and top, the power-up button and the icon bar with the right and bottom.
		HudEdge(ff.gameObject, -1, 1);
		HudEdge(play, -1, 1);
		HudEdge(info, -1, 1);
		HudEdge(pause, 1, 1);
		HudEdge(power.gameObject, 1, -1);
		HudEdge(icons, 1, -1);

		// the dialogs, in front of the HUD, shown by DialogManager by name; the darkening behind the end dialog
		GameObject darken = Build.Quad("_Darken", gui, new Vector3(0, 0, 8), new Vector2(720, 480));	// the whole screen in either orientation
		// The darkening fades rather than scales. GUICamera gets it as _Darken; DialogManager's
		// list leaves it out.
		DialogFadeInOut dark = Build.Add<DialogFadeInOut>(darken);
		DialogPauseMenu dlgPause = PauseMenu(gui);
		DialogEndGame dlgEnd = EndGameDialog(gui);
		DialogTutorial dlgTutorial = TutorialDialog(gui);
		// The timer sits near the top (y 200) and has no tappable buttons, hence the empty
		// collider array. Like the pause, end, tutorial and confirm dialogs, it is deactivated as
		// soon as it is built.
		GameObject timer = Build.Quad("DialogTimer", gui, new Vector3(0, 200, 6), new Vector2(100, 30));
		TextMesh timerText = Build.Text("Time", timer, new Vector3(0, 0, -0.5f));
		DialogTimer dlgTimer = Build.Add<DialogTimer>(timer, d => { d._TextMesh = timerText; d._Buttons = new Collider[0]; });
		timer.SetActiveRecursively(false);
		GameObject general = Build.Go("DialogGeneral", gui, new Vector3(0, 120, 5));
		Build.Quad("Image", general, new Vector3(0, 0, 0.5f), new Vector2(280, 100));
		TextMesh generalText = Build.Text("Text", general, new Vector3(0, 0, -0.5f));
		// Index 0 is left null and indices 1-3 hold three icons at the same spot, so one entry of
		// the array has no icon to show.
		GameObject[] types = { null, Build.Quad("IconMessage", general, new Vector3(-120, 30, -0.5f), new Vector2(24, 24)),
			Build.Quad("IconTaskToDo", general, new Vector3(-120, 30, -0.5f), new Vector2(24, 24)), Build.Quad("IconTaskCompleted", general, new Vector3(-120, 30, -0.5f), new Vector2(24, 24)) };
		// faded in and out (hidden on awake): a message set as it hides shows while it fades out
		DialogGeneral dlgGeneral = Build.Add<DialogGeneral>(general, d => { d._Text = generalText; d._TypeIcons = types; });
		// The fade component is set on the dialog after it is added, outside the setup lambda.
		dlgGeneral._DialogInOut = Build.Add<DialogFadeInOut>(general);
		GameObject confirm = Build.Go("DialogConfirm", gui, new Vector3(0, 0, 3));
		Build.Quad("Image", confirm, new Vector3(0, 0, 0.5f), new Vector2(240, 140));
		TextMesh confirmText = Build.Text("Text", confirm, new Vector3(0, 30, -0.5f));
		// YES and NO sit 55 units either side of centre, 35 below the text. Their colliders become
		// the dialog's buttons in the order yes, no.
		Collider yes = Build.Quad("YES", confirm, new Vector3(-55, -35, -0.5f), new Vector2(80, 40), false, true).collider;
		Build.Text("Label", yes.gameObject, new Vector3(0, 0, -0.5f), "Yes");
		Collider no = Build.Quad("NO", confirm, new Vector3(55, -35, -0.5f), new Vector2(80, 40), false, true).collider;
		Build.Text("Label", no.gameObject, new Vector3(0, 0, -0.5f), "No");
		DialogConfirm dlgConfirm = Build.Add<DialogConfirm>(confirm, d =>
		{
			d._Text = confirmText;
			// Three prompts, quit, restart and the easier stage, all share this one dialog; only
			// its text changes.
			d._Texts = new[] { "Quit the stage?", "Restart the stage?", "Too hard? Play it easier?" };
			d._Buttons = new[] { yes, no };
			d._IsModal = true;
			d._SfxButtonPressed = Build.Audio(confirm, "BtnConfirm");
		});
		confirm.SetActiveRecursively(false);
		AchievementDialog(gui);
		// The six dialogs DialogManager handles by name. The achievement pop-up is built above but
		// is not in this list; its own DialogScaleInOut shows and hides it.
		DialogManager dialogs = Build.Add<DialogManager>(Build.Go("DialogManager", gui), m =>
		{
			m._Dialogs = new TDialog[] { dlgPause, dlgEnd, dlgTutorial, dlgTimer, dlgGeneral, dlgConfirm };
			m._Camera = cam;
		});

		// GUICamera lives on the camera object. It gets the end dialog both as its object and as
		// its component.
		Build.Add<GUICamera>(gui, g =>
		{
			g._GUICamera = cam;
			g._TowerIcons = icons;
			g._GODialogPause = dlgPause;
			g._GODialogEndGame = dlgEnd.gameObject;
			g._CODialogEndGame = dlgEnd;
			g._GODialogTutorial = dlgTutorial;
			g._CODialogGeneral = dlgGeneral;
			g._CODialogConfirm = dlgConfirm;
			g._GOBtnPause = pause;
			g._DialogManager = dialogs;
			// _BtnSpeedUp takes the next-wave button; the fast-forward one goes to
			// _BtnFastForward.
			g._BtnSpeedUp = btnPlay;
			g._BtnFastForward = btnFF;
			g._BtnPause = btnPause;
			g._CODialogTimer = dlgTimer;
			g._Darken = dark;
			g._ButtonNewEnemy = btnInfo;
		});
	}

	// Moves GO with the screen's edge (RIGHT, UP: -1, 0 or 1) when the aspect (height/width) differs from 320x480's.
	private static void HudEdge(GameObject go, int right, int up)
	{
		// The position is captured once, so each call of the placing function adds its offset to
		// the built position and offsets never pile up. Portrait (a > 1) keeps 320 wide, so the
		// half-height 160a moves top and bottom buttons by 160a - 240: at a = 2 the top row rises
		// 80. Landscape (a <= 1) keeps 480 high, so the half-width 240/a moves side buttons by
		// 240/a - 160: at 480x320, a = 0.667 and right-side buttons move 200 outward.
		Vector3 p = go.transform.localPosition;
		Build.AspectPlace(go, a => p + new Vector3(right * (a > 1 ? 0 : 240 / a - 160), up * (a > 1 ? 160 * a - 240 : 0), 0));
	}

	// A tappable HUD button: a blank quad with a collider, tagged "GUIButton".
	private static GameObject Button(string name, GameObject parent, Vector3 pos, Vector2 size)
	{
		// The last argument gives the quad its collider, so Button objects are tappable as well as
		// tagged.
		GameObject go = Build.Quad(name, parent, pos, size, false, true);
		go.tag = "GUIButton";
		return go;
	}

	// A FastGUITextureC quad (the HUD's own mesh with UVs of the GUI atlas), centred on its object.
	private static FastGUITextureC FastQuad(string name, GameObject parent, Vector3 pos, Vector2 size, bool button)
	{
		// The MeshFilter starts empty; FastGUITextureC is given the size and anchor that the quad
		// mesh is built from.
		GameObject go = Build.Go(name, parent, pos);
		go.AddComponent<MeshFilter>();
		// Each call makes its own material on the GUI atlas, so changing one quad's material
		// leaves the others alone.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = name, mainTexture = Build.Tex("GUIAtlas") };
		FastGUITextureC fast = Build.Add<FastGUITextureC>(go, f =>
		{
			f.Wymiary = size;
			f.Zaczepienie = FastGUITextureC.eZaczepienie.Center;
			// UvEnd (1,1) shows the whole atlas until a caller narrows the range, as ff does
			// above.
			f.UvEnd = Vector2.one;
		});
		// Only button quads get a BoxCollider and the "GUIButton" tag; decorative ones such as
		// CanBuy and Tower-off stay untappable.
		if (button)
		{
			go.AddComponent<BoxCollider>();
			go.tag = "GUIButton";
		}
		return fast;
	}

	// The icon of a tower on the bar: fills up as money comes, glows when the tower can be bought; tap to drag one out.
	private static void TowerIcon(GameObject icons, string name, GameObject tower)
	{
		// Spaces are removed from the tower name: "Tower Red Blue" gives "IconTowerRedBlue".
		FastGUITextureC active = FastQuad("Icon" + name.Replace(" ", ""), icons, Vector3.zero, new Vector2(GUICamera.ICON_SIZE, GUICamera.ICON_SIZE), true);
		active.Zaczepienie = FastGUITextureC.eZaczepienie.LewyGorny;
		active.Pozycja = new Vector2(0, GUICamera.ICON_SIZE);
		GameObject go = active.gameObject;
		// The grey NotActive copy sits behind the icon (z 0.5) and the CanBuy glow in front (z
		// -0.5). Both are offset half an icon in x and y to line up with the icon's anchored quad.
		GameObject off = Build.Quad("NotActive", go, new Vector3(GUICamera.ICON_HALF_SIZE, GUICamera.ICON_HALF_SIZE, 0.5f), new Vector2(GUICamera.ICON_SIZE, GUICamera.ICON_SIZE));
		FastGUITextureC canBuy = FastQuad("CanBuy", go, new Vector3(GUICamera.ICON_HALF_SIZE, GUICamera.ICON_HALF_SIZE, -0.5f), new Vector2(GUICamera.ICON_SIZE, GUICamera.ICON_SIZE), false);
		FastGUIFadeInOut glow = Build.Add<FastGUIFadeInOut>(canBuy.gameObject);
		Build.Add<FadeInOutTowerIcon>(go);
		Build.Add<FadeInOutTowerIcon>(off);
		Build.Add<MoveObjFromTo>(go);
		Build.Add<GUITowerButton>(go, b =>
		{
			b.AvailableTower = tower;
			b._COMeshObjActive = go.GetComponent<MeshRenderer>();
			b._COMeshObjNotActive = off.GetComponent<MeshRenderer>();
			b._COFastGUIActive = active;
			b._COMeshCanBuy = canBuy.GetComponent<MeshRenderer>();
			b._COCanBuyFadeInOut = glow;
		});
	}

	// The menus over a tapped tower: upgrade and sell (GUIMenuTowerSelect), research with the brain tower.
	private static void TowerMenus(GameObject gui, Dictionary<string, GameObject> towers)
	{
		GameObject select = Build.Go("GUIMenuTowerSelect", gui, new Vector3(0, 0, 20));
		GameObject upgrade = Button("GUIButtonUpgrade", select, new Vector3(0, 40, 0), new Vector2(40, 40));
		TextMesh upgradePrice = Build.TextOn("Price", upgrade, new Vector3(0, -25, -0.5f));
		// The NotActive cover is Vector2.one in the button's scaled units, so it covers the whole
		// 40x40 button.
		GameObject upgradeOff = Build.Quad("NotActive", upgrade, new Vector3(0, 0, 0.5f), Vector2.one);
		GUIButtonUpgrade btnUpgrade = Build.Add<GUIButtonUpgrade>(upgrade, b =>
		{
			// Every call of UpgradeIcon builds a new prefab; here one is made for the upgrade
			// button to instance.
			b._IconUpgrade = UpgradeIcon();
			b._TextUpgradePrice = upgradePrice.gameObject;
			b._MeshObjNotActive = upgradeOff.GetComponent<MeshRenderer>();
			// DialogScaleInOut is kept visible on awake, so it serves as the button's shake and
			// not to hide it.
			b._ScaleShake = Build.Add<DialogScaleInOut>(upgrade, d => d._HideOnAwake = false);
		});
		GameObject sell = Button("GuiButtonSell", select, new Vector3(0, -40, 0), new Vector2(40, 40));
		TextMesh sellPrice = Build.TextOn("Price", sell, new Vector3(0, -25, -0.5f));
		GameObject sellProgress = Build.Quad("Progress", sell, new Vector3(0, 0, 0.5f), Vector2.one);
		ProgressRing ring = ProgressRing("ProgressRing", sell);
		// The sell effect is built as an FxManager-style template and handed to the sell button.
		GameObject sellFx = Prefabs.Fx("FXTowerSell");
		GuiButtonSell btnSell = Build.Add<GuiButtonSell>(sell, b =>
		{
			b.FxTowerSell = sellFx;
			b._TextSellPrice = sellPrice.gameObject;
			b._MeshUpgradeProgress = sellProgress.GetComponent<MeshRenderer>();
			b._ProgressRing = ring;
			b._ScaleShake = Build.Add<DialogScaleInOut>(sell, d => d._HideOnAwake = false);
		});
		Build.Add<GUIMenuTowerSelect>(select, m =>
		{
			m._BtnUpgrade = btnUpgrade;
			m._BtnSell = btnSell;
			// Upgrade (y 40) and sell (y -40) are 40-high buttons, so together they span -60 to
			// 60. That is the 120 height of _TowerMenuSize.
			m._iPodScale = 1;
			m._TowerMenuSize = new Vector2(80, 120);
			m._TowerOffset = new Vector2(0, 20);
		});

		// At z 20 the tower menus lie further back than the HUD buttons at z 10.
		GameObject brain = Build.Go("GUIMenuTowerBrain", gui, new Vector3(0, 0, 20));
		GameObject thinking = Build.Quad("ThinkingIcon", brain, Vector3.zero, new Vector2(24, 24));
		foreach (KeyValuePair<string, GameObject> tower in towers)
		{
			// One research button per tower kind, named like the icons ("BrainTowerRed"). All are
			// built at the menu's origin.
			FastGUITextureC research = FastQuad("Brain" + tower.Key.Replace(" ", ""), brain, Vector3.zero, new Vector2(40, 40), true);
			FastQuad("Tower-off", research.gameObject, new Vector3(0, 0, 0.5f), new Vector2(40, 40), false);
			Build.Text("Price", research.gameObject, new Vector3(0, -25, -0.5f));
			Build.Add<ScaleShake>(research.gameObject);
			// AvailableTower is the same prefab object as that kind's icon has, which lets
			// GUICamera match the two.
			Build.Add<GuiButtonBrainTower>(research.gameObject, b => b.AvailableTower = tower.Value);
		}
		Build.Add<GUIMenuTowerBrain>(brain, m => m._ThinkingIcon = thinking);
	}

	private static ProgressRing ProgressRing(string name, GameObject parent)
	{
		// The ring sits slightly in front (z -0.2) of the button it is parented to.
		GameObject go = Build.Go(name, parent, new Vector3(0, 0, -0.2f));
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = name, mainTexture = Build.Tex("Ring") };
		return Build.Add<ProgressRing>(go, r => r._Radius = 22);
	}

	// The icon left over a tower while it upgrades (its progress ring), made by GUIButtonUpgrade.
	private static GameObject UpgradeIcon()
	{
		// The prefab takes the GUI layer, so the GUI camera's layer mask includes it. Active and
		// NotActive overlap at the centre, and the progress quad sits behind them.
		return Build.Prefab("GUIIconUpgrade", go =>
		{
			go.layer = Build.LayerGUI;
			GameObject on = Build.Quad("Active", go, Vector3.zero, new Vector2(40, 40));
			GameObject off = Build.Quad("NotActive", go, Vector3.zero, new Vector2(40, 40));
			GameObject progress = Build.Quad("Progress", go, new Vector3(0, 0, 0.5f), new Vector2(40, 40));
			TextMesh price = Build.Text("Price", go, new Vector3(0, -25, -0.5f));
			ProgressRing ring = ProgressRing("ProgressRing", go);
			ScaleShake shake = Build.Add<ScaleShake>(go);
			AudioSource sfx = Build.Audio(go, "UpgradePressed");
			Build.Add<GUIIconUpgrade>(go, i =>
			{
				i._ScaleShake = shake;
				i._TextUpgradePrice = price.gameObject;
				i._MeshObjActive = on.GetComponent<MeshRenderer>();
				i._MeshObjNotActive = off.GetComponent<MeshRenderer>();
				i._MeshUpgradeProgress = progress.GetComponent<MeshRenderer>();
				i._ProgressRing = ring;
				i._SfxPressed = sfx;
			});
		});
	}

	// Pause: resume, restart (confirmed), quit to the planet (confirmed), music on / ambient only / mute,
	// full screen (the last button: the game drops it where there is no full screen to switch).
	private static DialogPauseMenu PauseMenu(GameObject gui)
	{
		GameObject go = Build.Go("DialogPauseMenu", gui, new Vector3(0, 0, 5));
		Build.Quad("Image", go, new Vector3(0, 0, 0.5f), new Vector2(240, 300));
		// Every button is 160x44, centred on the dialog, and returns its collider for the dialog's
		// button list.
		Collider Btn(string name, float y, string label)
		{
			GameObject b = Build.Quad(name, go, new Vector3(0, y, -0.5f), new Vector2(160, 44), false, true);
			Build.Text("Label", b, new Vector3(0, 0, -0.5f), label);
			return b.collider;
		}
		Build.Text("Title", go, new Vector3(0, 130, -0.5f), "Paused");
		// Buttons run 50 units apart from 85 down to -115. Their order in the array fixes their
		// indices: index 3 is the music button that gets the marks below, and full screen is last.
		Collider[] buttons = { Btn("ButtonResume", 85, "Resume"), Btn("ButtonReset", 35, "Restart"), Btn("ButtonQuit", -15, "Quit"),
			Btn("ButtonNoMusic", -65, "Music"), Btn("ButtonFullScrMac", -115, "Full screen") };
		// The marks are in the music button's scaled units: x -0.3 of 160 is -48, and 0.2 by 0.8
		// of 160x44 is 32 by 35.2.
		GameObject noMusic = Build.Quad("NoMusic", buttons[3].gameObject, new Vector3(-0.3f, 0, -0.5f), new Vector2(0.2f, 0.8f));
		GameObject noSound = Build.Quad("NoSound", buttons[3].gameObject, new Vector3(0.3f, 0, -0.5f), new Vector2(0.2f, 0.8f));
		DialogPauseMenu dialog = Build.Add<DialogPauseMenu>(go, d =>
		{
			d._Buttons = buttons;
			d._IsModal = true;
			d._BtnNoMusicRenderer = noMusic.GetComponent<MeshRenderer>();
			d._BtnNoSoundRenderer = noSound.GetComponent<MeshRenderer>();
			d._SfxBtnResumePressed = Build.Audio(go, "BtnResume");
			d._SfxBtnQuitPressed = Build.Audio(go, "BtnQuit");
			d._SfxBtnRestartPressed = Build.Audio(go, "BtnRestart");
			d._SfxBtnMusicPressed = Build.Audio(go, "BtnMusic");
		});
		// The dialog is saved inactive; DialogManager finds and shows it.
		go.SetActiveRecursively(false);
		return dialog;
	}

	// The end of the stage: gems won one by one, the perfect or fail icon, the points counted up, the hi-score;
	// "ButtonNext" and "ButtonReset" work once the pop-up clip has ended (EvPopUpEnd).
	private static DialogEndGame EndGameDialog(GameObject gui)
	{
		GameObject go = Build.Go("DialogEndGame", gui, new Vector3(0, 0, 5));
		// The next and restart sounds hang on this object, which is a sibling of the dialog and
		// not its child. The loop below that hides the dialog's children leaves it active.
		GameObject sounds = Build.Go("DialogEndGameSounds", gui);
		// The pop-up clip fires EvPopUpEnd at 0.5, its last moment, which is when the dialog's
		// buttons start to work.
		Build.Anim(go, false, Build.Clip("DlgEndGamePopUp", 0.5f, (0.5f, "EvPopUpEnd")), Build.Clip("DlgEndGameShake", 0.5f));
		GameObject won = Build.Go("BackgroundWon", go);
		Build.Quad("Image", won, new Vector3(0, 0, 0.5f), new Vector2(280, 400));
		Build.Text("Title", won, new Vector3(0, 170, -0.5f), "Stage complete!");
		GameObject lost = Build.Go("BackgroundLost", go);
		Build.Quad("Image", lost, new Vector3(0, 0, 0.5f), new Vector2(280, 400));
		Build.Text("Title", lost, new Vector3(0, 170, -0.5f), "The jellies took all the gems!");
		GameObject fail = Build.Quad("FailIcon", lost, new Vector3(0, 60, -0.5f), new Vector2(120, 80));
		Build.Anim(fail, false, Build.Clip("FailStamp", 0.5f));
		Build.Text("Label", fail, new Vector3(0, 0, -0.5f), "Failed");
		GameObject perfect = Build.Quad("PerfectIcon", go, new Vector3(90, 150, -0.5f), new Vector2(60, 60));
		Build.Text("Label", perfect, new Vector3(0, 0, -0.5f), "Perfect!");
		GUICtrlAnim perfectAnim = Build.Add<GUICtrlAnim>(perfect);
		GameObject glow = Build.Quad("Poswiata", go, new Vector3(0, 150, 0.2f), new Vector2(120, 120));
		GameObject fx = Build.Go("FxWon", go);
		fx.AddComponent<ParticleEmitter>();
		GameObject newHiScore = Build.Quad("NewHiScore", go, new Vector3(90, -110, -0.5f), new Vector2(60, 30));
		Build.Text("Label", newHiScore, new Vector3(0, 0, -0.5f), "New hi-score!");
		DialogScaleInOut newHiScoreInOut = Build.Add<DialogScaleInOut>(newHiScore);
		GameObject rank = Build.Go("StageRank", go, new Vector3(0, -150, -0.5f));
		TextMesh rankText = Build.Text("Rank", rank, Vector3.zero);
		GUILeaderboardRank stageRank = Build.Add<GUILeaderboardRank>(rank, r => { r._TextMesh = rankText; r._InitText = "Rank: "; });
		GameObject winSound = Build.Go("SfxWinBackground", go);
		// The win music loops until SoundEffects fades it; fading in on awake is off.
		Build.Audio(winSound, "WinBackground", 5).loop = true;
		SoundEffects winBackground = Build.Add<SoundEffects>(winSound, e =>
		{
			e._FadeInOnAwake = false;
			e._FadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
			e._FadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);		// read at the share of the fade still left
		});
		GameObject points = Build.Go("Points", go, new Vector3(0, -30, -0.5f));
		TextMesh namePoints = Build.Text("NamePoints", points, new Vector3(-60, 0, 0));
		TextMesh textPoints = Build.Text("Points", points, new Vector3(80, 0, 0));
		TextMesh nameTotal = Build.Text("NameTotalPoints", points, new Vector3(-60, -70, 0));
		TextMesh total = Build.Text("TotalPoints", points, new Vector3(80, -70, 0));
		TextMesh hiScore = Build.Text("HiScore", go, new Vector3(80, -130, -0.5f));
		// Ten crystals, 24 apart: i = 0 is at -108 and i = 9 at 108. With 20-wide quads that
		// leaves a 4-unit gap, centred on the dialog.
		GameObject[] crystals = new GameObject[10];
		for (int i = 0; i < crystals.Length; i++)
		{
			crystals[i] = Build.Quad("Gem" + (i + 1), go, new Vector3(-108 + 24 * i, 110, -0.5f), new Vector2(20, 20));
			Build.Audio(crystals[i], "GemWon");
		}
		// The collider order, next then reset, is the order handed to _Buttons below.
		Collider next = Build.Quad("ButtonNext", go, new Vector3(65, -175, -0.5f), new Vector2(100, 40), false, true).collider;
		Build.Text("Label", next.gameObject, new Vector3(0, 0, -0.5f), "Next");
		Collider reset = Build.Quad("ButtonReset", go, new Vector3(-65, -175, -0.5f), new Vector2(100, 40), false, true).collider;
		Build.Text("Label", reset.gameObject, new Vector3(0, 0, -0.5f), "Retry");
		foreach (Transform child in go.transform) child.gameObject.SetActiveRecursively(false);	// saved hidden: GUICamera deactivates only the root
		return Build.Add<DialogEndGame>(go, d =>
		{
			d._Buttons = new[] { next, reset };
			d._IsModal = true;
			d._PerfectIcon = perfectAnim;
			d._BackgroundWon = won;
			d._BackgroundLost = lost;
			d._FailIcon = fail;
			d._Poswiata = glow;
			d._FxWon = fx;
			d._NewHiScore = newHiScoreInOut;
			d._StageRank = stageRank;
			d._SfxPerfectIcon = Build.Audio(go, "Perfect");
			d._SfxArcadePoints = Build.Audio(go, "ArcadePoints");
			d._SfxWinBackground = winBackground;
			d._SfxButtonNextPressed = Build.Audio(sounds, "BtnNext");
			d._SfxButtonRestartPressed = Build.Audio(sounds, "BtnRestart");
			d._SfxNewHiScore = Build.Audio(go, "NewHiScore");
			d._SfxGlobalScore = Build.Audio(go, "GlobalScore");
			// GemGreen and GemNew are the two textures the dialog draws its won gems with.
			d._GemTexture = (Texture2D)Build.Tex("GemGreen");
			d._NewGemTexture = (Texture2D)Build.Tex("GemNew");
			d._AnimShowingPoints = AnimationCurve.Linear(0, 0, 1, 1);
			d._TextHiScore = hiScore;
			d._TextNamePoints = namePoints;
			d._TextPoints = textPoints;
			d._TextTotalPoints = total;
			d._TextNameTotalPoints = nameTotal;
			// Points count up over 0.5 along the linear curve _AnimShowingPoints.
			d._TimeShowingPoints = 0.5f;
			// Each of these text arrays holds one message, for the easy-mode offer and for the
			// tactics hint.
			d._GeneralTextEasyMode = new[] { "This stage is tough. Want to try an easier version?" };
			d._GeneralTextChangeTactics = new[] { "Try other towers, or build them nearer the pool." };
			d._GreenCrystals = crystals;
		});
	}

	// Help on a new monster, tower or bonus: one image per MenuHelp.EUnlockHelp, closed by a tap ("Ekran").
	private static DialogTutorial TutorialDialog(GameObject gui)
	{
		// The dialog sits at z 4, between the pause dialog (5) and confirm (3).
		GameObject go = Build.Go("DialogTutorial", gui, new Vector3(0, 0, 4));
		// "Ekran" is a full 320x480 collider, so a tap anywhere closes the help, and it is the
		// dialog's only button.
		Collider screen = Build.Quad("Ekran", go, Vector3.zero, new Vector2(320, 480), false, true).collider;
		GameObject images = Build.Go("HelpImages", go, new Vector3(0, 0, -0.5f));
		List<DialogTutorial.TutorialData> help = new List<DialogTutorial.TutorialData>();
		// Every EUnlockHelp value except HELP_UNLOCK_NOTHING gets an image named by the value, all
		// stacked at the origin. An enum holding only that value leaves _Tutorial empty.
		foreach (MenuHelp.EUnlockHelp id in System.Enum.GetValues(typeof(MenuHelp.EUnlockHelp)))
			if (id != MenuHelp.EUnlockHelp.HELP_UNLOCK_NOTHING)
				help.Add(new DialogTutorial.TutorialData { _TutorialID = id, _TutorialObject = Build.Quad(id.ToString(), images, Vector3.zero, new Vector2(280, 360)) });
		// _Ekran and _Buttons refer to the same screen quad, one as its object and one as its
		// collider.
		DialogTutorial dialog = Build.Add<DialogTutorial>(go, d =>
		{
			d._Buttons = new[] { screen };
			d._IsModal = true;
			d._Ekran = screen.gameObject;
			d._HelpImages = images;
			d._Tutorial = help.ToArray();
		});
		// The tutorial is built hidden like the other dialogs.
		go.SetActiveRecursively(false);
		return dialog;
	}
}
