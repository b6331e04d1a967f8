using UnityEngine;

/// <summary>
/// Scale-in dialog that grows only while the left mouse button is held and reverses into a shrink
/// as soon as the button is released. Growth follows the _BounceAnim curve, and the shrink is
/// linear in time. When the shrink ends, the object is deactivated. Reset returns it to the hidden
/// state at once.
/// </summary>
public class DialogPressBounceScaleInOut : DialogScaleInOut 
{
	public AnimationCurve _BounceAnim;
	public override bool Visible
	{
		get 
		{ 
			return m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN; 
		}
		
		set
		{
			if(value)
			{
				gameObject.SetActiveRecursively(true);
				if(m_eState == EState.HIDE_SCALE ||
					m_eState == EState.SCALE_OUT)
				{
					m_eState = EState.SCALE_IN;
				}
			}
			else
			{
				if(m_eState == EState.ACTIVE ||
					m_eState == EState.SCALE_IN)
				{
					if(m_eState == EState.SCALE_IN)
					{
						// Remaps the timer so that the linear shrink starts from the size the
						// curve had reached: with _FadeInOutTime 0.5, timer 0.2 and a curve value
						// of 0.6, the timer becomes 0.3, giving a scale of 0.3/0.5 = 0.6.
						m_fTimer = _BounceAnim.Evaluate(m_fTimer / _FadeInOutTime) * _FadeInOutTime;
					}
					m_eState = EState.SCALE_OUT;
				}
			}
		}
	}
	
	protected override void UpdateScaleOut()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer > 0.0f)
		{
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			m_fTimer = 0.0f;
			SetScale(0.0f);
			m_eState = EState.HIDE_SCALE;
			if(_EvHidingEnd != null)
			{
				_EvHidingEnd();
			}
			// Unlike the base class, the object is deactivated after the hide callback has run.
			gameObject.SetActiveRecursively(false);
		}		
	}
	
	protected override void UpdateScaleIn()
	{			
		// A frame without the left button held turns the grow into a shrink through the Visible
		// setter.
		if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
		{
			m_fTimer += Time.deltaTime;
			if(m_fTimer < _FadeInOutTime)
			{
				SetScale(_BounceAnim.Evaluate(m_fTimer / _FadeInOutTime));
			}
			else
			{
				m_fTimer = _FadeInOutTime;
				SetScale(1.0f);
				m_eState = EState.ACTIVE;
				if(_EvShowingEnd != null)
				{	
					_EvShowingEnd();
				}
			}
		}
		else 
		{
			Visible = false;
		}
	}
	
	protected override void SetScale(float fScale)
	{
		m_COTransform.localScale = m_vInitScale * fScale;
	}

	/// <summary>
	/// Hides instantly and raises no end-of-hiding callback.
	/// </summary>
	public override void Reset ()
	{
		m_fTimer = 0.0f;
		SetScale(0.0f);
		m_eState = EState.HIDE_SCALE;
		gameObject.SetActiveRecursively(false);
	}
}
