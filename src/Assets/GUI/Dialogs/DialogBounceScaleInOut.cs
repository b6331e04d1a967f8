using UnityEngine;

// DialogScaleInOut whose scale-in follows a bounce curve; unlike DialogPressBounceScaleInOut it needs no finger held down.
public class DialogBounceScaleInOut : DialogScaleInOut
{
	public AnimationCurve _BounceAnim;
	
	protected override void SetScale(float fScale)
	{
		// while scaling in (not at its end, which sets the full scale) the curve shapes the scale
		base.SetScale(m_eState == EState.SCALE_IN && m_fTimer < _FadeInOutTime ? _BounceAnim.Evaluate(fScale) : fScale);
	}
}
