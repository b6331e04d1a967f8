/*
 * Runs a four-state fade on the quad's alpha. The Visible setter only picks the direction and
 * switches the renderer on. Update steps the alpha each frame, and only a finished fade-in is
 * announced to the parents.
 */
using UnityEngine;

// Fades a FastGUITextureC quad in and out through its vertex colours (the "can buy" glow of a tower icon).
// The end of a fade-in is reported upwards as "EvFadeInEnd" (GUITowerButton).
[RequireComponent(typeof(FastGUITextureC))]
[AddComponentMenu("Scripts/GUI/FastGUIFadeInOut")]
public class FastGUIFadeInOut : MonoBehaviour
{
	private enum EState
	{
		HIDE,
		FADE_IN,
		ACTIVE,
		FADE_OUT
	}

	public float _TimeFade = 0.3f;

	/// <summary>
	/// Starts fully shown, so Visible = true does nothing until a Visible = false has begun a
	/// fade-out.
	/// </summary>
	private EState m_eState = EState.ACTIVE;
	private float m_fAlpha = 1.0f;
	private Color m_Color = Color.white;
	private FastGUITextureC m_COFastGUI;
	private MeshRenderer m_COMeshRenderer;

	public bool Visible
	{
		set
		{
			// From FADE_OUT the fade-in resumes at the current alpha instead of restarting at
			// zero.
			if (value && (m_eState == EState.HIDE || m_eState == EState.FADE_OUT))
			{
				m_eState = EState.FADE_IN;
				m_COMeshRenderer.enabled = true;
			}
			else if (!value && (m_eState == EState.ACTIVE || m_eState == EState.FADE_IN))
			{
				m_eState = EState.FADE_OUT;
			}
		}
	}

	//----------------------------
	void Awake()
	{
		m_COFastGUI = GetComponent<FastGUITextureC>();
		m_COMeshRenderer = GetComponent<MeshRenderer>();
	}
	//----------------------------
	void Update()
	{
		if (m_eState == EState.FADE_IN)
		{
			// With _TimeFade 0.3 at 60 frames a second, alpha gains about 0.056 a frame, so going
			// from 0 to 1 takes 18 frames.
			m_fAlpha = Mathf.Min(m_fAlpha + Time.deltaTime / _TimeFade, 1.0f);
			SetAlpha();
			if (m_fAlpha >= 1.0f)
			{
				m_eState = EState.ACTIVE;
				SendMessageUpwards("EvFadeInEnd", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (m_eState == EState.FADE_OUT)
		{
			m_fAlpha -= Time.deltaTime / _TimeFade;
			if (m_fAlpha <= 0.0f)
			{
				m_fAlpha = 0.0f;
				m_eState = EState.HIDE;
				m_COMeshRenderer.enabled = false;
			}
			SetAlpha();
		}
	}
	//----------------------------
	private void SetAlpha()
	{
		m_Color.a = m_fAlpha;
		m_COFastGUI.UpdateColor(m_Color);
	}
}
