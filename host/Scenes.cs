// The scenes of the game, built in code: one builder per scene name, as Unity's scene files would hold them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string First = "Title";

	public static void RegisterAll()
	{
		RegisterBoot();
		RegisterMenus();
		RegisterStage();
	}
	static partial void RegisterMenus();
	static partial void RegisterStage();
	static partial void StageStatus(List<string> lines);

	public static void LoadFirst()
	{
		if (StandInDriver.HasScene(First)) StandInDriver.LoadScene(First);
		else StandInDriver.Print("no scene is built yet");
	}

	// Lines that `show` adds about the running stage.
	public static IEnumerable<string> Status()
	{
		List<string> lines = new List<string>();
		StageStatus(lines);
		return lines;
	}
}
