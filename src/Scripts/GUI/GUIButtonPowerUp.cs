/*
 * Shows the held power-up and lets the player drag it left to use it. A press in MODE_NORMAL with
 * a power-up set starts a drag, which Update follows with the mouse. On release, a leftward move
 * of more than _NumPixelsDrag pixels activates the power-up through PowerUpManager and loads the
 * next cached one. A shorter drag eases the button back along _AnimReturn over _ReturnTime and
 * shows _Hint for _HintActiveTime. The TUTORIAL state cancels a drag.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIButtonPowerUp")]
public class GUIButtonPowerUp : MonoBehaviour
{
	public FastGUITextureC _COFastGUI;
	public int _NumPixelsDrag = 20;
	public float _ReturnTime = 0.5f;
	public float _HintActiveTime = 1.0f;
	public AnimationCurve _AnimReturn;
	public GameObject _Hint;
	
	bool m_bButtonPressed = false;
	bool m_bHintEnabled = false;
	float m_fHintTimer = 0.0f;
	Vector3 m_vLastPosPressed;
	PowerUpStage m_COActivePowerUp;
	
	public PowerUpStage ActivePowerUp
	{
		// Assigning null deactivates the whole object, which stops Update; a power-up shows the
		// button and picks its icon.
		set
		{
			m_COActivePowerUp = value;
			if(m_COActivePowerUp != null)
			{
				Visible = true;
				SetPowerUp(m_COActivePowerUp.PowerUpType);
			}
			else
			{
				Visible = false;
			}
		}
		get	{ return m_COActivePowerUp; }
	}

	Vector3 m_vInitBtnPos;
	Transform m_COTransform;

	void Awake()
	{
		m_COTransform = transform;

		m_vInitBtnPos = m_COTransform.localPosition;
		Visible = false;
	}

	void Update()
	{
		if(m_bHintEnabled == true)
		{
			m_fHintTimer+= Time.deltaTime;
			if(m_fHintTimer >= _HintActiveTime)
			{
				// The hint switches off after _HintActiveTime seconds, and the timer resets for
				// the next show.
				_Hint.active = false;
				m_bHintEnabled = false;
				m_fHintTimer = 0.0f;
			}
		}
	
		if(m_bButtonPressed == true)
		{
			UpdatePressed();
		}
		else if(m_fReturnTimer > 0.0f)
		{
			m_fReturnTimer-= Time.deltaTime;
			if(m_fReturnTimer > 0.0f)
			{
				// Progress runs from 0 to 1 as the timer drains. For example, with _ReturnTime 0.5
				// and 0.125 seconds left, the curve is sampled at 0.75 and scaled along the path
				// from the release point to the rest point.
				m_COTransform.localPosition = m_vLastPosPressed + m_vReturnDir*_AnimReturn.Evaluate(1.0f - m_fReturnTimer/_ReturnTime);
			}
			else
			{
				// The last step snaps exactly to the rest position, whatever the curve ends at.
				m_COTransform.localPosition = m_vInitBtnPos;
			}
		}
	}

	public void EvClick()
	{
		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL
							&& m_COActivePowerUp != null)
		{
			m_bButtonPressed = true;
			// Taking the rest position only when no return is running stops a press mid-tween from
			// capturing a halfway spot.
			if(m_fReturnTimer <= 0.0f) m_vInitBtnPos = m_COTransform.localPosition;	// its place at this aspect (AspectTransform)
			// This holds the screen-space press point, which the release test compares against.
			// The short-drag branch later reuses it for the release position.
			m_vLastPosPressed = Input.mousePosition;
			m_vLastMousePos = m_vLastPosPressed;
		}
	}
	
	public void SetPowerUp(PowerUpStage.EPowerUp eCurrPowerUp)
	{	
		SetPowerUp(eCurrPowerUp, _COFastGUI);
	}
	
	/// <summary>
	/// Writes one texture rectangle per power-up type into the given texture and applies it. An
	/// unhandled type logs an error and gets an empty rectangle.
	/// </summary>
	public void SetPowerUp(PowerUpStage.EPowerUp ePowerUp, FastGUITextureC coFastGUI)
	{			
		switch(ePowerUp)
		{
		case PowerUpStage.EPowerUp.EARTHQUAKE: coFastGUI.UvStart= new Vector2(0.625f, 0.5f); 
			coFastGUI.UvEnd = new Vector2(0.71875f, 0.6875f); break;
			
		case PowerUpStage.EPowerUp.MONEY_RAIN: coFastGUI.UvStart= new Vector2(0.71875f, 0.5f); 
			coFastGUI.UvEnd = new Vector2(0.8125f, 0.6875f); break;
		
		case PowerUpStage.EPowerUp.UPGRADE_ALL_TOWERS: coFastGUI.UvStart= new Vector2(0.625f, 0.6875f); 
			coFastGUI.UvEnd = new Vector2(0.71875f, 0.875f); break;
			
		case PowerUpStage.EPowerUp.METEOR_SHOWER: coFastGUI.UvStart= new Vector2(0.71875f, 0.6875f); 
			coFastGUI.UvEnd = new Vector2(0.8125f, 0.875f); break;
			
		case PowerUpStage.EPowerUp.SLOW_CLOUD: coFastGUI.UvStart= new Vector2(0.8125f, 0.5f); 
			coFastGUI.UvEnd = new Vector2(0.90625f, 0.6875f); break;
			
		case PowerUpStage.EPowerUp.STORM_CLOUD: coFastGUI.UvStart= new Vector2(0.8125f, 0.6875f); 
			coFastGUI.UvEnd = new Vector2(0.90625f, 0.875f); break;
			
		case PowerUpStage.EPowerUp.MONSTER_CRASHER: coFastGUI.UvStart= new Vector2(0.90625f, 0.6875f); 
			coFastGUI.UvEnd = new Vector2(1.0f, 0.875f); break;
		
		case PowerUpStage.EPowerUp.TORNADO: coFastGUI.UvStart= new Vector2(0.90625f, 0.5f); 
			coFastGUI.UvEnd = new Vector2(1.0f, 0.6875f); break;
		
			default: Debug.LogError("Power Up nie jest obsluzony - " + ePowerUp);
			coFastGUI.UvStart= new Vector2();
			coFastGUI.UvEnd = new Vector2();
			break;
		}
		coFastGUI.UpdateUVs();
	}

	/// <summary>
	/// Hiding also hides the hint, but showing leaves the hint as it was.
	/// </summary>
	public bool Visible
	{
		get { return gameObject.active; }
		set 
		{ 
			gameObject.active = value;
			if(value == false)
			{
				_Hint.active = value;
			}
		}
	}
	
	/////////////PRIVATES//////////////
	float m_fReturnTimer = 0.0f;
	Vector3 m_vReturnDir;
	
	Vector3 m_vLastMousePos;
	
	void UpdatePressed()
	{
		if(Level.instance.StageState == Level.EGameState.TUTORIAL)
		{
			m_bButtonPressed = false;
			m_COTransform.localPosition = m_vInitBtnPos;
			m_fReturnTimer = 0.0f;
		}
		else if(Input.GetMouseButtonUp(0) == true)
		{
			m_bButtonPressed = false;
	
			// Compares screen x at press and at release. Pressing at 300 and releasing at 270
			// gives 30, which is over the default 20, so the power-up fires; moving right never
			// does.
			if(m_vLastPosPressed.x - Input.mousePosition.x > _NumPixelsDrag)
			{
				TSingleton<PowerUpManager>.singleton.ActivatePowerUp(m_COActivePowerUp);
				// The next cached power-up may be null, which hides the button.
				ActivePowerUp = TSingleton<PowerUpManager>.singleton.GetCashedPowerUp();
				m_COTransform.localPosition = m_vInitBtnPos;
				m_fReturnTimer = 0.0f;
			}
			else
			{
				// The release position becomes the start of the return tween, which heads back to
				// the rest position.
				m_vLastPosPressed = m_COTransform.localPosition;	
				m_vReturnDir = m_vInitBtnPos - m_vLastPosPressed;
				m_fReturnTimer = _ReturnTime;
				m_fHintTimer = 0.0f;
				m_bHintEnabled = true;
				_Hint.active = true;
			}
		}
		else if(Input.GetMouseButton(0) == true)
		{
			Vector3 vCurrMousePos = Input.mousePosition;
			// Converting both mouse points through the camera at index 1 of Camera.allCameras
			// gives a world offset, so the button follows the pointer in that camera's space.
			Vector3 vOffset = Camera.allCameras[1].ScreenToWorldPoint(vCurrMousePos) -
							Camera.allCameras[1].ScreenToWorldPoint(m_vLastMousePos);

			m_COTransform.position += vOffset;

			m_vLastMousePos = vCurrMousePos;
		}
	}
}
