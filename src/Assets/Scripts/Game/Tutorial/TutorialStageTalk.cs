/*
 * Greets wave 0, up to three times. When wave 0 activates, it shows page 0 of entry 0 and pauses
 * that wave. Each dialog close advances a page, and past the last page it releases wave 0 and
 * counts one showing. RestartStage rewinds the page but not that count.
 */
using UnityEngine;
using System;

public class TutorialStageTalk : TTutorial
{
	
	[Serializable]
	public class TutorialData
	{
		public string _Name;
		public string[] _ThingsToDo;			//To show in the GUI
		
		[HideInInspector]public float m_fTimer;
		[HideInInspector]public bool m_bDone;
	}
	
	public TutorialData[] _TutorialData;
	
	private int m_nInitTutPage = 0;
	
	/// <summary>
	/// Caps the greeting at three showings. It is never reset.
	/// </summary>
	private int m_nNumShowedTutorial = 0;
	
	public override void Awake()
	{
		GameStatus.EventWaveActivated += EvWaveActivated;
		DialogGeneral.EventMessageEndShow += EvEndMessageShow;
		Level.EventGameRestart += RestartStage;
	}
	
	public override void Start()
	{

	}
	
	
	public override void Update()
	{
		
	}
	
	public override void RestartStage()
	{
		m_nInitTutPage = 0;
	}
	
	#region Events Functions
	public void EvWaveActivated(Wave coWave)
	{
		// Only wave 0 triggers the greeting, and only while fewer than three showings have been
		// counted.
		if(m_nNumShowedTutorial < 3 && coWave.WaveID == 0)
		{
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[0]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
			WaveManager.instance.WaitEmitingMonsters(0, true);
		}
	}
	
	public void EvEndMessageShow()
	{
		m_nInitTutPage++;
		// Any close after the last page also releases wave 0 and adds to the count until
		// RestartStage rewinds the page.
		if(m_nInitTutPage < _TutorialData[0]._ThingsToDo.Length)
		{
			GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[m_nInitTutPage], DialogGeneral.EMessageType.MESSAGE);
		}
		else
		{
			WaveManager.instance.WaitEmitingMonsters(0, false);
			m_nNumShowedTutorial++;
		}
	}
	
	public void OnDestroy()
	{
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		GameStatus.EventWaveActivated -= EvWaveActivated;
		Level.EventGameRestart -= RestartStage;
	}
	
	#endregion
	
}
