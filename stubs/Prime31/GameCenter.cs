// Stand-in for the Prime31 Game Center plug-in (iOS): a sign-in service that can't be had here. Its manager's
// events exist so the game can subscribe; no player is ever signed in, so none of them is raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	// The old plug-in ships its helpers in this namespace; the game only imports it.
	internal static class PluginNamespace { }
}

public class GameCenterManager : MonoBehaviour
{
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> retrieveScoresForPlayerIdFailed;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<string> reportAchievementFinished;
	public static event Action<string> reportAchievementFailed;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> loadAchievementsFailed;
	/// <summary>
	/// Never raised in this stub; the plug-in raises it once Game Center signs the player in.
	/// </summary>
	public static event Action playerAuthenticated;
}

public class GameCenterAchievement
{
	public string identifier;
	public bool completed;
}

public class GameCenterScore
{
	public string category;
	public int rank;
}

public class GameCenterPlayer
{
	public string alias;
}
