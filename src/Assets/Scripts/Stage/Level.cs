using UnityEngine;
using System.Collections.Generic;

// The stage's controller: its data (set in the Inspector), its state, its start, pause, restart and end,
// and the save of an interrupted stage. Needs a Drag component on the same object.
[AddComponentMenu("Scripts/Stage/Level")]
public class Level : MonoBehaviour
{
	public enum EGameState
	{
		MODE_NORMAL,
		PAUSE,
		MODE_PAUSED,	// loaded, not started yet (loading screen, camera zoom), or quit (its fade)
		TUTORIAL,
		END_GAME
	}

	private const int FIRST_STAGE_NR	= 10;	// StagesNames number of the tutorial stage
	private const int LAST_STAGE_GROUP	= 6;	// stages 1x..6x are the campaign, the rest is picked on the planet

	public delegate void delegateEvVoid();
	public static event delegateEvVoid EventGameRestart;

	public static Level instance;

	public int			initLife	= 10;
	public float		initMoney	= 100f;
	public bool			IsBonusStage;
	public GameObject[]	m_tAvailableTowers;
	public GameObject	defaultMonstersPath;
	public GameObject	defaultWavePathIn;
	public GameObject	defaultWavePathOut;
	public GameObject	GOMainGemsPool;

	private EGameState	m_eStageState = EGameState.MODE_PAUSED;
	private string		m_strStageName;
	private GemsPool	m_COMainGemsPool;
	private Drag		m_CODrag;
	private int			m_nNumCreatedTowers;

	public EGameState StageState
	{
		get { return m_eStageState; }
		set { m_eStageState = value; }
	}

	public string StageName
	{
		get { return m_strStageName; }
	}

	public GemsPool COMainGemsPool
	{
		get { return m_COMainGemsPool; }
	}

	public Vector3 LeftTopScreenBound
	{
		get { return ScreenToGround(0f, Screen.height); }
	}

	public Vector3 RightBottomScreenBound
	{
		get { return ScreenToGround(Screen.width, 0f); }
	}
	//----------------------------
	void Awake()
	{
		if (instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		instance = this;

		m_strStageName		= SecurePrefs.GetString("LoadingStageName", string.Empty);
		m_COMainGemsPool	= GOMainGemsPool.GetComponent<GemsPool>();
		m_CODrag			= GetComponent<Drag>();

		DialogPauseMenu.EventBtnResumePressed	+= EvDlgPauseBtnResumePressed;
		DialogPauseMenu.EventBtnRestartPressed	+= EvRestartStage;
		DialogPauseMenu.EventBtnQuitPressed		+= EvDlgPauseBtnQuitPressed;
	}
	//----------------------------
	void OnDestroy()
	{
		DialogPauseMenu.EventBtnResumePressed	-= EvDlgPauseBtnResumePressed;
		DialogPauseMenu.EventBtnRestartPressed	-= EvRestartStage;
		DialogPauseMenu.EventBtnQuitPressed		-= EvDlgPauseBtnQuitPressed;
	}
	//----------------------------
	// The stage is saved when the game is interrupted, and the save is dropped when it goes on.
	void OnApplicationPause(bool bPause)
	{
		if (bPause)
			SaveGame();
		else if (m_eStageState != EGameState.MODE_PAUSED)
			SecurePrefs.SetInt("IsSaveGame", 0);
	}
	//----------------------------
	void OnApplicationQuit()
	{
		SaveGame();
	}
	//----------------------------
	public void EvLoadingScreenFadeOutEnd()
	{
		CameraStageEnter coCameraEnter = Camera.main.GetComponent<CameraStageEnter>();
		if (coCameraEnter)
			coCameraEnter.enabled = true;
		else
			GameStatus.instance.EvCameraZoomOutEnd();
	}
	//----------------------------
	// The stage is in play: a resumed save is dropped now (quitting the app before this keeps it).
	public void EvCameraZoomOutEnded()
	{
		SecurePrefs.SetInt("IsSaveGame", 0);
		if (m_eStageState == EGameState.MODE_PAUSED)
			m_eStageState = EGameState.MODE_NORMAL;
		WaveManager.instance.StartWaves();
	}
	//----------------------------
	public void EnablePauseMenu(bool bEnable)
	{
		if (bEnable == (m_eStageState == EGameState.PAUSE))
			return;
		m_eStageState = bEnable ? EGameState.PAUSE : EGameState.MODE_NORMAL;
		GameStatus.instance.EvGamePaused(bEnable);
	}
	//----------------------------
	void EvDlgPauseBtnResumePressed()
	{
		EnablePauseMenu(false);
	}
	//----------------------------
	// A stage the player quit is not saved again.
	void EvDlgPauseBtnQuitPressed()
	{
		m_eStageState = EGameState.MODE_PAUSED;
	}
	//----------------------------
	public void CreateTowerToDrag(GameObject goTower, Vector2 vScreenPos)
	{
		GameObject goNewTower = Instantiate(goTower, goTower.transform.position, goTower.transform.rotation) as GameObject;
		Tower coTower = goNewTower.GetComponent<Tower>();
		coTower.PrefabName = goTower.name;
		coTower.StartDraging(m_nNumCreatedTowers++);
		m_CODrag.StartDraging(goNewTower, vScreenPos);
	}
	//----------------------------
	public bool IsDragingTower()
	{
		return m_CODrag.IsDragingTower();
	}
	//----------------------------
	// Coins stay while they lie on the visible part of the stage.
	public bool GetCoinMask(Vector3 vPos)
	{
		Vector3 vLT = LeftTopScreenBound;
		Vector3 vRB = RightBottomScreenBound;
		return vPos.x >= vLT.x && vPos.x <= vRB.x && vPos.z <= vLT.z && vPos.z >= vRB.z;
	}
	//----------------------------
	public float GetMonstersExtraArmor()
	{
		return 1f + WaveManager.instance.ExtraMonstersInWave;
	}
	//----------------------------
	public bool IsLevelComplited()
	{
		WaveManager coWaves = WaveManager.instance;
		return coWaves.NumWaves > 0 && coWaves.NumEndedEmiting == coWaves.NumWaves && MonsterManager.instance.NumMonsters == 0;
	}
	//----------------------------
	// Stage won (or bonus stage played): its state and what the planet shows next.
	public void UpdateStageStatus()
	{
		int nState = SecurePrefs.GetInt(m_strStageName + "State", 0);
		if (nState != (int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT)
		{
			if (!IsBonusStage && GameStatus.instance.IsPerfect)
			{
				SecurePrefs.SetInt(m_strStageName + "State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT);
				SecurePrefs.SetInt("NumPerfectLevels", SecurePrefs.GetInt("NumPerfectLevels", 0) + 1);
			}
			else
			{
				SecurePrefs.SetInt(m_strStageName + "State", (int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED);
			}
		}
		SecurePrefs.SetInt(m_strStageName + "StageJustFinished", 1);
		if (GetStageNr(m_strStageName) == FIRST_STAGE_NR)
			SecurePrefs.SetInt("CompletedTut1", 1);
	}
	//----------------------------
	public void StartNextStage()
	{
		SecurePrefs.SetString("LoadingStageName", GetNextStageName());
		SecurePrefs.SetInt("DownloadStage", 0);
		GUILoadingScreen2.instance.ActivateFadeIn();
	}
	//----------------------------
	public void EvRestartStage()
	{
		EnablePauseMenu(false);
		GUIMenuTowerSelect.instance.HideMenu();
		RemoveAllTowers();
		GameStatus.instance.RestartStage();
		MonsterManager.instance.RestartStage();
		CoinsManager.instance.RestartStage();
		m_COMainGemsPool.Restart();
		FxManager.instance.RemoveAllFx();
		JDAchievements.instance.EvRestartStage();
		if (MusicManager.instance)
			MusicManager.instance.EvRestartStage();
		WaveManager.instance.EvRestartStage();
		LogicManager.speedUp = 1;
		m_eStageState = EGameState.MODE_NORMAL;

		if (EventGameRestart != null)
			EventGameRestart();
		WaveManager.instance.StartWaves();
	}
	//----------------------------
	public bool CanLoadGame()
	{
		if (!GameStatus.instance.StartFinished || !MonsterManager.instance.StartFinished ||
			!CoinsManager.instance.StartFinished || !m_COMainGemsPool.StartFinished)
			return false;

		for (int i = 0; i < WaveManager.instance.NumWaves; ++i)
		{
			if (!WaveManager.instance.GetWave(i).StartFinished)
				return false;
		}
		return true;
	}
	//----------------------------
	public void LoadGame()
	{
		GameStatus.instance.Load();
		MonsterManager.instance.Load();
		// after the monsters: a wave's own data counts the monsters it spawned
		for (int i = 0; i < WaveManager.instance.NumWaves; ++i)
			WaveManager.instance.GetWave(i).Load();
		WaveManager.instance.NumEndedEmiting = SecurePrefs.GetInt("SaveNumWavesEnded", 0);

		int nNumTowers = SecurePrefs.GetInt("SaveNumTowers", 0);
		for (int i = 0; i < nNumTowers; ++i)
		{
			Tower.PrivateData coData = JellyPrefs.LoadObject("SaveTower" + i, typeof(Tower.PrivateData)) as Tower.PrivateData;
			GameObject goPrefab = GUICamera.instance.GetTowerPrefab(coData.m_strPrefabName);
			if (!goPrefab)
				continue;
			GameObject goTower = Instantiate(goPrefab, coData.m_vPosition, goPrefab.transform.rotation) as GameObject;
			Tower coTower = goTower.GetComponent<Tower>();
			coTower.InitStart();
			coTower.Load(coData);
		}

		CoinsManager.instance.Load();
		m_COMainGemsPool.Load();
		if (TowerBrain.instance != null)
			TowerBrain.instance.Load();
		GUICamera.instance.Load();
		if (MonsterManager.instance.NumMonsters > 0)
			TowerManager.instance.SetTowersWakeUp();
	}
	//----------------------------
	private void SaveGame()
	{
		// only a stage in play, and not the timed bonus stages and the tutorial (their scripts keep no save)
		if (IsBonusStage || (m_eStageState != EGameState.MODE_NORMAL && m_eStageState != EGameState.PAUSE && m_eStageState != EGameState.TUTORIAL))
			return;

		GameStatus.instance.SaveGame();
		for (int i = 0; i < WaveManager.instance.NumWaves; ++i)
			WaveManager.instance.GetWave(i).Save();
		SecurePrefs.SetInt("SaveNumWavesEnded", WaveManager.instance.NumEndedEmiting);

		int nNumTowers = 0;
		foreach (Tower coTower in FindObjectsOfType(typeof(Tower)))
		{
			if (coTower.TowerPlaceName.Length > 0 && !string.IsNullOrEmpty(coTower.PrefabName))
				coTower.Save("SaveTower" + nNumTowers++);
		}
		SecurePrefs.SetInt("SaveNumTowers", nNumTowers);

		CoinsManager.instance.SaveGame();
		MonsterManager.instance.SaveGame();
		m_COMainGemsPool.SaveGame();
		if (TowerBrain.instance != null)
			TowerBrain.instance.Save();
		GUICamera.instance.SaveGame();

		SecurePrefs.SetString("SaveGameStageName", m_strStageName);
		SecurePrefs.SetInt("IsSaveGame", 1);
	}
	//----------------------------
	private void RemoveAllTowers()
	{
		foreach (Tower coTower in FindObjectsOfType(typeof(Tower)))
		{
			if (coTower.TowerPlaceName.Length > 0)
			{
				GameObject.Find(coTower.TowerPlaceName).GetComponent<TowerPlace>().OnSellTower();
				TowerManager.instance.EvSellTower(coTower);
			}
			coTower.KillYourself();
		}
	}
	//----------------------------
	// The next campaign stage when the planet already lets it be played, the finale after the last one,
	// else the planet (it shows what this stage unlocked, and the bot picks its next stage there).
	private string GetNextStageName()
	{
		int nStage = GetStageNr(m_strStageName);
		int nGroup = nStage / 10;
		if (SecurePrefs.HasKey("BotStartLevel") || nGroup < 1 || nGroup > LAST_STAGE_GROUP)
			return "Planeta";

		int nNext = StagesNames.IsStageExist(nStage + 1) ? nStage + 1 : (nGroup + 1) * 10 + 1;
		if (nNext / 10 > LAST_STAGE_GROUP)
			return "EndGame";
		if (!StagesNames.IsStageExist(nNext))
			return "Planeta";

		string strNext = StagesNames.GetStageFileName(nNext);
		int nState = SecurePrefs.GetInt(strNext + "State", 0);
		if (nState == (int)PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE ||
			nState == (int)PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED ||
			nState == (int)PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT)
			return strNext;
		return "Planeta";
	}
	//----------------------------
	private static int GetStageNr(string strStageName)
	{
		Dictionary<int, string>.Enumerator coStages = StagesNames.GetStageFileNamesEnumerator();
		while (coStages.MoveNext())
		{
			if (coStages.Current.Value == strStageName)
				return coStages.Current.Key;
		}
		return -1;
	}
	//----------------------------
	// Where the screen point meets the ground (y = 0) of the stage seen by the main camera.
	private static Vector3 ScreenToGround(float fX, float fY)
	{
		Ray coRay = Camera.main.ScreenPointToRay(new Vector3(fX, fY, 0f));
		if (Mathf.Abs(coRay.direction.y) < 0.0001f)
			return coRay.origin;
		return coRay.GetPoint(-coRay.origin.y / coRay.direction.y);
	}
}
