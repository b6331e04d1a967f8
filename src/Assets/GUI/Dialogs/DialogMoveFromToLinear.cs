/*
 * Slides a dialog along a straight line between two world positions, driven by a four-state
 * machine that Update advances each frame. A timer counts up from 0 to _MoveTime while moving in
 * and back down to 0 while moving out. SetPos turns that time into a 0–1 fraction of the path. The
 * Visible setter only changes state and leaves the motion to Update, while SetVisible jumps
 * straight to an end pose. The inherited _EvShowingEnd and _EvHidingEnd callbacks report when a
 * move finishes.
 */
using UnityEngine;

public class DialogMoveFromToLinear : DialogInOut
{
	public Vector3 _PositionFrom = Vector3.zero;
	public Vector3 _PositionTo = Vector3.zero;
	public float _MoveTime = 0.5f;
	public AnimationCurve _Anim = null;
	public bool _HideOnAwake = true;
	
	protected enum EState
	{
		HIDE,
		MOVE_IN,
		ACTIVE,
		MOVE_OUT,
	}
	
	protected EState m_eState = EState.HIDE;
	protected float m_fTimer = 0.0f;
	protected Transform m_COTransform = null;
	/// <summary>
	/// Offset from _PositionFrom to _PositionTo, cached once in Awake; changing either position
	/// later (for example through the context menu) has no effect on motion until Awake runs again.
	/// </summary>
	protected Vector3 m_vDir = Vector3.zero;
	
	public override bool Visible
	{
		get 
		{ 
			return m_eState != EState.HIDE;	 
		}
		
		set
		{
			if(value)
			{
				gameObject.SetActiveRecursively(true);
				if(m_eState == EState.HIDE ||
					m_eState == EState.MOVE_OUT)
				{
					m_eState = EState.MOVE_IN;
				}
			}
			else
			{
				if(m_eState == EState.ACTIVE ||
					m_eState == EState.MOVE_IN)
				{
					if(m_eState == EState.MOVE_IN)
					{
						// Moving in follows the _Anim curve but moving out is linear in time, so
						// the timer is remapped to keep the position continuous: with _MoveTime
						// 0.5, timer 0.25 and a curve value of 0.8, the timer becomes 0.4 and the
						// first move-out frame starts at 0.4/0.5 = 0.8.
						m_fTimer = _Anim.Evaluate(m_fTimer / _MoveTime) * _MoveTime;
					}
					m_eState = EState.MOVE_OUT;
				}
			}
		}
	}
	
	public override bool IsActive
	{
		get{return m_eState == EState.ACTIVE;}
	}
	
	void Awake()
	{
		m_COTransform = transform;
		m_vDir = _PositionTo - _PositionFrom;
	}
	void Start ()
	{
		// Snaps to a fully shown or fully hidden pose without animating and without raising either
		// end callback.
		SetVisible(!_HideOnAwake);
	}

	void Update ()
	{
		switch(m_eState)
		{
		case EState.HIDE:
			break;
		case EState.MOVE_IN:
			UpdateMoveIn();
			break;
		case EState.ACTIVE:
			break;
		case EState.MOVE_OUT:
			UpdateMoveOut();
			break;
		}
	}
	
	void UpdateMoveOut()
	{
		// The timer runs backwards toward 0 here; the fraction timer/_MoveTime falls linearly to
		// 0.
		m_fTimer -= Time.deltaTime;
		if(m_fTimer > 0.0f)
		{
			SetPos(m_fTimer / _MoveTime);
		}
		else
		{
			// The timer is clamped to 0 so a later move-in starts from the beginning of the path.
			m_fTimer = 0.0f;
			SetPos(0.0f);
			m_eState = EState.HIDE;
			if(_EvHidingEnd != null)
			{
				_EvHidingEnd();
			}
		}		
	}
	
	void UpdateMoveIn()
	{
		m_fTimer += Time.deltaTime;
		if(m_fTimer < _MoveTime)
		{
			SetPos(_Anim.Evaluate(m_fTimer / _MoveTime));
		}
		else
		{
			// The timer is clamped to _MoveTime so that a move-out starting now begins at fraction
			// 1.
			m_fTimer = _MoveTime;
			SetPos(1.0f);
			m_eState = EState.ACTIVE;
			if(_EvShowingEnd != null)
			{	
				_EvShowingEnd();
			}
		}
	}
	
	protected virtual void SetPos(float fPos)
	{
		// A fraction of 0 puts the object at _PositionFrom and 1 puts it at _PositionTo; values
		// outside 0–1, which a curve can return, extend past either end.
		m_COTransform.position = _PositionFrom + m_vDir * fPos;
	}
		
	/// <summary>
	/// The timer is set to the matching end value so that a later animated Visible change continues
	/// smoothly from this pose.
	/// </summary>
	public void SetVisible(bool bVisible)
	{
		if(bVisible)
		{
			SetPos(1.0f);
			m_eState = EState.ACTIVE;
			gameObject.SetActiveRecursively(true);
			m_fTimer = _MoveTime;
		}
		else
		{
			SetPos(0.0f);
			m_eState = EState.HIDE;
			gameObject.SetActiveRecursively(false);
			m_fTimer = 0.0f;
		}
	}
	
	[ContextMenu("Save Vector From")]
	public void SaveVectorFrom()
	{
		_PositionFrom = transform.position;
	}
	
	[ContextMenu("Set Vector From")]
	public void SetVectorFrom()
	{
		transform.position = _PositionFrom;
	}
	
	[ContextMenu("Save Vector To")]
	public void SaveVectorTo()
	{
		_PositionTo = transform.position;
	}
	
	[ContextMenu("Set Vector To")]
	public void SetVectorTo()
	{
		transform.position = _PositionTo;
	}
}
