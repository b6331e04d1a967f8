/*
 * StartShowing, StartHiding and SetVisible set the state, and Update animates it. Each step
 * multiplies the local scale captured in Awake by a factor. EventEndHiding fires once a hiding run
 * ends, and the object stays enabled at zero scale.
 */
using UnityEngine;

// Pops a GUI object in from zero scale with a few damped wobbles, and shrinks it away again.
// With InitScale set (default) enabling the script starts the showing.
[AddComponentMenu("Scripts/GUI/ScaleShake")]
public class ScaleShake : MonoBehaviour
{
	public enum EState
	{
		EStateNotVisible,
		EStateShowing,
		EStateVisible,
		EStateHiding
	}

	public delegate void delegateEvVoid();
	public event delegateEvVoid EventEndHiding;

	public float _TimeShow = 0.4f;
	public float _TimeHide = 0.2f;
	public float _NumShakes = 3.0f;		// half-waves of the wobble while showing

	private EState m_eState = EState.EStateNotVisible;
	private bool m_bInitScale = true;
	private float m_fTimer = 0.0f;
	private float m_fScale = 0.0f;
	private float m_fHideFrom = 1.0f;
	private Vector3 m_vScale;
	private Transform m_COTransform;

	public bool InitScale
	{
		set { m_bInitScale = value; }
	}

	public EState State
	{
		get { return m_eState; }
	}

	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
		m_vScale = m_COTransform.localScale;
	}
	//----------------------------
	void OnEnable()
	{
		// With InitScale false, enabling leaves the scale and state as they were.
		if (m_bInitScale)
		{
			StartShowing();
		}
	}
	//----------------------------
	void Update()
	{
		if (m_eState == EState.EStateShowing)
		{
			m_fTimer += Time.deltaTime;
			float fTime = Mathf.Clamp01(m_fTimer / _TimeShow);
			// A damped cosine that is 0 at the start and 1 at the end, overshooting in between.
			// With _NumShakes 3, a third of the way through _TimeShow it is 1 + (2/3)², about
			// 1.44.
			SetScale(1.0f - Mathf.Cos(fTime * Mathf.PI * _NumShakes) * (1.0f - fTime) * (1.0f - fTime));
			if (fTime >= 1.0f)
			{
				SetVisible();
			}
		}
		else if (m_eState == EState.EStateHiding)
		{
			m_fTimer += Time.deltaTime;
			float fTime = Mathf.Clamp01(m_fTimer / _TimeHide);
			// Shrinks linearly from the scale held when hiding began, which may be mid-wobble.
			SetScale(m_fHideFrom * (1.0f - fTime));
			if (fTime >= 1.0f)
			{
				m_eState = EState.EStateNotVisible;
				if (EventEndHiding != null)
				{
					EventEndHiding();
				}
			}
		}
	}
	//----------------------------
	public EState getState()
	{
		return m_eState;
	}
	//----------------------------
	public void StartShowing()
	{
		m_eState = EState.EStateShowing;
		m_fTimer = 0.0f;
		SetScale(0.0f);
	}
	//----------------------------
	public void StartHiding()
	{
		// Ignored when already hidden or hiding, so each hide raises EventEndHiding only once.
		if (m_eState != EState.EStateNotVisible && m_eState != EState.EStateHiding)
		{
			m_eState = EState.EStateHiding;
			m_fTimer = 0.0f;
			m_fHideFrom = m_fScale;
		}
	}
	//----------------------------
	// at full scale at once
	public void SetVisible()
	{
		m_eState = EState.EStateVisible;
		m_fTimer = 0.0f;
		SetScale(1.0f);
	}
	//----------------------------
	private void SetScale(float fScale)
	{
		m_fScale = fScale;
		m_COTransform.localScale = m_vScale * fScale;
	}
}
