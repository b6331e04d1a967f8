/*
 * Runs a persistent, single-instance loading screen as a state machine driven from Update.
 * ActivateFadeIn fades the background in over FadeTime, then fades the image, bar and tip text in
 * over 0.5 s and loads the LoadingScreen scene. ActivateFadeOut plays the reverse, image first and
 * background second, then hides everything, turns GameInput back on and raises EvEndFadeOut.
 * EnabledDownloading and EnableError replace the tip text with a download percentage or a
 * tap-to-return message. m_fTimer and the shared m_vBgrColor alpha carry each fade across frames,
 * and the HIDE and VISIBLE states switch the component off.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUILoadingScreen")]
public class GUILoadingScreen2 : MonoBehaviour 
{
	
	public delegate void delegateEvEndFadeOut();
	/// <summary>
	/// Static, so listeners subscribe without the instance; it is raised once each time a fade-out
	/// completes.
	/// </summary>
	public static event delegateEvEndFadeOut EvEndFadeOut;

	public enum EScreenState
	{
		HIDE,
		FADE_IN,
		FADE_IN_IMG,
		DOWNLOAD,
		FADE_OUT,
		FADE_OUT_IMG,
		VISIBLE,
		ERROR
	}

	/// <summary>
	/// Duration of the image fades, kept separate from FadeTime, which times the background fades.
	/// </summary>
	private float _FadeTimeJelly = 0.5f;

	public static GUILoadingScreen2 instance;

	public GameObject 	_Screen;
	public GameObject 	_ProgressBar;
	public GameObject 	_Background;
	public Camera 		_Camera;
	public TextMesh		_StrGameTip;
	public string[]		_GameTips;

	public float 		FadeTime = 1.0f;

	private float 		m_fTimer = 0;
	private EScreenState m_eScreenState = EScreenState.HIDE;
	
	private GameObject	m_GOLoadingStr;
	private GameObject	m_GOProgressBarBgr;
	/// <summary>
	/// The bar child's original localScale; only x changes afterwards.
	/// </summary>
	private Vector3 	m_vProgressScale = Vector3.zero;
	/// <summary>
	/// One colour is reused for every material, with only its alpha varied; it starts transparent.
	/// </summary>
	private Color 		m_vBgrColor = new Color(1, 1, 1, 0);
	private Color 		m_vTextColor;

	private float 		m_fLoadingProgress = 0;
	private float 		m_fMaxScaleX = 0;
	
	private Material 	m_COScreenMaterial;
	private Material 	m_COBackgroundMaterial;
	private Material 	m_COProgressBarMaterial;
	private Material 	m_COProgressBarBgrMaterial;
	private Material 	m_COStrGameTipMaterial;
	private WWW			m_COWWW;

	public EScreenState ScreenState
	{
		get{ return m_eScreenState;}
	}
	public float LoadingProgress 
	{
		get{ return m_fLoadingProgress; } 
		set
		{
			m_fLoadingProgress = value;
			// Scales the bar from the width recorded in Awake: a full width of 2 at progress 0.25
			// gives 0.5. The value is not clamped.
			m_vProgressScale.x = m_fMaxScaleX * m_fLoadingProgress;
			m_GOProgressBarBgr.transform.localScale = m_vProgressScale;
		} 
	}

	private void Awake()
	{
		// A second copy destroys itself; its Start then returns early because instance is not this
		// object.
		if(instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
			Destroy(gameObject);
			return;
		}
		instance = this;

		//---Start screen in the background---
		DontDestroyOnLoad(gameObject);
		
		//--- For progress bar size calculation ---
		m_GOProgressBarBgr = _ProgressBar.transform.GetChild(0).gameObject;
		m_vProgressScale = m_GOProgressBarBgr.transform.localScale;
		m_fMaxScaleX = m_vProgressScale.x;
		//--- Set progress bar scale to 0 ---
		m_vProgressScale.x = 0;
		m_GOProgressBarBgr.transform.localScale = m_vProgressScale;
		
		// renderer.material gives each object its own material instance, so the colour changes
		// below do not reach other objects sharing the material.
		m_COScreenMaterial = _Screen.renderer.material;
		m_COBackgroundMaterial = _Background.renderer.material;
		m_COProgressBarMaterial =_ProgressBar.renderer.material;
		m_COProgressBarBgrMaterial = m_GOProgressBarBgr.renderer.material;
		m_COStrGameTipMaterial = _StrGameTip.renderer.material;
	}	
	
	private void Start()
	{
		if(instance != this)
		{
			return;
		}
		
		//--- Set color transparent for all elements ---
		m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
		m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
		m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
		m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
		m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
	}

	private void Update()
	{
		switch(m_eScreenState)
		{
			case EScreenState.HIDE:
				//--- Diable all menu ---
				enabled = false;
				_Camera.enabled = false;
				_Screen.SetActiveRecursively(false);
			break;

			case EScreenState.FADE_IN:
				//--- Screen slow appear ---
				UpdateFadeIn();
			break;

			case EScreenState.FADE_IN_IMG:
				//--- Whole screen jelly appear ---
				UpdateFadeInImg();
			break;
			
			case EScreenState.FADE_OUT:
				//--- Screen slow hide ---
				UpdateFadeOut();
			break;
			
			case EScreenState.FADE_OUT_IMG:
				//--- Whole screen jelly hide ---
				UpdateFadeOutImg();
			break;
			
			case EScreenState.VISIBLE:
				//--- Screen completly visible ---
				enabled = false;
				_Screen.SetActiveRecursively(false);
				_Camera.enabled = false;
			break;
			
			case EScreenState.DOWNLOAD:
				//--- Download screen visible ---
				UpdateDownloading();
			break;

			case EScreenState.ERROR:
				UpdateError();
			break;
		}
	}


	private void UpdateFadeIn()
	{
		// Divides by timeScale to get back real time: at a timeScale of 0.5, a deltaTime of 0.01
		// is counted as 0.02. When the game is paused at zero, fixedDeltaTime is used per frame
		// instead.
		if(Time.timeScale != 1)
		{
			//--- Depend of Unity time scale ---
			if(Time.timeScale > 0)
			{
				m_fTimer -= Time.deltaTime / Time.timeScale;
			}
			else
			{
				m_fTimer -= Time.fixedDeltaTime;
			}
		}
		else
		{
			//--- In Fading timer time always goes in realtime---
			m_fTimer -= Time.deltaTime;
		}
		
		if(m_fTimer > 0)
		{
			//--- Set backgroud transparency ---
			m_vBgrColor.a = 1.0f - m_fTimer / FadeTime;
			m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
		}
		else
		{
			//--- Reset Unity timescale ---
			Time.timeScale = 1.0f;
			m_vBgrColor.a = 1;
			m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
			// The background has already been set fully opaque; the shared alpha drops to 0 so the
			// image fade starts transparent.
			m_vBgrColor.a = 0;
			
			//--- Change state to jelly visible ---
			m_fTimer = _FadeTimeJelly;
			m_eScreenState  = EScreenState.FADE_IN_IMG;
		}
	}

	private void UpdateFadeInImg()
	{
		//--- Depend of single clock, always in real time ---
		m_fTimer -= Time.deltaTime;
		
		if(m_fTimer > 0)
		{
			//--- Set transparency for image ---
			m_vBgrColor.a =  1.0f - m_fTimer / _FadeTimeJelly;
			m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
			m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
			m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
			m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
		}
		else
		{
			//--- Make image fully opaque ---
			m_vBgrColor.a = 1;
			m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
			m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
			m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
			m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
			
			//---Load new level---
			Application.LoadLevel("LoadingScreen");
		}
	}

	private void UpdateFadeOut()
	{
		// Fade-out timers wait while a level is loading, so loading time does not use up the fade.
		if(!Application.isLoadingLevel)
		{
			//--- Depend of single clock, always in real time ---
			m_fTimer -= Time.deltaTime;
			
			if(m_fTimer > 0)
			{
				//--- Set backgroud transparency ---
				m_vBgrColor.a = m_fTimer / FadeTime;
				m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
			}
			else
			{
				//--- Turn off whole visibility ---
				m_vBgrColor.a = 0;
				m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);

				//--- Set state as hidden ---
				m_eScreenState = EScreenState.HIDE;
				// Hides everything here directly, so the HIDE case in Update is not needed to
				// finish the fade-out.
				enabled = false;
				_Screen.SetActiveRecursively(false);
				_Camera.enabled = false;
	
				//--- Enable menu touch events ---
				GameInput.IsActive = true;
				
				//--- Report for any class that loading screen stop visible ---
				if(EvEndFadeOut != null)
				{
					// A static event with no subscribers is null, hence the check.
					EvEndFadeOut();
				}
			}	
		}
	}
	
	private void UpdateFadeOutImg()
	{
		if(!Application.isLoadingLevel)
		{
			//--- Depend of single clock, always in real time ---
			m_fTimer -= Time.deltaTime;
			
			if(m_fTimer > 0)
			{
				//--- Set transparency for image ---
				m_vBgrColor.a = m_fTimer / _FadeTimeJelly;
				m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
				m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
				m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
				m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
			}
			else
			{
				//--- Reset level transparency ---
				m_vBgrColor.a = 0;
				m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
				m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
				m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
				m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);

				//--- Reset for next use ---
				m_vBgrColor.a = 1;
				
				//--- Init what next states now will operate ---
				m_eScreenState  = EScreenState.FADE_OUT;
				m_fTimer = FadeTime;
			}
		}
	}

	private void UpdateDownloading()
	{
		// Needs m_COWWW set; EnabledDownloading sets it, and ActivateFadeOut leaves this state
		// before clearing it.
		_StrGameTip.text = "Downloading " + (int)(m_COWWW.progress * 100) + "%";
	}
	
	private void UpdateError()
	{
		if(Input.GetMouseButtonDown(0))
		{
			//---Load previous scene---
			SecurePrefs.SetString("LoadingStageName", "MainMenu3D");
			Application.LoadLevel("LoadingScreen");
		}
	}

	/// <summary>
	/// Shows the screen at once, fully opaque with the bar full, then lets Update fade it out image
	/// first.
	/// </summary>
	public void ActivateFadeOut()
	{
		m_COWWW = null;
		//--- Start hide loading screen ---
		m_fTimer = _FadeTimeJelly;
		m_vBgrColor.a = 1;
		m_eScreenState  = EScreenState.FADE_OUT_IMG;
		
		//--- Show loading screen ---
		m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
		m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
		enabled = true;
		_Camera.enabled = true;
		_Screen.SetActiveRecursively(true);

		LoadingProgress = 1;
		m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
		m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
		m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
	}
	
	public void ActivateFadeIn()
	{
		//---Disable menu touch events---
		GameInput.IsActive = false;
		
		//---Init state for new fading---
		m_fTimer = FadeTime;
		m_eScreenState = EScreenState.FADE_IN;

		//---Restart transparency---
		m_vBgrColor.a = 0;
		m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
		m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);

		// _GameTips must not be empty; Random.Range with int bounds excludes the upper one, so any
		// tip can be picked.
		_StrGameTip.text = _GameTips[Random.Range(0, _GameTips.Length)];

		//---Visible on---
		enabled = true;
		_Camera.enabled = true;
		_Screen.SetActiveRecursively(true);

		//---Hide progress bar---
		LoadingProgress = 0;
		m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
		m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
		m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
		_ProgressBar.SetActiveRecursively(true);

		// The music fade is skipped when no MusicManager exists.
		if(MusicManager.instance)
		{
			MusicManager.instance.FadeOut();
		}
	}

	/// <summary>
	/// Jumps straight to full visibility with no animation; the component stays disabled because
	/// nothing needs updating per frame.
	/// </summary>
	public void SetVisible()
	{
		m_fTimer = 0;
		m_eScreenState  = EScreenState.VISIBLE;
		m_vBgrColor.a = 1;
		m_COBackgroundMaterial.SetColor("_Color", m_vBgrColor);
		m_COScreenMaterial.SetColor("_Color", m_vBgrColor);
		_ProgressBar.SetActiveRecursively(true);
		m_COProgressBarMaterial.SetColor("_Color", m_vBgrColor);
		m_COProgressBarBgrMaterial.SetColor("_Color", m_vBgrColor);
		m_COStrGameTipMaterial.SetColor("_Color", m_vBgrColor);
		m_vBgrColor.a = 1;

		enabled = false;
		_Camera.enabled = true;
		_Screen.SetActiveRecursively(true);	
	}
	
	/// <summary>
	/// Alphas are left as they are; only the tip text changes, and Update refreshes the percentage
	/// each frame.
	/// </summary>
	public void EnabledDownloading(WWW coWWW)
	{
		m_eScreenState = EScreenState.DOWNLOAD;
		_StrGameTip.text = "Downloading 0%";
		m_COWWW = coWWW;

		enabled = true;
	}

	public void EnableError(string strError)
	{
		// Shows a fixed message; enabling the component lets Update's ERROR case watch for the
		// tap.
		_StrGameTip.text = "Error Downloading Stage!\nTap to return";
		m_eScreenState = EScreenState.ERROR;
		enabled = true;
	}
}
