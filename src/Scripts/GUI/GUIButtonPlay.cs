/*
 * Button that starts the next wave early through WaveManager.StartEmittingNow. Locking hides it
 * and unlocking shows it. It locks while a wave emits and unlocks when a wave other than the last
 * ends, or when wave 0 is activated. On bonus stages, as read from Level when the camera zoom
 * ends, wave events leave it as it is. It starts locked.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIButtonPlay")]
public class GUIButtonPlay : MonoBehaviour 
{
	public MeshRenderer _Renderer;
	private AudioSource m_COAudio;
	
	private bool m_bLocked = false;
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

		Wave.EventWaveStartedEmiting += new Wave.delegateEvWave(EvWaveStartedEmitting);
		Wave.EventWaveEndedEmiting += new Wave.delegateEvWave(EvWaveEndedEmitting);
		GameStatus.EventWaveActivated += new GameStatus.delegateEvWave(EvWaveActivated);
		GameStatus.EventCameraZoomOutEnded += new GameStatus.delegateEvVoid(EvCameraZoomEnded);
		GUIButtonPause.EventButtonPressed += new GUIButtonPause.delegateVoid(EvButtonPausePressed);
		
		Locked = true;
		
		enabled = false;
	}
	
	void EvClick()
	{
		if(Locked == false && Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			WaveManager.instance.StartEmittingNow();
			// Locks at once, so a second click cannot start another wave before the emitting event
			// arrives.
			Locked = true;
			m_COAudio.Play();
		}
	}
	
	public void EvWaveStartedEmitting(Wave coWave)
	{
		if(m_bBonusStage == false)
		{
			Locked = true;
		}
	}
	
	public void EvWaveEndedEmitting(Wave coWave)
	{
		// With 5 waves, the end of waves 0 through 3 unlocks the button, while the end of wave 4
		// leaves it locked.
		if(m_bBonusStage == false && coWave.WaveID < WaveManager.instance.NumWaves-1)
		{
			Locked = false;
		}
	}
	
	public void EvWaveActivated(Wave coWave)
	{
		if(coWave.WaveID == 0 && m_bBonusStage == false)
		{
			Locked = false;
		}
	}
	
	void EvCameraZoomEnded()
	{
		// The bonus flag stays false until this zoom event; wave events before it treat the stage
		// as normal.
		m_bBonusStage = Level.instance.IsBonusStage;
	}

	void EvButtonPausePressed()
	{
	}
	
	void OnDestroy()
	{
		Wave.EventWaveStartedEmiting -= new Wave.delegateEvWave(EvWaveStartedEmitting);
		Wave.EventWaveEndedEmiting -= new Wave.delegateEvWave(EvWaveEndedEmitting);
		GameStatus.EventWaveActivated -= new GameStatus.delegateEvWave(EvWaveActivated);
		GameStatus.EventCameraZoomOutEnded -= new GameStatus.delegateEvVoid(EvCameraZoomEnded);
		GUIButtonPause.EventButtonPressed -= new GUIButtonPause.delegateVoid(EvButtonPausePressed);
	}
}
