/*
 * Static registry of stages keyed by stage number, filled once by the static constructor. Each
 * number maps to a file name, a display name, a difficulty and an optional array of Jellypedia
 * unlock ids, and a reverse map leads from file name back to number. AddStage writes all five
 * dictionaries together, so a duplicate number or file name throws during type initialization. The
 * getters index the dictionaries directly and throw KeyNotFoundException for unknown keys; callers
 * can check IsStageExist first.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/StagesNames")]
public sealed class StagesNames
{
	private static Dictionary<int, string> m_StagesFilesNames = new Dictionary<int, string>();
	private static Dictionary<int, string> m_StagesNames = new Dictionary<int, string>();
	private static Dictionary<string, int> m_StagesNr = new Dictionary<string, int>();
	private static Dictionary<int, int> m_StagesDifficult = new Dictionary<int, int>();
	private static Dictionary<int, string[]> m_StagesUnlockJellypedia = new Dictionary<int, string[]>();
	
	/// <summary>
	/// NumGameplayStages subtracts this fixed count from every entry; with the 32 stages registered
	/// below it returns 32 - 14 = 18. The field is public and writable.
	/// </summary>
	public static int NumTutorialStages = 14;
	
	static StagesNames()
	{
		// Numbers follow world*10+stage, so Stage2.3 is 23. Stage0 entries and the test ground use
		// 100 and up, and the bonus and tower stages use 71-78. Display names use \n as a line
		// break, and difficulties here are 0 to 2.
		AddStage( 10, "Stage1.0", "Tutorial", 0, new string[]{"Icon0_TowRed", "Icon1_TowRB", "Icon5_TowBlue"} );
		AddStage( 11, "Stage1.1", "Mountain\nSettlement", 0, new string[]{"Icon2_MonRN", "Icon6_MonRF", "Icon19_MonBN"} );
		AddStage( 12, "Stage1.2", "Pudding Rock", 0, new string[]{"Icon9_MonRS"} );
		AddStage( 13, "Stage1.3", "Jelly Peaks", 0);
		
		AddStage( 21, "Stage2.1", "Donkey Meadows", 0, new string[]{"Icon14_BonEarthquake", "Icon7_BonGold", "Icon18_MonBF"} );
		AddStage( 22, "Stage2.2", "Dry Watermelon\nRiverbed", 0, new string[]{"Icon4_TowSlow", "Icon8_BonUpgrade", "Icon22_TowBrain"} );
		AddStage( 23, "Stage2.3", "Mellow Glades", 0, new string[]{"Icon15_BonMeteors", "Icon23_TowPig"} );
		
		AddStage( 31, "Stage3.1", "Deer Grove", 1, new string[]{"Icon17_MonBS"});
		AddStage( 32, "Stage3.2", "Beddington", 1, new string[]{"Icon10_TowTesla"});
		AddStage( 33, "Stage3.3", "Forestowl", 1 );
		
		AddStage( 41, "Stage4.1", "Cliffs Of Fun", 1, new string[]{"Icon12_BonTornado", "Icon21_TowGen", "Icon3_BonSlow"} );
		AddStage( 42, "Stage4.2", "Neck Creek", 1, new string[]{"Icon20_TowLaser"} );
		AddStage( 43, "Stage4.3", "Fruit Sherbet\nBridge", 1 );
		AddStage( 44, "Stage4.4", "Stage 4.4", 1 );
		
		AddStage( 51, "Stage5.1", "Creamy\nWilderness", 2, new string[]{"Icon11_TowTwin", "Icon16_BonBuka"});
		AddStage( 52, "Stage5.2", "Wonderful\nOasis Of Resting", 2 );
		AddStage( 53, "Stage5.3", "Frosting\nImmensity", 2 );
		
		AddStage( 61, "Stage6.1", "Blueberry\nPond", 2, new string[]{"Icon13_BonCloudillac"} );
		AddStage( 62, "Stage6.2", "Stream Of\nHappiness", 2 );
		AddStage( 63, "Stage6.3", "Waterfalloid", 2 );

		AddStage(100, "Stage0.0_testground", "Test Ground", 2);

		
		AddStage( 101, "Stage0.1", "Whipped Cream\nSoft Core", 0);
		AddStage( 102, "Stage0.2", "Fluffyville", 2);
		AddStage( 103, "Stage0.3", "Inexhaustible\nJar Of Jellies", 2);
		
		AddStage( 71, "BonusStage_Money", "Fortune Field", 0);
		AddStage( 72, "BonusStage_Tornado", "Tornado Field", 0);
		AddStage( 73, "BonusStage_Storm", "Storm Field", 0);
		AddStage( 74, "BonusStage_Meteor", "Meteor Field", 0);
		
		AddStage( 75, "TowerStage_Tesla", "Lightning Stage", 0);
		AddStage( 76, "TowerStage_Laser", "Laser Stage", 0);
		AddStage( 77, "TowerStage_Twin", "Energy Stage", 0);
		AddStage( 78, "TowerStage_General", "Command Stage", 0);
	}
	
	/// <summary>
	/// Overload for stages with no unlocks; it stores null in the unlock map.
	/// </summary>
	private static void AddStage( int nStageNr, string strStageFileName, string strStageName, int nDifficult )
	{
		AddStage( nStageNr, strStageFileName, strStageName, nDifficult, null );
	}
	
	private static void AddStage( int nStageNr, string strStageFileName, string strStageName, int nDifficult, string[] strUnlockItems )
	{
		m_StagesFilesNames.Add( nStageNr, strStageFileName );
		m_StagesNames.Add( nStageNr, strStageName );
		m_StagesDifficult.Add( nStageNr, nDifficult );
		m_StagesNr.Add( strStageFileName, nStageNr );
		m_StagesUnlockJellypedia.Add( nStageNr, strUnlockItems );
	}
	
	public static string GetStageFileName( int stage_nr )
	{
		return m_StagesFilesNames[stage_nr];
	}
	
	public static string GetStageName( int stage_nr )
	{
		return m_StagesNames[stage_nr];
	}
	
	public static int GetStageNr( string strStageFileName )
	{
		return m_StagesNr[strStageFileName];
	}
	
	public static int GetStageDifficult( int stage_nr )
	{
		return m_StagesDifficult[stage_nr];
	}
	
	public static bool IsStageExist( int nNrStage )
	{
		return m_StagesFilesNames.ContainsKey( nNrStage );
	}
	
	
	/// <summary>
	/// Returns the dictionary's struct enumerator; Dictionary does not promise an enumeration
	/// order.
	/// </summary>
	public static Dictionary<int, string>.Enumerator GetStageFileNamesEnumerator()
	{
		return m_StagesFilesNames.GetEnumerator();
	}
	
	public static Dictionary<int, string>.Enumerator GetStageNamesEnumerator()
	{
		return m_StagesNames.GetEnumerator();
	}
	
	/// <summary>
	/// Counts one entry per AddStage call, tutorial stages included.
	/// </summary>
	public static int NumStages()
	{
		return m_StagesNames.Count;
	}
	
	public static int NumGameplayStages()
	{
		return m_StagesNames.Count - NumTutorialStages;
	}
	
	/// <summary>
	/// Returns null for stages registered without unlocks, such as 13, and throws for an unknown
	/// number.
	/// </summary>
	public static string[] GetUnlockJellypedia( int nStageNr )
	{
		return m_StagesUnlockJellypedia[nStageNr];
	}
}
