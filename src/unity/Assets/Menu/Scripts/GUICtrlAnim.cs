using UnityEngine;

// Pops a GUI control up from zero scale each time the component is enabled, after a delay; then disables itself.
public class GUICtrlAnim : MonoBehaviour
{
	public delegate void delegateEv(GUICtrlAnim coCtrlAnim);
	public event delegateEv EventEndShowing;
	
	public float _Delay = 0.0f;					// < 0: stay hidden until Delay is set
	public float _ShowTime = 0.5f;
	public AnimationCurve _Anim = null;			// scale over the showing time (e.g. a bounce); linear when empty
	
	private Transform m_COTransform;
	private Vector3 m_vInitScale;
	private float m_fTimer = 0.0f;
	
	public float Delay
	{
		set
		{
			_Delay = value;
			if(enabled && gameObject.active)
			{
				Restart();
			}
		}
	}
	
	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
		m_vInitScale = m_COTransform.localScale;
	}
	
	//----------------------------
	void OnEnable()
	{
		Restart();
	}
	
	//----------------------------
	void Update()
	{
		if(_Delay < 0.0f)
		{
			return;
		}
		m_fTimer += Time.deltaTime;
		float fTime = (m_fTimer - _Delay) / _ShowTime;
		if(fTime < 0.0f)
		{
			return;
		}
		if(fTime < 1.0f)
		{
			m_COTransform.localScale = m_vInitScale * (_Anim != null && _Anim.length > 0 ? _Anim.Evaluate(fTime) : fTime);
		}
		else
		{
			m_COTransform.localScale = m_vInitScale;
			enabled = false;
			if(EventEndShowing != null)
			{
				EventEndShowing(this);
			}
		}
	}
	
	//----------------------------
	void Restart()
	{
		m_fTimer = 0.0f;
		m_COTransform.localScale = Vector3.zero;
	}
}
