/*
 * Drives the planet-shaped stage-select screen. Update dispatches on a four-value state: FREE
 * handles taps and long presses, ROTATING_SELECTED_ICON slerps the planet until a tapped stage
 * icon faces the camera, INTRO covers the first-run entry sequence, and JUST_FINISHED_STAGES idles
 * until the icon manager reports that its icons are shown. Raycasts from the pointer send each
 * release to a GUI button, a stage icon or a deselect. The planet's rotation and selected index
 * are kept in SecurePrefs so the view comes back when the scene reloads. Static events are
 * subscribed in Awake and removed in OnDestroy, and animation events call the public Ev* methods
 * in order during the intro.
 */
using UnityEngine;
[AddComponentMenu("Scripts/GUI/StageSelector")]
public class StageSelector : MonoBehaviour {
	enum EPlanetState { FREE, INTRO, ROTATING_SELECTED_ICON, JUST_FINISHED_STAGES };
	
	public AnimationCurve	_ClickRotation;
	public GameObject FxIconSelected;
	public GameObject _SpaceShipKiwi;
	public GameObject _PlanetParachuter;
	
	public GameObject _BackToMainMenu;
	
	public GameObject _ButtonNextStage;
	public GameObject _ButtonPrevStage;
	public GameObject _ButtonLaunchEndGame;
	public GameObject _Diploglob;
	
	public PlanetIconManager    _IconManager;
	public DragRotateC          _PlanetDragRotate;
	public StartStageButton     _StartStageDialog;

	
	public AudioSource  _SfxParachuter;
	public AudioSource	_SfxChalwaKiwi;
	public AudioSource _SfxEnterPlanet;
	public AudioSource _SfxPlanetHello;
    public AudioSource _SfxIconSelected;
    public AudioSource _SfxIconNotActive;
    public AudioSource _SfxIconAppear;

	public DialogInOut _DialogSaveAllCrystals;
	public GameObject[] _IntroStory;

	
	/// <summary>
	/// Singleton reference set in Awake; a second instance only logs a message and then replaces
	/// the first.
	/// </summary>
	public static StageSelector instance;
	
	public float	RotateTime = 0.60f;
	public float	m_fCameraZoomSpeed = 0.1f;

	/// <summary>
	/// Seconds left in the rotate-to-icon animation. It counts down from RotateTime, and 0 means no
	/// rotation is running.
	/// </summary>
	private float	m_fTimerRotate = 0.0f;
		
	/// <summary>
	/// m_oStartRot is the planet pose when a selection began; m_oEndRot is the extra turn that
	/// points the icon's direction at the camera, and it is applied on top of the start pose.
	/// </summary>
	private Quaternion	m_oStartRot= Quaternion.identity;
	private Quaternion	m_oEndRot = Quaternion.identity;
	
	private GameObject  m_GOPlanetIcon = null;
	private GameObject  m_GOFxIconSelected;
	
	private PlanetStageIcon m_COPlanetIcon = null;
	private ParticleEmitter[]		 m_FxIconSelected;
	private CinematicScreen			m_COCinematicScreen;
	private int						m_nSelectedStage = 0;
	private AnimationState			_AnimDiploglob;

	/// <summary>
	/// Time.time of the last press, or -1 before any press.
	/// </summary>
	private float m_fTimePressed = -1f;

	private EPlanetState    m_ePlanetState = EPlanetState.FREE;
	private Transform		m_COTransform;
	
	

	/// <summary>
	/// Squared angular speed of the rigidbody, not the speed itself.
	/// </summary>
	public float		RotateSpeed { get{return rigidbody.angularVelocity.sqrMagnitude;} }

	
	void Awake()
	{

		AssetBundleLoader.UnloadAll();
		if( instance != null )
		{
			Debug.Log( "Error:  Already an instance of a manager.  Should only be one", this );
		}
		
		instance = this;
		
		m_COTransform = transform;
		
		// Reset the speed up flag to the default of 1x for the planet + game play:
		LogicManager.speedUp = 1;
		Time.timeScale = 1;
		
		// On the first visit the current pose is saved so the keys exist; on later visits the
		// saved pose and selected stage are restored.
		if( !SecurePrefs.HasKey( "PlanetRotX" ) )
		{
			SavePlanetRotation();
		}
		else
		{
			LoadPlanetRotation();
		}

		if( !FxIconSelected )
		{
			Debug.LogError( "Prosze ustawic w Planecie -> pole FxIconSelected" );
		}

		m_oStartRot = Quaternion.identity;
		m_oEndRot = Quaternion.identity;
		
		// The selection effect is created once and parented to the planet so it turns with it; its
		// emitters are cached and kept silent until a rotation finishes.
		m_GOFxIconSelected = Instantiate( FxIconSelected ) as GameObject;
		m_GOFxIconSelected.transform.parent = transform;
		
		m_FxIconSelected = m_GOFxIconSelected.GetComponentsInChildren<ParticleEmitter>();
		EnableFxSelectIcon(false);
		
		_AnimDiploglob = _Diploglob.animation["Take 001"];


		// These static subscriptions are matched by the removals in OnDestroy, so a destroyed
		// selector no longer receives the events.
		GUILoadingScreen2.EvEndFadeOut += EvFadeOutEnd;
		PlanetIconManager.EventEndShowingIcons += EvEndShowingIcons;
		PlanetStoryPlayer.EventEndStory += EvEndStory;
	}

	void Start()
	{
		GUILoadingScreen2.instance.ActivateFadeOut();
		
		_SpaceShipKiwi.SetActiveRecursively( false );
		_PlanetParachuter.SetActiveRecursively( false );
		_PlanetDragRotate.SetDragEnable( false );
		
		// The entry sequence runs only until EvAnimationStartGameEnded stores PlanetAnimStartGame
		// as 1.
		if( SecurePrefs.GetInt( "PlanetAnimStartGame", 0 ) == 0 )
		{
			StartCoroutine(EnableAnimationStartGame());
		}
	}
	
	void Update()
	{
		switch( m_ePlanetState )
		{
			case EPlanetState.FREE:
				UpdateFree();
				break;
				
			case EPlanetState.INTRO:
				UpdateIntro();
				break;
				
			case EPlanetState.JUST_FINISHED_STAGES:
				break;
				
			case EPlanetState.ROTATING_SELECTED_ICON:
				UpdateRotateSelectedIcon();
				break;
		}
	}
	
	void UpdateIntro()
	{
		
	}
	
	void UpdateRotateSelectedIcon()
	{
		if( m_fTimerRotate > 0 )
		{
			m_fTimerRotate -= Time.deltaTime;
			
			
			
		    // On the frame the timer crosses zero it is clamped, so the Slerp below lands exactly
		    // on the end pose, and the effect moves onto the icon.
		    if( m_fTimerRotate <= 0 )
		    {
		        m_fTimerRotate = 0;
		    	EnableFxSelectIcon(true);
			    m_GOFxIconSelected.transform.position = m_GOPlanetIcon.transform.position;
		   		m_ePlanetState = EPlanetState.FREE;
		    }
		    
		    // The blend weight rises from 0 to 1 as the timer falls; with RotateTime 0.6 and 0.15
		    // s left, 1 - 0.15/0.6 = 0.75 is fed to the curve. The partial turn is multiplied
		    // before the start pose because it was measured in world space.
		    m_COTransform.rotation = Quaternion.Slerp( Quaternion.identity, m_oEndRot, _ClickRotation.Evaluate( 1.0f - m_fTimerRotate / RotateTime)) * m_oStartRot;
		}
	}

	void UpdateFree()
	{
		if( GameInput.GetMouseButtonDown(0) )
		{
			m_fTimePressed = Time.time;
		}

		if( GameInput.GetMouseButtonUp(0) )
		{
			
			// A release within 0.15 s of the press is a tap and can select icons. A longer press
			// counts as a drag, which can still trigger GUI buttons but otherwise clears the
			// selection.
			if( Time.time - m_fTimePressed <= 0.15f )
			{
				CheckRayHit();
			}
			else
			{
				Ray touchRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
				RaycastHit hit;
					
				if( Physics.Raycast( touchRay, out hit, Mathf.Infinity ) )
				{
					if( !CheckHitGUI( hit ) )
					{
						UnselectPlanetIcon();
					}
				}
				else
				{
					UnselectPlanetIcon();
				}
			}
		}
		
		
		
        // While an icon is selected, the planet's spin is cancelled every frame so the icon keeps
        // facing the camera.
        if( m_COPlanetIcon )
        {
            rigidbody.angularVelocity = Vector3.zero;
        }

		
	}

	bool CheckHitGUI(RaycastHit hit)
	{
		// Any PlanetButton hit returns true, so the caller skips the icon check. The start button
		// is handled here, and every other button gets an EvClick message.
		if( hit.collider.gameObject.tag == "PlanetButton" )
		{
			if( hit.collider.gameObject.name == "ButtonStartStage" )
			{
				// Starting a stage saves the planet pose, writes the stage file name and the
				// download flags for the loading screen, then starts the fade-in.
				if( m_COPlanetIcon )
				{
					SavePlanetRotation();
					_StartStageDialog.EvClick();

					SecurePrefs.SetString( "LoadingStageName", StagesNames.GetStageFileName( m_COPlanetIcon.StageNumber ) );
					if( m_COPlanetIcon._IsDownloable == false )
					{
						SecurePrefs.SetInt( "DownloadStage", 0 );
					}
					else
					{
						SecurePrefs.SetInt( "DownloadStage", 1 );
						SecurePrefs.SetString( "DownloadURL", m_COPlanetIcon._DownloadURL );
					}
					
					GUILoadingScreen2.instance.ActivateFadeIn();
				}
				else
				{
					_StartStageDialog.SetVisible( false );
					EnableFxSelectIcon(false);
				}
				
			}
			else
			{
				hit.collider.gameObject.SendMessage( "EvClick" );
			}


			
			return true;
		}
		
		return false;
	}
	
	bool CheckHitPlanetIcon( RaycastHit hit )
	{
		// With an icon already selected this returns false, so tapping any icon makes the caller
		// clear the selection; the next tap selects.
		if( !m_COPlanetIcon && hit.collider.gameObject.tag == "PlanetIcon" )
		{
			if( m_GOPlanetIcon != hit.collider.gameObject )
			{
				if( _StartStageDialog.CanShow )
				{
					RotatePlanetToSelectedIcon( hit.collider.gameObject, hit.collider.transform.parent.GetComponent<PlanetStageIcon>() );
					
					// The index is found by reference so the next/prev buttons continue from the
					// tapped icon; if no match is found the old index stays.
					for( int i = 0; i < _IconManager._Icons.Length; i+=1 )
						if( _IconManager._Icons[i] == m_COPlanetIcon )
						{
							m_nSelectedStage = i;
							break;
						}
				}
				else if( _StartStageDialog.CanHide )
				{
					HideStartStageButton();
				}
			}
			
			return true;
		}
		
		return false;
	}

	void RotatePlanetToSelectedIcon( GameObject goIcon, PlanetStageIcon coIcon )
	{
		m_GOPlanetIcon = goIcon;
		m_COPlanetIcon = coIcon;
		
		_StartStageDialog.SetVisible( true );
		_StartStageDialog.SetSelIcon( m_COPlanetIcon );
		EnableFxSelectIcon(false);

		m_fTimerRotate = RotateTime;
		m_ePlanetState = EPlanetState.ROTATING_SELECTED_ICON;
		rigidbody.angularVelocity = Vector3.zero;
		
		// The shortest rotation from the centre-to-icon direction to the centre-to-camera
		// direction, in world space.
		m_oEndRot.SetFromToRotation(m_GOPlanetIcon.transform.position - m_COTransform.position, Camera.main.transform.position - m_COTransform.position);

		m_oStartRot = m_COTransform.rotation;
		
		// Dragging stays off after this; in this class only EvEndShowingIcons and
		// EvAnimationStartGameEnded turn it back on.
		_PlanetDragRotate.SetDragEnable( false );

		 // Locked or waiting stages still rotate into view and show the dialog; only the sound
		 // differs.
		 if((m_COPlanetIcon.StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_NOT_AVAILABLE) 
		      || (m_COPlanetIcon.StageStatus == PlanetStageIcon.EStageStatus.STAGE_STATE_WAIT_TO_UNLOCK))
		  {
            _SfxIconNotActive.Play();
		  }
		  else
		  {
            _SfxIconSelected.Play();
		  }
	}

	void HideStartStageButton()
	{
		_StartStageDialog.SetVisible( false );

		m_COPlanetIcon = null;
		m_GOPlanetIcon = null;
		m_fTimerRotate = 0;
		EnableFxSelectIcon(false);
	}

	public void RotateToNextStage()
	{
		// Wraps to index 0 at the end or when the next icon is inactive; with 5 icons and index 4
		// it goes to 0.
		if( m_nSelectedStage+1 < _IconManager._Icons.Length && _IconManager._Icons[m_nSelectedStage+1].gameObject.active == true )
		{
			m_nSelectedStage += 1;
		} 
		else
		{
			m_nSelectedStage = 0;
		}
		
		RotatePlanetToSelectedIcon( _IconManager._Icons[m_nSelectedStage].GoSelectedIcon, _IconManager._Icons[m_nSelectedStage] );
	}

	public void RotateToPrevStage()
	{
		// Steps back if the previous icon is active, otherwise jumps to the last active icon. If
		// none is active, the index is unchanged.
		if( m_nSelectedStage > 0 && _IconManager._Icons[m_nSelectedStage-1].gameObject.active == true )
		{
			m_nSelectedStage -= 1;
		} 
		else
		{
			for( int i = _IconManager._Icons.Length-1; i >= 0; i-=1 )
				if( _IconManager._Icons[i].gameObject.active == true )
				{
					m_nSelectedStage = i;
					break;
				}
		}
		
		RotatePlanetToSelectedIcon( _IconManager._Icons[m_nSelectedStage].GoSelectedIcon, _IconManager._Icons[m_nSelectedStage] );
	}

	void UnselectPlanetIcon()
	{
		_StartStageDialog.SetVisible( false );
		EnableFxSelectIcon(false);
		m_COPlanetIcon = null;
		m_GOPlanetIcon = null;
		
		
		m_fTimerRotate = 0;
	}

	
	void CheckRayHit()
	{
		// Taps are ignored entirely while the save-all-crystals dialog is visible.
		if (!_DialogSaveAllCrystals.Visible)
		{
			Ray touchRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			RaycastHit hit;
				
			if( Physics.Raycast( touchRay, out hit, Mathf.Infinity ) )
			{
				if( !CheckHitGUI( hit ) && !CheckHitPlanetIcon( hit ) )
				{
					UnselectPlanetIcon();
				}
			}
			else
			{
				UnselectPlanetIcon();
			}
		}
	}
	
	 /// <summary>
	 /// Sets the _AnimDiploglob state to normalized time 0.53 and freezes it one frame later. It
	 /// then hides the icons and buttons, plays EnterPlanet for one frame and stops it, and plays
	 /// it again five seconds later.
	 /// </summary>
	 System.Collections.IEnumerator EnableAnimationStartGame()
	{
		_AnimDiploglob.normalizedTime = 0.53f;
		m_ePlanetState = EPlanetState.INTRO;
		yield return 0;
		
		_AnimDiploglob.speed = 0.0f;
		
		_IconManager.SetActiveRecursively(false);
		_IconManager._Obelisk.SetActiveRecursively( false );
		_BackToMainMenu.SetActiveRecursively( false );
		_ButtonNextStage.SetActiveRecursively( false );
		_ButtonPrevStage.SetActiveRecursively( false );
		m_COTransform.parent.gameObject.animation.Play( "EnterPlanet" );
		
		yield return 0;
		
		m_COTransform.parent.gameObject.animation.Stop("EnterPlanet");
		
		yield return new WaitForSeconds( 5.0f );
		
		m_COTransform.parent.gameObject.animation.Play( "EnterPlanet" );
	}

	public virtual void EnableFxSelectIcon( bool enable_fx )
	{
			// Checks the prefab field, not the cached emitter array.
			if ( FxIconSelected != null )
			{
					for( int i = 0; i < m_FxIconSelected.Length; i += 1 )
						m_FxIconSelected[i].emit = enable_fx;
			}
	}
		
	public void EvFadeOutEnd()
	{
		// A pending BotStartLevel key skips this screen. The key is consumed, and the named level
		// loads with the bot flag set.
		if( SecurePrefs.HasKey( "BotStartLevel" ) )
        {
            string strLevel = SecurePrefs.GetString( "BotStartLevel", "Stage1.1" );
            SecurePrefs.DeleteKey( "BotStartLevel" );
            SecurePrefs.SetString( "LoadingStageName", strLevel );
            SecurePrefs.SetInt( "LoadBotInLevel", 1 );
            GUILoadingScreen2.instance.ActivateFadeIn();
        }
        else if( m_ePlanetState == EPlanetState.INTRO )
		{
			m_COCinematicScreen = this.GetComponent<CinematicScreen>();
			m_COCinematicScreen.ShowCinematic();
		}
		else
		{
			GameInput.IsActive = false;
			m_ePlanetState = EPlanetState.JUST_FINISHED_STAGES;
			
			_IconManager.StartShowingIcons();
		}
	}
	
	/// <summary>
	/// Last intro event: it marks the intro as done so Start skips it next time, hides the
	/// cinematic, fades the buttons back in and returns to FREE.
	/// </summary>
	public void EvAnimationStartGameEnded()
	{
		_SpaceShipKiwi.SetActiveRecursively( false );
		_PlanetDragRotate.SetDragEnable( true );
		_SfxChalwaKiwi.Stop();
		
		SecurePrefs.SetInt( "PlanetAnimStartGame", 1 );
		
		m_COCinematicScreen.HideCinematic();
		m_ePlanetState = EPlanetState.FREE;
		
		_BackToMainMenu.SetActiveRecursively( true );
		_BackToMainMenu.AddComponent<FadeIn>().Activate();
		_ButtonNextStage.SetActiveRecursively( true );
		_ButtonNextStage.AddComponent<FadeIn>().Activate();
		_ButtonPrevStage.SetActiveRecursively( true );
		_ButtonPrevStage.AddComponent<FadeIn>().Activate();
		
		_IconManager.EvAnimacionEnterPlanetEnded();
	}
	
	public void EvAnimStartGameEnableSpaceShip()
	{
		_SpaceShipKiwi.SetActiveRecursively( true );
		_SfxChalwaKiwi.Play( 24100 );
		_SfxPlanetHello.Play();
		
		// Resumes, after 1.5 s, the Diploglob animation that EnableAnimationStartGame froze.
		StartCoroutine( PlayAnimWithDelay( 1.5f ) );
	}
	
	System.Collections.IEnumerator PlayAnimWithDelay( float fDelay )
	{
		yield return new WaitForSeconds( fDelay );
		_AnimDiploglob.speed = 1.0f;
	}
		
	
	
	public void EvAnimStartGameEnableParachuterLanded()
	{
		_PlanetParachuter.SetActiveRecursively( false );
		
		_IconManager.InitIconsForIntro();
				
		// Disabling the EnterPlanet state pauses the entry animation while the story plays;
		// EvEndStory re-enables it.
		m_COTransform.parent.gameObject.animation[ "EnterPlanet"].enabled = false;
		
		StartCoroutine( EnableIntroStory() );
	}
	
	System.Collections.IEnumerator EnableIntroStory()
	{
		yield return new WaitForSeconds( 2.0f );
		
		for( int i = 0; i < _IntroStory.Length; i+=1 )
		{
			PlanetStoryPlayer.instance.AddStory( _IntroStory[i] );
		}
		
		// With no story pages, EvEndStory is called directly so the entry animation still resumes.
		if( _IntroStory.Length == 0 )	EvEndStory();
	}
	
	public void EvAnimStartGameEnableParachuter()
	{
		_PlanetParachuter.SetActiveRecursively( true );
		
		_SpaceShipKiwi.GetComponent<MoveMaterialOffset>().enabled = false;
		
		_SfxParachuter.Play();
		_SfxChalwaKiwi.Pause();
	}
	
	public void EvEndStory()
	{
		// Resumes only while the ship is active, so a story ending outside the intro does nothing
		// here.
		if( _SpaceShipKiwi.active == true )
		{
			m_COTransform.parent.gameObject.animation[ "EnterPlanet"].enabled = true;
			_SpaceShipKiwi.GetComponent<MoveMaterialOffset>().enabled = true;
			_SfxChalwaKiwi.Play();
		}
	}

	void EvEndShowingIcons()
	{
		m_ePlanetState = EPlanetState.FREE;
		_PlanetDragRotate.SetDragEnable( true );
		GameInput.IsActive = true;
	}
	
	void OnDestroy()
	{
		GUILoadingScreen2.EvEndFadeOut -= EvFadeOutEnd;
		PlanetIconManager.EventEndShowingIcons -= EvEndShowingIcons;
		PlanetStoryPlayer.EventEndStory -= EvEndStory;
	}
	
	/// <summary>
	/// Stores the pose as angle-axis, with the axis under the PlanetRot prefix, plus the selected
	/// index; LoadPlanetRotation rebuilds it the same way.
	/// </summary>
	void SavePlanetRotation()
	{
		Vector3 rotAxis;
		float angle = 0;
		m_COTransform.rotation.ToAngleAxis( out angle, out rotAxis );
		
		HelperClass.SaveVectorToPrefs( ref rotAxis, "PlanetRot" );
		SecurePrefs.SetFloat( "PlanetRotAngle", angle );
		SecurePrefs.SetInt( "CurrSelStage", m_nSelectedStage );
	}
	
	void LoadPlanetRotation()
	{
		Vector3 rotAxis = new Vector3();
		HelperClass.LoadVectorFromPrefs( ref rotAxis, "PlanetRot" );
		
		m_COTransform.rotation = Quaternion.AngleAxis( SecurePrefs.GetFloat( "PlanetRotAngle", 0 ), rotAxis );
		m_nSelectedStage = SecurePrefs.GetInt( "CurrSelStage", 0 );
	}
}
