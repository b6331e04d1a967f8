// "Progress" (the saved gems as stars: one constellation of ten stars per gameplay stage) and "EndGame" (the finale
// after the last stage: the landing of the fleet, the photo, the credits and the way back to the menu).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the Progress scene: a sky of constellations, the health pool with its row of ten
	/// gems, and the back button. All of these are handed to one StarsManager, together with its
	/// effects, sounds and curves.
	/// </summary>
	private static void BuildProgress()
	{
		Camera cam = Build.Camera("Main Camera", null, new Vector3(0, 0, -100), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		AspectFit(cam);

		// the sky: 18 constellations (3 columns, 6 rows) of 10 stars each, 180 gems in all
		int numConstellations = StagesNames.NumGameplayStages();
		// There is one constellation per gameplay stage, so the sky's size follows
		// StagesNames.NumGameplayStages.
		StarsManager.Constellation[] sky = new StarsManager.Constellation[numConstellations];
		for (int c = 0; c < numConstellations; c++)
		{
			// Constellations sit in three columns 100 apart and in rows 60 apart from the top. For
			// index 7: column 7 % 3 = 1 and row 7 / 3 = 2, so x = 0 and y = 200 - 120 = 80. The z
			// of 10 puts the sky behind the pool at 0 and the button at -10.
			GameObject lines = Build.Quad("Constellation" + (c + 1), null, new Vector3(-100 + 100 * (c % 3), 200 - 60 * (c / 3), 10), Vector2.one);
			StarProgress[] stars = new StarProgress[10];
			for (int s = 0; s < stars.Length; s++)
			{
				// Ten stars 36 degrees apart make one full turn on an ellipse 35 wide and 22 high.
				// Star 0 lands at (35, 0) and star 5, at 180 degrees, at (-35, 0).
				float a = s * 36 * Mathf.Deg2Rad;
				stars[s] = Build.Add<StarProgress>(Build.Quad("Star" + (s + 1), lines, new Vector3(35 * Mathf.Cos(a), 22 * Mathf.Sin(a), 0), new Vector2(8, 8)));
			}
			sky[c] = new StarsManager.Constellation { _Stars = stars, _Constallation = lines };
		}

		// the health pool the newly saved gems fly from
		GameObject pool = Build.Go("HealthPool", null, new Vector3(0, -170, 0));
		Build.Quad("Image", pool, new Vector3(0, 0, 1), new Vector2(120, 60));
		ParticleEmitter poolFx = Build.Add<ParticleEmitter>(Build.Go("PoolFx", pool));
		GameObject gemsHolder = Build.Go("Gems", pool);
		GameObject[] gems = new GameObject[10];
		for (int g = 0; g < gems.Length; g++)
		{
			// The gems run from x -45 to 45, 10 apart, centred on the pool. At z -1 they sit in
			// front of the pool's image at z 1.
			gems[g] = Build.Quad("Gem" + (g + 1), gemsHolder, new Vector3(-45 + 10 * g, 0, -1), new Vector2(10, 10));
			gems[g].AddComponent<TrailRenderer>();
		}
		GameObject back = Build.Quad("ButtonBack", null, new Vector3(-125, 205, -10), new Vector2(50, 40), false, true);
		// The same back collider also goes to StarsManager below, so both scripts watch one
		// button.
		Build.Add<GUIBtnProgressBack>(back, b => b._Collider = back.collider);
		GameObject sounds = Build.Go("ProgressSounds");
		Build.Add<StarsManager>(Build.Go("StarsManager"), m =>
		{
			m._Constellastions = sky;
			m._HealthPool = pool;
			m._HealthpoolEmitters = new[] { poolFx };
			m._Gems = gems;
			m._AnimMoveGemInPool = AnimationCurve.Linear(0, 0, 1, 1);
			m._FxShootGem = Build.Go("FxShootGem");
			Build.Add<ParticleEmitter>(m._FxShootGem);
			m._FxGemExplosion = Build.Go("FxGemExplosion");
			Build.Add<ParticleEmitter>(m._FxGemExplosion);
			m._MinMaxScale = new Vector2(0.4f, 0.7f);
			// The three axes share one curve instance, so a change made through any one of these
			// fields changes all three.
			m._AnimFlyXGemToStars = m._AnimFlyYGemToStars = m._AnimFlyZGemToStars = AnimationCurve.Linear(0, 0, 1, 1);
			m._AnimFlyGemScale = AnimationCurve.Linear(0, 1, 1, 0.5f);
			m._SfxGemExplosion = Build.Audio(sounds, "SfxGemExplosion");
			m._SfxConstellationUnlocked = Build.Audio(sounds, "SfxConstellationUnlocked");
			m._ButtonBack = back.collider;
		});
	}

	/// <summary>
	/// Builds the finale scene: the fleet, planet and monsters, the congratulations, the hidden
	/// credits dialog with its way back, and AnimEndGame, whose two clips drive the scene through
	/// their events.
	/// </summary>
	private static void BuildEndGame()
	{
		Camera cam = Build.Camera("Main Camera", null, new Vector3(0, 0, -100), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		AspectFit(cam);
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));

		GameObject bgr = Build.Quad("EndGameBgr", null, new Vector3(0, 0, 50), new Vector2(320, 480));
		GameObject planet = Build.Quad("Diploglob", null, new Vector3(0, -60, 20), new Vector2(240, 240));
		GameObject ships = Build.Go("Ships", null, new Vector3(0, 120, 10));
		// Three ships 80 apart (x -80, 0, 80) hang under the Ships holder, each with its own
		// MoveMaterialOffset.
		for (int i = 0; i < 3; i++) Build.Add<MoveMaterialOffset>(Build.Quad("Ship" + (i + 1), ships, new Vector3(-80 + 80 * i, 0, 0), new Vector2(50, 25)));
		GameObject[] monsters = new GameObject[3];
		// Three monsters at x -60, 0 and 60, at z 5, which is in front of the planet at z 20.
		for (int i = 0; i < monsters.Length; i++) monsters[i] = Build.Quad("Monster" + (i + 1), null, new Vector3(-60 + 60 * i, 40, 5), new Vector2(30, 30));
		// The steam starts with emission off and is handed to AnimEndGame as _PlanetSteam.
		ParticleEmitter steam = Build.Add<ParticleEmitter>(Build.Go("PlanetSteam", planet), e => e.emit = false);
		GameObject guiBgr = Build.Quad("GUIBackground", null, new Vector3(0, 0, -5), new Vector2(320, 480));
		// the congratulations: scaled away until the photo flash bounces them in (then out as the picture darkens)
		GameObject anim = Build.Go("AnimEndGame");
		GameObject congrats = Build.Go("TextCongrats", anim, new Vector3(0, 180, -6));
		congrats.transform.localScale = Vector3.zero;
		Build.Text("Text", congrats, Vector3.zero, "Congratulations! The planet is safe.");
		ParticleEmitter fxCongrats = Build.Add<ParticleEmitter>(Build.Go("FXCongrats", congrats), e => e.emit = false);

		// the credits, active once the photo is taken: they scroll by themselves, and the way back shows after a while
		GameObject dialog = Build.Go("EndGameDialog", null, new Vector3(0, 0, -10));
		KineticScroll scroll = CreditsScroll(dialog, new Vector2(300, 340));
		Build.Add<EndGameCredits>(dialog, c => c.AutoScrollSpeed = 30);
		GameObject confirm = ConfirmDialog(new Vector3(0, -150, -50), "Start a new game? Hi-scores and achievements are kept.");
		DialogManager manager = Build.Add<DialogManager>(Build.Go("DialogManager"), m => m._Dialogs = new TDialog[] { confirm.GetComponent<DialogConfirm>() });
		// The confirm dialog is registered with the DialogManager first and then deactivated, so
		// it starts hidden.
		confirm.SetActiveRecursively(false);
		GameObject backBtn = Build.Quad("ButtonBackToMainMenu", dialog, new Vector3(110, -205, -1), new Vector2(80, 34), false, true);
		Build.Audio(backBtn, "SfxButtonPress");
		Build.Add<EndGameBackToMainMenu>(backBtn, b =>
		{
			b._MeshRenderer = backBtn.GetComponent<MeshRenderer>();
			b._MinScroll = 60;
			b._Credits = scroll;
			b._DialogManager = manager;
		});
		// This is deactivated only after the back button is wired, so the whole credits dialog,
		// with its scroll and button, starts hidden.
		dialog.SetActiveRecursively(false);

		// the finale's animation: the fleet arrives, the planet shakes off its monsters and steams; the photo
		// flash then shows the congratulations, darkens the picture and starts the credits
		GameObject sounds = Build.Go("EndGameSounds");
		AnimationClip flash = Build.Clip("PhotoFlash", 3, (1, "EvCongratsBoingEnd"), (2, "EvEndCongrats"), (3, "EvEndDarkening"));
		// The curve on the TextCongrats child scales the text from 0 to an overshoot of 1.2 at 0.7
		// s, settles to 1 at 1 s (the EvCongratsBoingEnd event), holds until 2 s and is back to 0
		// at 2.5 s, before the darkening event at 3 s. The path must match the child's name under
		// AnimEndGame.
		Build.Scale(flash, "TextCongrats", new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.7f, 1.2f, 0, 0), new Keyframe(1, 1, 0, 0), new Keyframe(2, 1, 0, 0), new Keyframe(2.5f, 0, 0, 0)));
		// The EndGame clip runs 9 s with events at 3, 4, 5, 7 and 9 s. PhotoFlash is the second
		// clip of the same Animation.
		Build.Anim(anim, true, Build.Clip("EndGame", 9, (3, "EvShipsArrived"), (4, "EvStartShaking"), (5, "EvEnableMonsters"), (7, "EvShakingOver"), (9, "EvEndAnimation")), flash);
		Build.Add<AnimEndGame>(anim, a =>
		{
			a._PhotoSound = Build.Audio(sounds, "SfxPhoto");
			a._SoundThrowMonsters = Build.Audio(sounds, "SfxThrowMonsters");
			a._SoundChalwaInwazja = Build.Audio(sounds, "SfxChalwaInvasion", 3);
			a._SoundSteam = Build.Audio(sounds, "SfxSteam", 2);
			a._Diploglob = planet;
			a._EndGameDialog = dialog;
			a._EndGameBgr = bgr;
			a._PlanetSteam = steam;
			a._Ships = ships;
			a._GUIBackground = guiBgr;
			a._GUITextCongrats = congrats;
			a._BtnBackToMainMenu = backBtn.collider;
			a._Monsters = monsters;
			a._FXCongrats = fxCongrats;
		});
	}
}
