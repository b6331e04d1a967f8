/*
 * Plays a title sequence. Each image in TitleImages fades in over TimeFadeIn, holds for TimeActive
 * and fades out over TimeFadeOut, driven by a three-state timer in Update. After the last image's
 * hold it loads MainMenu3D with LoadingStageName set to "TitleScreen". With no images it goes
 * straight to LoadingScreen, and Escape quits at any point.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/TitileScreen")]
public class TitileScreen : MonoBehaviour 
{
	private enum EFadeState
	{
		FADE_IN	= 0,
		ACTIVE,
		FADE_OUT,
	};
	// component variables
	public GUITexture		_GUITexture;
	// variables
	public Texture[]		TitleImages;
	public float			TimeFadeIn					= 1;
	public float			TimeActive					= 1;
	public float			TimeFadeOut					= 1;
	private float			m_fTimer					= 0;
	private int				m_nActiveImg				= 0;
	private float			m_fBlend					= 0;
	private EFadeState		m_eFadeState				= EFadeState.FADE_IN;
	private Color			m_vColor					= new Color(1,1,1,0);
	//----------------------------
	//----------------------------
	void Start()
	{
		iPhoneSettings.screenCanDarken	= false;
		m_fTimer	= TimeFadeIn;
		// Clears the stored stage name on entry; it is set again only on the way to MainMenu3D.
		SecurePrefs.SetString("LoadingStageName",string.Empty);
		
		if(TitleImages.Length > 0 )
			_GUITexture.texture	= TitleImages[m_nActiveImg];
		
		// Draws a square of side Screen.width, centred vertically by integer maths: on a 640x960
		// screen the inset starts at y 160 and is 640 by 640.
		_GUITexture.pixelInset	= new Rect(0,(Screen.height-Screen.width)/2,Screen.width,Screen.width);
		
		m_vColor				= _GUITexture.color;
		m_vColor.a				= 0;
		_GUITexture.color		= m_vColor;
	}
	//----------------------------
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}
		else if(TitleImages.Length > 0 )
		{
			switch ( m_eFadeState)
			{
			case EFadeState.FADE_IN:
				UpdateFadeIn();
				break;
			case EFadeState.ACTIVE:
				UpdateActive();
				break;
			case EFadeState.FADE_OUT:
				UpdateFadeOut();
				break;
			}
		}
		else
		{
			Application.LoadLevel("LoadingScreen");
		}
	}
	//---------------------------------------------
	private void UpdateFadeIn()
	{
		m_fTimer	-= Time.deltaTime;
		
		if( m_fTimer <= 0 )
		{
			m_fTimer			= TimeActive;
			m_eFadeState		= EFadeState.ACTIVE;
			m_fBlend			= 1;
		}
		else
		{
			m_fBlend				= 1 - m_fTimer/TimeFadeIn;
		}
		
		// The blend is halved, so alpha peaks at 0.5 rather than 1.
		m_fBlend					*= 0.5f;
		
		m_vColor.a					= m_fBlend;
		_GUITexture.color			= m_vColor;
		
	}
	//---------------------------------------------
	private void UpdateActive()
	{
		m_fTimer	-= Time.deltaTime;
		
		if( m_fTimer <= 0 )
		{
			// The last image never fades out; its hold ends by loading the main menu.
			if( m_nActiveImg+1 >= TitleImages.Length )
			{
				SecurePrefs.SetString("LoadingStageName","TitleScreen");
				Application.LoadLevel("MainMenu3D");
			}
			else
			{
				m_fTimer		= TimeFadeOut;
				m_eFadeState	= EFadeState.FADE_OUT;
			}
		}
	}
	//---------------------------------------------
	private void UpdateFadeOut()
	{
		m_fTimer	-= Time.deltaTime;
		
		if( m_fTimer <= 0 )
		{
			m_fTimer				= TimeFadeIn;
			m_eFadeState			= EFadeState.FADE_IN;
			m_fBlend				= 0;
			
			if( m_nActiveImg+1 >= TitleImages.Length )
			{
				Application.LoadLevel("LoadingScreen");
			}
			else
			{
				m_nActiveImg ++;
				_GUITexture.texture		= TitleImages[m_nActiveImg];
			}
		}
		else
		{
			// The blend falls from 1 to 0 as the timer runs down, so after halving, alpha goes
			// from 0.5 to 0.
			m_fBlend				= m_fTimer/TimeFadeOut;
		}
		m_fBlend					*= 0.5f;
		
		m_vColor.a					= m_fBlend;
		_GUITexture.color			= m_vColor;
	}
}
