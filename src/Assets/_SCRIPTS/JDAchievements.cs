/*
 * Tracks 25 achievements as flags loaded from SecurePrefs, plus running counters for gems, coins
 * and kills. Game code reports events either by calling the Ev methods or through the coin and
 * monster-killed events subscribed in Awake; each check tests a threshold and the stored flag
 * before awarding. An award sets the flag, saves it, unlocks it on JDGameCenter and raises
 * EventAchievementAwarded. Per-stage flags are cleared by EvRestartStage, counters are saved in
 * OnDestroy, and one Game Center load merges server and local states.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

public class JDAchievements : MonoBehaviour
{
	/// <summary>
	/// Achievement id to unlocked flag; the Ev methods index it directly, so every id they use must
	/// be added in LoadAchievementsFromPrefs.
	/// </summary>
	private Dictionary<string, bool> m_vAchievements = new Dictionary<string, bool>();
	/// <summary>
	/// Name of the first tower placed since the last restart; empty means none placed yet.
	/// </summary>
	private string m_strLastPlacedTower = string.Empty;
	private bool m_bTowerUpgraded = false;
	private bool m_bTowerLostCoin = false;
	private bool m_bUsingDiffrentTowerTypes = false;
	private int m_nRetrievedGems = 0;
	private int m_nCoinsCollected = 0;
	private int m_nBukaKilledMonsters = 0;
	private int m_nTornadoKilledMonsters = 0;
	private int m_nMeteorKilledMonsters = 0;
	private int m_nTotalKilledMonsters = 0;
	/// <summary>
	/// Counted per tower drop but not saved or read for any award.
	/// </summary>
	private int m_nTowerDropped = 0;

	/// <summary>
	/// Set once the Game Center load has been merged; OnDestroy uses it to skip an unsubscribe the
	/// handler already did.
	/// </summary>
	private bool m_bSynchroDone = false;
	public static JDAchievements instance;
	public delegate void delegateString(string strId);
	public static event delegateString EventAchievementAwarded;

	void Awake()
	{
		instance = this;
		LoadAchievementsFromPrefs();
		// Static events hold this instance until OnDestroy removes these handlers.
		Coin.EventCoinPressed += EvCoinPressed;
		GameStatus.EventMonsterKilled += EvMonsteKilled;
		Coin.EventCoinLost += EvLostCoin;
		JDGameCenter.EventAchievementLoaded += EvAchievementsLoaded;
	}

	void Start()
	{
	}

	private void LoadAchievementsFromPrefs()
	{
		for (uint i = 1; i <= 7; i++)
		{
			m_vAchievements.Add("JD_E" + i.ToString("D2"), Convert.ToBoolean(SecurePrefs.GetInt("JD_E" + i.ToString("D2"), 0)));
		}
		for (uint i = 1; i <= 9; i++)
		{
			m_vAchievements.Add("JD_M" + i.ToString("D2"), Convert.ToBoolean(SecurePrefs.GetInt("JD_M" + i.ToString("D2"), 0)));
		}
		for (uint i = 1; i <= 4; i++)
		{
			m_vAchievements.Add("JD_H" + i.ToString("D2"), Convert.ToBoolean(SecurePrefs.GetInt("JD_H" + i.ToString("D2"), 0)));
		}
		for (uint i = 1; i <= 5; i++)
		{
			m_vAchievements.Add("JD_S" + i.ToString("D2"), Convert.ToBoolean(SecurePrefs.GetInt("JD_S" + i.ToString("D2"), 0)));
		}

		m_nRetrievedGems = SecurePrefs.GetInt("JD_GEMS_RET", 0);
		m_nCoinsCollected = SecurePrefs.GetInt("JD_COINS_COLL", 0);
		m_nBukaKilledMonsters = SecurePrefs.GetInt("JD_BUKA_KILLED", 0);
		m_nTornadoKilledMonsters = SecurePrefs.GetInt("JD_TORNADO_KILLED", 0);
		m_nMeteorKilledMonsters = SecurePrefs.GetInt("JD_METEOR_KILLED", 0);
		m_nTotalKilledMonsters = SecurePrefs.GetInt("JD_TOTAL_KILLED", 0);
	}

	/// <summary>
	/// The first drop remembers the tower name; any later drop with another name sets the mixed
	/// flag, which stays set until EvRestartStage.
	/// </summary>
	public void EvTowerDropped(Tower coTower)
	{
		m_nTowerDropped++;
		if (!m_bUsingDiffrentTowerTypes)
		{
			if (m_strLastPlacedTower.Length == 0)
			{
				m_strLastPlacedTower = coTower.name;
			}
			else
			{
				if (m_strLastPlacedTower != coTower.name)
				{
					m_bUsingDiffrentTowerTypes = true;
				}
			}
		}
	}

	public void EvTowerUpgrade(Tower coTower)
	{
		// Called after an upgrade: when the tower can no longer be upgraded it has reached its top
		// level, which earns JD_E02.
		if (!coTower.IsUpgradeable && !m_vAchievements["JD_E02"])
		{
			AwardAchievement("JD_E02");
		}
		m_bTowerUpgraded = true;
	}

	public void EvTowerInvented()
	{
		if (!m_vAchievements["JD_E03"])
		{
			AwardAchievement("JD_E03");
		}
	}

	public void EvLostCoin(Coin coCoin)
	{
		m_bTowerLostCoin = true;
	}

	public void EvGemsRetrieved()
	{
		m_nRetrievedGems++;
		// Exact equality fires once, at the moment the count goes from 99 to 100.
		if (m_nRetrievedGems == 100 && !m_vAchievements["JD_E06"])
		{
			AwardAchievement("JD_E06");
		}
	}

	public void EvCoinPressed(Coin coin)
	{
		m_nCoinsCollected++;
		if (m_nCoinsCollected == 1000 && !m_vAchievements["JD_E07"])
		{
			AwardAchievement("JD_E07");
		}
	}

	public void EvFinishedStage()
	{
		// Stage-end checks: JD_E01 needs a single tower type, JD_E04 no upgrades and a perfect
		// result, JD_E05 no lost coin; these three and JD_S05 skip bonus stages.
		if (!Level.instance.IsBonusStage && !m_bUsingDiffrentTowerTypes && !m_vAchievements["JD_E01"])
		{
			AwardAchievement("JD_E01");
		}
		if (!Level.instance.IsBonusStage && !m_bTowerUpgraded && GameStatus.instance.IsPerfect && !m_vAchievements["JD_E04"])
		{
			AwardAchievement("JD_E04");
		}
		if (!Level.instance.IsBonusStage && !m_bTowerLostCoin && !m_vAchievements["JD_E05"])
		{
			AwardAchievement("JD_E05");
		}
		// Unlike the others, the money check also counts bonus stages.
		if (GameStatus.instance.CurrentMoney >= 3000 && !m_vAchievements["JD_M01"])
		{
			AwardAchievement("JD_M01");
		}
		if (!Level.instance.IsBonusStage && GameStatus.instance.CurrentLife == 1 && !m_vAchievements["JD_S05"])
		{
			AwardAchievement("JD_S05");
		}
	}

	public void EvTwinTowerBuilded()
	{
		// Does the same steps as AwardAchievement inline, and only after TowerManager confirms
		// connected twin towers.
		if (!m_vAchievements["JD_M03"] && TowerManager.instance.CheckAchiveTwinTowersConnected())
		{
			m_vAchievements["JD_M03"] = true;
			SecurePrefs.SetInt("JD_M03", 1);
			JDGameCenter.UnlockAchievement("JD_M03");
			if (EventAchievementAwarded != null) { EventAchievementAwarded("JD_M03"); }
		}
	}

	public void EvTowerMetGeneral(int nNumTowers)
	{
		if (nNumTowers >= 5 && !m_vAchievements["JD_M02"])
		{
			AwardAchievement("JD_M02");
		}
	}

	public void EvBukaKilledMonster()
	{
		m_nBukaKilledMonsters++;
		if (m_nBukaKilledMonsters == 100 && !m_vAchievements["JD_M04"])
		{
			AwardAchievement("JD_M04");
		}
	}

	public void EvTornadoKilledMonster()
	{
		m_nTornadoKilledMonsters++;
		if (m_nTornadoKilledMonsters == 300 && !m_vAchievements["JD_M05"])
		{
			AwardAchievement("JD_M05");
		}
	}

	public void EvMeteorKilledMonster()
	{
		m_nMeteorKilledMonsters++;
		if (m_nMeteorKilledMonsters == 300 && !m_vAchievements["JD_M06"])
		{
			AwardAchievement("JD_M06");
		}
	}

	public void EvPowerupSlow(int nNumMonsterSlowed)
	{
		if (nNumMonsterSlowed >= 30 && !m_vAchievements["JD_M07"])
		{
			AwardAchievement("JD_M07");
		}
	}
	
	public void EvPowerupUpgrade(int nNumTowersUpgraded)
	{
		if (nNumTowersUpgraded >= 15 && !m_vAchievements["JD_M08"])
		{
			AwardAchievement("JD_M08");
		}
	}
	
	public void EvEndGame()
	{
		if (!m_vAchievements["JD_H04"])
		{
			AwardAchievement("JD_H04");
		}
	}
	public void EvFinishedAllStages()
	{
		if (!m_vAchievements["JD_M09"])
		{
			AwardAchievement("JD_M09");
		}
	}

	public void EvBulletRedHit(int nNumMonsters)
	{
		if (nNumMonsters >= 20 &&  !m_vAchievements["JD_H01"])
		{
			AwardAchievement("JD_H01");
		}
	}
	
	public void EvBulletBlueHit(int nNumMonsters)
	{
		if (nNumMonsters >= 20 && !m_vAchievements["JD_H02"])
		{
			AwardAchievement("JD_H02");
		}
	}

	public void EvMonsteKilled(Monster coMonster)
	{
		m_nTotalKilledMonsters++;
		// Counts kills across sessions, since the total is loaded from and saved to SecurePrefs;
		// the award fires on the 30000th.
		if (m_nTotalKilledMonsters == 30000 && !m_vAchievements["JD_H03"])
		{
			AwardAchievement("JD_H03");
		}
	}
	
	public void EvFoundAllSecrets()
	{
		if (!m_vAchievements["JD_S01"])
		{
			AwardAchievement("JD_S01");
		}
	}
	
	public void EvNumTurnedDiploglob(int nNumTurned)
	{
		if (nNumTurned >= 10 && !m_vAchievements["JD_S02"])
		{
			AwardAchievement("JD_S02");
		}
	}
	
	public void EvNumTappedSleepyhead(int nNumTapped)
	{
		if (nNumTapped >= 10 && !m_vAchievements["JD_S03"])
		{
			AwardAchievement("JD_S03");
		}
	}
	
	public void EvWatchedCredits()
	{
		if (!m_vAchievements["JD_S04"])
		{
			AwardAchievement("JD_S04");
		}
	}
	/// <summary>
	/// Clears the per-stage state that EvFinishedStage reads; the counters carry over.
	/// </summary>
	public void EvRestartStage()
	{
		m_bUsingDiffrentTowerTypes = false;
		m_strLastPlacedTower = string.Empty;
		m_bTowerUpgraded = false;
		m_bTowerLostCoin = false;
	}
	private void AwardAchievement(string strId)
	{
		m_vAchievements[strId] = true;
		SecurePrefs.SetInt(strId, 1);
		JDGameCenter.UnlockAchievement(strId);

		if (EventAchievementAwarded != null) { EventAchievementAwarded(strId); }
	}
	 
	/// <summary>
	/// Raises the awarded event only, without saving the flag or unlocking it on Game Center.
	/// </summary>
	public void TestAwarding(string strId)
	{
		if (EventAchievementAwarded != null) { EventAchievementAwarded(strId); }
	}

	public void OnDestroy()
	{
			// Counters are saved only here, so they persist only if this object is destroyed.
			SecurePrefs.SetInt("JD_GEMS_RET", m_nRetrievedGems); 
			SecurePrefs.SetInt("JD_COINS_COLL", m_nCoinsCollected);
			SecurePrefs.SetInt("JD_BUKA_KILLED", m_nBukaKilledMonsters);
			SecurePrefs.SetInt("JD_TORNADO_KILLED", m_nTornadoKilledMonsters);
			SecurePrefs.SetInt("JD_METEOR_KILLED", m_nMeteorKilledMonsters);
			SecurePrefs.SetInt("JD_TOTAL_KILLED", m_nTotalKilledMonsters);
		
		Coin.EventCoinPressed -= EvCoinPressed;
		Coin.EventCoinLost -= EvLostCoin;
		GameStatus.EventMonsterKilled -= EvMonsteKilled;
		// The load handler removes itself after running, so it is removed here only if the load
		// never arrived.
		if (!m_bSynchroDone)
		{
			JDGameCenter.EventAchievementLoaded -= EvAchievementsLoaded;
		}
	}

	private void EvAchievementsLoaded(Dictionary<string, GameCenterAchievement> vAchievements, List<string> vCachedAch)
	{
		// Loops over a copy because the body changes m_vAchievements, and changing a dictionary
		// while enumerating it throws.
		foreach(KeyValuePair<string, bool> achievement in new Dictionary<string, bool>(m_vAchievements))
		{
			if (achievement.Value)
			{
				// Unlocked here but absent from both the server list and the cache: the unlock is
				// sent again.
				if (!vAchievements.ContainsKey(achievement.Key))
				{
					if (!vCachedAch.Contains(achievement.Key))
					{
						JDGameCenter.UnlockAchievement(achievement.Key);
						continue;
					}
				}
			}
			// Locked here but present on the server or in the cache: the local flag and pref are
			// set to match. Locked and absent everywhere is skipped.
			if (!achievement.Value)
			{
				if (!vAchievements.ContainsKey(achievement.Key))
				{
					if (!vCachedAch.Contains(achievement.Key))
					{
						continue;
					}
				}
				SecurePrefs.SetInt(achievement.Key, 1);
				m_vAchievements[achievement.Key] = true;
			}
		}
		JDGameCenter.EventAchievementLoaded -= EvAchievementsLoaded;
		m_bSynchroDone = true;
	}
}
