using UnityEngine;

// Fades a part of a tower icon in (icon unlocked) or out (icon taken off the bar). Only the alpha of the material is
// changed: which part is shown stays GUITowerButton's job. Enabled while fading or faded out; ShowObj brings it back.
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Scripts/GUI/FadeInOutTowerIcon")]
public class FadeInOutTowerIcon : MonoBehaviour
{
	private enum EState
	{
		VISIBLE,
		FADE_IN,
		FADE_OUT,
		HIDE
	}

	public float _TimeFade = 0.5f;

	private EState m_eState = EState.VISIBLE;
	private float m_fAlpha = 1.0f;
	private Color m_Color;
	private Material m_COMaterial;

	//----------------------------
	void Awake()
	{
		m_COMaterial = GetComponent<MeshRenderer>().material;
		m_Color = m_COMaterial.GetColor("_Color");
		enabled = false;
	}
	//----------------------------
	void Update()
	{
		if (m_eState == EState.FADE_IN)
		{
			m_fAlpha += Time.deltaTime / _TimeFade;
			if (m_fAlpha >= 1.0f)
			{
				ShowObj();
				return;
			}
			SetAlpha();
		}
		else if (m_eState == EState.FADE_OUT)
		{
			m_fAlpha -= Time.deltaTime / _TimeFade;
			if (m_fAlpha <= 0.0f)
			{
				m_fAlpha = 0.0f;
				m_eState = EState.HIDE;
			}
			SetAlpha();
		}
	}
	//----------------------------
	public void StartFadeIn()
	{
		if (m_eState != EState.FADE_OUT)
		{
			m_fAlpha = 0.0f;
		}
		m_eState = EState.FADE_IN;
		SetAlpha();
		enabled = true;
	}
	//----------------------------
	public void StartFadeOut()
	{
		m_eState = EState.FADE_OUT;
		enabled = true;
	}
	//----------------------------
	public void ShowObj()
	{
		m_fAlpha = 1.0f;
		m_eState = EState.VISIBLE;
		SetAlpha();
		enabled = false;
	}
	//----------------------------
	private void SetAlpha()
	{
		m_Color.a = m_fAlpha;
		m_COMaterial.SetColor("_Color", m_Color);
	}
}
