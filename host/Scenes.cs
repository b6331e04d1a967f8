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
		RegisterDownloads();
	}
	static partial void RegisterMenus();
	static partial void RegisterStage();
	static partial void RegisterDownloads();
	static partial void StageStatus(List<string> lines);

	// (or another first scene: the start's optional argument, e.g. Downloader)
	public static void LoadFirst(string name = First)
	{
		if (StandInDriver.HasScene(name)) StandInDriver.LoadScene(name);
		else StandInDriver.Print("no scene " + name + " is built");
	}

	// Lines that `show` adds about the running stage.
	public static IEnumerable<string> Status()
	{
		List<string> lines = new List<string>();
		StageStatus(lines);
		return lines;
	}
}
