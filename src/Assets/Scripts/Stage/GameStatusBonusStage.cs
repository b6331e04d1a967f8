/*
 * Ends a bonus stage as a finished stage on every path: it does not check life, does not add the
 * lifetime kill or coin totals, always clears JustUnlockedGems, and scores with gem points fixed
 * at 0. The other parts get the same life-fraction and replay scaling as the base class. The end
 * dialog is marked as a bonus stage before it is shown.
 */
using UnityEngine;

public class GameStatusBonusStage : GameStatus
{
	protected override void EndGame()
	{
		CoinsManager.instance.DeactivateAllCoins();
		Level.instance.UpdateStageStatus();
		SecurePrefs.SetInt("JustUnlockedGems", 0);
		JDAchievements.instance.EvFinishedStage();
		TowersPoints = Mathf.RoundToInt(TowerManager.instance.GetAllTowersValue() * POINTS_PERCENT_TOWERS);
		CoinsPoints = (int)(m_PrivateData.m_fCurrentMoney * POINTS_FOR_COINS);
		// If life is 0, the life fraction is 0, so every scaled part and the resulting HiScore are
		// 0.
		m_fLifePercent = (float)m_PrivateData.m_nCurrentLife / (float)Level.instance.initLife;
		int nPointsScale = Mathf.Clamp(m_nNumFinishedGame, 0, 3) + 1;
		TowersPoints = Mathf.RoundToInt(TowersPoints * m_fLifePercent * nPointsScale);
		CoinsPoints = Mathf.RoundToInt(CoinsPoints * m_fLifePercent * nPointsScale);
		GemsPoints = 0;
		MonstersPoints = Mathf.RoundToInt(MonstersPoints * m_fLifePercent * nPointsScale);
		TimePoints = Mathf.RoundToInt(TimePoints * m_fLifePercent * nPointsScale);
		HiScore = TotalPoints;
		PowerUpManager.singleton.StopPowerEarthquake();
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
		// The dialog flag is set before ShowEndGameMenu so the menu opens in bonus-stage form.
		GUICamera.instance._CODialogEndGame.IsBonusStage = true;
		GUICamera.instance.ShowEndGameMenu();
	}
}
