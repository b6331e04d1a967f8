// Test helper: a fresh game in its own data folder, run through the start's scene builders and commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
	protected readonly List<string> Log = new List<string>();
	private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "jelly-tests", Guid.NewGuid().ToString("N"));

	protected Game()
	{
		StandInDriver.Reset();
		StandInDriver.DataFolder = m_strFolder;
		StandInDriver.Output = Log.Add;
		Scenes.RegisterAll();
	}

	public void Dispose()
	{
		StandInDriver.Reset();
		try { Directory.Delete(m_strFolder, true); } catch (IOException) { }
	}

	protected void Do(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}
	protected bool Logged(string part) { return Log.Exists(l => l.Contains(part)); }
	protected void NoExceptions() { Assert.Empty(StandInDriver.Exceptions); }
}
