/*
 * Queues tutorial unlock IDs. A click in normal play shows the tutorial dialog for the oldest ID
 * and raises EventButtonPressed. While its DialogInOut is active, the button pulses its scale.
 * Pulsing starts when the dialog finishes showing, or when the tutorial dialog hides with IDs
 * still queued. If the queue is empty when the tutorial hides, the button hides itself.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/GUI/GUIButtonPause")]
public class GUIButtonNewMonster : MonoBehaviour 
{
	public DialogInOut _InOut;
	public delegate void delegateVoid();
	public static event delegateVoid EventButtonPressed;
	
	public float _BounceSpeed = 7.0f;
	public float _MaxBounceAmplitude = 0.1f;
	
	bool m_bEnableBounce = false;
	float m_fTimerBounce = 0.0f;
	Transform m_COTransform;
	Vector3 m_vInitScale;
	bool m_bLocked = false;
	
	/// <summary>
	/// First-in, first-out queue of pending unlocks; duplicates are kept.
	/// </summary>
	List<MenuHelp.EUnlockHelp> m_eUnlockID = new List<MenuHelp.EUnlockHelp>();
	
	public bool Visible
	{
		set 
		{ 
			_InOut.Visible = value; 
			if(value == false && EnableBounce == true)
			{
				EnableBounce = false;
			}
		}
	}

	public bool EnableBounce
	{
		set
		{
			// Only a real change acts. Turning pulsing off resets the timer and restores the scale
			// captured in Awake.
			if(m_bEnableBounce != value)
			{
				m_bEnableBounce = value;
				if(value == false)
				{
					m_fTimerBounce = 0.0f;
					m_COTransform.localScale = m_vInitScale;
				}
			}
		}
		get { return m_bEnableBounce;}
	}
	
	public MenuHelp.EUnlockHelp UnlockID
	{
		set
		{
			// Assigning HELP_UNLOCK_NOTHING empties the queue instead of adding an entry.
			if(value != MenuHelp.EUnlockHelp.HELP_UNLOCK_NOTHING)
			{
				m_eUnlockID.Add(value);
			}
			else
			{
				m_eUnlockID.Clear();
			}
		}
	}
	
	public bool Locked
	{
		set
		{
			m_bLocked = value;
		}
		get { return m_bLocked; }
	}
	
	void Awake()
	{
		m_COTransform = transform;
		m_vInitScale = m_COTransform.localScale;
		
		_InOut._EvShowingEnd += new DialogInOut.delegateInOutEnd(EvEndShowing);
		DialogTutorial.EventDialogEndHidng += new DialogTutorial.delegateButtonPressed(EvDialogTutorialEndHide);
	}
	
	void EvClick()
	{
		// A click needs the button unlocked, MODE_NORMAL, at least one queued ID and the
		// DialogInOut active.
		if(m_bLocked == false && Level.instance.StageState == Level.EGameState.MODE_NORMAL
			&& m_eUnlockID.Count > 0 && _InOut.IsActive == true)
		{
			GUICamera.instance.ShowDialogTutorial(true, m_eUnlockID[0]);
			if(EventButtonPressed != null)
			{
				EventButtonPressed();
			}
			m_eUnlockID.RemoveAt(0);
			EnableBounce = false;
		}			
	}
	
	void Update()
	{
		if(m_bEnableBounce == true && _InOut.IsActive == true)
		{
			UpdateBounce();
		}
	}
	
	void UpdateBounce()
	{
		m_fTimerBounce += Time.deltaTime*_BounceSpeed;
		// The scale swings around its initial value. With amplitude 0.1 and scale 1, it ranges
		// from 0.9 to 1.1, and at speed 7 one cycle takes about 0.9 seconds.
		m_COTransform.localScale = m_vInitScale + m_vInitScale*_MaxBounceAmplitude*Mathf.Sin(m_fTimerBounce);
	}
	
	void EvEndShowing()
	{
		EnableBounce = true;
	}
	
	void EvDialogTutorialEndHide()
	{
		if(m_eUnlockID.Count == 0)
		{
			Visible = false;
		}
		else
		{
			EnableBounce = true;
		}
	}
	
	void OnDestroy()
	{
		DialogTutorial.EventDialogEndHidng -= new DialogTutorial.delegateButtonPressed(EvDialogTutorialEndHide);
	}
}
