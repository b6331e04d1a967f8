/*
 * Ends a Christmas stage with the same flow as the base class: GodMode life restore, a win or loss
 * split, life-fraction and replay scaling, zeroed points in easy mode, lifetime kill and coin
 * totals, and the bot retry path. The difference is that a win does not record a gem best; it only
 * sets "JustUnlockedGems" to 0, so neither the per-stage GemHiScore nor TotalGemHiScore changes.
 */
using UnityEngine;

public class GameStatusChristmas : GameStatus
{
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
			// This replaces the base class's GemHiscore assignment, so the remaining life is not
			// stored as gems for this stage.
			SecurePrefs.SetInt("JustUnlockedGems", 0);
			JDAchievements.instance.EvFinishedStage();
			if (!m_bEasyModeEnabled)
			{
				TowersPoints = Mathf.RoundToInt(TowerManager.instance.GetAllTowersValue() * POINTS_PERCENT_TOWERS);
				CoinsPoints = (int)(m_PrivateData.m_fCurrentMoney * POINTS_FOR_COINS);
				m_fLifePercent = (float)m_PrivateData.m_nCurrentLife / (float)Level.instance.initLife;
				int nPointsScale = Mathf.Clamp(m_nNumFinishedGame, 0, 3) + 1;
				TowersPoints = Mathf.RoundToInt(TowersPoints * m_fLifePercent * nPointsScale);
				CoinsPoints = Mathf.RoundToInt(CoinsPoints * m_fLifePercent * nPointsScale);
				GemsPoints = Mathf.RoundToInt(GemsPoints * m_fLifePercent * nPointsScale);
				MonstersPoints = Mathf.RoundToInt(MonstersPoints * m_fLifePercent * nPointsScale);
				TimePoints = Mathf.RoundToInt(TimePoints * m_fLifePercent * nPointsScale);
			}
			else
			{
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
		int nTotalMonstersKilled = SecurePrefs.GetInt("id.JD.Monster.KilledScores", 0) + m_PrivateData.m_nMonstersKilled;
		SecurePrefs.SetInt("id.JD.Monster.KilledScores", nTotalMonstersKilled);
		JDGameCenter.SubmitHighscore(nTotalMonstersKilled, "id.JD.Monster.Killed");
		int nTotalCollectedCoins = SecurePrefs.GetInt("id.JD.Collected.CoinsScores", 0) + m_PrivateData.m_nCollectedCoins;
		SecurePrefs.SetInt("id.JD.Collected.CoinsScores", nTotalCollectedCoins);
		JDGameCenter.SubmitHighscore(nTotalCollectedCoins, "id.JD.Collected.Coins");
		PowerUpManager.singleton.StopPowerEarthquake();
		// When a bot exists, has lost, and is below Console.m_nMaxNumTries tries, it handles the
		// restart, and the managers and end menu are left running.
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
		LogicManager.speedUp = 1;
		CoinsManager.instance.EvEndGame();
		Level.instance.COMainGemsPool.EvEndGame();
		WaveManager.instance.EvEndGame();
		TowerManager.instance.EvEndGame();
		MonsterManager.instance.EvEndGame();
		GUICamera.instance.ShowEndGameMenu();
	}
}
