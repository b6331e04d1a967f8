/*
 * Runs a timed bonus stage: greeting pages, a prompt to catch a meteor power-up, then a countdown
 * in which kills are counted and power-ups respawn, and finally end pages that score the kills.
 * m_eCurrState moves from GREETINGS to CATCH_POWERUP to KILLING_MONSTERS to END_GAME.
 * EvEndMessageShow advances most steps as each dialog closes. Update runs the countdown and the
 * periodic spawn only while in KILLING_MONSTERS and not paused. _TutorialData entry 0 holds the
 * greetings, entry 1 the catch prompt and its fail text, and entry 2 the end texts.
 */
using UnityEngine;
using System;

public class TutorialMeteors : TTutorial
{
	[Serializable]
	public class TutorialData
	{
		public string _Name;
		public string[] _ThingsToDo;			//To show in the GUI
		
		public string _ToDoHurry; 				//If the player takes too much time to do the first action
		public string _ToDoFail;				//If the player fail to do the first action
		public string _ToDoSuccess; 			//If the player successfully do the action.
		
		
		public float _MaxTimeToDo;				//Max time to do the first action
		[HideInInspector]public float m_fTimer;
		[HideInInspector]public bool m_bDone;
	}
	/// <summary>
	/// Values are checked by name in Update, EvEndMessageShow and EvPowerUpLost. The order shown is
	/// the order the stage moves through.
	/// </summary>
	private enum EState
	{
		GREETINGS,
		CATCH_POWERUP,
		KILLING_MONSTERS,
		END_GAME,
	};
	
	public GameObject _PowerUpMeteor;
	public Vector3 _InitPos;
	public TutorialData[] _TutorialData;
	/// <summary>
	/// Seconds between extra power-up spawns while in KILLING_MONSTERS.
	/// </summary>
	public float _TimeSpawnBonus = 3;
	/// <summary>
	/// Countdown length in seconds. It is also passed to the on-screen timer dialog.
	/// </summary>
	public float _PlayingTime = 30;
	private EState m_eCurrState;
	/// <summary>
	/// Drives both the pass check (at least 5) and the score (10 points per kill).
	/// </summary>
	private int m_nMonsterKilled = 0;
	private float m_fTimeLeft;
	/// <summary>
	/// Accumulates frame time toward the next timed spawn.
	/// </summary>
	private float m_fTimeSpawnBonus = 0;
	
	
	/// <summary>
	/// Page index into entry 0 during the greetings and into entry 2 at the end. It is set back to
	/// 0 between the two phases.
	/// </summary>
	private int m_nCurrTutPage = 0;
	
	
	public override void Awake()
	{
		PowerUpManager.EventPowerUpCatched += EvCatchedPowerUp;
		PowerUpStage.EventPowerUpLost += EvPowerUpLost;
		DialogGeneral.EventMessageEndShow += EvEndMessageShow;
		PowerUpManager.EventPowerUpEnded += EvPowerUpEnded;
		PowerUpManager.EventPowerUpStarted += EvPowerUpStarted;
		GameStatus.EventCameraZoomOutEnded += EvCameraZoomOutEnd;
		GameStatus.EventMonsterKilled += EvMonsterKilled;
		Level.EventGameRestart += RestartStage;
		
		// The countdown starts full. RestartStage refills it the same way.
		m_fTimeLeft = _PlayingTime;
	}
	
	public override void Start()
	{
		Level.instance.IsBonusStage = true;
	}
	
	public override void Update()
	{
		// The countdown stops while paused and in every state other than KILLING_MONSTERS.
		if( (Level.instance.StageState != Level.EGameState.PAUSE
				&& m_eCurrState == EState.KILLING_MONSTERS))
		{
			m_fTimeLeft -= Time.deltaTime;
			if(m_fTimeLeft <= 0)
			{
				// With at least 5 kills, page 0 of entry 2 is shown; otherwise entry 2's fail text
				// is shown. For example, 4 kills shows the fail text.
				if(m_nMonsterKilled >= 5)
					GUICamera.instance.ShowDialogGeneral(true, _TutorialData[2]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
				else
					GUICamera.instance.ShowDialogGeneral(true, _TutorialData[2]._ToDoFail, DialogGeneral.EMessageType.MESSAGE);
				// Leaving KILLING_MONSTERS stops the countdown on later frames. The spawn step
				// below still runs once in this frame.
				m_eCurrState = EState.END_GAME;
				PowerUpManager.singleton.StopPowerMeteorShower();
				Level.instance.StageState = Level.EGameState.TUTORIAL;
			}
			
			m_fTimeSpawnBonus += Time.deltaTime;
			if(m_fTimeSpawnBonus >= _TimeSpawnBonus)
			{
				// Subtracting keeps the overshoot, so spawns stay on rhythm. For example, with an
				// interval of 3 and an accumulator of 3.02, the accumulator becomes 0.02.
				m_fTimeSpawnBonus -= _TimeSpawnBonus;
				CreatePowerUp();
			}
		}
	}
	
	
	public override void RestartStage()
	{
		for(int i=0; i<_TutorialData.Length; i++)
		{
			_TutorialData[i].m_fTimer = 0;
			_TutorialData[i].m_bDone = false;
		}
		m_nCurrTutPage = 0;
		Level.instance.StageState = Level.EGameState.MODE_NORMAL;
		m_eCurrState = EState.GREETINGS;
		m_nMonsterKilled = 0;
		m_fTimeLeft = _PlayingTime;
		m_fTimeSpawnBonus = 0;
		
		// Shows the first greeting and pauses wave 0. The timer is set to full but stays disabled
		// until the catch prompt closes.
		GUICamera.instance.ShowDialogGeneral(true, _TutorialData[0]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
		WaveManager.instance.WaitEmitingMonsters(0, true);
		GUICamera.instance._CODialogTimer.SetTimer(_PlayingTime);
		GUICamera.instance._CODialogTimer.Enable = false;
	}
	
	#region Events Functions
	public void EvCatchedPowerUp(PowerUpStage.EPowerUp ePowerUp)
	{
		
	}
	
	public void EvCameraZoomOutEnd()
	{
		GUICamera.instance.ShowDialogGeneral(true, _TutorialData[0]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
		// Locks the speed-up and fast-forward buttons for this stage.
		GUICamera.instance._BtnSpeedUp.Locked = true;
		GUICamera.instance._BtnFastForward.Locked = true;
		WaveManager.instance.WaitEmitingMonsters(0, true);
		GUICamera.instance._CODialogTimer.SetTimer(_PlayingTime);
	}
	
	public void EvEndMessageShow()
	{
		if(m_eCurrState == EState.GREETINGS)
		{
			m_nCurrTutPage++;
			// For example, with 2 greeting pages, the first close shows page 1 and the second
			// switches to entry 1's prompt and CATCH_POWERUP.
			if(m_nCurrTutPage < _TutorialData[0]._ThingsToDo.Length)
			{
				GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[m_nCurrTutPage], DialogGeneral.EMessageType.MESSAGE);
			}
			else
			{
				m_nCurrTutPage = 0;
				GUICamera.instance.ShowDialogGeneral(true, _TutorialData[1]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
				m_eCurrState = EState.CATCH_POWERUP;
			}
		}
		else if(m_eCurrState == EState.CATCH_POWERUP)
		{
			// Closing the catch prompt starts the round: the timer is shown and enabled, a
			// power-up spawns, and wave 0 is released.
			GUICamera.instance.ShowDialogTimer(true);
			CreatePowerUp();
			m_eCurrState = EState.KILLING_MONSTERS;
			GUICamera.instance._CODialogTimer.Enable = true;
			WaveManager.instance.WaitEmitingMonsters(0, false);
		}
		else if(m_eCurrState == EState.END_GAME)
		{
			m_nCurrTutPage++;
			// Each close shows the next page of entry 2, with "X" replaced by the kill count.
			if(m_nCurrTutPage < _TutorialData[2]._ThingsToDo.Length)
			{
				GUICamera.instance.ShowDialogGeneral( true, _TutorialData[2]._ThingsToDo[m_nCurrTutPage].Replace("X", m_nMonsterKilled.ToString()), DialogGeneral.EMessageType.MESSAGE);
			}
			else
			{
				m_nCurrTutPage = 0;
				// After the last page, the score is the kills times 10 (7 kills gives 70), then
				// control passes to EvEndBonusStage.
				GameStatus.instance.MonstersPoints = m_nMonsterKilled * 10;
				GameStatus.instance.EvEndBonusStage();
			}
		}
	}
	
	void EvMonsterKilled(Monster coMonster)
	{
		// Counts every kill, whatever the current state.
		m_nMonsterKilled++;
		
	}
	
	void EvPowerUpEnded(PowerUpStage.EPowerUp ePowerUpType)
	{
		
	}
	void EvPowerUpStarted(PowerUpStage.EPowerUp ePowerUpType)
	{
		
	}
	
	private void EvPowerUpLost(PowerUpStage coPowerUp)
	{
		// Losing the power-up before the round repeats the fail text, and during the round a
		// replacement spawns. In other states nothing happens.
		if(m_eCurrState == EState.CATCH_POWERUP)
		{
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[1]._ToDoFail, DialogGeneral.EMessageType.MESSAGE);
		}
		else if(m_eCurrState == EState.KILLING_MONSTERS)
		{
			CreatePowerUp();
		}
	}

	
	#endregion
	
	/// <summary>
	/// Spawns the prefab at _InitPos with the prefab's own rotation, sets it heading left with no
	/// carrying monster, and registers it with CoinsManager.
	/// </summary>
	private void CreatePowerUp()
	{
		GameObject goPowerUp = Instantiate(_PowerUpMeteor, _InitPos, _PowerUpMeteor.transform.localRotation) as GameObject;
		PowerUpStage coPowerUp = goPowerUp.GetComponent<PowerUpStage>();
		coPowerUp.SetSplineDir(Vector3.left);
		coPowerUp.SetMonsterCarring(null);
		CoinsManager.instance.AddPowerUp(goPowerUp);
	}

	public void OnDestroy()
	{
		// Removes all eight handlers Awake added.
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		PowerUpManager.EventPowerUpCatched -= EvCatchedPowerUp;
		PowerUpManager.EventPowerUpEnded -= EvPowerUpEnded;
		PowerUpManager.EventPowerUpStarted -= EvPowerUpStarted;
		GameStatus.EventCameraZoomOutEnded -= EvCameraZoomOutEnd;
		GameStatus.EventMonsterKilled -= EvMonsterKilled;
		PowerUpStage.EventPowerUpLost -= EvPowerUpLost;
		Level.EventGameRestart -= RestartStage;
	}
}
