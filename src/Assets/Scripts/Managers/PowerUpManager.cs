/*
 * Runs the effect of each stage power-up. ActivatePowerUp takes it out of the cache of caught
 * power-ups, raises EventPowerUpStarted, starts the effect by type and destroys the power-up
 * object. Caught power-ups wait in m_vCashed, and the oldest live one is the one shown on the HUD
 * button. Timed effects advance in LogicUpdate only in normal stage mode, while crashers and
 * tornados report their own end through EndPowerMonsterCrasher and EndPowerPowerTornado. An effect
 * raises EventPowerUpEnded when it finishes, and a stage restart empties the cache, zeroes all
 * effects and destroys their objects.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/PowerUpManager")]
public class PowerUpManager : TSingleton<PowerUpManager>
{
	public delegate void delegateEvPowerUpType(PowerUpStage.EPowerUp ePowerUp);

	public static event delegateEvPowerUpType EventPowerUpStarted;
	public static event delegateEvPowerUpType EventPowerUpEnded;
	public static event delegateEvPowerUpType EventPowerUpCatched;

	public float _EarthquakeAmplitude = 0.05f;		// camera shake of a meteor hit
	public float _MeteorAngle = 60f;
	public float _SlowCloudTime = 5f;
	public float _SlowCloudValue = 0.5f;
	public GameObject _Tornado;						// prefab with Tornado
	public GameObject _StormCloud;					// prefab with Tornado (the cloud is steered the same way)
	public PiorunJelly _StormLightning;
	public float _StormStrikeTime = 0.5f;
	public float _StormRange = 2f;
	public float _StormPower = 5f;

	/// <summary>
	/// Caught but unused power-ups, oldest first; it can hold destroyed entries, which
	/// GetCashedPowerUp prunes.
	/// </summary>
	private List<PowerUpStage> m_vCashed = new List<PowerUpStage>();
	/// <summary>
	/// Live tornados and storm clouds with their type; storm strikes run while any value is
	/// STORM_CLOUD.
	/// </summary>
	private Dictionary<Tornado, PowerUpStage.EPowerUp> m_vTornados = new Dictionary<Tornado, PowerUpStage.EPowerUp>();
	/// <summary>
	/// Buffer reused across storm strikes and filled by GetMonstersInRange.
	/// </summary>
	private List<MonsterManager.CMonsterDistPair> m_vMonstersInRange = new List<MonsterManager.CMonsterDistPair>();
	private GUIButtonPowerUp m_COButton;

	private bool m_bEarthquakeActive;
	private float m_fEarthquakeTimer;
	private float m_fEarthquakeAmplitude;
	/// <summary>
	/// True only when the earthquake was started by the power-up, so a shake from a meteor hit ends
	/// without raising EventPowerUpEnded.
	/// </summary>
	private bool m_bEarthquakePowerUp;
	/// <summary>
	/// Camera position captured when the shake starts; every shake offset is taken from it and it
	/// is restored on stop.
	/// </summary>
	private Vector3 m_vCameraPos;
	private Transform m_COCamera;

	private float m_fMoneyRainTimer;
	private float m_fMoneyRainDelay;
	/// <summary>
	/// Coins still to drop; a positive value is what makes LogicUpdate run the money rain.
	/// </summary>
	private int m_nCoinsLeft;
	private PowerUpMoneyRain.PowerUpDataMoneyRain m_MoneyRainData;

	private float m_fMeteorTimer;
	private float m_fMeteorDelay;
	private int m_nMeteorsLeft;
	private PowerUpMeteorShower.PowerUpDataMeteorShower m_MeteorData;

	private GameObject m_GOSlowCloud;
	private float m_fSlowCloudTimer;
	/// <summary>
	/// Crashers still alive; each death reported through EndPowerMonsterCrasher raises one end
	/// event.
	/// </summary>
	private int m_nNumCrashers;
	private float m_fStormTimer;

	//----------------------------------------------------------------
	// OnDestroy belongs to TSingleton
	void OnEnable()
	{
		// Subscriptions follow enable state, so a disabled manager runs no effects and ignores
		// restarts.
		LogicManager.EventLogicUpdate += LogicUpdate;
		Level.EventGameRestart += EvRestartStage;
	}

	//----------------------------------------------------------------
	void OnDisable()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
		Level.EventGameRestart -= EvRestartStage;
	}

	//----------------------------------------------------------------
	private void LogicUpdate()
	{
		if (Level.instance.StageState != Level.EGameState.MODE_NORMAL)
		{
			return;
		}
		if (m_bEarthquakeActive)
		{
			UpdateEarthquake();
		}
		if (m_nCoinsLeft > 0)
		{
			UpdateMoneyRain();
		}
		if (m_nMeteorsLeft > 0)
		{
			UpdateMeteorShower();
		}
		if (m_fSlowCloudTimer > 0f)
		{
			m_fSlowCloudTimer -= LogicManager.deltaTime;
			if (m_fSlowCloudTimer <= 0f)
			{
				if (m_GOSlowCloud)
				{
					Destroy(m_GOSlowCloud);
				}
				RaiseEnded(PowerUpStage.EPowerUp.SLOW_CLOUD);
			}
		}
		// Scans the dictionary values on each tick to see whether any storm cloud is alive.
		if (m_vTornados.ContainsValue(PowerUpStage.EPowerUp.STORM_CLOUD))
		{
			UpdateStorm();
		}
	}

	//----------------------------------------------------------------
	public PowerUpStage GetCashedPowerUp()
	{
		// Destroyed entries compare as null and are dropped before the oldest remaining one is
		// returned.
		m_vCashed.RemoveAll(co => !co);
		return m_vCashed.Count > 0 ? m_vCashed[0] : null;
	}

	//----------------------------------------------------------------
	// PowerUpStage: the player tapped the power-up
	public void CatchPowerUp(PowerUpStage coPowerUp)
	{
		m_vCashed.Add(coPowerUp);
		GUIButtonPowerUp coButton = GetButton();
		// The button is filled only when empty, so a newly caught power-up does not replace the
		// one already shown.
		if (coButton && coButton.ActivePowerUp == null)
		{
			coButton.ActivePowerUp = GetCashedPowerUp();
		}
		if (EventPowerUpCatched != null)
		{
			EventPowerUpCatched(coPowerUp.PowerUpType);
		}
	}

	//----------------------------------------------------------------
	public void ActivatePowerUp(PowerUpStage coPowerUp)
	{
		if (!coPowerUp)
		{
			return;
		}
		m_vCashed.Remove(coPowerUp);
		PowerUpStage.EPowerUp ePowerUp = coPowerUp.PowerUpType;
		SoundManager.instance.PlaySound(SoundManager.ESoundID.START_POWER_UP);
		if (EventPowerUpStarted != null)
		{
			EventPowerUpStarted(ePowerUp);
		}
		switch (ePowerUp)
		{
		case PowerUpStage.EPowerUp.EARTHQUAKE:
			// The amplitude is set after StartPowerEarthquake because a first start there
			// overwrites it with _EarthquakeAmplitude.
			PowerUpEarthquake.PowerUpDataEarthquake earthquake = ((PowerUpEarthquake)coPowerUp)._PowerUpData;
			StartPowerEarthquake(earthquake._EarthquakePower, earthquake._EarthquakeActiveTime);
			m_fEarthquakeAmplitude = earthquake._EarthquakeAmplitude;
			m_bEarthquakePowerUp = true;
			break;
		case PowerUpStage.EPowerUp.MONEY_RAIN:
			m_MoneyRainData = ((PowerUpMoneyRain)coPowerUp)._PowerUpData;
			// Counts add up, so a second rain extends a running one, while the delay comes from
			// the newest data. Max(1) avoids division by zero: 10 s for 20 coins drops one coin
			// every 0.5 s.
			m_nCoinsLeft += Mathf.RoundToInt(m_MoneyRainData._NumCoins);
			m_fMoneyRainDelay = m_MoneyRainData._ActiveTime / Mathf.Max(1f, m_MoneyRainData._NumCoins);
			break;
		case PowerUpStage.EPowerUp.METEOR_SHOWER:
			m_MeteorData = ((PowerUpMeteorShower)coPowerUp)._PowerUpData;
			m_nMeteorsLeft += Mathf.RoundToInt(m_MeteorData._NumMeteors);
			m_fMeteorDelay = m_MeteorData._ActiveTime / Mathf.Max(1f, m_MeteorData._NumMeteors);
			break;
		case PowerUpStage.EPowerUp.SLOW_CLOUD:
			StartSlowCloud(((PowerUpSlowCloud)coPowerUp)._PowerUpData._SlowCloud);
			break;
		case PowerUpStage.EPowerUp.MONSTER_CRASHER:
			StartMonsterCrasher(((PowerUpMonsterCrasher)coPowerUp)._PowerUpData);
			break;
		case PowerUpStage.EPowerUp.TORNADO:
			StartTornado(_Tornado, ePowerUp);
			break;
		case PowerUpStage.EPowerUp.STORM_CLOUD:
			StartTornado(_StormCloud, ePowerUp);
			break;
		case PowerUpStage.EPowerUp.UPGRADE_ALL_TOWERS:
			UpgradeAllTowers();
			break;
		}
		// The power-up object is destroyed for every type once its effect has started.
		Destroy(coPowerUp.gameObject);
		GUIButtonPowerUp coButton = GetButton();
		if (coButton)
		{
			// Shows the next cached power-up, or null when none is left.
			coButton.ActivePowerUp = GetCashedPowerUp();
		}
	}

	//----------------------------------------------------------------
	// fPower hits every monster once, the camera shakes for fActiveTime (a meteor hit passes no power)
	public void StartPowerEarthquake(float fPower, float fActiveTime)
	{
		// Only the first start captures the camera pose. Later calls while shaking keep that pose
		// and only extend the timer to the longer time, so 1.5 s left plus a new 3 s gives 3 s.
		if (!m_bEarthquakeActive)
		{
			m_bEarthquakeActive = true;
			m_COCamera = Camera.main.transform;
			m_vCameraPos = m_COCamera.position;
			m_fEarthquakeAmplitude = _EarthquakeAmplitude;
		}
		m_fEarthquakeTimer = Mathf.Max(m_fEarthquakeTimer, fActiveTime);
		// A power of 0 gives a shake only, with no sound, effect or monster hit.
		if (fPower > 0f)
		{
			SoundManager.instance.PlaySound(SoundManager.ESoundID.POWERUP_START_EARTHQUAKE);
			FxManager.instance.EmitFx(FxManager.EFxId.EARTHQUAKE, Level.instance.GOMainGemsPool.transform.position);
			MonsterManager.instance.EvEarthquake(fPower);
		}
	}

	//----------------------------------------------------------------
	public void StopPowerEarthquake()
	{
		if (!m_bEarthquakeActive)
		{
			return;
		}
		m_bEarthquakeActive = false;
		m_fEarthquakeTimer = 0f;
		if (m_COCamera)
		{
			m_COCamera.position = m_vCameraPos;
		}
		if (m_bEarthquakePowerUp)
		{
			m_bEarthquakePowerUp = false;
			RaiseEnded(PowerUpStage.EPowerUp.EARTHQUAKE);
		}
	}

	//----------------------------------------------------------------
	public void StopPowerMeteorShower()
	{
		if (m_nMeteorsLeft > 0)
		{
			m_nMeteorsLeft = 0;
			RaiseEnded(PowerUpStage.EPowerUp.METEOR_SHOWER);
		}
	}

	//----------------------------------------------------------------
	// MonsterCrasher: the crasher died
	public void EndPowerMonsterCrasher()
	{
		if (m_nNumCrashers > 0)
		{
			m_nNumCrashers--;
			RaiseEnded(PowerUpStage.EPowerUp.MONSTER_CRASHER);
		}
	}

	//----------------------------------------------------------------
	// Tornado: a tornado (or storm cloud) ended its active time and is being destroyed
	public void EndPowerPowerTornado()
	{
		// Removes the first entry whose tornado is destroyed or out of active time and raises its
		// end. Returning right after Remove ends one entry per call and stops the enumeration over
		// the changed dictionary.
		foreach (KeyValuePair<Tornado, PowerUpStage.EPowerUp> pair in m_vTornados)
		{
			if (!pair.Key || pair.Key._ActiveTime <= 0f)
			{
				m_vTornados.Remove(pair.Key);
				RaiseEnded(pair.Value);
				return;
			}
		}
	}

	//----------------------------------------------------------------
	private void UpdateEarthquake()
	{
		m_fEarthquakeTimer -= LogicManager.deltaTime;
		if (m_fEarthquakeTimer > 0f)
		{
			// Each offset is a fresh random point within the amplitude around the saved pose, so
			// the shake does not drift.
			m_COCamera.position = m_vCameraPos + Random.insideUnitSphere * m_fEarthquakeAmplitude;
		}
		else
		{
			StopPowerEarthquake();
		}
	}

	//----------------------------------------------------------------
	private void UpdateMoneyRain()
	{
		// The timer starts at 0, so the first coin drops on the first tick.
		if (!TimerRanOut(ref m_fMoneyRainTimer, m_fMoneyRainDelay))
		{
			return;
		}
		Vector3 vLeftTop = Level.instance.LeftTopScreenBound;
		Vector3 vRightBottom = Level.instance.RightBottomScreenBound;
		// Coins fall over the whole screen or only inside the rectangle from the power-up data.
		if (!m_MoneyRainData._WholeStage)
		{
			vLeftTop = m_MoneyRainData._LeftTopRect;
			vRightBottom = m_MoneyRainData._RightBottomRect;
		}
		Vector3 vPos = RandomPoint(vLeftTop, vRightBottom);
		Coin coCoin = CoinsManager.instance.CreateCoin(HelperClass.instance.CalcPosY(vPos)).GetComponent<Coin>();
		coCoin.SetMoney(CoinsManager.instance._CoinValue);
		coCoin.SetFallingOutScreen(Level.instance.LeftTopScreenBound);
		m_nCoinsLeft--;
		if (m_nCoinsLeft == 0)
		{
			RaiseEnded(PowerUpStage.EPowerUp.MONEY_RAIN);
		}
	}

	//----------------------------------------------------------------
	private void UpdateMeteorShower()
	{
		if (!TimerRanOut(ref m_fMeteorTimer, m_fMeteorDelay))
		{
			return;
		}
		Vector3 vLeftTop = Level.instance.LeftTopScreenBound;
		Vector3 vRightBottom = Level.instance.RightBottomScreenBound;
		// A meteor aims at a random monster, or at a random screen point when there are none, then
		// spreads within _ShootRange on x and z.
		Monster coMonster = MonsterManager.instance.GetRandMonster();
		Vector3 vTarget = coMonster ? coMonster.Position : RandomPoint(vLeftTop, vRightBottom);
		Vector2 vSpread = Random.insideUnitCircle * m_MeteorData._ShootRange;
		vTarget.x += vSpread.x;
		vTarget.z += vSpread.y;
		m_MeteorData._ShootPos = HelperClass.instance.CalcPosY(vTarget);
		GameObject goMeteor = Instantiate(m_MeteorData._Meteor, m_MeteorData._ShootPos, m_MeteorData._Meteor.transform.rotation) as GameObject;
		// Every meteor starts from the screen's right-top corner at y 0, and the angle is
		// converted to radians.
		goMeteor.GetComponent<PowerUpMeteor>().SetStartEnd(new Vector3(vRightBottom.x, 0f, vLeftTop.z), _MeteorAngle * Mathf.Deg2Rad);
		m_nMeteorsLeft--;
		if (m_nMeteorsLeft == 0)
		{
			RaiseEnded(PowerUpStage.EPowerUp.METEOR_SHOWER);
		}
	}

	//----------------------------------------------------------------
	// Counts fTimer down; true when it runs out, and it starts again at fDelay
	private static bool TimerRanOut(ref float fTimer, float fDelay)
	{
		// Any overshoot is dropped on reset. With delay 0.5 and deltaTime 0.2 the timer goes 0.3,
		// 0.1, -0.1, then returns true and restarts at 0.5.
		fTimer -= LogicManager.deltaTime;
		if (fTimer > 0f)
		{
			return false;
		}
		fTimer = fDelay;
		return true;
	}

	//----------------------------------------------------------------
	// A random point of the ground between the two corners
	private static Vector3 RandomPoint(Vector3 vLeftTop, Vector3 vRightBottom)
	{
		// The z range runs from the bottom bound to the top bound, matching the screen bounds
		// where top has the larger z.
		return new Vector3(Random.Range(vLeftTop.x, vRightBottom.x), 0f, Random.Range(vRightBottom.z, vLeftTop.z));
	}

	//----------------------------------------------------------------
	private void StartSlowCloud(GameObject goSlowCloud)
	{
		// A new cloud replaces the old one and restarts the timer instead of stacking.
		if (m_GOSlowCloud)
		{
			Destroy(m_GOSlowCloud);
		}
		if (goSlowCloud)
		{
			Vector3 vCenter = (Level.instance.LeftTopScreenBound + Level.instance.RightBottomScreenBound) * 0.5f;
			m_GOSlowCloud = Instantiate(goSlowCloud, HelperClass.instance.CalcPosY(vCenter), goSlowCloud.transform.rotation) as GameObject;
		}
		// Duration and slow value come from the manager's fields, not from the power-up data.
		m_fSlowCloudTimer = _SlowCloudTime;
		MonsterManager.instance.EvPowerupSlow(_SlowCloudTime, _SlowCloudValue);
	}

	//----------------------------------------------------------------
	// the crasher runs back along the path of the monster that carried the power-up
	private void StartMonsterCrasher(PowerUpMonsterCrasher.PowerUpDataMonsterCrasher data)
	{
		RNS coSpline = data._MonsterSpline;
		// Path fallbacks, in order: the carrier's spline from the data, a random monster's spline,
		// then the level's default path.
		if (!coSpline)
		{
			Monster coMonster = MonsterManager.instance.GetRandMonster();
			if (coMonster)
			{
				coSpline = coMonster.Spline;
			}
			else if (Level.instance.defaultMonstersPath)
			{
				coSpline = Level.instance.defaultMonstersPath.GetComponent<RNS>();
			}
		}
		if (!coSpline)
		{
			// Without a path, the end event is raised at once so listeners still see a start and
			// an end.
			RaiseEnded(PowerUpStage.EPowerUp.MONSTER_CRASHER);
			return;
		}
		GameObject goCrasher = Instantiate(data._MonsterCrasher, coSpline.GetPosition(1f), data._MonsterCrasher.transform.rotation) as GameObject;
		goCrasher.GetComponent<MonsterCrasher>().Spline = coSpline;
		m_nNumCrashers++;
	}

	//----------------------------------------------------------------
	private void StartTornado(GameObject goPrefab, PowerUpStage.EPowerUp ePowerUp)
	{
		GameObject goTornado = Instantiate(goPrefab, Level.instance.GOMainGemsPool.transform.position, goPrefab.transform.rotation) as GameObject;
		m_vTornados.Add(goTornado.GetComponent<Tornado>(), ePowerUp);
		// Resetting the strike timer makes a storm strike on the next normal-mode tick.
		m_fStormTimer = 0f;
	}

	//----------------------------------------------------------------
	// the storm cloud strikes the monsters under it with lightning
	private void UpdateStorm()
	{
		m_fStormTimer -= LogicManager.deltaTime;
		if (m_fStormTimer > 0f)
		{
			return;
		}
		// One strike interval is shared by all storm clouds; on each interval every cloud hits one
		// random monster within _StormRange.
		m_fStormTimer = _StormStrikeTime;
		foreach (KeyValuePair<Tornado, PowerUpStage.EPowerUp> pair in m_vTornados)
		{
			if (pair.Value != PowerUpStage.EPowerUp.STORM_CLOUD || !pair.Key)
			{
				continue;
			}
			MonsterManager.instance.GetMonstersInRange(ref m_vMonstersInRange, pair.Key.transform.position, _StormRange);
			if (m_vMonstersInRange.Count > 0)
			{
				Monster coMonster = m_vMonstersInRange[Random.Range(0, m_vMonstersInRange.Count)].m_COObj;
				if (_StormLightning)
				{
					_StormLightning.PunktA = pair.Key.transform;
					_StormLightning.PunktB = coMonster.Position;
					_StormLightning.Enable = true;
				}
				coMonster.Hit(_StormPower);
			}
		}
	}

	//----------------------------------------------------------------
	private void UpgradeAllTowers()
	{
		int nNumUpgraded = 0;
		Object[] tTowers = FindObjectsOfType(typeof(Tower));
		for (int i = 0; i < tTowers.Length; i++)
		{
			// Only towers whose UpgradeTower(true) returns true are counted for the achievement.
			if (((Tower)tTowers[i]).UpgradeTower(true))
			{
				nNumUpgraded++;
			}
		}
		JDAchievements.instance.EvPowerupUpgrade(nNumUpgraded);
		RaiseEnded(PowerUpStage.EPowerUp.UPGRADE_ALL_TOWERS);
	}

	//----------------------------------------------------------------
	private void RaiseEnded(PowerUpStage.EPowerUp ePowerUp)
	{
		if (EventPowerUpEnded != null)
		{
			EventPowerUpEnded(ePowerUp);
		}
	}

	//----------------------------------------------------------------
	// the HUD button lives in the GUIpanel scene, under GUICamera, and hides itself while empty
	private GUIButtonPowerUp GetButton()
	{
		// The button is found once and cached; inactive children are searched too because the
		// button hides itself when empty.
		if (!m_COButton && GUICamera.instance)
		{
			GUIButtonPowerUp[] tButtons = GUICamera.instance.GetComponentsInChildren<GUIButtonPowerUp>(true);
			if (tButtons.Length > 0)
			{
				m_COButton = tButtons[0];
			}
		}
		return m_COButton;
	}

	//----------------------------------------------------------------
	private void EvRestartStage()
	{
		// Cached power-ups are objects awaiting use, so they are destroyed with the stage.
		for (int i = 0; i < m_vCashed.Count; i++)
		{
			if (m_vCashed[i])
			{
				Destroy(m_vCashed[i].gameObject);
			}
		}
		m_vCashed.Clear();
		StopPowerEarthquake();
		// Counters are zeroed directly, so apart from a running earthquake power-up no end events
		// are raised on restart.
		m_nCoinsLeft = 0;
		m_nMeteorsLeft = 0;
		m_nNumCrashers = 0;
		m_fSlowCloudTimer = 0f;
		if (m_GOSlowCloud)
		{
			Destroy(m_GOSlowCloud);
		}
		foreach (Tornado coTornado in m_vTornados.Keys)
		{
			if (coTornado)
			{
				Destroy(coTornado.gameObject);
			}
		}
		m_vTornados.Clear();
		// Crashers are found by a scene search because the manager keeps only their count.
		Object[] tCrashers = FindObjectsOfType(typeof(MonsterCrasher));
		for (int i = 0; i < tCrashers.Length; i++)
		{
			Destroy(((MonsterCrasher)tCrashers[i]).gameObject);
		}
		GUIButtonPowerUp coButton = GetButton();
		if (coButton)
		{
			coButton.ActivePowerUp = null;
		}
	}
}
