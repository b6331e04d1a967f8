/*
 * Ends an endless-mode stage: it records completion, scores the run with a repeat bonus, and then
 * either lets m_COJellyBot handle the end or winds down every manager and opens the end dialog as
 * a bonus stage.
 */
using UnityEngine;

public class GameStatusEndless : GameStatus
{
	public GameStatusEndless() {}
	
	protected override void EndGame()
	{
		CoinsManager.instance.DeactivateAllCoins();

		Level.instance.UpdateStageStatus();
		SecurePrefs.SetInt("JustUnlockedGems",0);
		
		JDAchievements.instance.EvFinishedStage();
		
		TowersPoints  = Mathf.RoundToInt(TowerManager.instance.GetAllTowersValue() * POINTS_PERCENT_TOWERS);
		CoinsPoints   = (int) (m_PrivateData.m_fCurrentMoney * POINTS_FOR_COINS);
		
		// Life is restored before the percentage is taken, so m_fLifePercent is 1 whenever
		// initLife is positive and only n scales the points.
		m_PrivateData.m_nCurrentLife = Level.instance.initLife;

		m_fLifePercent = (float)m_PrivateData.m_nCurrentLife/Level.instance.initLife;

		// n runs from 1 to 4: five finished games clamp to 3, so every scaled category is
		// multiplied by 4.
		int n = Mathf.Clamp(m_nNumFinishedGame,0,3) + 1;

		TowersPoints = Mathf.RoundToInt(TowersPoints*m_fLifePercent*n);
		CoinsPoints = Mathf.RoundToInt(CoinsPoints*m_fLifePercent*n);
		GemsPoints = 0;
		MonstersPoints = Mathf.RoundToInt(MonstersPoints*m_fLifePercent*n);
		TimePoints = Mathf.RoundToInt(TimePoints*m_fLifePercent*n);

		HiScore = TotalPoints;

		TSingleton<PowerUpManager>.singleton.StopPowerEarthquake();
		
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

			GUICamera.instance._CODialogEndGame.IsBonusStage = true;
			GUICamera.instance.ShowEndGameMenu();
		}
	}
}
