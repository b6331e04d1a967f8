// The scenes of the game, built in code: one builder per scene name, as Unity's scene files would hold them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string First = "Title";

	public static void RegisterAll()
	{
	}

	public static void LoadFirst()
	{
		if (StandInDriver.HasScene(First)) StandInDriver.LoadScene(First);
		else StandInDriver.Print("no scene is built yet");
	}

	// Lines that `show` adds about the running stage.
	public static IEnumerable<string> Status()
	{
		yield break;
	}
}
