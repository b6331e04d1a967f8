/*
 * Builds the starting save when none exists, and offers ways to wipe it, unlock menu buttons or
 * the last stage, or reset progress while keeping records. Awake checks a marker key; when that
 * key is missing, InitFirstTime writes the marker, sets every stage to void and opens one starting
 * stage. InitEngGame reads achievement flags, stage scores, kill and coin counters and the music
 * setting before PlayerPrefs.DeleteAll, rebuilds the first-launch state, then writes those values
 * back. ClearSave and StaticClearSave do the same wipe and rebuild without keeping anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//+----------------------------------------------------------------------------+
//Script handling the initialization of Save-Game if it was not  created.
//DO NOT PLACE THIS SCRIPT IN STAGES WITH PREFABS OR NAMES CHANGES !!!
//+----------------------------------------------------------------------------+
[AddComponentMenu("Scripts/Inne/InitSaveGame")]
public class InitSaveGame : MonoBehaviour
{
	//+----------------------------------------------------------------------------+
	//Initialization called on script creation
	//+----------------------------------------------------------------------------+
	private void Awake()
	{
		// -1 is the default returned when the key is missing, so this runs only when no save has
		// been made.
		if (SecurePrefs.GetInt("LaunchFirstTime", -1) == -1)
		{
			InitFirstTime();
		}
	}
    
	private static void InitFirstTime()
	{
		 SecurePrefs.SetInt("LaunchFirstTime", 1);
		 SecurePrefs.SetInt("IsSaveGame", 0);// Turn On
        
		Dictionary<int, string>.Enumerator stageFile = StagesNames.GetStageFileNamesEnumerator();
		while (stageFile.MoveNext())
		{
			 // Every stage listed by StagesNames starts as void; the write after the loop then
			 // overrides the stage with key 10, so the loop must come first.
			 SecurePrefs.SetInt(stageFile.Current.Value + "State", 
				                (int)StageState.STAGE_STATE_VOID);
		}
		//Make first NOT locked straight forward
	  SecurePrefs.SetInt(StagesNames.GetStageFileName(10) + "State",
	                          (int)StageState.STAGE_STATE_UNLOCKED_CURRENT);
		SecurePrefs.SetInt("InitVers1.08", 1);
	}

	[ContextMenu("Skasuj Save'a")]
	public void ClearSave()
	{
		 // Wipes all PlayerPrefs keys, then rebuilds the first-launch state so the game can run
		 // right away.
		 PlayerPrefs.DeleteAll();
		InitFirstTime();
	}

	public static void StaticClearSave()
	{
		PlayerPrefs.DeleteAll();
		InitFirstTime();
	}
	
	[ContextMenu("Unlock Buttons")]
	public void UnlockButtons()
	{
		// Opens the high-score, credits and more-games buttons and sets the main-menu open count
		// to 4.
		SecurePrefs.SetInt("UnlockBtnHiScore", 1);
		SecurePrefs.SetInt("UnlockBtnCredits", 1);
		SecurePrefs.SetInt("UnlockBtnMoreGames", 1);
		SecurePrefs.SetInt("NumOpenedMainMenu", 4);
	}

	[ContextMenu("Unlock Last Stage")]
	public void UnlockLastStage()
	{
		SecurePrefs.SetInt("CompletedLastStage", Convert.ToInt32(true));
		SecurePrefs.SetInt("JustUnlockedLastStage", Convert.ToInt32(true));
	}

	public static void InitEngGame()
	{
		// Copies the 25 achievement flags (E01-E07, M01-M09, H01-H04, S01-S05) before the wipe;
		// "D2" pads the index, so 1 becomes "01".
		Dictionary<string, int> dict = new Dictionary<string, int>();
		for (uint i = 1; i <= 7; i++)
		{
			dict.Add("JD_E" + i.ToString("D2"), SecurePrefs.GetInt("JD_E" + i.ToString("D2"), 0));
		}
		for (uint i = 1; i <= 9; i++)
		{
			dict.Add("JD_M" + i.ToString("D2"), SecurePrefs.GetInt("JD_M" + i.ToString("D2"), 0));
		}
		for (uint i = 1; i <= 4; i++)
		{
			dict.Add("JD_H" + i.ToString("D2"), SecurePrefs.GetInt("JD_H" + i.ToString("D2"), 0));
		}
		for (uint i = 1; i <= 5; i++)
		{
			dict.Add("JD_S" + i.ToString("D2"), SecurePrefs.GetInt("JD_S" + i.ToString("D2"), 0));
		}

		Dictionary<string, int> dictHS = new Dictionary<string, int>();
		Dictionary<string, int> dictPrev = new Dictionary<string, int>();

		Dictionary<int, string>.Enumerator stageFile = StagesNames.GetStageFileNamesEnumerator();
		while (stageFile.MoveNext())
		{
			// Dictionary.Add throws on a repeated key, so two stages with the same file name would
			// stop the reset here, before anything is deleted.
			dictPrev.Add(stageFile.Current.Value, SecurePrefs.GetInt(stageFile.Current.Value + "PrevHiScore", 0));
			dictHS.Add(stageFile.Current.Value, SecurePrefs.GetInt(stageFile.Current.Value + "HiScore", 0));
		}
		int nMyRank = SecurePrefs.GetInt("id.JD.Rank.GlobalScores", 0);
		int nGems = SecurePrefs.GetInt("JD_GEMS_RET", 0);
		int nCoins = SecurePrefs.GetInt("JD_COINS_COLL", 0);
		int nBukaKilled = SecurePrefs.GetInt("JD_BUKA_KILLED", 0);
		int nTornadoKilled = SecurePrefs.GetInt("JD_TORNADO_KILLED", 0);
		int nMeteorKilled = SecurePrefs.GetInt("JD_METEOR_KILLED", 0);
		int nTotalKilled = SecurePrefs.GetInt("JD_TOTAL_KILLED", 0);
		int nMonsterKilledScore = SecurePrefs.GetInt("id.JD.Monster.KilledScores", 0);
		int nCollectedCoinsScorePrev = SecurePrefs.GetInt("id.JD.Collected.CoinsScores", 0);
		// The finished-games count is raised by one, so a saved 2 is written back as 3.
		int nPrevFinishedGames = SecurePrefs.GetInt("NumFinishedGame", 0) + 1;

		// Read with plain PlayerPrefs, defaulting to on (1), and written back the same way after
		// the wipe.
		int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1); // Prior to Secured version

		// All values above must be read before this; the wipe removes them.
		PlayerPrefs.DeleteAll();
		InitFirstTime();
		// Restored after InitFirstTime so these values overwrite anything it wrote.
		foreach (var kvp in dict)
		{
			SecurePrefs.SetInt(kvp.Key, kvp.Value);
		}
		SecurePrefs.SetInt("UnlockBtnHiScore", 1);
		SecurePrefs.SetInt("UnlockBtnCredits", 1);
		SecurePrefs.SetInt("UnlockBtnMoreGames", 1);
		SecurePrefs.SetInt("NumOpenedMainMenu", 4);

		SecurePrefs.SetInt("id.JD.Monster.KilledScores", nMonsterKilledScore);
		SecurePrefs.SetInt("id.JD.Collected.CoinsScores", nCollectedCoinsScorePrev);
		SecurePrefs.SetInt("NumFinishedGame", nPrevFinishedGames);

		SecurePrefs.SetInt("JD_GEMS_RET", nGems);
		SecurePrefs.SetInt("JD_COINS_COLL", nCoins);
		SecurePrefs.SetInt("JD_BUKA_KILLED", nBukaKilled);
		SecurePrefs.SetInt("JD_TORNADO_KILLED", nTornadoKilled);
		SecurePrefs.SetInt("JD_METEOR_KILLED", nMeteorKilled);
		SecurePrefs.SetInt("JD_TOTAL_KILLED", nTotalKilled);
		SecurePrefs.SetInt("id.JD.Rank.GlobalScores", nMyRank);

		PlayerPrefs.SetInt("MusicEnabled", nMusicEnabled); // Prior to Secured version

		foreach (var kvp in dictPrev)
		{
			SecurePrefs.SetInt(kvp.Key + "PrevHiScore", kvp.Value);
		}
		foreach (var kvp in dictHS)
		{
			SecurePrefs.SetInt(kvp.Key + "HiScore", kvp.Value);
		}
	}

	private void LoadAchievementsFromPrefs()
	{
		

	}
}
