/*
 * Keeps local caches of best scores and unlocked achievements and saves them through SecurePrefs
 * on pause and quit. The caches are static, so every instance shares them. Awake restores them and
 * subscribes the handlers to GameCenterManager events. Reports are sent only when
 * IsGameServiceActive is true; it returns false here, so submissions just build up in the caches.
 * Successful-report handlers remove confirmed entries, and EvPlayerAuthenticated flushes both
 * caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JDGameCenter: MonoBehaviour
{
	/// <summary>
	/// Raised after the achievement list loads, with the full dictionary and the still-pending IDs.
	/// </summary>
	public static Action<Dictionary<string, GameCenterAchievement>, List<string>> EventAchievementLoaded;
	public static bool mLaunchDashboard = false;
	public static bool mUpdateGCFlag = true;
	public static float mUpdateGCTime = 0.0f;

	/// <summary>
	/// Best score per leaderboard waiting for confirmation.
	/// </summary>
	private static Dictionary<string, int> m_vCashedLeadrboards = new Dictionary<string, int>();
	/// <summary>
	/// Objects waiting for a score reply, keyed by category. After one reply the entry is set to
	/// null rather than removed.
	/// </summary>
	private static Dictionary<string, GameObject> m_vRegisteredRank = new Dictionary<string, GameObject>();
	/// <summary>
	/// Achievement IDs unlocked locally but not yet confirmed.
	/// </summary>
	private static List<string> m_vCashedAchievements = new List<string>();
	private static Dictionary<string, GameCenterAchievement> m_vAchievements = new Dictionary<string, GameCenterAchievement>();

	private static bool m_bShowAchievements = false;
	private static GameObject m_GOPlayerName;

	void Awake()
	{
		// The object, its static caches and its event subscriptions survive scene loads.
		DontDestroyOnLoad( this );
		
		LoadHiScores();
		LoadAchievements();
		
		GameCenterManager.reportScoreFinished += EvReportScoreFinished;
		GameCenterManager.reportScoreFailed += EvReportScoreFailed;
		GameCenterManager.scoresForPlayerIdLoaded += EvRetrieveScoresDidLoad;
		GameCenterManager.retrieveScoresForPlayerIdFailed += EvRetrieveScoresFailed;
		GameCenterManager.playerDataLoaded += EvPlayerDataLoaded;
		GameCenterManager.loadPlayerDataFailed += EvPlayerDataFailed;
		GameCenterManager.reportAchievementFinished += EvAchieventReportFinished;
		GameCenterManager.reportAchievementFailed +=  EvAchieventReportFailed;
		GameCenterManager.achievementsLoaded +=  EvAchieventsLoadFinished;
		GameCenterManager.loadAchievementsFailed +=  EvAchieventsLoadFailed;
		GameCenterManager.playerAuthenticated += EvPlayerAuthenticated;
	}

	void Start()
	{
		// LogIn runs after a 0.5 second delay.
		Invoke("LogIn", 0.5f);
	}
	void LogIn()
	{

	}
	static public void LaunchDashboard(bool bShowAchievements)
	{

	}

	static void UpdateAll()
	{
		UpdateHighscores();
		UpdateAchievements();
	}
	static public void SubmitHighscore(int score, string leaderboardID )
	{
		// Keeps the highest score: submitting 100 then 80 keeps 100, and a later 120 replaces it.
		if (!m_vCashedLeadrboards.ContainsKey(leaderboardID))
		{
			m_vCashedLeadrboards.Add(leaderboardID, score );
		}else
		if (m_vCashedLeadrboards[leaderboardID]<score)
		{
			m_vCashedLeadrboards[leaderboardID] = score;
		}

		
		// The entry stays cached until EvReportScoreFinished removes it, so UpdateHighscores can
		// send it again.
		if (IsGameServiceActive())
		{
			ReportScore( leaderboardID, score );
		}
	}

	static public void UpdateHighscores( )
	{
		if (IsGameServiceActive())
		{
			foreach (KeyValuePair<string, int> pair in m_vCashedLeadrboards) 
			{ 
				ReportScore( pair.Key, pair.Value );
			}
		}
	}

	static void ReportScore( string leaderboardID, int nScore )
	{
	}
	static public bool GetPlayerScore(string strLeadrboardID, GameObject goObject)
	{
		return false;
	}

	static public void UnlockAchievement( string achievementID )
	{
		if (IsGameServiceActive())
		{
			// Achievements already completed in the loaded list are not queued.
			if (m_vAchievements.ContainsKey(achievementID) && m_vAchievements[achievementID].completed)
			{
			}else{
				if (!m_vCashedAchievements.Contains(achievementID))
				{
					print("DODALEM ACHIEVEMENT = "+achievementID);
					m_vCashedAchievements.Add( achievementID );
				}
			}
		}else
		{
			// With no service, the achievement is queued for later and duplicates are skipped.
			if (!m_vCashedAchievements.Contains(achievementID))
			{
				m_vCashedAchievements.Add( achievementID );
			}
		}
	}

	static public void UpdateAchievements()
	{
		if (IsGameServiceActive())
		{
			UnlockAllCashedAchievements();
		}
	}

	static void UnlockAllCashedAchievements()
	{
		// Walks backwards so RemoveAt doesn't shift entries not yet visited. Only entries already
		// completed are dropped.
		for (int a=m_vCashedAchievements.Count-1; a>=0; --a)
		{
			if (m_vAchievements.ContainsKey(m_vCashedAchievements[a]) && m_vAchievements[m_vCashedAchievements[a]].completed)
			{
				m_vCashedAchievements.RemoveAt( a );
			}
		}
	}

	static public void ResetAchievements()
	{
		if (IsGameServiceActive())
		{
		}	
	}
	
	static public void GetProileName(GameObject goPlayerName)
	{
	}
	
	#region Private Event Handlers
	
	public static void EvReportScoreFinished( string identifier )
	{
		if (m_vCashedLeadrboards.ContainsKey(identifier))
		{
			m_vCashedLeadrboards.Remove(identifier);
		}
	}
	
	
	public void EvRetrieveScoresDidLoad(List<GameCenterScore> list)
	{
		for (int a=0; a<list.Count; ++a)
		{
			// The Unity object check fails for destroyed objects. Each category is answered once
			// and then set to null, so later replies are ignored.
			if (m_vRegisteredRank.ContainsKey( list[a].category) && m_vRegisteredRank[list[a].category])
			{
				m_vRegisteredRank[list[a].category].SendMessage( "SetGameCenterScore", list[a], SendMessageOptions.DontRequireReceiver);
				m_vRegisteredRank[list[a].category] = null;
			}				
		}
	}
	
	public void EvRetrieveScoresFailed(string strCategory)
	{
		if (m_vRegisteredRank.ContainsKey( strCategory) && m_vRegisteredRank[strCategory])
		{
			// A failure is delivered to the receiver as a null score.
			m_vRegisteredRank[strCategory].SendMessage( "SetGameCenterScore", null, SendMessageOptions.DontRequireReceiver);
			m_vRegisteredRank[strCategory] = null;
		}		
	}
	
	public static void EvReportScoreFailed( string strError )
	{

	}

	public void EvPlayerDataLoaded( List<GameCenterPlayer> vPlayers ) 
	{
		// Sends the first player's alias; the waiting object is cleared either way.
		if (vPlayers.Count>0 && m_GOPlayerName)
		{
			m_GOPlayerName.SendMessage( "EvGCPlayerName", vPlayers[0].alias, SendMessageOptions.DontRequireReceiver  );
		}
		
		m_GOPlayerName = null;
	}
	                  	
	public void EvPlayerDataFailed( string strError )
	{
		m_GOPlayerName = null;
	}
	
	public void EvAchieventReportFailed( string strError ) 
	{
		
	}
	                   
	public void EvAchieventReportFinished( string strAchievement )
	{
		if (m_vAchievements.ContainsKey(strAchievement))
		{
			// Marks the achievement completed and takes it out of the pending queue.
			m_vAchievements[strAchievement].completed = true;
		}
		
		if (m_vCashedAchievements.Contains( strAchievement ))
		{
			
			m_vCashedAchievements.Remove( strAchievement );
		}
	}
	
	public void EvAchieventsLoadFailed( string strError )
	{
		
	}
	public void EvAchieventsLoadFinished( List<GameCenterAchievement> achievements )
	{
		// Rebuilds the dictionary. A duplicate identifier makes Add throw, which is ignored, so
		// the first one wins.
		m_vAchievements.Clear();
		for (var i = 0; i < achievements.Count; i++)
		{
			try
			{
				m_vAchievements.Add(achievements[i].identifier, achievements[i]);
			}
			catch (Exception)
			{
			}
		}
		
		if (EventAchievementLoaded != null) EventAchievementLoaded( m_vAchievements, m_vCashedAchievements );
	}
	
	public void EvPlayerAuthenticated()
	{
		// Authentication flushes both caches.
		UpdateAll();
		
		if (mLaunchDashboard)
		{
			mLaunchDashboard = false;
		}
	}
	#endregion

#region Serialize/Deserialize
	void OnApplicationPause( bool bPause )
	{
		// Saves on both pause and resume, since bPause is not checked.
		SaveHiscores();
		SaveAchievements();
	}
	
	void OnApplicationQuit()
	{
		SaveHiscores();
		SaveAchievements();
	}

	static bool IsGameServiceActive()
	{
		return false;
	}

	void SaveHiscores()
	{
		// Writes entries as indices 0…Count-1 in dictionary enumeration order.
		SecurePrefs.SetInt( "SavedHiscoresNum", m_vCashedLeadrboards.Count );
		
		int a=0;
		foreach (KeyValuePair<string, int> pair in m_vCashedLeadrboards) 
		{ 
			SecurePrefs.SetString( "SavedHiscoresName"+a, pair.Key );
			SecurePrefs.SetInt( "SavedHiscoresScore"+a, pair.Value );
			++a;
		}

		
	}

	void LoadHiScores()
	{
		// Each loaded name and score key is deleted, so a saved entry is restored only once. Empty
		// names are skipped.
		int nNumLvls = SecurePrefs.GetInt( "SavedHiscoresNum", m_vCashedLeadrboards.Count );
		string strLvName = String.Empty;
		
		for (int a=0; a<nNumLvls; ++a)
		{
			strLvName = SecurePrefs.GetString( "SavedHiscoresName"+a, String.Empty );
			SecurePrefs.DeleteKey( "SavedHiscoresName"+a );
			if (strLvName.Length>0)
			{
				m_vCashedLeadrboards.Add( strLvName, SecurePrefs.GetInt( "SavedHiscoresScore"+a, 0 ) );
				SecurePrefs.DeleteKey( "SavedHiscoresScore"+a );
			}
		}
	}

	void SaveAchievements()
	{
		// Uses the same indexed layout as SaveHiscores.
		SecurePrefs.SetInt( "NumCashedAch", m_vCashedAchievements.Count );
		for (int a=0; a<m_vCashedAchievements.Count; ++a)
		{
			SecurePrefs.SetString( "CashedAch"+a, m_vCashedAchievements[a] );
		}
	}
	
	void LoadAchievements()
	{
		int num = SecurePrefs.GetInt( "NumCashedAch", 0 );
		for (int a=0; a<num; ++a)
		{
			// A missing key reads as the literal "null", which is queued like any other ID.
			m_vCashedAchievements.Add( SecurePrefs.GetString( "CashedAch"+a, "null" )  );
			SecurePrefs.DeleteKey( "CashedAch"+a );
		}
	}
	
#endregion
	
}
