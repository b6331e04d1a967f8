// Test helper: a fresh game in its own data folder, run through the start's scene builders and commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// All tests drive StandInDriver's static state, which is why parallel runs are turned off; each
/// test gets a folder of its own under the temp folder.
/// </summary>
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
		// A folder still in use stays behind rather than failing the test; only IOException is
		// swallowed.
		try { Directory.Delete(m_strFolder, true); } catch (IOException) { }
	}

	protected void Do(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}
	// Starts STAGE as the planet does (its name, then the loading screen), booting first if needed; with own: that
	// stage built under the name. Returns when the stage is being played.
	protected void Play(string stage, StageData own = null)
	{
		if (own != null) StandInDriver.RegisterScene(stage, () => Scenes.BuildStage(own));
		// An empty scene name means nothing is loaded yet, so it boots and waits 8 s for the menu.
		if (StandInDriver.SceneName == "")
		{
			Scenes.LoadFirst();
			Do("wait 8");
		}
		SecurePrefs.SetString("LoadingStageName", stage);
		StandInDriver.LoadScene("LoadingScreen");
		// Fails if play hasn't started within 10 s.
		Assert.True(Until(() => Level.instance && Level.instance.StageState == Level.EGameState.MODE_NORMAL, 10));
	}
	// A stage's layout (towers, paths, places, money) under NAME with other waves.
	protected static StageData Layout(string stage, string name, params StageWave[] waves)
	{
		StageData s = Stages.All[stage];
		return new StageData { Name = name, Money = s.Money, Towers = s.Towers, Paths = s.Paths, Places = s.Places, Waves = waves };
	}
	protected bool Until(Func<bool> done, float seconds, float step = 0.25f)
	{
		// Invariant culture keeps the decimal point (wait 0.25, not 0,25); 10 s in 0.25 s steps is
		// at most 40 waits.
		for (float t = 0; t < seconds && !done(); t += step) Do("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return done();
	}
	// The tower built on the tower place PLACE, if any.
	protected static Tower On(string place) { return UnityEngine.Object.FindObjectsOfType<Tower>().FirstOrDefault(t => t.TowerPlaceName == place); }
	/// <summary>
	/// Matches a part of any logged line.
	/// </summary>
	protected bool Logged(string part) { return Log.Exists(l => l.Contains(part)); }
	protected void NoExceptions() { Assert.Empty(StandInDriver.Exceptions); }
}
