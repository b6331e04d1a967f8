/*
 * Runs a timed coin-catching bonus stage. m_eCurrState moves from GREETINGS to CATCH_POWERUP to
 * CATCHING_COINS to END_GAME, advanced as each dialog closes, while Update counts down during
 * CATCHING_COINS. Each coin press raises the count. Every coin created while this object is
 * subscribed has its active and blinking times halved. During the round, a fresh money-rain
 * power-up spawns whenever one ends or is lost. The end dialog's text depends on the count, and
 * closing it ends the bonus stage.
 */
using UnityEngine;
using System;

public class TutorialMoneyRain : TTutorial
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
	private enum EState
	{
		GREETINGS,
		CATCH_POWERUP,
		CATCHING_COINS,
		END_GAME,
	};
	
	public GameObject _PowerUpMoneyRain;
	public Vector3 _InitPos;
	public TutorialData[] _TutorialData;
	/// <summary>
	/// Countdown length in seconds. It is also passed to the on-screen timer dialog.
	/// </summary>
	public float _PlayingTime = 30;
	private EState m_eCurrState;
	/// <summary>
	/// Counts every coin press, whatever the current state.
	/// </summary>
	private int m_nCoinsPressed = 0;
	private float m_fTimeLeft;
	
	
	public override void Awake()
	{
		PowerUpManager.EventPowerUpCatched += EvCatchedPowerUp;
		PowerUpStage.EventPowerUpLost += EvPowerUpLost;
		DialogGeneral.EventMessageEndShow += EvEndMessageShow;
		
		Coin.EventCoinPressed += EvCoinPressed;
		Coin.EventCoinLost += EvCoinLost;
		PowerUpManager.EventPowerUpEnded += EvPowerUpEnded;
		GameStatus.EventCameraZoomOutEnded += EvCameraZoomOutEnd;
		CoinsManager.EventCoinCreated += EvCreateCoin;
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
		// The countdown stops while paused and in every state other than CATCHING_COINS.
		if( (Level.instance.StageState != Level.EGameState.PAUSE
				&& m_eCurrState == EState.CATCHING_COINS))
		{
			m_fTimeLeft -= Time.deltaTime;
			if(m_fTimeLeft <= 0)
			{
				// The state is set first, so the next dialog close ends the stage.
				m_eCurrState = EState.END_GAME;
				// The check is strictly greater than 5, so 5 coins fails and 6 succeeds. Either
				// text has "X" replaced by the count.
				if(m_nCoinsPressed > 5)
					GUICamera.instance.ShowDialogGeneral(true, 
						_TutorialData[2]._ToDoSuccess.Replace("X", m_nCoinsPressed.ToString()), 
						DialogGeneral.EMessageType.MESSAGE);
				else
					GUICamera.instance.ShowDialogGeneral(true, 
						_TutorialData[2]._ToDoFail.Replace("X", m_nCoinsPressed.ToString()), 
						DialogGeneral.EMessageType.MESSAGE);
				Level.instance.StageState = Level.EGameState.TUTORIAL;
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
		// Resets the state, count and countdown, and shows the first greeting. The timer is set to
		// full but disabled until the catch prompt closes.
		Level.instance.StageState = Level.EGameState.MODE_NORMAL;
		m_eCurrState = EState.GREETINGS;
		m_nCoinsPressed = 0;
		m_fTimeLeft = _PlayingTime;
		
		GUICamera.instance.ShowDialogGeneral(true, _TutorialData[0]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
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
		GUICamera.instance._CODialogTimer.SetTimer(_PlayingTime);
	}
	
	public void EvEndMessageShow()
	{
		if(m_eCurrState == EState.GREETINGS)
		{
			// Only page 0 of entry 0 is shown, so the first close goes straight to entry 1's
			// prompt.
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[1]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
			m_eCurrState =EState.CATCH_POWERUP;
		}
		else if(m_eCurrState == EState.CATCH_POWERUP)
		{
			// Closing the catch prompt starts the round: the timer is shown and enabled, and the
			// first power-up spawns.
			GUICamera.instance.ShowDialogTimer(true);
			CreatePowerUp();
			m_eCurrState = EState.CATCHING_COINS;
			GUICamera.instance._CODialogTimer.Enable = true;
		}
		else if(m_eCurrState == EState.END_GAME)
		{
			// Closing the end dialog hands off to EvEndBonusStage. No score is set here.
			GameStatus.instance.EvEndBonusStage();
		}
	}
	
	void EvCoinPressed(Coin coCoin)
	{
		m_nCoinsPressed++;
	}
	
	void EvCoinLost(Coin coCoin)
	{
		
	}
	
	public void EvCreateCoin(GameObject goCoin)
	{
		// Halves each new coin's active and blinking times. For example, 4 seconds active and 1
		// second blinking become 2 and 0.5.
		Coin coCoin = goCoin.GetComponent<Coin>();
		coCoin.SetActiveTime(coCoin.ActiveTime / 2);
		coCoin.BlinkingTime /= 2;
	}
	void EvPowerUpEnded(PowerUpStage.EPowerUp ePowerUpType)
	{
		// Keeps power-ups coming for the whole round by spawning a new one when one ends.
		if(m_eCurrState == EState.CATCHING_COINS)
		{
			CreatePowerUp();
		}
	}
	
	private void EvPowerUpLost(PowerUpStage coPowerUp)
	{
		// Losing the power-up before the round repeats the fail text, and during the round a
		// replacement spawns.
		if(m_eCurrState == EState.CATCH_POWERUP)
		{
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[1]._ToDoFail, DialogGeneral.EMessageType.MESSAGE);
		}
		else if(m_eCurrState == EState.CATCHING_COINS)
		{
			
			CreatePowerUp();
		}
	}

	
	#endregion
	
	/// <summary>
	/// Spawns the prefab at _InitPos heading left with no carrying monster, and registers it with
	/// CoinsManager.
	/// </summary>
	private void CreatePowerUp()
	{
		GameObject goPowerUp = Instantiate(_PowerUpMoneyRain, _InitPos, _PowerUpMoneyRain.transform.localRotation) as GameObject;
		PowerUpStage coPowerUp = goPowerUp.GetComponent<PowerUpStage>();
		coPowerUp.SetSplineDir(Vector3.left);
		coPowerUp.SetMonsterCarring(null);
		CoinsManager.instance.AddPowerUp(goPowerUp);
	}

	public void OnDestroy()
	{
		// Removes all nine handlers Awake added.
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		PowerUpManager.EventPowerUpCatched -= EvCatchedPowerUp;
		Coin.EventCoinPressed -= EvCoinPressed;
		Coin.EventCoinLost -= EvCoinLost;
		PowerUpManager.EventPowerUpEnded -= EvPowerUpEnded;
		GameStatus.EventCameraZoomOutEnded -= EvCameraZoomOutEnd;
		PowerUpStage.EventPowerUpLost -= EvPowerUpLost;
		CoinsManager.EventCoinCreated -= EvCreateCoin;
		Level.EventGameRestart -= RestartStage;
	}
}
