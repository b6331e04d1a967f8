/*
 * Moves an eye between its start position, taken as the centre, and points on a circle of _Radius
 * around it. LookAt and LookAtCenter start a timed move when the eye is at rest; during a move
 * they store one pending request, which the Update step handlers replay once the move ends. Moves
 * into or out of the centre follow a straight line, and moves between angles follow the circle,
 * each lasting _EyeMoveTime.
 */
using UnityEngine;

public class MenuMonsterEye : MonoBehaviour
{
	public float _EyeMoveTime = 1.0f;
	public float _Radius;
	
	private enum EEyeState
	{
		NONE,
		IN_CENTER,
		GOING_FROM_TO_CENTER,
		GOING_LOOKING_AT,
		LOOKING_AT
	};
	
	/// <summary>
	/// Current state, the state entered when the running move ends, and one queued request (NONE,
	/// the zero value, when empty); later requests usually replace the queued one.
	/// </summary>
	private EEyeState m_eCurrEyeState = EEyeState.IN_CENTER;
	private EEyeState m_eDestEyeState = EEyeState.IN_CENTER;
	private EEyeState m_eNextDestEyeState;
	
	/// <summary>
	/// An offset, not a target: the eye travels from m_vStartPos by this whole vector.
	/// </summary>
	private Vector3 m_vDestPos = new Vector3();
	
	private Vector3 m_vStartPos = new Vector3();
	
	private Vector3 m_vInitPos;
	
	/// <summary>
	/// Angle in degrees of the current look point; m_fDestAngle is the turn still to make.
	/// </summary>
	private float m_fCurrAngle;
	private float m_fDestAngle;
	private float m_fNextDestAngle;

	private float m_fTimer;
	
	void Awake()
	{
		// The wake-up position is the centre every look point is measured from.
		m_vInitPos = transform.position;
	}
	
	void Update()
	{
		switch(m_eCurrEyeState)
		{
		   case EEyeState.NONE:
				{
					break;
				}
		   case EEyeState.IN_CENTER:
				{
					break;
				}
		   case EEyeState.GOING_FROM_TO_CENTER:
				{
					UpdateGoingFromToCenter();
					break;
				}
		   case EEyeState.GOING_LOOKING_AT:
				{
					UpdateGoingLookingAt();
					break;
				}
		   case EEyeState.LOOKING_AT:
				{
					break;
				}
		}
	}
	
	private void UpdateGoingFromToCenter()
	{
		m_fTimer += Time.deltaTime;
		
		if (m_fTimer < _EyeMoveTime)
		{
			// Straight-line move: half of _EyeMoveTime puts the eye halfway along m_vDestPos.
			transform.position = m_vStartPos + m_vDestPos * (m_fTimer/_EyeMoveTime);
		}
		else
		{
			transform.position = m_vStartPos + m_vDestPos;
			m_eCurrEyeState = m_eDestEyeState;
			
			//go into next angle
			if (m_eNextDestEyeState != EEyeState.NONE)
			{
				if (m_eNextDestEyeState == EEyeState.IN_CENTER)
				{
					LookAtCenter();
				}
				else
				{
					LookAt(m_fNextDestAngle);
				}
				
				m_eNextDestEyeState = EEyeState.NONE;
				m_fNextDestAngle = 0.0f;
			}
		}
	}
	
	private void UpdateGoingLookingAt()
	{
		m_fTimer += Time.deltaTime;
		
		if (m_fTimer < _EyeMoveTime)
		{
			// Angle moves linearly by m_fDestAngle, e.g. 30° to 120° passes 75° halfway; 90° gives
			// (0, _Radius, 0) from the centre.
			transform.position = m_vInitPos + Quaternion.Euler(0.0f, 0.0f, m_fCurrAngle + m_fDestAngle * (m_fTimer/_EyeMoveTime)) * (Vector3.right*_Radius);
		}
		else
		{
			transform.position = m_vInitPos + Quaternion.Euler(0.0f, 0.0f, m_fCurrAngle + m_fDestAngle) * (Vector3.right*_Radius);
			m_eCurrEyeState = m_eDestEyeState;
			// Commits the turn so the next LookAt measures from the reached angle.
			m_fCurrAngle = m_fCurrAngle + m_fDestAngle;
			
			//go into next angle
			if (m_eNextDestEyeState != EEyeState.NONE)
			{
				if (m_eNextDestEyeState == EEyeState.IN_CENTER)
				{
					LookAtCenter();
				}
				else
				{
					LookAt(m_fNextDestAngle);
				}
				
				m_eNextDestEyeState = EEyeState.NONE;
				m_fNextDestAngle = 0.0f;
			}
		}
	}
	
	public void LookAtCenter()
	{
		switch(m_eCurrEyeState)
		{
		   case EEyeState.NONE:
				{
					break;
				}
		   case EEyeState.IN_CENTER:
				{
					break;
				}
		   case EEyeState.GOING_FROM_TO_CENTER:
				{
					// Queued only when heading out; on the way back nothing changes, and a LookAt
					// already queued stays.
					if (m_eDestEyeState != EEyeState.IN_CENTER)
                    {
                        m_eNextDestEyeState = EEyeState.IN_CENTER;
                    }
					break;
				}
		   case EEyeState.GOING_LOOKING_AT:
				{
					m_eNextDestEyeState = EEyeState.IN_CENTER;
					break;
				}
		   case EEyeState.LOOKING_AT:
				{
					m_eCurrEyeState = EEyeState.GOING_FROM_TO_CENTER;
					m_eDestEyeState = EEyeState.IN_CENTER;
					
					m_vStartPos = transform.position;
					m_vDestPos = m_vInitPos - m_vStartPos;
					
					m_fTimer = 0.0f;
					
					break;
				}
		}
		
		
	}
	
	public void LookAt(float fAngle)
	{
		switch(m_eCurrEyeState)
		{
           case EEyeState.NONE:
				{
					break;
				}
           case EEyeState.IN_CENTER:
				{
					m_eCurrEyeState = EEyeState.GOING_FROM_TO_CENTER;
					m_eDestEyeState = EEyeState.LOOKING_AT;
					
					m_vStartPos = transform.position;
					
					// Direction (cos a, sin a, 0) scaled to _Radius, e.g. 0° → (_Radius, 0, 0).
					m_vDestPos = Quaternion.Euler(0.0f, 0.0f, fAngle) * Vector3.right;
					
					m_vDestPos = m_vDestPos * _Radius;
					
					m_fTimer = 0.0f;
					
					// Recorded now so a later turn starts from this angle once the eye arrives.
					m_fCurrAngle = fAngle;
					m_fDestAngle = fAngle;
					
					break;
				}
		   case EEyeState.GOING_FROM_TO_CENTER:
				{
					m_eNextDestEyeState = EEyeState.LOOKING_AT;
					m_fNextDestAngle = fAngle;
					
					break;
				}
		   case EEyeState.GOING_LOOKING_AT:
				{
					m_eNextDestEyeState = EEyeState.LOOKING_AT;
					m_fNextDestAngle = fAngle;
					
					break;
				}
		   case EEyeState.LOOKING_AT:
				{
					m_eCurrEyeState = EEyeState.GOING_LOOKING_AT;
					m_eDestEyeState = EEyeState.LOOKING_AT;
					// Plain difference with no wrap-around: going from 10° to 350° turns +340°
					// along the circle.
					m_fDestAngle = fAngle - m_fCurrAngle;
					
					m_fTimer = 0.0f;
					
					break;
				}
		}
	}
}
