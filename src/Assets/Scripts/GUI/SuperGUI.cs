/*
 * Enables the UI camera found on the assigned holder object when the component wakes; with no
 * holder assigned, nothing happens. MAX_UI_LAYERS and DrawDepth are exposed as settings.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/SuperGUI")]
public class SuperGUI : MonoBehaviour 
{
	// defines
	public const int MAX_UI_LAYERS			= 10;
	// component variables
	private Camera			_uiCamera;
	public GameObject		_uiCameraHolder;
	// calculation variables
	private float 			_xOffset;
	private float 			_yOffset;
	private Vector2			_screenResolution;
	public 	int				DrawDepth		= 100;
	//-----------------------------------
	//-----------------------------------
	void Awake()
	{
		if( _uiCameraHolder )
		{
			_uiCamera	= _uiCameraHolder.camera;
			_uiCamera.enabled	= true;
		}
	}
	//-----------------------------------
}
