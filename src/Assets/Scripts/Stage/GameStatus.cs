/*
 * Keeps one stage's running state (life, money, kill and coin counts, live monster and tower
 * counts per type, score parts) and turns gameplay callbacks into state changes plus static events
 * that other scripts can subscribe to. Awake registers the singleton and subscribes to coin, wave
 * and power-up events. Start seeds life and money and hooks LogicUpdate into LogicManager's tick.
 * Each tick eases DestMoney toward CurrentMoney and checks for the end of the game. Once the state
 * is END_GAME, a countdown runs EndGame, which scores the stage, writes persistent totals through
 * SecurePrefs, and shuts down the stage managers.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Stage/GameStatus")]
public class GameStatus : MonoBehaviour
{
	/// <summary>
	/// Per-stage mutable state, kept in one object so SaveGame and Load can store and restore it
	/// through JellyPrefs under the key "GameStatusData".
	/// </summary>
	public class PrivateData
	{
		public int m_nCurrentLife;

		public int m_nNumWaves;

		public int m_nMonstersKilled;

		public int m_nCollectedCoins;

		public int m_nPointsTime;

		public int m_nPointsMonsters;

		public int m_nPointsTowers;

		public int m_nPointsGems;

		public int m_nPointsCoins;

		/// <summary>
		/// m_fCurrentMoney is the real balance that purchases and rewards change; m_fDestMoney
		/// trails it and is eased toward it by UpdateArcadePoints.
		/// </summary>
		public float m_fCurrentMoney;

		public float m_fDestMoney;

		/// <summary>
		/// Seconds left before EndGame runs once the stage state is END_GAME; LogicUpdate lowers it
		/// by LogicManager.deltaTime each tick.
		/// </summary>
		public float m_fTimeToDrawEndMenu;

		/// <summary>
		/// Money owed as coins but not yet spawned. Kill and sell rewards add to it, and once it
		/// reaches CoinsManager._CoinValue the amount CreateCoins reports as used is subtracted, so
		/// the remainder carries over to the next reward.
		/// </summary>
		public float m_fCoinValue;

		/// <summary>
		/// Indexed by the integer value of Tower.TowerType or Monster.EMonsterType; only values
		/// below 3 are counted, and larger types only log an error.
		/// </summary>
		public int[] m_tNumTowers = new int[m_nMaxTypeTowers];

		public int[] m_tNumMonsters = new int[m_nMaxTypeMonsters];
	}

	public delegate void delegateEvVoid();

	public delegate void delegateEvGameObject(GameObject goObject);

	public delegate void delegateEvWave(Wave coWave);

	public delegate void delegateEvMonster(Monster coMonster);

	public delegate void delegateEvTower(Tower coTower);

	public delegate void delegateEvBool(bool bEnabled);

	/// <summary>
	/// Delay after a won stage before EndGame runs; a lost stage uses 0.
	/// </summary>
	protected const float TIME_BEFORE_DRAW_END_MENU = 4f;

	protected const float POINTS_PERCENT_TOWERS = 0.9f;

	protected const int POINTS_FOR_COINS = 1;

	protected const int POINTS_FOR_ALL_GEMS = 10;

	protected const int POINTS_FOR_KILLED_ALL_WAVE_MONSTERS = 100;

	protected const int POINTS_FOR_ = 10;

	protected const int POINTS_FOR_EXTRA_TIME = 10;

	/// <summary>
	/// Singleton set in Awake; a later instance overwrites it after logging an error.
	/// </summary>
	public static GameStatus instance;

	protected bool m_bStartFinished;

	protected const int m_nMaxTypeMonsters = 3;

	protected const int m_nMaxTypeTowers = 3;

	protected int m_nNumLost;

	public float PercentTowerSell = 0.75f;

	/// <summary>
	/// Multiplier that ButtonPlayPressed writes to LogicManager.speedUp for fast play; the SpeedUp
	/// setter keeps it in 0..99.
	/// </summary>
	private int m_nSpeedUp = 2;

	protected bool m_bEasyModeEnabled;

	protected JellyBot2 m_COJellyBot;

	/// <summary>
	/// Read once from SecurePrefs in Awake; EndGame turns it into a score multiplier of 1 to 4.
	/// </summary>
	protected int m_nNumFinishedGame;

	protected PrivateData m_PrivateData = new PrivateData();

	protected float m_fLifePercent = 1f;

	public static event delegateEvTower EventTowerDropped;

	public static event delegateEvTower EventTowerMenuShowed;

	public static event delegateEvTower EventTowerSold;

	public static event delegateEvTower EventTowerBoughtUpgrade;

	public static event delegateEvTower EventTowerBought;

	public static event delegateEvWave EventWaveActivated;

	public static event delegateEvWave EventWaveStartedEntering;

	public static event delegateEvWave EventWaveDestroid;

	public static event delegateEvMonster EventMonsterReachedEndPath;

	public static event delegateEvMonster EventMonsterCreated;

	public static event delegateEvMonster EventMonsterKilled;

	public static event delegateEvVoid EventCameraZoomOutEnded;

	public static event delegateEvBool EventGamePaused;

	public static event delegateEvVoid EventGameEnded;

	public float DestMoney
	{
		get
		{
			return m_PrivateData.m_fDestMoney;
		}
	}

	public int CurrentLife
	{
		get
		{
			return m_PrivateData.m_nCurrentLife;
		}
	}

	public float CurrentMoney
	{
		get
		{
			return m_PrivateData.m_fCurrentMoney;
		}
		set
		{
			m_PrivateData.m_fCurrentMoney = value;
		}
	}

	/// <summary>
	/// Sum of the five score parts; EndGame rescales the parts first and then writes this sum to
	/// HiScore.
	/// </summary>
	public int TotalPoints
	{
		get
		{
			return TimePoints + MonstersPoints + CoinsPoints + GemsPoints + TowersPoints;
		}
	}

	public int TimePoints
	{
		get
		{
			return m_PrivateData.m_nPointsTime;
		}
		set
		{
			m_PrivateData.m_nPointsTime = value;
		}
	}

	public int MonstersPoints
	{
		get
		{
			return m_PrivateData.m_nPointsMonsters;
		}
		set
		{
			m_PrivateData.m_nPointsMonsters = value;
		}
	}

	public int CoinsPoints
	{
		get
		{
			return m_PrivateData.m_nPointsCoins;
		}
		set
		{
			m_PrivateData.m_nPointsCoins = value;
		}
	}

	public int GemsPoints
	{
		get
		{
			return m_PrivateData.m_nPointsGems;
		}
		set
		{
			m_PrivateData.m_nPointsGems = value;
		}
	}

	public int TowersPoints
	{
		get
		{
			return m_PrivateData.m_nPointsTowers;
		}
		set
		{
			m_PrivateData.m_nPointsTowers = value;
		}
	}

	public int HiScore
	{
		get
		{
			return SecurePrefs.GetInt(Level.instance.StageName + "HiScore", 0);
		}
		set
		{
			// The old best is always copied to "PrevHiScore", even when the new value does not
			// beat it, so PrevHiScore shows the best score from before this stage ended.
			int nOldHiScore = SecurePrefs.GetInt(Level.instance.StageName + "HiScore", 0);
			SecurePrefs.SetInt(Level.instance.StageName + "PrevHiScore", nOldHiScore);
			if (nOldHiScore < value)
			{
				SecurePrefs.SetInt(Level.instance.StageName + "HiScore", value);
				// The global score grows only by the improvement; for example, an old best of 500
				// and a new value of 800 add 300.
				int nGlobalScore = SecurePrefs.GetInt("id.JD.Rank.GlobalScores", 0) + (value - nOldHiScore);
				SecurePrefs.SetInt("id.JD.Rank.GlobalScores", nGlobalScore);
				JDGameCenter.SubmitHighscore(nGlobalScore, "id.JD.Rank.Global");
				// The global total is submitted for every stage, but a per-stage score is
				// submitted only for non-bonus stages.
				if (!Level.instance.IsBonusStage)
				{
					JDGameCenter.SubmitHighscore(value, "id.JD." + Level.instance.StageName);
				}
			}
		}
	}

	public int GemHiscore
	{
		get
		{
			return SecurePrefs.GetInt(Level.instance.StageName + "GemHiScore", 0);
		}
		set
		{
			// Saves the value only when it beats the stored best. For example, an old best of 2
			// and a new value of 5 add 3 to "TotalGemHiScore" and set "JustUnlockedGems" to 3. Any
			// other value sets JustUnlockedGems to 0.
			int nOldGemHiScore = SecurePrefs.GetInt(Level.instance.StageName + "GemHiScore", 0);
			if (nOldGemHiScore < value)
			{
				SecurePrefs.SetInt(Level.instance.StageName + "GemHiScore", value);
				SecurePrefs.SetInt("TotalGemHiScore", SecurePrefs.GetInt("TotalGemHiScore", 0) + (value - nOldGemHiScore));
				SecurePrefs.SetInt("JustUnlockedGems", value - nOldGemHiScore);
			}
			else
			{
				SecurePrefs.SetInt("JustUnlockedGems", 0);
			}
		}
	}

	public int JustUnlockedGems
	{
		get
		{
			return SecurePrefs.GetInt("JustUnlockedGems", 0);
		}
	}

	public int PrevHiScore
	{
		get
		{
			return SecurePrefs.GetInt(Level.instance.StageName + "PrevHiScore", 0);
		}
	}

	public bool StartFinished
	{
		get
		{
			return m_bStartFinished;
		}
	}

	public int SpeedUp
	{
		get
		{
			return m_nSpeedUp;
		}
		set
		{
			// Clamps before the cast, so 150 becomes 99 and -3 becomes 0.
			m_nSpeedUp = (int)Mathf.Clamp(value, 0f, 99f);
		}
	}

	/// <summary>
	/// True only when no life has been lost since Start or RestartStage set life to initLife.
	/// </summary>
	public bool IsPerfect
	{
		get
		{
			return m_PrivateData.m_nCurrentLife == Level.instance.initLife;
		}
	}

	public JellyBot2 COJellyBot
	{
		get
		{
			return m_COJellyBot;
		}
		set
		{
			m_COJellyBot = value;
		}
	}

	public bool EasyModeEnabled
	{
		get
		{
			return m_bEasyModeEnabled;
		}
		set
		{
			m_bEasyModeEnabled = value;
		}
	}

	public int NumLost
	{
		get
		{
			return m_nNumLost;
		}
		set
		{
			m_nNumLost = value;
		}
	}

	private void Awake()
	{
		// A duplicate is only logged; the newer component still replaces the static instance.
		if (instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		}
		instance = this;
		m_COJellyBot = base.gameObject.GetComponent<JellyBot2>();
		Coin.EventCoinPressed += EvClickCoin;
		Wave.EventForcedToEmitt += EvForcedToEmitt;
		PowerUpManager.EventPowerUpStarted += EvPowerUpStarted;
		PowerUpManager.EventPowerUpEnded += EvPowerUpEnded;
		// Read once here, so changes to "NumFinishedGame" during this stage do not affect this
		// stage's scoring.
		m_nNumFinishedGame = SecurePrefs.GetInt("NumFinishedGame", 0);
	}

	protected virtual void Start()
	{
		m_PrivateData.m_nCurrentLife = Level.instance.initLife;
		// Adds to the existing balance rather than assigning it; a fresh PrivateData starts at 0,
		// so the result equals initMoney.
		m_PrivateData.m_fCurrentMoney += Level.instance.initMoney;
		m_PrivateData.m_fDestMoney = m_PrivateData.m_fCurrentMoney;
		m_PrivateData.m_nNumWaves = WaveManager.instance.NumWaves;
		m_bStartFinished = true;
		// Subscribed last, after m_bStartFinished is set, so ticks see initialized state;
		// OnDestroy removes this and the handlers added in Awake.
		LogicManager.EventLogicUpdate += LogicUpdate;
	}

	private void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
		Coin.EventCoinPressed -= EvClickCoin;
		Wave.EventForcedToEmitt -= EvForcedToEmitt;
		PowerUpManager.EventPowerUpStarted -= EvPowerUpStarted;
		PowerUpManager.EventPowerUpEnded -= EvPowerUpEnded;
	}

	private void LogicUpdate()
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			UpdateArcadePoints();
			CheckEndGame();
		}
		else if (Level.instance.StageState == Level.EGameState.END_GAME && !GUICamera.instance.IsEndGameMenuVisible())
		{
			// During END_GAME the countdown runs only while the end menu is hidden. EndGame runs
			// on the first tick the timer is at or below 0, so a won stage waits about 4 seconds
			// of logic time and a lost stage ends on the next tick.
			UpdateArcadePoints();
			if (m_PrivateData.m_fTimeToDrawEndMenu <= 0f)
			{
				EndGame();
			}
			else
			{
				m_PrivateData.m_fTimeToDrawEndMenu -= LogicManager.deltaTime;
			}
		}
	}

	/// <summary>
	/// Indexes the array directly, so a type outside 0..2 throws IndexOutOfRangeException.
	/// </summary>
	public int GetNumMonsters(int type)
	{
		return m_PrivateData.m_tNumMonsters[type];
	}

	public int NumMonsterType(Monster.EMonsterType monsterType)
	{
		return m_PrivateData.m_tNumMonsters[(int)monsterType];
	}

	/// <summary>
	/// Toggles between normal speed and the fast multiplier: if speedUp is 1, it becomes m_nSpeedUp
	/// (2 by default) and the method returns true; any other value resets it to 1 and returns
	/// false.
	/// </summary>
	public bool ButtonPlayPressed()
	{
		if (LogicManager.speedUp == 1)
		{
			LogicManager.speedUp = m_nSpeedUp;
			return true;
		}
		LogicManager.speedUp = 1;
		return false;
	}

	public float GetPercentSellTower()
	{
		return PercentTowerSell;
	}

	/// <summary>
	/// Resets life, money, score parts and counters, and clears the saved-game flag so a stale save
	/// is not resumed.
	/// </summary>
	public void RestartStage()
	{
		SecurePrefs.SetInt("IsSaveGame", 0);
		m_PrivateData.m_nCurrentLife = Level.instance.initLife;
		m_PrivateData.m_fCurrentMoney = Level.instance.initMoney;
		TimePoints = 0;
		MonstersPoints = 0;
		CoinsPoints = 0;
		GemsPoints = 0;
		TowersPoints = 0;
		m_PrivateData.m_nMonstersKilled = 0;
		m_PrivateData.m_nCollectedCoins = 0;
		for (int i = 0; i < m_nMaxTypeMonsters; i++)
		{
			m_PrivateData.m_tNumMonsters[i] = 0;
		}
		for (int i = 0; i < m_nMaxTypeTowers; i++)
		{
			m_PrivateData.m_tNumTowers[i] = 0;
		}
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		// The casual-mode doubling runs before the extra money is added, so an initMoney of 300
		// with both flags set gives 600 + 10000 = 10600.
		if (Console.instance)
		{
			if (Console.instance._CasualMode)
			{
				CurrentMoney *= 2f;
			}
			if (Console.instance._AddExtraMoney)
			{
				CurrentMoney += 10000f;
			}
		}
	}

	/// <summary>
	/// Casual mode doubles every income that passes through here, including coin pickups from
	/// EvClickCoin.
	/// </summary>
	public void AddMoney(float fValue)
	{
		if (Console.instance && Console.instance._CasualMode)
		{
			fValue *= 2f;
		}
		m_PrivateData.m_fCurrentMoney += fValue;
	}

	public void SetTimeBeforeDrawEndGameDialog(float fTime)
	{
		m_PrivateData.m_fTimeToDrawEndMenu = fTime;
	}

	/// <summary>
	/// Enabling adds a JellyBot2 only if none exists and then updates its flags on every call;
	/// disabling destroys the component, after which Unity's null check on m_COJellyBot reads
	/// false.
	/// </summary>
	public void EnableBot(bool bEnabled, bool bPlayPerfect, bool bSellTowers)
	{
		if (bEnabled)
		{
			if (!m_COJellyBot)
			{
				m_COJellyBot = base.gameObject.AddComponent<JellyBot2>();
			}
			m_COJellyBot._PlayPerfect = bPlayPerfect;
			m_COJellyBot._SellTowers = bSellTowers;
		}
		else if (m_COJellyBot)
		{
			UnityEngine.Object.Destroy(m_COJellyBot);
		}
	}

	public void EvWaveDestroid(Wave coWave)
	{
		// Gem points scale with the life left when each wave is destroyed: 15 life adds 150.
		// Monster points use PercentKilled; a value of 0.8 adds 80.
		GemsPoints += POINTS_FOR_ALL_GEMS * m_PrivateData.m_nCurrentLife;
		MonstersPoints += Mathf.RoundToInt(POINTS_FOR_KILLED_ALL_WAVE_MONSTERS * coWave.PercentKilled);
		if (GameStatus.EventWaveDestroid != null)
		{
			GameStatus.EventWaveDestroid(coWave);
		}
	}

	public void EvWaveStartedEntering(Wave currWave)
	{
		if (GameStatus.EventWaveStartedEntering != null)
		{
			GameStatus.EventWaveStartedEntering(currWave);
		}
	}

	public void EvWaveActivated(Wave coWave)
	{
		if (GameStatus.EventWaveActivated != null)
		{
			GameStatus.EventWaveActivated(coWave);
		}
	}

	public void EvClickCoin(Coin coCoin)
	{
		m_PrivateData.m_nCollectedCoins++;
		AddMoney(coCoin.Money);
	}

	public void EvForcedToEmitt(Wave coWave)
	{
		// Truncates toward zero, so an EnteringTimeToReachEndPath of 3.75 adds (int)37.5 = 37 time
		// points.
		m_PrivateData.m_nPointsTime += (int)(coWave.EnteringTimeToReachEndPath * POINTS_FOR_EXTRA_TIME);
	}

	public void EvMonsterReachEndPath(Monster monster)
	{
		// Life drops by the number of gems carried, and only while the monster still has DestArmor
		// above 0; carrying 2 gems costs 2 life.
		if (monster.DestArmor > 0f && monster.NumHoldingGems > 0)
		{
			m_PrivateData.m_nCurrentLife -= monster.NumHoldingGems;
		}
		if ((int)monster.MonsterType < m_nMaxTypeMonsters)
		{
			// Live counts per type drive tower activity: whenever any single type drops to 0,
			// every tower is put to sleep, and EvCreateMonster wakes them on a 0-to-1 transition.
			m_PrivateData.m_tNumMonsters[(int)monster.MonsterType]--;
			if (m_PrivateData.m_tNumMonsters[(int)monster.MonsterType] == 0)
			{
				TowerManager.instance.SetTowersSleep();
			}
		}
		else
		{
			Debug.LogError("Trzeba dodac obsluge tego potworka. Kontakt z programista konieczny");
		}
		if (GameStatus.EventMonsterReachedEndPath != null)
		{
			GameStatus.EventMonsterReachedEndPath(monster);
		}
	}

	public void EvKillMonster(Monster monster)
	{
		// Estimates the monster's heading from spline points 0.05 behind and ahead; only the rear
		// point is clamped to 0. The vector is passed to the spawned coins and, reversed, to any
		// power-up.
		float fSplinePosBehind = monster.SplinePos - 0.05f;
		if (fSplinePosBehind < 0f)
		{
			fSplinePosBehind = 0f;
		}
		float fSplinePosAhead = monster.SplinePos + 0.05f;
		Vector3 vMoveDir = monster.Spline.GetPosition(fSplinePosAhead) - monster.Spline.GetPosition(fSplinePosBehind);
		// The kill reward joins the pending coin value, and coins spawn only once the total
		// reaches one coin's value; the part CreateCoins does not use stays pending.
		m_PrivateData.m_fCoinValue += monster.MonsterDestroyMoney;
		if (m_PrivateData.m_fCoinValue >= CoinsManager.instance._CoinValue)
		{
			m_PrivateData.m_fCoinValue -= CoinsManager.instance.CreateCoins(monster.Position, vMoveDir, m_PrivateData.m_fCoinValue);
		}
		if (monster.GOPowerUp)
		{
			// A monster carrying a power-up prefab leaves an instance behind, which is linked to
			// the monster and registered with CoinsManager.
			GameObject goPowerUp = UnityEngine.Object.Instantiate(monster.GOPowerUp, monster.Position, monster.GOPowerUp.transform.localRotation) as GameObject;
			PowerUpStage coPowerUp = goPowerUp.GetComponent<PowerUpStage>();
			coPowerUp.SetSplineDir(vMoveDir * -1f);
			coPowerUp.SetMonsterCarring(monster);
			CoinsManager.instance.AddPowerUp(goPowerUp);
		}
		if ((int)monster.MonsterType < m_nMaxTypeMonsters)
		{
			m_PrivateData.m_tNumMonsters[(int)monster.MonsterType]--;
			if (m_PrivateData.m_tNumMonsters[(int)monster.MonsterType] == 0)
			{
				TowerManager.instance.SetTowersSleep();
			}
		}
		else
		{
			Debug.LogError("Trzebab dodac obsluge tego potworka. Kontakt z programista konieczny");
		}
		m_PrivateData.m_nMonstersKilled++;
		if (GameStatus.EventMonsterKilled != null)
		{
			GameStatus.EventMonsterKilled(monster);
		}
	}

	public void EvCreateMonster(Monster monster)
	{
		if ((int)monster.MonsterType < m_nMaxTypeMonsters)
		{
			// The increment happens in both branches; the 0-to-1 case also wakes the towers.
			if (m_PrivateData.m_tNumMonsters[(int)monster.MonsterType] == 0)
			{
				m_PrivateData.m_tNumMonsters[(int)monster.MonsterType]++;
				TowerManager.instance.SetTowersWakeUp();
			}
			else
			{
				m_PrivateData.m_tNumMonsters[(int)monster.MonsterType]++;
			}
		}
		else
		{
			Debug.LogError("Trzebab dodac obsluge tego potworka. Kontakt z programista konieczny");
		}
		if (GameStatus.EventMonsterCreated != null)
		{
			GameStatus.EventMonsterCreated(monster);
		}
	}

	public void EvBuyTower(Tower tower)
	{
		m_PrivateData.m_fCurrentMoney -= tower.TowerValue;
		if ((int)tower.TowerType < m_nMaxTypeTowers)
		{
			m_PrivateData.m_tNumTowers[(int)tower.TowerType]++;
		}
		else
		{
			Debug.LogError("Trzebab dodac obsluge tej wiezyczki. Kontakt z programista konieczny");
		}
		if (GameStatus.EventTowerBought != null)
		{
			GameStatus.EventTowerBought(tower);
		}
	}

	public void EvBuyUpgradeTower(Tower tower)
	{
		m_PrivateData.m_fCurrentMoney -= tower.UpgradeCost;
		if (GameStatus.EventTowerBoughtUpgrade != null)
		{
			GameStatus.EventTowerBoughtUpgrade(tower);
		}
	}

	public void EvSellTower(Tower tower)
	{
		// Refund rounds half up to the nearest 10: a TotalCost of 130 gives (int)97.5 = 97, whose
		// last digit 7 makes it 100; a TotalCost of 110 gives 82, which becomes 80. The refund
		// becomes coins rather than going straight to the balance.
		int nSellValue = (int)(tower.TotalCost * PercentTowerSell);
		int nLastDigit = nSellValue % 10;
		if (nLastDigit >= 5)
		{
			m_PrivateData.m_fCoinValue += nSellValue + 10 - nLastDigit;
		}
		else
		{
			m_PrivateData.m_fCoinValue += nSellValue - nLastDigit;
		}
		if (m_PrivateData.m_fCoinValue >= CoinsManager.instance._CoinValue)
		{
			m_PrivateData.m_fCoinValue -= CoinsManager.instance.CreateCoins(tower.transform.position, Vector3.forward, m_PrivateData.m_fCoinValue);
		}
		if ((int)tower.TowerType < m_nMaxTypeTowers)
		{
			m_PrivateData.m_tNumTowers[(int)tower.TowerType]--;
		}
		else
		{
			Debug.LogError("Trzebab dodac obsluge tej wiezyczki. Kontakt z programista konieczny");
		}
		if (GameStatus.EventTowerSold != null)
		{
			GameStatus.EventTowerSold(tower);
		}
	}

	public void EvDropTower(Tower tower)
	{
		if (GameStatus.EventTowerDropped != null)
		{
			GameStatus.EventTowerDropped(tower);
		}
	}

	public void EvShowTowerMenu(Tower tower)
	{
		if (GameStatus.EventTowerMenuShowed != null)
		{
			GameStatus.EventTowerMenuShowed(tower);
		}
	}

	public void EvCameraZoomOutEnd()
	{
		Level.instance.EvCameraZoomOutEnded();
		if (GameStatus.EventCameraZoomOutEnded != null)
		{
			GameStatus.EventCameraZoomOutEnded();
		}
	}

	public void EvGamePaused(bool bEnabled)
	{
		if (GameStatus.EventGamePaused != null)
		{
			GameStatus.EventGamePaused(bEnabled);
		}
	}

	/// <summary>
	/// Ends a bonus stage at once: it sets END_GAME with a zero timer, so LogicUpdate calls EndGame
	/// on the next tick while the menu is hidden. It also sets GemHiscore to 0, which clears
	/// JustUnlockedGems because 0 cannot beat a stored best of 0 or more.
	/// </summary>
	public void EvEndBonusStage()
	{
		Level.instance.UpdateStageStatus();
		GemHiscore = 0;
		Level.instance.StageState = Level.EGameState.END_GAME;
		m_PrivateData.m_fTimeToDrawEndMenu = 0f;
		PowerUpManager.singleton.StopPowerEarthquake();
		LogicManager.speedUp = 1;
		CoinsManager.instance.EvEndBonusStage();
		Level.instance.COMainGemsPool.EvEndGame();
		WaveManager.instance.EvEndGame();
		TowerManager.instance.EvEndGame();
		MonsterManager.instance.EvEndGame();
	}

	/// <summary>
	/// Screen autorotation is locked while a tornado or storm cloud runs and restored when either
	/// one ends; RestartStage also turns it back on.
	/// </summary>
	public void EvPowerUpStarted(PowerUpStage.EPowerUp ePowerUp)
	{
		if (ePowerUp == PowerUpStage.EPowerUp.TORNADO || ePowerUp == PowerUpStage.EPowerUp.STORM_CLOUD)
		{
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
		}
	}

	public void EvPowerUpEnded(PowerUpStage.EPowerUp ePowerUp)
	{
		if (ePowerUp == PowerUpStage.EPowerUp.TORNADO || ePowerUp == PowerUpStage.EPowerUp.STORM_CLOUD)
		{
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
		}
	}

	private void UpdateArcadePoints()
	{
		// Eases 10% of the gap per tick and snaps once within 1. For example, DestMoney 100 and
		// CurrentMoney 200 give 110, then 119, and so on until the gap is 1 or less.
		if (m_PrivateData.m_fDestMoney != m_PrivateData.m_fCurrentMoney)
		{
			m_PrivateData.m_fDestMoney = Mathf.Lerp(m_PrivateData.m_fDestMoney, m_PrivateData.m_fCurrentMoney, 0.1f);
			if (Mathf.Abs(m_PrivateData.m_fDestMoney - m_PrivateData.m_fCurrentMoney) <= 1f)
			{
				m_PrivateData.m_fDestMoney = m_PrivateData.m_fCurrentMoney;
			}
		}
	}

	private void CheckEndGame()
	{
		// Ends the game when life is exactly 0 (ignored in GodMode) or when Level reports the
		// level complete.
		if ((m_PrivateData.m_nCurrentLife == 0 && !Console.GodMode) || Level.instance.IsLevelComplited())
		{
			Level.instance.StageState = Level.EGameState.END_GAME;
			// Reaching this point with life above 0 is a win: there is a 4-second delay and the
			// loss streak resets.
			if (m_PrivateData.m_nCurrentLife > 0)
			{
				m_PrivateData.m_fTimeToDrawEndMenu = TIME_BEFORE_DRAW_END_MENU;
				m_nNumLost = 0;
			}
			else
			{
				m_PrivateData.m_fTimeToDrawEndMenu = 0f;
				// A loss sets GemHiscore to 0, which records no gems and sets JustUnlockedGems to
				// 0.
				GemHiscore = 0;
				// Losses are counted only while the stored finished-game count is 0.
				if (m_nNumFinishedGame == 0)
				{
					m_nNumLost++;
				}
			}
			if (GameStatus.EventGameEnded != null)
			{
				GameStatus.EventGameEnded();
			}
		}
	}

	protected virtual void EndGame()
	{
		CoinsManager.instance.DeactivateAllCoins();
		// In GodMode, life is restored before the win check, so the stage always scores as a win.
		if (Console.GodMode)
		{
			m_PrivateData.m_nCurrentLife = Level.instance.initLife;
		}
		if (m_PrivateData.m_nCurrentLife > 0)
		{
			Level.instance.UpdateStageStatus();
			GemHiscore = m_PrivateData.m_nCurrentLife;
			JDAchievements.instance.EvFinishedStage();
			if (!m_bEasyModeEnabled)
			{
				// Base tower points are 90% of the towers' total value, and coin points are the
				// remaining balance truncated to an int.
				TowersPoints = Mathf.RoundToInt(TowerManager.instance.GetAllTowersValue() * POINTS_PERCENT_TOWERS);
				CoinsPoints = (int)(m_PrivateData.m_fCurrentMoney * POINTS_FOR_COINS);
				m_fLifePercent = (float)m_PrivateData.m_nCurrentLife / (float)Level.instance.initLife;
				// All five parts are multiplied by the fraction of life left and by a factor of 1
				// to 4. For example, a tower value of 1000 gives 900; with 15 of 20 life (0.75)
				// and a NumFinishedGame of 1 (factor 2), the result is round(900 × 0.75 × 2) =
				// 1350.
				int nPointsScale = Mathf.Clamp(m_nNumFinishedGame, 0, 3) + 1;
				TowersPoints = Mathf.RoundToInt(TowersPoints * m_fLifePercent * nPointsScale);
				CoinsPoints = Mathf.RoundToInt(CoinsPoints * m_fLifePercent * nPointsScale);
				GemsPoints = Mathf.RoundToInt(GemsPoints * m_fLifePercent * nPointsScale);
				MonstersPoints = Mathf.RoundToInt(MonstersPoints * m_fLifePercent * nPointsScale);
				TimePoints = Mathf.RoundToInt(TimePoints * m_fLifePercent * nPointsScale);
			}
			else
			{
				// Easy mode zeroes every part, so HiScore receives 0 and no new best is stored,
				// although PrevHiScore is still refreshed.
				TowersPoints = 0;
				CoinsPoints = 0;
				GemsPoints = 0;
				MonstersPoints = 0;
				TimePoints = 0;
			}
			HiScore = TotalPoints;
		}
		else
		{
			SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_LOST);
		}
		// Lifetime kill and coin totals add this stage's counts on both wins and losses, and each
		// total is submitted through JDGameCenter.
		int nTotalMonstersKilled = SecurePrefs.GetInt("id.JD.Monster.KilledScores", 0) + m_PrivateData.m_nMonstersKilled;
		SecurePrefs.SetInt("id.JD.Monster.KilledScores", nTotalMonstersKilled);
		JDGameCenter.SubmitHighscore(nTotalMonstersKilled, "id.JD.Monster.Killed");
		int nTotalCollectedCoins = SecurePrefs.GetInt("id.JD.Collected.CoinsScores", 0) + m_PrivateData.m_nCollectedCoins;
		SecurePrefs.SetInt("id.JD.Collected.CoinsScores", nTotalCollectedCoins);
		JDGameCenter.SubmitHighscore(nTotalCollectedCoins, "id.JD.Collected.Coins");
		PowerUpManager.singleton.StopPowerEarthquake();
		// A bot that lost with retries left gets control through EvEndGame, and the method returns
		// before the managers are shut down or the menu is shown.
		if (m_COJellyBot && m_PrivateData.m_nCurrentLife <= 0 && m_COJellyBot.TotalNumTries < Console.m_nMaxNumTries)
		{
			m_COJellyBot.EvEndGame();
			return;
		}
		if (m_COJellyBot)
		{
			m_COJellyBot.PrevSpeed = LogicManager.speedUp;
			m_COJellyBot.SetNextLevelName();
		}
		// Resets normal speed before the managers end and the end menu is shown.
		LogicManager.speedUp = 1;
		CoinsManager.instance.EvEndGame();
		Level.instance.COMainGemsPool.EvEndGame();
		WaveManager.instance.EvEndGame();
		TowerManager.instance.EvEndGame();
		MonsterManager.instance.EvEndGame();
		GUICamera.instance.ShowEndGameMenu();
	}

	/// <summary>
	/// Stores the PrivateData object, including score parts and the per-type counts, under one key.
	/// </summary>
	public void SaveGame()
	{
		JellyPrefs.SaveObject("GameStatusData", m_PrivateData);
	}

	/// <summary>
	/// Replaces the whole state object with the stored one; derived values such as m_fLifePercent
	/// are not part of it.
	/// </summary>
	public void Load()
	{
		m_PrivateData = JellyPrefs.LoadObject("GameStatusData", typeof(PrivateData)) as PrivateData;
	}
}
