// The extras: the debug console of the stages (Console: cheats, unlocks, the save, the bot's settings) and the
// pop-up of a new achievement in GUIpanel.
using UnityEngine;

public static partial class Scenes
{
	// A page of the achievement pop-up for each id JDAchievements awards (the page is named by the id).
	private static readonly (string id, string title)[] s_Achievements =
	{
		("JD_E01", "Won a stage with one kind of tower"), ("JD_E02", "Upgraded a tower to the top"), ("JD_E03", "Invented a tower"),
		("JD_E04", "A perfect stage without upgrades"), ("JD_E05", "Won a stage without losing a coin"), ("JD_E06", "Brought back 100 gems"),
		("JD_E07", "Collected 1000 coins"), ("JD_M01", "Ended a stage with 3000 coins"), ("JD_M02", "A general led 5 towers"),
		("JD_M03", "Twin towers joined"), ("JD_M04", "The crasher squashed 100 jellies"), ("JD_M05", "Tornadoes took 300 jellies"),
		("JD_M06", "Meteors hit 300 jellies"), ("JD_M07", "Slowed 30 jellies at once"), ("JD_M08", "Upgraded 15 towers at once"),
		("JD_M09", "Finished every stage"), ("JD_H01", "One shot hit 20 jellies"), ("JD_H02", "One beam hit 20 jellies"),
		("JD_H03", "Killed 30000 jellies"), ("JD_H04", "Saw the end of the story"), ("JD_S01", "Found every secret"),
		("JD_S02", "Spun the planet 10 times"), ("JD_S03", "Woke the sleepyhead 10 times"), ("JD_S04", "Watched the credits"),
		("JD_S05", "Won with one gem left"),
	};

	// The debug console of a stage. A tester's build ticks _ShowConsole (the start: JELLY_CONSOLE=1); in a
	// player's build it shows only while the bot is on (its settings are saved prefs).
	private static void StageConsole()
	{
		Build.Add<Console>(Build.Go("Console"), c => c._ShowConsole = System.Environment.GetEnvironmentVariable("JELLY_CONSOLE") == "1");
	}

	// DialogNewAchievement: awake from the start (it listens to JDAchievements), hidden by its DialogScaleInOut
	// until an award; it shows that award's page a while, then the next one waiting.
	private static void AchievementDialog(GameObject gui)
	{
		GameObject go = Build.Go("DialogNewAchievement", gui, new Vector3(0, 150, 2));
		Build.Quad("Image", go, new Vector3(0, 0, 0.5f), new Vector2(260, 70));
		Build.Text("Title", go, new Vector3(0, 20, -0.5f), "New achievement!");
		GameObject pages = Build.Go("Pages", go, new Vector3(0, -10, -0.5f));
		GameObject[] achievements = new GameObject[s_Achievements.Length];
		for (int i = 0; i < achievements.Length; i++)
		{
			achievements[i] = Build.Go(s_Achievements[i].id, pages);
			Build.Text("Text", achievements[i], Vector3.zero, s_Achievements[i].title);
		}
		DialogNewAchievement dialog = Build.Add<DialogNewAchievement>(go, d =>
		{
			d._Pages = pages;
			d._Achievements = achievements;
			d._SfxAchUnlocked = Build.Audio(go, "AchievementUnlocked");
		});
		dialog._DialogInOut = Build.Add<DialogScaleInOut>(go);
	}
}
