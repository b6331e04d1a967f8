// "Planeta": the stage-select planet. The planet (StageSelector, DragRotateC) carries one PlanetStageIcon per stage,
// the start-stage panel shows the selected stage, and the first visit plays the landing intro and its stories.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The planet's stages in icon order: stage number, the stages its completion unlocks, the perfect stages
	// needed before it can be played, and whether unlocking it tells a story. The campaign runs 1.0 to 6.3;
	// the bonus and tower stages branch off where their power-up or tower first appears and wait for perfects.
	private static readonly (int nr, int[] unlocks, int perfects, bool story)[] s_PlanetStages =
	{
		(10, new[] { 11 }, 0, false), (11, new[] { 12 }, 0, false), (12, new[] { 13 }, 0, false), (13, new[] { 21, 71 }, 0, false),
		(21, new[] { 22 }, 0, true), (22, new[] { 23 }, 0, false), (23, new[] { 31, 74 }, 0, false),
		(31, new[] { 32 }, 0, true), (32, new[] { 33, 75 }, 0, false), (33, new[] { 41 }, 0, false),
		(41, new[] { 42, 72, 78 }, 0, true), (42, new[] { 43, 76 }, 0, false), (43, new[] { 44 }, 0, false), (44, new[] { 51 }, 0, false),
		(51, new[] { 52, 77 }, 0, true), (52, new[] { 53 }, 0, false), (53, new[] { 61 }, 0, false),
		(61, new[] { 62, 73 }, 0, true), (62, new[] { 63 }, 0, false), (63, new[] { 101 }, 0, false),
		(71, new int[0], 2, false), (74, new int[0], 4, false), (75, new int[0], 5, false), (72, new int[0], 7, false),
		(78, new int[0], 7, false), (76, new int[0], 8, false), (77, new int[0], 10, false), (73, new int[0], 12, false),
		(101, new[] { 102 }, 14, false), (102, new[] { 103 }, 15, false), (103, new int[0], 16, false),
		(100, new int[0], 0, false),
	};
	/// <summary>
	/// One radius sizes the planet's collider, the 220-wide Diploglob quad, the distance of every
	/// icon from the centre and the obelisk's offset.
	/// </summary>
	private const float PlanetRadius = 110;

	/// <summary>
	/// Builds the Planeta scene. The planet object carries the collider, rigidbody, drag, icons,
	/// CinematicScreen and StageSelector. StageSelector is handed the ship, parachuter, buttons,
	/// icon manager and start panel, and AnimEnterPlanet on the root is handed the selector.
	/// </summary>
	private static void BuildPlanet()
	{
		Camera cam = Build.Camera("Main Camera", null, new Vector3(0, 0, -500), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		AspectFit(cam);
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));
		Build.Add<PlanetNebula>(Build.Quad("Nebula", null, new Vector3(0, 0, 500), new Vector2(700, 700)), n => n.RotateZSpeed = 0.05f);

		// the planet's root plays the landing intro; the planet itself turns (drag, or to a selected icon)
		GameObject root = Build.Go("PlanetRoot", null, new Vector3(0, 30, 0));
		GameObject planet = Build.Go("Planet", root);
		planet.AddComponent<SphereCollider>().radius = PlanetRadius;
		Rigidbody body = planet.AddComponent<Rigidbody>();
		body.useGravity = false;
		// With gravity off, only this drag slows a spin.
		body.angularDrag = 1.5f;		// a flick turns it for a moment
		Build.Audio(planet, "SfxPlanetSpin");
		DragRotateC drag = Build.Add<DragRotateC>(planet);
		GameObject diploglob = Build.Quad("Diploglob", planet, Vector3.zero, new Vector2(2 * PlanetRadius, 2 * PlanetRadius));
		AnimationClip take = Build.Clip("Take 001", 4);
		take.wrapMode = WrapMode.Loop;
		Build.Anim(diploglob, true, take);
		GameObject ship = Build.Quad("SpaceShipKiwi", root, new Vector3(0, 180, -150), new Vector2(60, 30));
		Build.Add<MoveMaterialOffset>(ship);
		GameObject parachuter = Build.Quad("Parachuter", root, new Vector3(0, 140, -150), new Vector2(20, 30));

		// the stage icons on the planet's surface, with the obelisk pointing at the furthest open stage
		GameObject obelisk = Build.Go("ObeliskHolder", planet);
		// The obelisk is drawn 8 units beyond the planet's near surface along -z. Each icon's
		// _ObeliskRotation turns -z onto that icon's direction, so rotating the holder puts the
		// obelisk over a chosen icon.
		Build.Quad("Obelisk", obelisk, new Vector3(0, 0, -PlanetRadius - 8), new Vector2(10, 30));
		GameObject iconPrefab = Build.Prefab("StageIcon", go =>
		{
			// Each icon carries six state quads, one per look. Each quad is tagged PlanetIcon and
			// has its own collider and a GUICtrlAnim that starts disabled.
			foreach (string ico in new[] { "ico01_completed", "ico02_available", "ico03_notavailable", "ico04_perfect", "ico05_wait_for_perfect", "ico06_tutorial" })
			{
				GameObject i = Build.Quad(ico, go, Vector3.zero, new Vector2(24, 24));
				i.tag = "PlanetIcon";
				i.AddComponent<SphereCollider>().radius = 0.5f;
				Build.Add<GUICtrlAnim>(i, a => { a._Delay = -1; a._ShowTime = 0.5f; a.enabled = false; });
			}
		});
		// Icons are keyed by stage number because unlock lists name stages that appear later in
		// the table. For example, 13 unlocks 71, which is created near the end.
		Dictionary<int, PlanetStageIcon> icons = new Dictionary<int, PlanetStageIcon>();
		for (int i = 0; i < s_PlanetStages.Length; i++)
		{
			var s = s_PlanetStages[i];
			// Longitude steps 40 degrees per icon, while latitude falls evenly from 55 degrees for
			// the first entry to -55 for the last. With 32 entries each step is 110 / 31, about
			// 3.55 degrees. Entry 0 gets lon 0 and lat 55.
			float lon = i * 40 * Mathf.Deg2Rad, lat = (55 - i * 110f / (s_PlanetStages.Length - 1)) * Mathf.Deg2Rad;
			// This is a unit direction. For entry 0 it is (0, sin 55, -cos 55), about (0, 0.82,
			// -0.57): on the upper half, facing -z toward the camera at z -500.
			Vector3 dir = new Vector3(Mathf.Sin(lon) * Mathf.Cos(lat), Mathf.Sin(lat), -Mathf.Cos(lon) * Mathf.Cos(lat));
			// The stage's file name serves as the icon's object name and builds the minimap
			// texture and story names. It is also what is matched against the downloadable list
			// and used to form the bundle URL.
			string name = StagesNames.GetStageFileName(s.nr);
			icons[s.nr] = Build.Add<PlanetStageIcon>(Build.Go(name, planet, dir * PlanetRadius), p =>
			{
				p.StageIcon = iconPrefab;
				p.StageNumber = s.nr;
				p._NumPerfectsToUnlock = s.perfects;
				p._ObeliskRotation = Quaternion.FromToRotation(Vector3.back, dir).eulerAngles;
				p._Minimap = (Texture2D)Build.Tex("Minimap" + name);
				// Only entries flagged for a story get one. Its title joins the stage name's lines
				// with spaces.
				p._Story = s.story ? Story("Story" + name, "New land: " + StagesNames.GetStageName(s.nr).Replace("\n", " ") + "!") : null;
				p._IsTutorial = s.nr == 10;
				p._IsDownloable = IsDownloadable(name);
				// Stages that are not downloadable get an empty URL instead of a bundle address.
				p._DownloadURL = p._IsDownloable ? BundleUrl(name) : string.Empty;
			});
		}
		// This second pass runs once every icon exists. It links each stage to the icons it
		// unlocks and back. An unlock number missing from the table would throw here. Stages 10
		// and 100 appear in no unlock list, so their _UnlockedByStage is never set.
		foreach (var s in s_PlanetStages)
		{
			icons[s.nr]._UnlockStages = System.Array.ConvertAll(s.unlocks, n => icons[n].gameObject);
			foreach (int n in s.unlocks) icons[n]._UnlockedByStage = icons[s.nr];
		}
		GameObject startHere = Build.Go("TextStartHere");
		Build.Text("Text", startHere, Vector3.zero, "Start here!");
		Build.Add<DialogBounceScaleInOut>(startHere, d => d._BounceAnim = AnimationCurve.Linear(0, 0, 1, 1));
		PlanetIconManager iconManager = Build.Add<PlanetIconManager>(Build.Go("IconManager"), m =>
		{
			m._TextStartHere = startHere;
			m._Obelisk = obelisk;
			m._PathOn = new Material(Shader.Find("Transparent/Diffuse")) { name = "PathOn" };
			m._SfxIconAppear = Build.Audio(m.gameObject, "SfxIconAppear");
			// The manager's icons follow the table order, not stage-number order.
			m._Icons = System.Array.ConvertAll(s_PlanetStages, s => icons[s.nr]);
		});

		// the buttons around the planet: back to the menu, next and previous stage
		GameObject back = Build.Quad("ButtonBack", null, new Vector3(-125, 205, -300), new Vector2(50, 40), false, true);
		Build.Add<GUIBtnLoadScene>(back, b => { b._StageName = "MainMenu3D"; b._Collider = back.collider; });
		GameObject next = Build.Quad("ButtonNextStage", null, new Vector3(140, 30, -300), new Vector2(36, 50), false, true);
		// The next, previous and play buttons share the PlanetButton tag.
		next.tag = "PlanetButton";
		Build.Add<GUISelectNextPrevStage>(next, g => g._SelectNextStage = true);
		GameObject prev = Build.Quad("ButtonPrevStage", null, new Vector3(-140, 30, -300), new Vector2(36, 50), false, true);
		prev.tag = "PlanetButton";
		Build.Add<GUISelectNextPrevStage>(prev, g => g._SelectNextStage = false);

		StartStageButton startStage = StartStagePanel(new Vector3(0, -165, -300));
		Build.Add<PlanetStoryPlayer>(Build.Go("PlanetStoryPlayer", null, new Vector3(0, 30, -350)), p =>
		{
			p._SfxStoryShow = Build.Audio(p.gameObject, "SfxStoryShow");
			p._SfxStoryHide = Build.Audio(p.gameObject, "SfxStoryHide");
			p._SfxStoryClick = Build.Audio(p.gameObject, "SfxStoryClick");
		});
		GameObject saveAll = Build.Go("DialogSaveAllCrystals", null, new Vector3(0, 30, -320));
		Build.Text("Text", saveAll, Vector3.zero, "Save every crystal of a stage to make it perfect!");
		DialogFadeInOut saveAllDialog = Build.Add<DialogFadeInOut>(saveAll);

		// letterbox bars of the intro (CinematicScreen on the planet)
		DialogInOut[] bars = new DialogInOut[2];
		for (int i = 0; i < 2; i++)
		{
			float y = i == 0 ? 215 : -215;
			// Each bar starts at twice its final height and slides in to its final place. The top
			// bar goes from y 430 to 215; the bottom bar mirrors it from -430 to -215.
			GameObject bar = Build.Quad(i == 0 ? "CinematicBarTop" : "CinematicBarBottom", null, new Vector3(0, 2 * y, -400), new Vector2(320, 50));
			bars[i] = Build.Add<DialogMoveFromToLinear>(bar, d =>
			{
				d._PositionFrom = new Vector3(0, 2 * y, -400);
				d._PositionTo = new Vector3(0, y, -400);
				d._Anim = AnimationCurve.Linear(0, 0, 1, 1);
			});
		}
		Build.Add<CinematicScreen>(planet, c => c._Bars = bars);

		GameObject sounds = Build.Go("PlanetSounds");
		StageSelector selector = Build.Add<StageSelector>(planet, p =>
		{
			p._ClickRotation = AnimationCurve.Linear(0, 0, 1, 1);
			p.FxIconSelected = Build.Prefab("FxIconSelected", go => Build.Add<ParticleEmitter>(Build.Go("Sparks", go)));
			p._SpaceShipKiwi = ship;
			p._PlanetParachuter = parachuter;
			p._BackToMainMenu = back;
			p._ButtonNextStage = next;
			p._ButtonPrevStage = prev;
			p._Diploglob = diploglob;
			p._IconManager = iconManager;
			p._PlanetDragRotate = drag;
			p._StartStageDialog = startStage;
			p._SfxParachuter = Build.Audio(sounds, "SfxParachuter", 2);
			p._SfxChalwaKiwi = Build.Audio(sounds, "SfxChalwaKiwi", 3);
			p._SfxEnterPlanet = Build.Audio(sounds, "SfxEnterPlanet");
			p._SfxPlanetHello = Build.Audio(sounds, "SfxPlanetHello");
			p._SfxIconSelected = Build.Audio(sounds, "SfxIconSelected");
			p._SfxIconNotActive = Build.Audio(sounds, "SfxIconNotActive");
			p._SfxIconAppear = Build.Audio(sounds, "SfxIconAppear");
			p._DialogSaveAllCrystals = saveAllDialog;
			// The two intro stories are built as prefabs through Story, like the stage stories.
			p._IntroStory = new[] { Story("IntroStory1", "Kiwi's starship brings you to the Jelly Planet."), Story("IntroStory2", "Jelly monsters are after the planet's gems. Defend them!") };
		});
		// the landing: the ship arrives, the parachuter jumps and lands (the intro stories play there), the end
		Build.Anim(root, false, Build.Clip("EnterPlanet", 2, (0.2f, "EvEnterStarchip"), (0.4f, "EvEnterParachuter"), (0.6f, "EvParachuterLanded"), (1.6f, "EvEndAnimation")));
		Build.Add<AnimEnterPlanet>(root, a => a._Planet = selector);
	}

	// The panel under the planet: the selected stage's name, hi-score and rank, or why it is locked, and its start button.
	private static StartStageButton StartStagePanel(Vector3 pos)
	{
		// hidden until a stage is selected: its clips scale it in and out
		GameObject panel = Build.Go("StartStageButton", null, pos);
		// A zero scale hides the panel. Its fade-in clip scales it from 0 to 1 over 0.3 s and
		// fires EvEndAnimationFadeIn at the end; fade-out does the reverse.
		panel.transform.localScale = Vector3.zero;
		AnimationClip fadeIn = Build.Clip("ButStartStageFadeIn", 0.3f, (0.3f, "EvEndAnimationFadeIn")), fadeOut = Build.Clip("ButStartStageFadeOut", 0.3f, (0.3f, "EvEndAnimationFadeOut"));
		// The empty path animates the panel itself, not a child.
		Build.Scale(fadeIn, "", AnimationCurve.Linear(0, 0, 0.3f, 1));
		Build.Scale(fadeOut, "", AnimationCurve.Linear(0, 1, 0.3f, 0));
		Build.Anim(panel, false, fadeIn, fadeOut);
		GameObject play = Button("ButtonStartStage", panel, new Vector3(0, -40, 0), new Vector2(120, 36), "Play");
		play.tag = "PlanetButton";
		GameObject blink = Build.Quad("Blink", play, new Vector3(0, 0, -0.5f), new Vector2(130, 44));
		TextMesh rank = Build.Text("Rank", panel, new Vector3(0, 5, 0));
		GameObject macka = Build.Quad("Macka", panel, Vector3.zero, Vector2.one);
		RNS mackaPath = Build.Path("MackaPath", panel, new Vector3(-150, 60, 0), new Vector3(-100, 80, 0), new Vector3(-50, 70, 0), new Vector3(0, 60, 0));
		return Build.Add<StartStageButton>(panel, b =>
		{
			b._ButtonStartStage = Build.Add<DialogFadeInOut>(play);
			b._ButtonStartStageBlink = blink;
			b._COTxtStageName = Build.Text("StageName", panel, new Vector3(0, 45, 0));
			b._COStrTxtHiScore = Build.Text("HiScoreLabel", panel, new Vector3(-40, 22, 0), "Hi-Score:");
			b._COTxtHiScore = Build.Text("HiScore", panel, new Vector3(40, 22, 0));
			// The hi-score label and value start inactive.
			b._COStrTxtHiScore.gameObject.active = b._COTxtHiScore.gameObject.active = false;
			// Each lock reason sits at (0, -40), the play button's spot, so it shows in the
			// button's place. The out parameter hands its value text to the panel.
			b._TextNumPerfectToUnlock = LockReason("PerfectsToUnlock", panel, "Perfect stages needed:", out b._COTxtNumPerfectsToUnlock);
			b._TextStageToUnlock = LockReason("StageToUnlock", panel, "Finish this stage first:", out b._COTxtStageNameToUnlock);
			// The download reason has no value to fill in, so its text is discarded.
			b._TextStageDownload = LockReason("StageDownload", panel, "Download this stage from the News.", out TextMesh unused);
			b._GOMiniMap = Build.Quad("MiniMap", panel, new Vector3(-115, 10, 0), new Vector2(60, 60));
			b._TimeBlendStageMinimap = 0.4f;
			b._TextureStageLocked = (Texture2D)Build.Tex("MinimapLocked");
			b._MackaSelectora = Build.Add<Macka2Selector>(macka, m =>
			{
				m._Path = mackaPath;
				m._ShowTimeCurve = AnimationCurve.Linear(0, 0, 1, 1);
				m._ShapeCurve = AnimationCurve.Linear(0, 1, 1, 0);
			});
			b._GameCenterRank = Build.Add<GUILeaderboardRank>(rank.gameObject, r => { r._TextMesh = rank; r._InitText = "Rank: "; });
			b._SfxShow = Build.Audio(panel, "SfxPanelShow");
			b._SfxHide = Build.Audio(panel, "SfxPanelHide");
			b._SfxClick = Build.Audio(panel, "SfxClick");
			b._SfxStartStage = Build.Audio(panel, "SfxStartStage");
		});
	}

	// A lock reason in place of the start button: its label and the text the panel fills in; faded in and out.
	private static DialogFadeInOut LockReason(string name, GameObject panel, string label, out TextMesh value)
	{
		// This is the same position as the start button, which the reason replaces while a stage
		// is locked.
		GameObject go = Build.Go(name, panel, new Vector3(0, -40, 0));
		Build.Text("Label", go, new Vector3(0, 8, 0), label);
		value = Build.Text("Value", go, new Vector3(0, -8, 0));
		return Build.Add<DialogFadeInOut>(go);
	}

	// A planet story (prefab): its text, shown and dismissed with its fade clips, whose ends tell the story player.
	private static GameObject Story(string name, string text)
	{
		// Both clips last 0.5 s and fire their end events at 0.5 s.
		return Build.Prefab(name, go =>
		{
			Build.Quad("Image", go, new Vector3(0, 0, 1), new Vector2(280, 160));
			Build.Text("Text", go, Vector3.zero, text);
			Build.Add<PlanetStory>(go);
			Build.Anim(go, false, Build.Clip("PlanetStoryFadeIn", 0.5f, (0.5f, "EvAnimEndFadeIn")), Build.Clip("PlanetStoryFadeOut", 0.5f, (0.5f, "EvAnimEndFadeOut")));
		});
	}
}
