/*
 * Shows messages tied to wave indices and holds each wave until its messages are read.
 * m_nInitTutPage points at the next entry in _TutorialData. When a wave that matches the current
 * entry starts entering, its message shows and that wave is paused. Closing the dialog shows the
 * next entry if it is for the same wave; otherwise it releases the wave and moves on.
 */
using UnityEngine;
using System;

public class TutorialStageEndless : TTutorial
{
	[Serializable]
	public class TutorialData
	{
		/// <summary>
		/// Wave ID this message waits for. Consecutive entries with the same index are shown one
		/// after another.
		/// </summary>
		public int _WaveIndex;
		public string _Message;
	}
	
	public TutorialData[] _TutorialData;
	
	private int m_nInitTutPage = 0;
	
	
	public override void Awake()
	{
		GameStatus.EventWaveStartedEntering += EvWaveActivated;
		DialogGeneral.EventMessageEndShow += EvEndMessageShow;
		Level.EventGameRestart += RestartStage;
	}
	

	public void OnDestroy()
	{
		GameStatus.EventWaveStartedEntering -= EvWaveActivated;
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		Level.EventGameRestart -= RestartStage;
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
		GUICamera.instance.HideDialogGeneral();
	}
	
	#region Events Functions
	public void EvWaveActivated(Wave coWave)
	{
		// Entries must be in wave order, because only the current entry is checked. For example,
		// with entries for waves 2, 2 and 5, wave 2 shows the first entry, a close shows the
		// second, and the next close releases wave 2.
		if(m_nInitTutPage < _TutorialData.Length &&
			_TutorialData[m_nInitTutPage]._WaveIndex == coWave.WaveID)
		{
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[m_nInitTutPage]._Message, DialogGeneral.EMessageType.MESSAGE);
			WaveManager.instance.WaitEmitingMonsters(coWave.WaveID, true);
		}
	}
	
	public void EvEndMessageShow()
	{
		if(m_nInitTutPage + 1 < _TutorialData.Length &&
			_TutorialData[m_nInitTutPage + 1]._WaveIndex == _TutorialData[m_nInitTutPage]._WaveIndex)
		{
			m_nInitTutPage++;
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[m_nInitTutPage]._Message, DialogGeneral.EMessageType.MESSAGE);
		}
		else if(m_nInitTutPage < _TutorialData.Length)
		{
			WaveManager.instance.WaitEmitingMonsters(_TutorialData[m_nInitTutPage]._WaveIndex, false);
			m_nInitTutPage++;
		}
	}

	
	#endregion
	
}
