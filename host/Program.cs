// The start: builds the first scene and runs the game, one typed command a line (see README.md).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.RegisterAll();
		Scenes.LoadFirst(args.Length > 0 ? args[0] : Scenes.First);
		string line;
		while (!StandInDriver.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			if (!Commands.Run(line)) break;
		}
		// as the app quits: OnApplicationQuit to every script, then every object is destroyed (OnDestroy saves some counts)
		StandInDriver.SendToAll("OnApplicationQuit", null);
		StandInDriver.Reset();
		return 0;
	}
}
