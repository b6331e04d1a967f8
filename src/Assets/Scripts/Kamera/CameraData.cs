/*
 * Keeps the screen orientation following the device. Start forces portrait and stops the screen
 * from dimming. Each frame after that, Update maps a new device orientation onto the matching
 * screen orientation and applies it through Updateorientation.
 */
using UnityEngine;

public class CameraData : MonoBehaviour
{
	// component variables
	public Camera	_Camera;
	// variables
	
	[HideInInspector]
	public DeviceOrientation	m_eDeviceCurrOrientation	= DeviceOrientation.Portrait;
	public ScreenOrientation	m_eScreenCurrOrientation	= ScreenOrientation.Portrait;
	public DeviceOrientation	m_eWindowsDeviceCurrOrientation= DeviceOrientation.Portrait;
	// ------------------------------
	void Awake()
	{
	}
	//------------------------------
	void Start()
	{	
		iPhoneSettings.screenCanDarken = false;
		Screen.orientation			= ScreenOrientation.Portrait;
		m_eScreenCurrOrientation	= ScreenOrientation.Portrait;
		m_eDeviceCurrOrientation	= DeviceOrientation.Portrait;
		
		Updateorientation();
	}
	//------------------------------
	void Update() 
	{		
		
		// While mouse button 0 is held, a change is not recorded, so it is picked up on the first
		// frame after release.
		if( m_eDeviceCurrOrientation != Input.deviceOrientation
			&& !Input.GetMouseButton(0) )
		{
			m_eDeviceCurrOrientation= Input.deviceOrientation; 
		
			// FaceUp, FaceDown and Unknown are recorded but match no case, so the screen keeps its
			// last orientation.
			switch( m_eDeviceCurrOrientation )
			{
			case DeviceOrientation.Portrait:
				m_eScreenCurrOrientation	= ScreenOrientation.Portrait;
				break;
			case DeviceOrientation.PortraitUpsideDown:
				m_eScreenCurrOrientation	= ScreenOrientation.PortraitUpsideDown;
				break;
			case DeviceOrientation.LandscapeLeft:
				m_eScreenCurrOrientation	= ScreenOrientation.LandscapeLeft;
				break;
			case DeviceOrientation.LandscapeRight:
				m_eScreenCurrOrientation	= ScreenOrientation.LandscapeRight;
				break;
			}
			Updateorientation();
		}
	}
	//------------------------------------------
	void Updateorientation()
	{
		switch(m_eScreenCurrOrientation)
		{
		case ScreenOrientation.Portrait:
			Screen.orientation	= ScreenOrientation.Portrait;
			break;
		case ScreenOrientation.PortraitUpsideDown:
			Screen.orientation	= ScreenOrientation.PortraitUpsideDown;
			break;
		case ScreenOrientation.LandscapeLeft:
			Screen.orientation	= ScreenOrientation.LandscapeLeft;
			break;
		case ScreenOrientation.LandscapeRight:
			Screen.orientation	= ScreenOrientation.LandscapeRight;
			break;
		// Any other stored value ends in LandscapeRight.
		default:
			Screen.orientation	= ScreenOrientation.LandscapeRight;
			break;
		}
	}
}
