using UnityEngine;
using System;

public class TutorialStage13 : TTutorial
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
	
	public TutorialData[] _TutorialData;
	
	private int m_nInitTutPage = 0;
	
	/// <summary>
	/// RestartStage does not reset this. Once it reaches 3, the earthquake message never shows
	/// again for this component.
	/// </summary>
	private int m_nNumShowedTutorial = 0;
	
	public override void Awake()
	{
		PowerUpManager.EventPowerUpCatched += EvCatchedPowerUp;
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
		for(int i=0; i<_TutorialData.Length; i++)
		{
			_TutorialData[i].m_fTimer = 0;
			_TutorialData[i].m_bDone = false;
		}
		m_nInitTutPage = 0;
	}
	
	#region Events Functions
	public void EvCatchedPowerUp(PowerUpStage.EPowerUp ePowerUp)
	{
		// The message shows on an earthquake catch only. m_bDone limits it to once per run, and
		// RestartStage clears it.
		if(m_nNumShowedTutorial < 3 && ePowerUp == PowerUpStage.EPowerUp.EARTHQUAKE && !_TutorialData[0].m_bDone)
		{
			GUICamera.instance.ShowDialogGeneral(true, _TutorialData[0]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE);
			_TutorialData[0].m_bDone = true;
		}
	}
	
	public void EvCameraZoomOutEnd()
	{
	}
	
	public void EvEndMessageShow()
	{
		// This counts every dialog end, not only this tutorial's. Once the pages run out, each
		// further end raises m_nNumShowedTutorial.
		m_nInitTutPage++;
		if(m_nInitTutPage < _TutorialData[0]._ThingsToDo.Length)
		{
			GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[m_nInitTutPage], DialogGeneral.EMessageType.MESSAGE);
		}
		else
		{
			m_nNumShowedTutorial++;
		}
	}
	
	public void OnDestroy()
	{
		DialogGeneral.EventMessageEndShow -= EvEndMessageShow;
		PowerUpManager.EventPowerUpCatched -= EvCatchedPowerUp;
		Level.EventGameRestart -= RestartStage;
	}
	
	#endregion
	
}
