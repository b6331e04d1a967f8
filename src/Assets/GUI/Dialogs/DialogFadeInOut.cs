/*
 * A dialog that shows and hides by fading. Setting Visible moves it through four states, and
 * Update advances the fade by the frame time. SetAlpha scales the starting alpha of every captured
 * material by the timer's share of _FadeTime. Showing activates the object before the fade begins,
 * and _EvShowingEnd follows a finished fade-in. Hiding deactivates the object only after the fade
 * ends, then raises _EvHidingEnd.
 */
using UnityEngine;

// Fades the "_Color" alpha of the object's materials (children included) in and out.
public class DialogFadeInOut : DialogInOut
{
	public float _FadeTime = 0.5f;
	public bool _HideOnAwake = true;
	
	protected enum EState
	{
		HIDE,
		FADE_IN,
		ACTIVE,
		FADE_OUT,
	}
	
	protected EState m_eState = EState.HIDE;
	/// <summary>
	/// The timer runs between 0 and _FadeTime in both directions, so a reversed fade picks up at
	/// the current alpha. With _FadeTime 0.5, hiding 0.2 s into a fade-in starts at 0.4 of full
	/// alpha and takes 0.2 s.
	/// </summary>
	protected float m_fTimer = 0.0f;
	private Material[] m_tMaterials = null;
	private Color[] m_tInitColors = null;
	
	public override bool Visible
	{
		get
		{
			// Counts as visible while still fading in; IsActive is true only once the fade-in has
			// finished.
			return m_eState == EState.ACTIVE || m_eState == EState.FADE_IN;
		}
		
		set
		{
			if(value)
			{
				// Showing while already ACTIVE or FADE_IN changes nothing.
				if(m_eState == EState.HIDE)
				{
					m_eState = EState.FADE_IN;
					gameObject.SetActiveRecursively(true);
				}
				else if(m_eState == EState.FADE_OUT)
				{
					m_eState = EState.FADE_IN;
				}
			}
			else if(m_eState == EState.ACTIVE || m_eState == EState.FADE_IN)
			{
				m_eState = EState.FADE_OUT;
			}
			else if(m_eState == EState.HIDE && _EvHidingEnd != null)
			{
				// already hidden: done at once, as DialogInOut hides (the tutorials wait for it)
				_EvHidingEnd();
			}
		}
	}
	
	public override bool IsActive
	{
		get { return m_eState == EState.ACTIVE; }
	}
	
	//----------------------------
	void Awake()
	{
		Renderer[] tRenderers = GetComponentsInChildren<Renderer>(true);
		m_tMaterials = new Material[tRenderers.Length];
		m_tInitColors = new Color[tRenderers.Length];
		for(int i = 0; i < tRenderers.Length; ++i)
		{
			// Renderer.material gives each renderer its own material instance, so the fade does
			// not touch shared materials.
			m_tMaterials[i] = tRenderers[i].material;
			m_tInitColors[i] = m_tMaterials[i].GetColor("_Color");
		}
		
		// a Visible = true that woke the object up is already fading in
		if(m_eState == EState.HIDE)
		{
			if(_HideOnAwake)
			{
				SetAlpha(0.0f);
				gameObject.SetActiveRecursively(false);
			}
			else
			{
				// The timer is left at its end so a later fade-out starts from full alpha.
				m_fTimer = _FadeTime;
				m_eState = EState.ACTIVE;
			}
		}
	}
	
	//----------------------------
	void Update()
	{
		switch(m_eState)
		{
		case EState.FADE_IN:
			UpdateFadeIn();
			break;
		case EState.FADE_OUT:
			UpdateFadeOut();
			break;
		}
	}
	
	//----------------------------
	void UpdateFadeIn()
	{
		m_fTimer += Time.deltaTime;
		if(m_fTimer < _FadeTime)
		{
			SetAlpha(m_fTimer / _FadeTime);
		}
		else
		{
			m_fTimer = _FadeTime;
			SetAlpha(1.0f);
			m_eState = EState.ACTIVE;
			if(_EvShowingEnd != null)
			{
				_EvShowingEnd();
			}
		}
	}
	
	//----------------------------
	void UpdateFadeOut()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer > 0.0f)
		{
			SetAlpha(m_fTimer / _FadeTime);
		}
		else
		{
			m_fTimer = 0.0f;
			SetAlpha(0.0f);
			m_eState = EState.HIDE;
			gameObject.SetActiveRecursively(false);
			if(_EvHidingEnd != null)
			{
				_EvHidingEnd();
			}
		}
	}
	
	//----------------------------
	void SetAlpha(float fBlend)
	{
		for(int i = 0; i < m_tMaterials.Length; ++i)
		{
			Color vColor = m_tInitColors[i];
			// Alpha is scaled from the colour read in Awake, not the current one, so repeated
			// calls don't compound.
			vColor.a *= fBlend;
			m_tMaterials[i].SetColor("_Color", vColor);
		}
	}
}
