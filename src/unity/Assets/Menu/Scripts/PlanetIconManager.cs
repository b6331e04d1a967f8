/*
 * Sets up the planet's stage icons when the scene starts and then shows newly unlocked ones one at
 * a time. Start initialises every icon, runs the unlock checks against the stored number of
 * perfect levels, and then sets icon images, path materials and the obelisk's rotation. Icons
 * unlocked during those checks are queued through AddIconJustUnlocked. StartShowingIcons then
 * plays their pop-up animations in queue order. When the queue empties, the stories gathered from
 * those icons play, and EventEndShowingIcons fires after the stories end, or at once if there were
 * none.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlanetIconManager: MonoBehaviour
{
	public static Action EventEndShowingIcons;
	
	
	
	public GameObject _TextStartHere;
	public GameObject _Obelisk;
	//The path on material must be different of this one
	public Material _PathOn;
	public AudioSource _SfxIconAppear;
	
	
	public PlanetStageIcon[] _Icons;
	
	private int m_nNumPerfects;
	private List<PlanetStageIcon> m_vJustUnlocked = new List<PlanetStageIcon>();
	private List<PlanetStageIcon> m_vUnlockedStory = new List<PlanetStageIcon>();
	
	void Awake()
	{
		// Read only here, so a perfect count saved later in this scene is not seen by the checks
		// in Start.
		m_nNumPerfects = SecurePrefs.GetInt("NumPerfectLevels",0);
		
		// Removed again in OnDestroy, so a destroyed manager no longer gets end-of-story calls.
		PlanetStoryPlayer.EventEndStory += EvEndStory;
	
		
	}
		
	// Use this for initialization
	void Start ()
	{
		
		InitIcons();
		
		// The unlock checks run after Init and before InitIconsImage and InitObelisk, so images,
		// paths and the obelisk show any status these checks change.
		CheckWaitingPerfectStages();
		CheckJustUnlockedStages();
		CheckNewStages();
		
		InitIconsImage();
		
		InitObelisk();
		// Only the first queued icon's animation gets the end handler, and that happens later, in
		// StartShowingIcons.
		for(int nCount = 0; nCount < m_vJustUnlocked.Count; nCount++)
		{
			m_vJustUnlocked[nCount].GetComponentInChildren<GUICtrlAnim>().enabled = true;	
		}
		
					
	}
	
	void OnDestroy()
	{
		PlanetStoryPlayer.EventEndStory -= EvEndStory;
	}
	
	
	void CheckNewStages()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			if(_Icons[nCount].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED ||
				_Icons[nCount].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT)
			{	
				_Icons[nCount].MakeHidenStagesAvailable(m_nNumPerfects, this);
			}
		}
	}
	
	void InitObelisk()
	{
		// Scans from the last icon backwards, so the obelisk turns to the highest-index stage that
		// is available, completed or perfect; if none is, its rotation is left as it was.
		for(int i = _Icons.Length - 1; i >= 0 ; i--)
		{
			if(_Icons[i].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE ||
				_Icons[i].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED ||
				_Icons[i].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT)
			{
				_Obelisk.transform.localRotation = Quaternion.Euler(_Icons[i]._ObeliskRotation);
				break;
			}
		}	
		
	}
	
	void InitIconsImage()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			_Icons[nCount].UpdateIconImage();
			// Icons with no path renderer are skipped. Other paths are shown, but only reachable
			// stages get _PathOn; the rest keep their current material.
			if( _Icons[nCount]._Path != null)
			{
				_Icons[nCount]._Path.gameObject.active = true;
		 		if(_Icons[nCount].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE ||
					_Icons[nCount].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED ||
					_Icons[nCount].StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT)
				{
					_Icons[nCount]._Path.material = _PathOn;
				}
			}
			
		}
			
	}
	
	void InitIcons()
	{
			for(int nCount = 0; nCount < _Icons.Length; nCount++)
			{
				_Icons[nCount].Init();
			}
	}
	
	
	void CheckJustUnlockedStages()
	{
			for(int nCount = 0; nCount < _Icons.Length; nCount++)
			{
				if(_Icons[nCount].IsStageJustFinished)
				{	
					_Icons[nCount].MakeStagesAvailable(m_nNumPerfects, this);
				}
			}
	}
	
	void CheckWaitingPerfectStages()
	{
			for(int nCount = 0; nCount < _Icons.Length; nCount++)
			{
				_Icons[nCount].CheckIsWatingToUnlock(m_nNumPerfects);
			}
	}
	
	public void StartShowingIcons()
	{
		// The first icon waits 1.5 s, while each later one starts with no delay (set in
		// EvIconEndShowing). With an empty queue, the end event fires at once.
		if(m_vJustUnlocked.Count > 0)
		{
			GUICtrlAnim coCtrAnim = m_vJustUnlocked[0].GetComponentInChildren<GUICtrlAnim>();
			coCtrAnim.Delay = 1.5f;
			coCtrAnim.EventEndShowing += EvIconEndShowing;
		}
		else if(EventEndShowingIcons != null)
		{
			EventEndShowingIcons();	
		}
	}
	
	public void AddIconJustUnlocked(PlanetStageIcon coIcon)
	{
		m_vJustUnlocked.Add(coIcon);	
	}
	
	public void InitIconsForIntro()
	{
		_Obelisk.SetActiveRecursively(true);
		_Icons[0].gameObject.SetActiveRecursively(true);
		_Icons[0].SetAvailable(0);
		AddIconJustUnlocked(_Icons[0]);
		_Icons[0].UnlockStages(this);
		_Icons[0].AddScaleInOut = false;
		InitIconsImage();
		// Reads the queue head, which is _Icons[0] only when the queue was empty on entry; the
		// method also needs at least two icons.
		GUICtrlAnim coCtrAnim = m_vJustUnlocked[0].GetComponentInChildren<GUICtrlAnim>();
		coCtrAnim.Delay = 0.0f;
		coCtrAnim.enabled = true;
		_Icons[1].gameObject.SetActiveRecursively(false);
	}
	
	public void AddTextStartHere()
	{
		_TextStartHere.transform.parent = _Icons[0].transform.GetChild(0);
		_TextStartHere.transform.localRotation = Quaternion.identity;
		_TextStartHere.transform.localPosition = new Vector3(-0.258435f,0.1465456f,-0.2366778f);
		_TextStartHere.SetActiveRecursively(true);
		_TextStartHere.GetComponent<DialogBounceScaleInOut>().Visible = true;
		
		_TextStartHere.transform.parent.GetComponent<SphereCollider>().radius = 0.45f;
	}
	
	public void SetActiveRecursively(bool bAcrive)
	{
		for( int i = 0; i < _Icons.Length; i++)
		{
			_Icons[i].gameObject.SetActiveRecursively(bAcrive);	
		}
	}
	
	public void EvAnimacionEnterPlanetEnded()
	{
		_Icons[0].AddComponentIconScale();
		AddTextStartHere();
	}
	
	void EvIconEndShowing(GUICtrlAnim coCtrAnim)
	{
		// Unhooked before the queue moves on. Example: queue A, B, where only A has a story. A
		// ends, so A is stored and B is hooked. B ends, the queue is empty, and A's story plays.
		// EvEndStory then fires the end event.
		coCtrAnim.EventEndShowing -= EvIconEndShowing;
		
		_SfxIconAppear.Play();
		m_vJustUnlocked[0].EvIconEndPopUp();
		if(m_vJustUnlocked[0].CheckStory())
			m_vUnlockedStory.Add(m_vJustUnlocked[0]);
		m_vJustUnlocked.RemoveAt(0);
		if(m_vJustUnlocked.Count > 0)
		{
			GUICtrlAnim coCtrAnimNext = m_vJustUnlocked[0].GetComponentInChildren<GUICtrlAnim>();
			coCtrAnimNext.Delay = 0.0f;
			coCtrAnimNext.EventEndShowing += EvIconEndShowing;
		}
		else if(m_vUnlockedStory.Count > 0)
		{
			for(int i = 0; i < m_vUnlockedStory.Count; ++i)
			{
				m_vUnlockedStory[i].PlayStory();	
			}
		}		
		else if(EventEndShowingIcons != null)
		{
			EventEndShowingIcons();	
		}			
	}
	
	void EvEndStory()
	{
		// Fires only while stories from this flow are pending. Clearing first means a second story
		// ending fires nothing.
		if(m_vUnlockedStory.Count > 0 && EventEndShowingIcons != null)
		{
			m_vUnlockedStory.Clear();
			EventEndShowingIcons();		
		}
	}
	
	#region CUSTOM_EDITOR_METHODS
	
	[ContextMenu ("SetPathToIcons")]
	public void SetPathToIcons()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			if(_Icons[nCount].transform.childCount > 0)
			{
				// Editor-only helper that takes each icon's first child renderer as its path.
				_Icons[nCount]._Path = _Icons[nCount].transform.GetChild(0).renderer;	
			}	
		}
	}
	
	[ContextMenu ("Enable Download")]
	public void EnableDownload()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			_Icons[nCount]._IsDownloable = true;
		}
		
	}
	
	[ContextMenu ("Disable Download")]
	public void DisableDownload()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			_Icons[nCount]._IsDownloable = false;
		}
		
	}
	
	[ContextMenu ("Init URL")]
	public void InitURL()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			_Icons[nCount]._DownloadURL = "file://c:/AssetBundles/Stage1.1.assetbundle";
		}
		
	}
	
	[ContextMenu ("Init Names")]
	public void InitNames()
	{
		for(int nCount = 0; nCount < _Icons.Length; nCount++)
		{
			// Replace is case-sensitive, so names that are already renamed stay unchanged.
			_Icons[nCount].name = _Icons[nCount].name.Replace("level","Stage");
		}
		
	}
	#endregion
}
