/*
 * Plays a stage automatically. On each logic tick it waits out _ThinkTime, then collects coins,
 * taps and activates power-ups, and buys a tower or an upgrade through the same objects a tap
 * reaches. A tower purchase takes two steps: BuyTower instantiates the tower and starts its drag,
 * and a later tick drops it once the tower has its animation component. No other decision runs
 * while a tower is pending. GameStatus and monster events drive the rest: a lost gem can restart
 * the stage under _PlayPerfect, a destroyed wave updates the per-wave statistics and may sell
 * towers, and the end of the stage writes the next stage name for StageSelector.
 */
using System.Collections.Generic;
using UnityEngine;

// Test bot (Console "Enable Bot"): plays the stage through the same game classes the player's taps reach.
[AddComponentMenu("Scripts/Stage/JellyBot2")]
public class JellyBot2 : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points to this object, so
	/// destroying an older bot does not unset a newer one.
	/// </summary>
	public static JellyBot2 instance;

	public bool _PlayPerfect;
	public bool _SellTowers;
	/// <summary>
	/// Seconds of logic time between two decisions; LogicUpdate resets the countdown to this value
	/// after each decision.
	/// </summary>
	public float _ThinkTime = 0.25f;

	/// <summary>
	/// Being static, it is not reset when a new bot instance is created; RestartStage increments it
	/// and EvMonsterReachedEndPath compares it to Console.m_nMaxNumTries.
	/// </summary>
	private static int ms_nTotalNumTries;		// over all the stages of one bot run
	/// <summary>
	/// Tries made by this instance, compared against NumTriesBeforeReturn.
	/// </summary>
	private int m_nCurrNumTries;
	private int m_nNumTriesBeforeReturn;
	private int m_nMaxWaveKilled;
	/// <summary>
	/// Wave being played, which is the one after the last destroyed wave; it is reset to 0 on
	/// restart and is the key counted in NumRestartStage.
	/// </summary>
	private int m_nCurrWave;
	/// <summary>
	/// Written only through PrevSpeed; SetNextLevelName saves it to the "SpeedUp" pref when it is
	/// above 1.
	/// </summary>
	private int m_nPrevSpeed;
	private float m_fTimer;
	/// <summary>
	/// Money right after the last purchase. With Console.BuyUpgradeEvery50 the bot buys again only
	/// after money has grown by 50 since then, e.g. 30 left after a buy means the next buy waits
	/// until 80.
	/// </summary>
	private float m_fMoneyAtLastBuy;
	/// <summary>
	/// Set by RestartStage and cleared in LogicUpdate once LogicManager.RestartStage is false
	/// again; while set, it blocks both decisions and a second restart.
	/// </summary>
	private bool m_bRestarting;
	/// <summary>
	/// Tower instantiated by BuyTower that is still waiting to be dropped; it is killed on restart
	/// or when the bot is destroyed.
	/// </summary>
	private Tower m_COPendingTower;
	private TowerPlace m_COPendingPlace;
	private Dictionary<int, int> m_vNumRestartStage = new Dictionary<int, int>();
	private List<int> m_vNumPerfects = new List<int>();
	private List<PowerUpStage> m_vPowerUps = new List<PowerUpStage>();	// dropped (started) power-ups to catch

	public int CurrNumTries
	{
		get { return m_nCurrNumTries; }
	}

	public int TotalNumTries
	{
		get { return ms_nTotalNumTries; }
	}

	// with _PlayPerfect: after this many tries the bot stops restarting on a lost gem (0 = never)
	public int NumTriesBeforeReturn
	{
		get { return m_nNumTriesBeforeReturn; }
		set { m_nNumTriesBeforeReturn = value; }
	}

	public int MaxWaveKilled
	{
		get { return m_nMaxWaveKilled; }
	}

	// wave index -> tries lost in that wave
	public Dictionary<int, int> NumRestartStage
	{
		get { return m_vNumRestartStage; }
	}

	// wave index -> times the wave was destroyed without a lost gem
	public List<int> NumPerfects
	{
		get { return m_vNumPerfects; }
	}

	public int PrevSpeed
	{
		set { m_nPrevSpeed = value; }
	}

	//----------------------------------------------------------------
	void Awake()
	{
		instance = this;
		// Every subscription made here is removed in OnDestroy, so the static events never call a
		// destroyed bot.
		LogicManager.EventLogicUpdate += LogicUpdate;
		GameStatus.EventWaveDestroid += EvWaveDestroid;
		GameStatus.EventMonsterReachedEndPath += EvMonsterReachedEndPath;
		PowerUpStage.EventPowerUpCreated += EvPowerUpCreated;
	}

	//----------------------------------------------------------------
	void Start()
	{
		// StageSelector loaded this stage for the bot: restore the Console's bot speed
		if (SecurePrefs.GetInt("LoadBotInLevel", 0) == 1)
		{
			// The flag is removed before starting, so a later ordinary load of a stage does not
			// start the bot again.
			SecurePrefs.DeleteKey("LoadBotInLevel");
			if (Console.instance && Console.instance._EnableBot)
			{
				Console.instance.StartBot();
			}
		}
	}

	//----------------------------------------------------------------
	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
		GameStatus.EventWaveDestroid -= EvWaveDestroid;
		GameStatus.EventMonsterReachedEndPath -= EvMonsterReachedEndPath;
		PowerUpStage.EventPowerUpCreated -= EvPowerUpCreated;
		// A pending tower has not been placed yet, so it is removed together with the bot.
		if (m_COPendingTower)
		{
			m_COPendingTower.KillYourself();
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	//----------------------------------------------------------------
	private void LogicUpdate()
	{
		// Restart is over once LogicManager has consumed its RestartStage flag.
		if (m_bRestarting && !LogicManager.RestartStage)
		{
			m_bRestarting = false;
		}
		if (Level.instance.StageState != Level.EGameState.MODE_NORMAL || m_bRestarting)
		{
			return;
		}
		// a built tower is dropped once its Start has made its parts
		if (m_COPendingTower)
		{
			// Until the tower has its animation component, each tick only waits and the think
			// timer does not count down.
			if (m_COPendingTower.COTowerAnim)
			{
				DropPendingTower();
			}
			return;
		}
		m_fTimer -= LogicManager.deltaTime;
		if (m_fTimer > 0f)
		{
			return;
		}
		m_fTimer = _ThinkTime;
		// Keeps the logic speed in step with the speed-up chosen in GameStatus at every decision.
		if (LogicManager.speedUp != GameStatus.instance.SpeedUp)
		{
			LogicManager.speedUp = GameStatus.instance.SpeedUp;
		}
		TakeCoins();
		if (Console.UsePowerUps)
		{
			UsePowerUps();
		}
		// Without BuyUpgradeEvery50 the bot tries a tower at every decision and never upgrades.
		// With it, the bot waits for 50 more money, prefers a tower, and upgrades only when no
		// tower can be bought.
		if (!Console.BuyUpgradeEvery50 || GameStatus.instance.CurrentMoney - m_fMoneyAtLastBuy >= 50f)
		{
			if (!BuyTower() && Console.BuyUpgradeEvery50)
			{
				BuyUpgrade();
			}
		}
	}

	//----------------------------------------------------------------
	private void TakeCoins()
	{
		Transform coCoins = CoinsManager.instance._CoinsParent.transform;
		// Walking the children backwards keeps the remaining indices valid if a click takes a coin
		// out of the parent during the loop.
		for (int i = coCoins.childCount - 1; i >= 0; --i)
		{
			Coin coCoin = coCoins.GetChild(i).GetComponent<Coin>();
			if (coCoin && coCoin.collider)
			{
				coCoin.EvMouseLBClick();
			}
		}
	}

	//----------------------------------------------------------------
	private void UsePowerUps()
	{
		if (!TSingleton<PowerUpManager>.singleton)
		{
			return;
		}
		// Power-ups recorded by EvPowerUpCreated are tapped and the list is emptied at each
		// decision. Ones already caught have lost their collider in StartHiding, and destroyed
		// ones fail the null check, so both are skipped.
		for (int i = 0; i < m_vPowerUps.Count; i++)
		{
			if (m_vPowerUps[i] && m_vPowerUps[i].collider)
			{
				m_vPowerUps[i].EvMouseLBClick();
			}
		}
		m_vPowerUps.Clear();
		// After the taps, at most one cached power-up (the oldest live one) is activated per
		// decision.
		PowerUpStage coCashed = TSingleton<PowerUpManager>.singleton.GetCashedPowerUp();
		if (coCashed)
		{
			TSingleton<PowerUpManager>.singleton.ActivatePowerUp(coCashed);
		}
	}

	//----------------------------------------------------------------
	// a random affordable tower of the HUD on a random free tower place
	private bool BuyTower()
	{
		// Candidates are unlocked HUD towers whose TowerValue does not exceed current money.
		List<GameObject> vTowers = new List<GameObject>();
		List<GUITowerButton> vButtons = GUICamera.instance.GetActiveTowers();
		for (int i = 0; i < vButtons.Count; i++)
		{
			if (!vButtons[i].Locked && vButtons[i].AvailableTower.GetComponent<Tower>().TowerValue <= GameStatus.instance.CurrentMoney)
			{
				vTowers.Add(vButtons[i].AvailableTower);
			}
		}
		List<TowerPlace> vPlaces = new List<TowerPlace>();
		Object[] tPlaces = FindObjectsOfType(typeof(TowerPlace));
		for (int i = 0; i < tPlaces.Length; i++)
		{
			if (((TowerPlace)tPlaces[i]).IsFree)
			{
				vPlaces.Add((TowerPlace)tPlaces[i]);
			}
		}
		// Returning false lets LogicUpdate fall back to an upgrade.
		if (vTowers.Count == 0 || vPlaces.Count == 0)
		{
			return false;
		}
		GameObject goPrefab = vTowers[Random.Range(0, vTowers.Count)];
		m_COPendingPlace = vPlaces[Random.Range(0, vPlaces.Count)];
		// The tower is only created here; DropPendingTower checks money and place again on a later
		// tick before it is bought.
		GameObject goTower = Instantiate(goPrefab, m_COPendingPlace.transform.position, goPrefab.transform.rotation) as GameObject;
		m_COPendingTower = goTower.GetComponent<Tower>();
		m_COPendingTower.PrefabName = goPrefab.name;
		m_COPendingTower.StartDraging(TowerManager.instance.NumTowers);
		return true;
	}

	//----------------------------------------------------------------
	private void DropPendingTower()
	{
		// Money or the place can change between ticks; if either check fails, the tower is
		// destroyed and nothing is bought.
		if (m_COPendingPlace && m_COPendingPlace.IsFree && GameStatus.instance.CurrentMoney >= m_COPendingTower.TowerValue)
		{
			m_COPendingTower.DropTowerOnTowerPlace(m_COPendingPlace);
			m_fMoneyAtLastBuy = GameStatus.instance.CurrentMoney;
		}
		else
		{
			m_COPendingTower.KillYourself();
		}
		m_COPendingTower = null;
		m_COPendingPlace = null;
	}

	//----------------------------------------------------------------
	// the cheapest affordable upgrade
	private void BuyUpgrade()
	{
		Tower coBest = null;
		Object[] tTowers = FindObjectsOfType(typeof(Tower));
		for (int i = 0; i < tTowers.Length; i++)
		{
			Tower coTower = (Tower)tTowers[i];
			// Only settled towers qualify. A strictly lower cost is needed to replace the best, so
			// on a tie the first tower found wins.
			if (coTower.IsActive && !coTower.IsDraging && !coTower.IsUpgrading && coTower.IsUpgradeable
				&& coTower.UpgradeCost <= GameStatus.instance.CurrentMoney && (!coBest || coTower.UpgradeCost < coBest.UpgradeCost))
			{
				coBest = coTower;
			}
		}
		if (coBest)
		{
			coBest.BuyUpgrade();
			m_fMoneyAtLastBuy = GameStatus.instance.CurrentMoney;
		}
	}

	//----------------------------------------------------------------
	// after a wave: sell the towers that killed nothing (_SellTowers) and/or the one that killed least (Console)
	private void SellTowers()
	{
		// Towers that killed nothing are sold first when _SellTowers is on. Among the rest, the
		// one with the fewest kills is sold only when at least two remain, so the last tower is
		// always kept.
		Tower coWeakest = null;
		int nNumLeft = 0;
		Object[] tTowers = FindObjectsOfType(typeof(Tower));
		for (int i = 0; i < tTowers.Length; i++)
		{
			Tower coTower = (Tower)tTowers[i];
			if (!coTower.IsActive || coTower.IsDraging || coTower.IsUpgrading)
			{
				continue;
			}
			if (_SellTowers && coTower.CounterMonsterKilled == 0)
			{
				coTower.SellTower();
				continue;
			}
			nNumLeft++;
			if (!coWeakest || coTower.CounterMonsterKilled < coWeakest.CounterMonsterKilled)
			{
				coWeakest = coTower;
			}
		}
		if (Console.SellWeakestTower && nNumLeft > 1)
		{
			coWeakest.SellTower();
		}
		// Every kill counter is reset so the next wave is judged on its own kills; objects that
		// already compare as destroyed are skipped.
		for (int i = 0; i < tTowers.Length; i++)
		{
			if (tTowers[i])
			{
				((Tower)tTowers[i]).CounterMonsterKilled = 0;
			}
		}
	}

	//----------------------------------------------------------------
	private void RestartStage()
	{
		// Guards against a second restart in the same frame, e.g. when two monsters reach the end
		// together.
		if (m_bRestarting)
		{
			return;
		}
		m_bRestarting = true;
		ms_nTotalNumTries++;
		m_nCurrNumTries++;
		int nNum;
		// TryGetValue leaves nNum at 0 for a wave not seen yet, so the first loss in wave 3 stores
		// 1.
		m_vNumRestartStage.TryGetValue(m_nCurrWave, out nNum);
		m_vNumRestartStage[m_nCurrWave] = nNum + 1;
		m_nCurrWave = 0;
		m_fMoneyAtLastBuy = 0f;
		m_fTimer = 0f;
		if (m_COPendingTower)
		{
			m_COPendingTower.KillYourself();
			m_COPendingTower = null;
		}
		// the stage stands still until LogicManager restarts it at the end of the frame
		Level.instance.StageState = Level.EGameState.MODE_PAUSED;
		LogicManager.RestartStage = true;
		// Lets the HUD react to the restart as it would to the player's restart.
		GUICamera.instance.EvRestartStage();
	}

	//----------------------------------------------------------------
	// GameStatus: the stage is lost and tries are left
	public void EvEndGame()
	{
		RestartStage();
	}

	//----------------------------------------------------------------
	// GameStatus: the stage is over; StageSelector starts the stage written here after DialogEndGame's Next
	public void SetNextLevelName()
	{
		if (m_nPrevSpeed > 1)
		{
			SecurePrefs.SetInt("SpeedUp", m_nPrevSpeed);
		}
		int nNext = -1;
		Dictionary<int, string>.Enumerator coStages = StagesNames.GetStageFileNamesEnumerator();
		// The search runs only while life remains; otherwise nNext stays -1.
		while (GameStatus.instance.CurrentLife > 0 && coStages.MoveNext())
		{
			if (coStages.Current.Value == Level.instance.StageName)
			{
				int nStage = coStages.Current.Key;
				// The next stage number is used if it exists, else the first stage of the next
				// group of ten; e.g. 17 with no 18 gives (1 + 1) * 10 + 1 = 21.
				nNext = StagesNames.IsStageExist(nStage + 1) ? nStage + 1 : (nStage / 10 + 1) * 10 + 1;
			}
		}
		if (StagesNames.IsStageExist(nNext))
		{
			SecurePrefs.SetString("BotStartLevel", StagesNames.GetStageFileName(nNext));
		}
		else
		{
			SecurePrefs.DeleteKey("BotStartLevel");
		}
	}

	//----------------------------------------------------------------
	private void EvWaveDestroid(Wave coWave)
	{
		// Advancing m_nCurrWave here means a later loss is counted against the next wave.
		int nWave = coWave.WaveID;
		m_nCurrWave = nWave + 1;
		m_nMaxWaveKilled = Mathf.Max(m_nMaxWaveKilled, nWave);
		if (GameStatus.instance.IsPerfect)
		{
			// Pads the list with zeros so index nWave exists; with Count 2 and wave 4, three zeros
			// are added.
			while (m_vNumPerfects.Count <= nWave)
			{
				m_vNumPerfects.Add(0);
			}
			m_vNumPerfects[nWave]++;
		}
		if (_SellTowers || Console.SellWeakestTower)
		{
			SellTowers();
		}
	}

	//----------------------------------------------------------------
	// a power-up can be caught once it has dropped (its Start)
	private void EvPowerUpCreated(PowerUpStage coPowerUp)
	{
		if (Console.UsePowerUps)
		{
			m_vPowerUps.Add(coPowerUp);
		}
	}

	//----------------------------------------------------------------
	private void EvMonsterReachedEndPath(Monster coMonster)
	{
		// A restart needs all of these: _PlayPerfect, a gem already lost, the stage in normal
		// mode, the per-instance try limit not reached (0 means no limit), and the run-wide total
		// below the Console maximum.
		if (_PlayPerfect && !GameStatus.instance.IsPerfect && Level.instance.StageState == Level.EGameState.MODE_NORMAL
			&& (m_nNumTriesBeforeReturn <= 0 || m_nCurrNumTries < m_nNumTriesBeforeReturn)
			&& ms_nTotalNumTries < Console.m_nMaxNumTries)
		{
			RestartStage();
		}
	}
}
