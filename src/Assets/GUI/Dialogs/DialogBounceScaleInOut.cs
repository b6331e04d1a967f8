using UnityEngine;

// DialogScaleInOut whose scale-in follows a bounce curve; unlike DialogPressBounceScaleInOut it needs no finger held down.
public class DialogBounceScaleInOut : DialogScaleInOut
{
	public AnimationCurve _BounceAnim;
	
	protected override void UpdateScaleIn()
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
}
