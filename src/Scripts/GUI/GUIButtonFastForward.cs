/*
 * Fast-forward button that switches a sibling FastGUITextureC between two texture regions. One is
 * the sped-up look (the UVs the texture had at Awake); the other is
 * _UvStartNormalSpeed/_UvEndNormalSpeed. The component stays disabled and runs LateUpdate for one
 * frame after a click, and after a boss starts dying or a power-up appears while
 * LogicManager.speedUp is above 1. That frame picks the region from GameStatus.ButtonPlayPressed
 * and then disables itself. Static event handlers are added in Awake and removed in OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIButtonPlay")]
public class GUIButtonFastForward : MonoBehaviour
{
	public Vector2 _UvStartNormalSpeed;
	public Vector2 _UvEndNormalSpeed;

	public MeshRenderer _Renderer;
	private AudioSource m_COAudio;
	private Vector2 m_vUvStartSpeedUp;
	private Vector2 m_vUvEndSpeedUp;
	private FastGUITextureC m_COFastGUI;

	private bool m_bLocked = false;
	/// <summary>
	/// A locked button is hidden, and EvClick ignores it.
	/// </summary>
	public bool Locked
	{
		set
		{
			m_bLocked = value;
			_Renderer.enabled = !value;
		}
		get { return m_bLocked; }
	}

	private bool m_bBonusStage = false;
	public bool BonusStage
	{
		set
		{
			m_bBonusStage = value;
		}
		get { return m_bBonusStage; }
	}
	
	void Awake()
	{
		m_COAudio = GetComponent<AudioSource>();
		m_COFastGUI = GetComponent<FastGUITextureC>();
		
		// The texture's UVs at Awake become the sped-up region, so they must be set on
		// FastGUITextureC beforehand.
		m_vUvStartSpeedUp = m_COFastGUI.UvStart;
		m_vUvEndSpeedUp = m_COFastGUI.UvEnd;
		
		GameStatus.EventCameraZoomOutEnded += new GameStatus.delegateEvVoid(EvCameraZoomEnded);
		GUIButtonPause.EventButtonPressed += new GUIButtonPause.delegateVoid(EvButtonPausePressed);
		Level.EventGameRestart += new Level.delegateEvVoid(EvRestartStage);
		MonsterBoss.EventBossStartedDying += new MonsterBoss.delegateMonsterBoss(EvBossStartedDying);
		PowerUpStage.EventPowerUpCreated += new PowerUpStage.delegateEvPowerUp(EvPowerUpCreated);
		
		Locked = true;
	}

	void Start()
	{
		Vector3 vPos = transform.position;
		
		// Places the button 25 units inside the left and top edges reported by GUICamera.
		vPos.x = GUICamera.instance.LBWordToScreenPos.x + 25.0f;
		vPos.y = GUICamera.instance.RTWordToScreenPos.y - 25.0f;
		
		transform.position = vPos;
		
		// Disabled at once, so LateUpdate only runs after an event re-enables it.
		enabled = false;
	}
	
	void EvClick()
	{
		// A click changes no speed here. It only enables the component so that the next LateUpdate
		// refreshes the icon.
		if(Locked == false && Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			enabled = true;
			m_COAudio.Play();
		}
	}
		
	void LateUpdate()
	{
		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			if(GameStatus.instance.ButtonPlayPressed() == true)
			{
				m_COFastGUI.UvStart = _UvStartNormalSpeed;
				m_COFastGUI.UvEnd = _UvEndNormalSpeed;
				m_COFastGUI.UpdateUVs();
			}
			else
			{
				m_COFastGUI.UvStart = m_vUvStartSpeedUp;
				m_COFastGUI.UvEnd = m_vUvEndSpeedUp;
				m_COFastGUI.UpdateUVs();

			}
		}
		
		// Disables itself on every pass, even outside MODE_NORMAL, so each enable yields one
		// refresh.
		enabled = false;
	}

	/// <summary>
	/// Restores the UVs captured in Awake. Pause and restart both route here.
	/// </summary>
	public void SetNormalSpeed()
	{
		m_COFastGUI.UvStart = m_vUvStartSpeedUp;
		m_COFastGUI.UvEnd = m_vUvEndSpeedUp;
		m_COFastGUI.UpdateUVs();
	}

	void EvCameraZoomEnded()
	{
		// The button unlocks only when the stage is not a bonus stage; otherwise it stays locked
		// from Awake.
		m_bBonusStage = Level.instance.IsBonusStage;
		
		if(m_bBonusStage == false)
		{
			Locked = false;
		}
	}

	void EvButtonPausePressed()
	{
		SetNormalSpeed();
	}
	
	void EvRestartStage()
	{
		SetNormalSpeed();
	}
	
	void EvBossStartedDying(MonsterBoss coBoss)
	{
		if(LogicManager.speedUp > 1)
		{
			enabled = true;
		}
	}
	
	void EvPowerUpCreated(PowerUpStage coPowerUp)
	{
		if(LogicManager.speedUp > 1)
		{
			enabled = true;
		}
	}

	void OnDestroy()
	{
		// Removing a new delegate with the same target and method removes the earlier
		// subscription. Without it, the static events would keep calling this destroyed component.
		GameStatus.EventCameraZoomOutEnded -= new GameStatus.delegateEvVoid(EvCameraZoomEnded);
		GUIButtonPause.EventButtonPressed -= new GUIButtonPause.delegateVoid(EvButtonPausePressed);
		Level.EventGameRestart -= new Level.delegateEvVoid(EvRestartStage);
		MonsterBoss.EventBossStartedDying -= new MonsterBoss.delegateMonsterBoss(EvBossStartedDying);
		PowerUpStage.EventPowerUpCreated -= new PowerUpStage.delegateEvPowerUp(EvPowerUpCreated);
	}
}
