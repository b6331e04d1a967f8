using UnityEngine;

// Holds the stage's waves in order and activates them one after another: the next wave is activated
// when the current one has emitted all its monsters.
[AddComponentMenu("Scripts/Stage/WaveManager")]
public class WaveManager : MonoBehaviour
{
	public static WaveManager instance;

	public Wave[] _Waves;	// in order; left empty: the Wave components among the children, in their order

	private float	m_fExtraMonstersInWave;
	private float	m_fEasyMode;
	private int		m_nNumEndedEmiting;

	public int NumWaves
	{
		get { return _Waves.Length; }
	}

	// the last activated wave (waves are activated in order), -1 before the first
	public int CurrWaveIndex
	{
		get
		{
			for (int i = _Waves.Length - 1; i >= 0; --i)
			{
				if (_Waves[i].IsActive)
					return i;
			}
			return -1;
		}
	}

	public int NumActivated
	{
		get { return CurrWaveIndex + 1; }
	}

	public int NumWavesLeft
	{
		get { return NumWaves - NumActivated; }
	}

	public int NumEndedEmiting
	{
		get { return m_nNumEndedEmiting; }
		set { m_nNumEndedEmiting = value; }
	}

	// part of the monsters added to each wave (less than 0: fewer), the easy mode included
	public float ExtraMonstersInWave
	{
		get { return m_fExtraMonstersInWave + m_fEasyMode; }
		set { m_fExtraMonstersInWave = value; }
	}
	//----------------------------
	void Awake()
	{
		if (instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		instance = this;

		if (_Waves == null || _Waves.Length == 0)
			_Waves = GetComponentsInChildren<Wave>();
		for (int i = 0; i < _Waves.Length; ++i)
			_Waves[i].WaveID = i;

		// harder waves after each finished game, as the console sets it
		m_fExtraMonstersInWave = -0.1f + 0.1f * Mathf.Clamp(SecurePrefs.GetInt("NumFinishedGame", 0), 0, 6);

		Wave.EventWaveEndedEmiting				+= EvWaveEndEmiting;
		GameStatus.EventWaveStartedEntering		+= EvWaveStartedEntering;
		GameStatus.EventGamePaused				+= EvGamePaused;
	}
	//----------------------------
	void OnDestroy()
	{
		Wave.EventWaveEndedEmiting				-= EvWaveEndEmiting;
		GameStatus.EventWaveStartedEntering		-= EvWaveStartedEntering;
		GameStatus.EventGamePaused				-= EvGamePaused;
	}
	//----------------------------
	public Wave GetWave(int nIndex)
	{
		return _Waves[nIndex];
	}
	//----------------------------
	// Starts the first wave, unless the waves already run (a loaded game).
	public void StartWaves()
	{
		if (CurrWaveIndex < 0)
			ActivateNextWave();
	}
	//----------------------------
	public void StartEmittingNow()
	{
		int nCurr = CurrWaveIndex;
		if (nCurr < 0)
			return;
		if (nCurr > 0)
			_Waves[nCurr - 1].FinishLeavingNow();
		_Waves[nCurr].StartEmittingNow();
	}
	//----------------------------
	public void WaitEmitingMonsters(int nWaveId, bool bWait)
	{
		_Waves[nWaveId].EnableWaitingBeforeEmitMonsters = bWait;
	}
	//----------------------------
	// fExtra < 0 makes the waves smaller and the monsters weaker, from the next (re)start of the stage
	public void EnableEasyMode(float fExtra)
	{
		m_fEasyMode = fExtra;
	}
	//----------------------------
	public void EvWaveEndEmiting(Wave coWave)
	{
		if (coWave.WaveID != m_nNumEndedEmiting)
			return;
		m_nNumEndedEmiting++;
		ActivateNextWave();
	}
	//----------------------------
	public void EvEndGame()
	{
		for (int i = 0; i < _Waves.Length; ++i)
			_Waves[i].EvEndGame();
	}
	//----------------------------
	public void EvRestartStage()
	{
		for (int i = 0; i < _Waves.Length; ++i)
		{
			_Waves[i].Restart();
			_Waves[i].InitNumMonsterInWaves();
		}
		m_nNumEndedEmiting = 0;
	}
	//----------------------------
	void EvWaveStartedEntering(Wave coWave)
	{
		if (coWave.WaveID > 0)
			_Waves[coWave.WaveID - 1].EvNextWaveEntering();
	}
	//----------------------------
	void EvGamePaused(bool bPaused)
	{
		for (int i = 0; i < _Waves.Length; ++i)
		{
			if (bPaused)
				_Waves[i].EvPauseEnabled();
			else
				_Waves[i].EvPauseDisabled();
		}
	}
	//----------------------------
	private void ActivateNextWave()
	{
		int nNext = CurrWaveIndex + 1;
		if (nNext >= _Waves.Length || Level.instance.StageState == Level.EGameState.END_GAME)
			return;
		_Waves[nNext].ActivateWave();
		GameStatus.instance.EvWaveActivated(_Waves[nNext]);
	}
}
