/*
 * Drives the stage info panel and start button on the stage-select screen. SetSelIcon reads a
 * PlanetStageIcon's status and fills the panel through one of four private setters. Each setter
 * chooses which hint texts, hi-score texts and start button are shown, then calls SetMinimap.
 * SetMinimap loads the next minimap into the material's _SecTex and arms m_fTimer; Update runs
 * that timer down to fade _Color alpha in, then copies _SecTex into _MainTex. SetVisible moves the
 * panel through HIDE, SHOWING, ACTIVE and HIDING together with the Ev* callbacks that end each
 * fade animation, and switches planet dragging to match.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/StartStageButton")]
public class StartStageButton : MonoBehaviour 
{
	// component variables
	public DialogFadeInOut	_ButtonStartStage;
	public GameObject		_ButtonStartStageBlink;
	
	public TextMesh _COTxtStageName;
	public TextMesh _COTxtHiScore;
	public TextMesh _COStrTxtHiScore;
	public DialogFadeInOut _TextNumPerfectToUnlock;		public TextMesh _COTxtNumPerfectsToUnlock;
	public DialogFadeInOut _TextStageToUnlock;			public TextMesh _COTxtStageNameToUnlock;
	public DialogFadeInOut _TextStageDownload;
	
	public GameObject _GOMiniMap;
	public float	_TimeBlendStageMinimap	= 0.4f;
	public Texture2D _TextureStageLocked;
	public Macka2Selector 	_MackaSelectora;
	public GUILeaderboardRank _GameCenterRank;
	public AudioSource _SfxShow;
	public AudioSource _SfxHide;
	public AudioSource _SfxClick;
	public AudioSource _SfxStartStage;
	// variables
	private float 				m_fTimer			= 0;
	/// <summary>
	/// Panel state, which starts hidden. SetVisible only acts from HIDE or ACTIVE, and
	/// EvEndAnimationFadeIn and EvEndAnimationFadeOut complete the SHOWING and HIDING steps, so
	/// calls made mid-fade are dropped.
	/// </summary>
	private EButtonState 		m_eButtonState		= EButtonState.HIDE;
	/// <summary>
	/// Read once in Awake from SecurePrefs and shown in the wait-to-unlock text; a later change to
	/// the stored value does not show until the component wakes again.
	/// </summary>
	private int					m_nNumPerfectLevels;
	/// <summary>
	/// Only its alpha is written, by Update and its helpers, as the blend factor handed to the
	/// minimap material's _Color.
	/// </summary>
	private Color				m_COColor;
	
	// statics
	public static StartStageButton instance			= null;
	// -----------------------------------
	private enum EButtonState
	{
		HIDE		= 0,
		HIDING,
		ACTIVE,
		SHOWING
	};
	
	//-------------------------------------------------
	//-------------------------------------------------
	public bool CanShow
	{
		get	{ return m_eButtonState == EButtonState.HIDE; }
	}
	//-------------------------------------------------
	public bool CanHide
	{
		get	{ return m_eButtonState == EButtonState.ACTIVE; }
	}
	//-------------------------------------------------
	//-------------------------------------------------
	void Awake()
	{
		// Static access point set in Awake, so the instance that wakes last is the one reached
		// through it.
		instance				= this;
		m_nNumPerfectLevels 	= SecurePrefs.GetInt("NumPerfectLevels",0);
		// When the start button's own show fade finishes, EvButtonPlayeFadeInEnd switches the
		// blinking overlay on.
		_ButtonStartStage._EvShowingEnd	+= EvButtonPlayeFadeInEnd;
	}
	//-------------------------------------------------
	void Start()
	{
	}
	//-------------------------------------------------
	void Update()
	{
		// A positive timer means a minimap blend started by SetMinimap is still running.
		if( m_fTimer > 0 )
		{
			m_fTimer -= Time.deltaTime;
			if( m_fTimer > 0 )
			{
				// Alpha rises from 0 to 1 as the timer runs down: with _TimeBlendStageMinimap 0.4
				// and 0.3 s left, alpha is 1 - 0.75 = 0.25.
				m_COColor.a	= 1 - m_fTimer/_TimeBlendStageMinimap;
				_GOMiniMap.renderer.material.SetColor("_Color",m_COColor);
			}
			else
			{
				m_COColor.a	= 0;
				m_fTimer	= 0;
				// Once the blend is done, the incoming texture becomes the main one and alpha
				// drops back to 0, so the next blend starts from the picture now on show.
				_GOMiniMap.renderer.material.SetTexture("_MainTex",_GOMiniMap.renderer.material.GetTexture("_SecTex") );
				_GOMiniMap.renderer.material.SetColor("_Color",m_COColor);
			}
		}
	}
	//-------------------------------------------------
	//-------------------------------------------------
	public void SetVisible( bool visible )
	{
		
		if( visible )
		{
			// Only a fully hidden panel can start showing; a show request while HIDING does
			// nothing.
			if( m_eButtonState == EButtonState.HIDE )
			{
				m_eButtonState = EButtonState.SHOWING;
				gameObject.animation.Play("ButStartStageFadeIn");
				_SfxShow.Play();
				// Planet dragging is off while the panel is up and is turned back on when it
				// hides.
				StageSelector.instance._PlanetDragRotate.SetDragEnable( false );
			}
			else if( m_eButtonState == EButtonState.HIDING )
			{
			}
		}
		else
		{
			// Only a fully shown panel can start hiding; a hide request while SHOWING does
			// nothing.
			if( m_eButtonState == EButtonState.ACTIVE )
			{
				m_eButtonState = EButtonState.HIDING;
				gameObject.animation.Play("ButStartStageFadeOut");
				_MackaSelectora.ShowMacka = false;
				_SfxHide.Play();
				_SfxClick.Play();
				StageSelector.instance._PlanetDragRotate.SetDragEnable( true );
				StageSelector.instance._PlanetDragRotate.ForceUpdate();
			}
			else if( m_eButtonState == EButtonState.SHOWING )
			{
			}
		}
	}
	//-------------------------------------------------
	public void SetSelIcon( PlanetStageIcon icon ) 
	{ 
		// Clears the previous stage's rank text; only the playable-stage path sets a new rank.
		_GameCenterRank._TextMesh.text = string.Empty;
		
		switch (icon.StageStatus)
		{
		case PlanetStageIcon.EStageStatus.STAGE_STATE_COMPLETED:
		case PlanetStageIcon.EStageStatus.STAGE_STATE_AVAILABLE:
		case PlanetStageIcon.EStageStatus.STAGE_STATE_PERFECT:
			// A reachable stage still needs its bundle locally. A downloadable stage counts as
			// playable only if version 1 of its URL is already in Unity's cache; otherwise it is
			// shown as needing a download.
			if( !icon._IsDownloable )
			{
				SetActive(icon);
			}
			else
			{
				if( Caching.IsVersionCached(icon._DownloadURL, 1) )
				{
					SetActive(icon);
				}
				else
				{
					SetNotDownloaded(icon);	
				}
			}
			break;
		
		case PlanetStageIcon.EStageStatus.STAGE_STATE_NOT_AVAILABLE:
			SetNotActive(icon);
			break;
		
		case PlanetStageIcon.EStageStatus.STAGE_STATE_WAIT_TO_UNLOCK:
			SetWaitToActive(icon);
			break;
		
		// Hidden stages leave the panel as it was.
		case PlanetStageIcon.EStageStatus.STAGE_STATE_HIDE:
			break;
		}
	}
	//-------------------------------------------------
	//-------------------------------------------------
	private void SetActive( PlanetStageIcon icon )
	{	
		//--------------
		_COTxtHiScore.gameObject.active		= true;
		_COStrTxtHiScore.gameObject.active	= true;
		//--------------
		if( icon )
		{
			// The hi score is stored under the stage file name plus "HiScore" and reads as 0 when
			// nothing was saved.
			_COTxtHiScore.text	= SecurePrefs.GetInt( StagesNames.GetStageFileName( icon.StageNumber )+"HiScore" ,0).ToString();
			_COTxtStageName.text= StagesNames.GetStageName( icon.StageNumber );
			
			// The leaderboard id is "id.JD." followed by the stage file name.
			_GameCenterRank.SetRank( "id.JD."+StagesNames.GetStageFileName( icon.StageNumber ) );
		}
		else
		{
			Debug.LogError("Plansza nie ma PlanetStageIcon");
		}
		//--------------
		_ButtonStartStage.Visible			= true;
		_TextNumPerfectToUnlock.Visible		= false;
		_TextStageDownload.Visible			= false;
		_TextStageToUnlock.Visible			= false;
		//--------------
		SetMinimap( icon, false );
		//--------------
	}
	//-------------------------------------------------
	private void SetNotActive( PlanetStageIcon icon )
	{
		//--------------
		_TextNumPerfectToUnlock.Visible		= false;
		_TextStageDownload.Visible			= false;
		// For a locked stage the panel shows which stage unlocks it, taken from _UnlockedByStage.
		_TextStageToUnlock.Visible			= true;
		//--------------
		if( icon )
		{
			_COTxtStageName.text		= StagesNames.GetStageName( icon.StageNumber );
			if( icon._UnlockedByStage )
			{
				_COTxtStageNameToUnlock.text= StagesNames.GetStageName( icon._UnlockedByStage.StageNumber );
			}
			else
			{
				Debug.LogError("Icona Levelu "+gameObject.name+" nie ma ustawionego pola _UnlockedByStage");
			}
		}
		else
		{
			Debug.LogError("Plansza nie ma PlanetStageIcon");
		}
		//--------------
		_COTxtHiScore.gameObject.active			= false;
		_COStrTxtHiScore.gameObject.active		= false;
		//--------------
		_ButtonStartStage.Visible				= false;
		// The blink overlay is switched off here directly, since no fade-in end will do it for a
		// hidden button.
		_ButtonStartStageBlink.active			= false;
		//--------------
		SetMinimap( icon, true );
		//--------------
	}
	//-------------------------------------------------
	private void SetNotDownloaded( PlanetStageIcon icon )
	{
		//--------------
		_TextNumPerfectToUnlock.Visible		= false;
		_TextStageToUnlock.Visible			= false;
		// The stage exists but its bundle is not cached, so only the download hint shows; unlike
		// the other setters, a missing icon is not logged here.
		_TextStageDownload.Visible			= true;
		//--------------
		if( icon )
		{
			_COTxtStageName.text		= StagesNames.GetStageName( icon.StageNumber );
		}
		//--------------
		_COTxtHiScore.gameObject.active			= false;
		_COStrTxtHiScore.gameObject.active		= false;
		//--------------
		_ButtonStartStage.Visible				= false;
		_ButtonStartStageBlink.active			= false;
		//--------------
		SetMinimap( icon, true );
		//--------------
	}
	//-------------------------------------------------
	private void SetWaitToActive( PlanetStageIcon icon )
	{
		//--------------
		_TextNumPerfectToUnlock.Visible		= true;
		_TextStageDownload.Visible			= false;
		_TextStageToUnlock.Visible			= false;
		//--------------
		if( icon )
		{
			_COTxtStageName.text			= StagesNames.GetStageName( icon.StageNumber );
			_COTxtNumPerfectsToUnlock.gameObject.active	= true;
			// Progress text: 3 perfect levels against 5 needed gives "3 of 5".
			_COTxtNumPerfectsToUnlock.text	= m_nNumPerfectLevels.ToString()+" of "+icon._NumPerfectsToUnlock.ToString();
		}
		else
		{
			Debug.LogError("Plansza nie ma PlanetStageIcon");
		}
		//--------------
		_COTxtHiScore.gameObject.active			= false;
		_COStrTxtHiScore.gameObject.active		= false;
		//--------------
		_ButtonStartStage.Visible				= false;
		_ButtonStartStageBlink.active			= false;
		//--------------
		SetMinimap( icon, true );
		//--------------
	}
	//-------------------------------------------------
	private void SetMinimap( PlanetStageIcon icon, bool bLocked )
	{
		// Every path arms the same blend time. Only an unlocked stage whose icon has a minimap
		// loads that picture; all other cases load the locked texture.
		if( icon && icon._Minimap )
		{
			if( !bLocked )
			{
				_GOMiniMap.renderer.material.SetTexture("_SecTex", icon._Minimap );
				m_fTimer = _TimeBlendStageMinimap;
			}
			else
			{
				_GOMiniMap.renderer.material.SetTexture("_SecTex", _TextureStageLocked);
				m_fTimer = _TimeBlendStageMinimap;
			}
		}
		else
		{
			_GOMiniMap.renderer.material.SetTexture("_SecTex",_TextureStageLocked);
			m_fTimer = _TimeBlendStageMinimap;
		}
		
	}
	//-------------------------------------------------
	//-------------------------------------------------
	public void EvClick()
	{
		// The start sound plays only while the start button's object is active.
		if( _ButtonStartStage.gameObject.active )
		{
			_SfxStartStage.Play();
		}
	}
	//-------------------------------------------------
	public void EvEndAnimationFadeIn()
	{
		// Called when the fade-in animation ends: the panel can now be hidden, and the Macka
		// selector is shown.
		m_eButtonState		= EButtonState.ACTIVE;
		_MackaSelectora.ShowMacka = true;
	}
	//-------------------------------------------------
	public void EvEndAnimationFadeOut()
	{
		// Called when the fade-out animation ends; the panel can be shown again.
		m_eButtonState		= EButtonState.HIDE;
	}
	//-------------------------------------------------
	public void EvButtonPlayeFadeInEnd()
	{
		_ButtonStartStageBlink.active = true;
	}
}
