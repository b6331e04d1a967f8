/*
 * Holds monster wave 0 until the player drops a tower, and steps through the first tutorial
 * entry's messages as each dialog closes. Awake subscribes to camera zoom-out, dialog end, tower
 * drop and restart events, and OnDestroy removes them. Zoom-out locks the tower menu and pauses
 * wave 0. The first drop while wave 0 is current shows the success text, releases the wave and
 * clears m_bWaitForTowerDrop. RestartStage rewinds all of this.
 */
using UnityEngine;
using System;

public class TutorialLaser : TTutorial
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
	
	/// <summary>
	/// Only entry 0 is read, for its _ThingsToDo pages and _ToDoSuccess. RestartStage clears timers
	/// and done flags on every entry.
	/// </summary>
	public TutorialData[] _TutorialData;
	
	/// <summary>
	/// EvEndMessageShow increments this before reading it, so the first closed dialog shows page 1.
	/// </summary>
	private int m_nInitTutPage = 0;
	/// <summary>
	/// True until the first qualifying tower drop, so EvDropTower reacts once per run.
	/// </summary>
	private bool m_bWaitForTowerDrop = true;
	
	public override void Awake()
	{
		DialogGeneral.EventMessageEndShow += EvEndMessageShow;
		GameStatus.EventCameraZoomOutEnded += EvCameraZoomOutEnd;
		GameStatus.EventTowerDropped += EvDropTower;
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
		for(int i=0; i<_TutorialData.Length; i++)
		{
			_TutorialData[i].m_fTimer = 0;
			_TutorialData[i].m_bDone = false;
		}
		m_nInitTutPage = 0;
		m_bWaitForTowerDrop = true;
		// Pauses wave 0 again so monsters wait for a new tower drop.
		WaveManager.instance.WaitEmitingMonsters(0, true);
	}
	
	#region Events Functions
	public void EvCameraZoomOutEnd()
	{
		GUIMenuTowerSelect.instance.Locked = true;
		WaveManager.instance.WaitEmitingMonsters(0, true);
	}
	
	public void EvEndMessageShow()
	{
		m_nInitTutPage++;
		// Closes past the last page show nothing. With 3 pages, closes show pages 1 and 2, then
		// nothing.
		if(m_nInitTutPage < _TutorialData[0]._ThingsToDo.Length)
		{
			GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[m_nInitTutPage], DialogGeneral.EMessageType.MESSAGE);
		}
	}
	
	public void EvDropTower(Tower coTower)
	{
		// A drop while any wave other than 0 is current leaves the flag set.
		if(m_bWaitForTowerDrop && WaveManager.instance.CurrWaveIndex == 0)
		{
			GUICamera.instance.ShowDialogGeneral( false, _TutorialData[0]._ToDoSuccess, DialogGeneral.EMessageType.TASK_COMPLETED);
			WaveManager.instance.WaitEmitingMonsters(0, false);
			m_bWaitForTowerDrop = false;
		}
	}
	
	public void OnDestroy()
	{
		// Removes the four handlers Awake added, so the static events stop calling this object.
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		GameStatus.EventCameraZoomOutEnded -= EvCameraZoomOutEnd;
		GameStatus.EventTowerDropped -= EvDropTower;
		Level.EventGameRestart -= RestartStage;
	}
	
	#endregion
	
}
