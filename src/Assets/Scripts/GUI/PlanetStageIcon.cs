/*
 * Tracks one stage marker's unlock state on the planet map and saves it through SecurePrefs, under
 * keys made from the stage's file name plus a suffix. Init loads the saved state and consumes the
 * one-shot just-finished flag. The unlock methods then open the stages linked in _UnlockStages,
 * and each opened stage reveals its own successors as not available; every changed icon is
 * reported to the PlanetIconManager. UpdateIconImage turns the current state into a visible icon,
 * and a stage's story is flagged, checked and queued on PlanetStoryPlayer.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/PlanetStageIcon")]
public class PlanetStageIcon : MonoBehaviour {
	
	/// <summary>
	/// Values are saved as their int positions, so reordering or inserting members changes what
	/// existing saves load as.
	/// </summary>
	public enum EStageStatus
	{
		STAGE_STATE_HIDE,
		STAGE_STATE_COMPLETED,
		STAGE_STATE_AVAILABLE,
		STAGE_STATE_NOT_AVAILABLE,
		STAGE_STATE_PERFECT,
		STAGE_STATE_WAIT_TO_UNLOCK
	};
	

	public GameObject StageIcon;

	public int StageNumber;

	/// <summary>
	/// If the caller's count of perfects is below this, the stage goes to WAIT_TO_UNLOCK instead of
	/// AVAILABLE.
	/// </summary>
	public int _NumPerfectsToUnlock;

	public Vector3 _ObeliskRotation;
	
	public Texture2D _Minimap;
	
	public GameObject _Story;
	
	public PlanetStageIcon _UnlockedByStage;
	
	public Renderer _Path;
	
	public bool _IsTutorial;
	
	public bool _IsDownloable;
	public string _DownloadURL;

	/// <summary>
	/// Every entry must carry a PlanetStageIcon component, because the unlock methods read it
	/// directly.
	/// </summary>
	public GameObject[] _UnlockStages;
	
	public float TimeFadeIn				= 2f;
	
	/// <summary>
	/// When false, EvIconEndPopUp skips the pulsing scale on an available icon.
	/// </summary>
	private  bool m_bAddScaleInOut		= true;

	private  Texture 		m_COButtonTex;
	private  GameObject 	m_GOSelectedIcon;
	private  string			m_strStageName;

	private  EStageStatus	m_eStageStatus;
	
	private  bool			m_bStageJustFinished;
	private  bool			m_bStageJustUnlocked;
	
//---------------------------------------------
	public EStageStatus StageStatus
	{
		get{ return m_eStageStatus; }
	}
//---------------------------------------------
	public string StageName
	{
		get{ return m_strStageName; }
	}
//---------------------------------------------
	public bool IsStageJustFinished
	{
		get{ return m_bStageJustFinished; }
		set{ m_bStageJustFinished = value; }
	}
//---------------------------------------------
	public bool IsStageJustUnlocked
	{
		get{ return m_bStageJustUnlocked; }
		set{ m_bStageJustUnlocked = value; }
	}
//---------------------------------------------	
	public bool AddScaleInOut
	{
		get{ return m_bAddScaleInOut; }
		set{ m_bAddScaleInOut = value; }
	}
//---------------------------------------------	
	public GameObject GoSelectedIcon
	{
		get{ return m_GOSelectedIcon; }
	}

	void Awake()
	{	
	}
//---------------------------------------------
	public void Init()
	{		
		m_strStageName = StagesNames.GetStageFileName(StageNumber);		
		// A missing key returns -1, which counts as never saved and falls back to HIDE.
		int nStatus = SecurePrefs.GetInt(m_strStageName + "State", -1);
		if( nStatus == -1)
		{
			UnityEngine.Debug.LogError("Nie udalo sie zalodowac stage z sava - " + StagesNames.GetStageFileName(StageNumber) + " ID = " + StageNumber);
			m_eStageStatus = EStageStatus.STAGE_STATE_HIDE;
		}
		else
		{
			m_eStageStatus = (EStageStatus) nStatus;
		}
		
		// The flag is deleted once it is read, so IsStageJustFinished is set on this load only.
		if(SecurePrefs.GetInt(m_strStageName +"StageJustFinished", -1) == 1)
		{
			SecurePrefs.DeleteKey(m_strStageName + "StageJustFinished");
			IsStageJustFinished = true;
		}
	}
//---------------------------------------------
	public void MakeStagesAvailable(int numPerfect, PlanetIconManager coManager)
	{
		// This icon is reported first, then each successor that is hidden or not available;
		// successors in any other state are left untouched. Each opened successor runs
		// UnlockStages, so the stages one step further appear as not available. For example, if A
		// unlocks B, B unlocks C, and both are hidden, B becomes available or waiting and C
		// becomes not available.
		coManager.AddIconJustUnlocked(this);

		for( int i=0; i<_UnlockStages.Length; ++i )
		{		
			PlanetStageIcon stageIcon = _UnlockStages[i].GetComponent<PlanetStageIcon>();

			if( stageIcon.StageStatus == EStageStatus.STAGE_STATE_NOT_AVAILABLE || stageIcon.StageStatus == EStageStatus.STAGE_STATE_HIDE )
			{	
				_UnlockStages[i].SetActiveRecursively(true);

				stageIcon.SetAvailable(numPerfect);
				coManager.AddIconJustUnlocked(stageIcon);
				
				stageIcon.UnlockStory();
				
				stageIcon.UnlockStages(coManager);
			}
		}
	}
//---------------------------------------------	
	public void MakeHidenStagesAvailable(int numPerfect, PlanetIconManager coManager)
	{
		// Unlike MakeStagesAvailable, this opens only HIDE successors and does not report this
		// icon itself.
		for( int i=0; i<_UnlockStages.Length; ++i )
		{		
			PlanetStageIcon stageIcon = _UnlockStages[i].GetComponent<PlanetStageIcon>();
						
			if( stageIcon.StageStatus == EStageStatus.STAGE_STATE_HIDE )
			{	
				_UnlockStages[i].SetActiveRecursively(true);	
				stageIcon.SetAvailable(numPerfect);
				coManager.AddIconJustUnlocked(stageIcon);
				
				stageIcon.UnlockStory();
				
				stageIcon.UnlockStages(coManager);
			}
		}
	}
//---------------------------------------------	
	public void UnlockStages(PlanetIconManager coManager)
	{
		for( int i=0; i<_UnlockStages.Length; ++i )
		{	
			_UnlockStages[i].SetActiveRecursively(true);
			// Every entry is activated, but only hidden or not-available stages are set to
			// NOT_AVAILABLE and reported.
			PlanetStageIcon stageIcon = _UnlockStages[i].GetComponentInChildren<PlanetStageIcon>();
			if( stageIcon.StageStatus != EStageStatus.STAGE_STATE_NOT_AVAILABLE && stageIcon.StageStatus != EStageStatus.STAGE_STATE_HIDE )
				continue;
			stageIcon.SetNotAvailable();
			coManager.AddIconJustUnlocked(stageIcon);
			
		}
	}
//---------------------------------------------
	public void SetNotAvailable()
	{
		m_eStageStatus = EStageStatus.STAGE_STATE_NOT_AVAILABLE;
		SecurePrefs.SetInt(m_strStageName + "State", (int)m_eStageStatus);
	}
//---------------------------------------------
	public void SetAvailable(int nNumPerfects)
	{
		// With _NumPerfectsToUnlock 3, 2 perfects give WAIT_TO_UNLOCK and 3 or more give
		// AVAILABLE. In both cases the state is saved and the icon is marked just unlocked, which
		// makes UpdateIconImage hold back the pulse.
		if( _NumPerfectsToUnlock <= nNumPerfects)
		{
			m_eStageStatus = EStageStatus.STAGE_STATE_AVAILABLE;	
		}
		else
		{
			m_eStageStatus = EStageStatus.STAGE_STATE_WAIT_TO_UNLOCK;
		}
		
		SecurePrefs.SetInt(m_strStageName + "State", (int)m_eStageStatus);
		m_bStageJustUnlocked = true;
	}
//--------------------------------------------- 	
	void OnDrawGizmos()
	{
		Gizmos.DrawSphere(transform.position, 0.05f);
	}
//---------------------------------------------
	public bool CheckStory()
	{
		// True only when a story prefab is assigned and its unlock flag is saved as 1.
		if( _Story && SecurePrefs.GetInt(m_strStageName + "UnlockStory", 0) == 1 )
		{
			return true;
		}
		
		return false;
	}
//---------------------------------------------
	public void UnlockStory()
	{
		SecurePrefs.SetInt(m_strStageName + "UnlockStory", 1);
	}
//---------------------------------------------
	public void PlayStory()
	{
		if(_Story && SecurePrefs.GetInt(m_strStageName + "UnlockStory", 0) == 1 )
		{
			PlanetStoryPlayer.instance.AddStory(_Story);
 			// Deleting the flag after queueing makes the story play once.
 			SecurePrefs.DeleteKey(m_strStageName + "UnlockStory");
		}
	}
//---------------------------------------------
	public void CheckIsWatingToUnlock(int nNumPerfects)
	{
		if( m_eStageStatus == EStageStatus.STAGE_STATE_WAIT_TO_UNLOCK )
		{
			if( _NumPerfectsToUnlock <= nNumPerfects)
			{
				m_eStageStatus = EStageStatus.STAGE_STATE_AVAILABLE;
			}
			
			// The state is written again even when the threshold is still not met.
			SecurePrefs.SetInt(m_strStageName + "State", (int)m_eStageStatus);
		}
	}
//---------------------------------------------
	public void UpdateIconImage()
	{		
		// Destroy is deferred to the end of the frame, so the old icon is detached first to remove
		// it from this hierarchy at once.
		if( m_GOSelectedIcon != null)
		{
			m_GOSelectedIcon.transform.parent = null;
			Destroy(m_GOSelectedIcon);
		}
		
		// The whole prefab is instantiated, the one child that matches the state is moved under
		// this transform, and the rest is destroyed at the end. Reparenting before Destroy(go) is
		// what keeps the chosen child alive.
		GameObject go = Instantiate(StageIcon) as GameObject;
		switch( m_eStageStatus )
		{
			case EStageStatus.STAGE_STATE_AVAILABLE:
				m_GOSelectedIcon	= go.transform.FindChild("ico02_available").gameObject;
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
				// A just-unlocked icon gets its pulse later, from EvIconEndPopUp.
				if(!IsStageJustUnlocked)
				{
					m_GOSelectedIcon.AddComponent<PlanetStageIconScale>(); 
				}
			break;
			
			case EStageStatus.STAGE_STATE_COMPLETED:
				if( _IsTutorial == false )
				{	
					m_GOSelectedIcon 	= go.transform.FindChild("ico01_completed").gameObject;
				}
				else
				{
					m_GOSelectedIcon 	= go.transform.FindChild("ico06_tutorial").gameObject;
				}
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
			break;
			
			case EStageStatus.STAGE_STATE_NOT_AVAILABLE:
				m_GOSelectedIcon	= go.transform.FindChild("ico03_notavailable").gameObject;
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
			break;
			
			case EStageStatus.STAGE_STATE_PERFECT:
				m_GOSelectedIcon	= go.transform.FindChild("ico04_perfect").gameObject;
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
				
			break;
			
			case EStageStatus.STAGE_STATE_HIDE:
				// A hidden stage still gets the not-available icon, but its whole object is then
				// deactivated.
				m_GOSelectedIcon	= go.transform.FindChild("ico03_notavailable").gameObject;
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
				gameObject.SetActiveRecursively(false);
			break;
			
			case EStageStatus.STAGE_STATE_WAIT_TO_UNLOCK:
				m_GOSelectedIcon	= go.transform.FindChild("ico05_wait_for_perfect").gameObject;
				m_GOSelectedIcon.transform.position = transform.position;
				m_GOSelectedIcon.transform.parent = transform;
			break;
		}
		
		Destroy(go);
	}
	
//---------------------------------------------
	public void EvIconEndPopUp()
	{
		// Clearing the just-unlocked flag lets later UpdateIconImage calls add the pulse directly.
		if(m_eStageStatus == EStageStatus.STAGE_STATE_AVAILABLE && m_bAddScaleInOut)
		{
			m_GOSelectedIcon.AddComponent<PlanetStageIconScale>();
		}		
		m_bStageJustUnlocked = false;
		
	}
//---------------------------------------------
	public void AddComponentIconScale()
	{
		m_GOSelectedIcon.AddComponent<PlanetStageIconScale>(); 
	}
//---------------------------------------------
	[ContextMenu ("Copy rotation from obelisk")] 
	public void CopyRotationFromObelisk()
	{
		
		// This editor context-menu helper copies the local Euler rotation of the object named
		// ObeliskHolder.
		_ObeliskRotation = GameObject.Find("ObeliskHolder").transform.localRotation.eulerAngles;
	}
	
	
}
