/*
 * Ends a tutorial stage: god mode restores life, a stage with life left is marked complete while a
 * lost one only plays a sound, and then either m_COJellyBot retries a lost run or every manager is
 * wound down and the end dialog opens in tutorial mode.
 */
using UnityEngine;

public class GameStatusTutorial : GameStatus
{
	public GameStatusTutorial() {}
	
	protected override void EndGame()
	{
		CoinsManager.instance.DeactivateAllCoins();

		if (Console.GodMode)
		{
			m_PrivateData.m_nCurrentLife = Level.instance.initLife;
		}

		if (m_PrivateData.m_nCurrentLife > 0)
		{
			Level.instance.UpdateStageStatus();
			SecurePrefs.SetInt("JustUnlockedGems",0);
		}
		else
		{
			SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_LOST);
		}

		TSingleton<PowerUpManager>.singleton.StopPowerEarthquake();
		
		// The bot retries only when it exists, the run was lost and its tries are below
		// Console.m_nMaxNumTries.
		if (m_COJellyBot!=null && m_PrivateData.m_nCurrentLife <= 0 && m_COJellyBot.TotalNumTries < Console.m_nMaxNumTries)
		{
			m_COJellyBot.EvEndGame();
		}
		else
		{
			if (m_COJellyBot)
			{
				m_COJellyBot.PrevSpeed = LogicManager.speedUp;
				m_COJellyBot.SetNextLevelName();
			}

			LogicManager.speedUp = 1;
			
			CoinsManager.instance.EvEndGame();
			Level.instance.COMainGemsPool.EvEndGame();
			
			WaveManager.instance.EvEndGame();
			TowerManager.instance.EvEndGame();
			MonsterManager.instance.EvEndGame();
			
			GUICamera.instance._CODialogEndGame.IsTutorial = true;
			GUICamera.instance.ShowEndGameMenu();
		}
	}
}
