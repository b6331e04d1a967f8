/*
 * Fades the title image out over TimeFadeOut seconds, then fades the background out over the same
 * time, then destroys this object. Awake sizes both GUITextures as a screen-width square centred
 * vertically. Each Update advances the image fade and, once that reaches zero, the background
 * fade. It then writes both alphas through one shared colour.
 */
using UnityEngine;

public class FromTitileScreen : MonoBehaviour
{
    public float TimeFadeOut = 1.0f;
	public Texture TitleImage;
	public Texture TitleBackground;

	public GUITexture _GUITextureImage;
	public GUITexture _GUITextureBgrnd;
	float m_fTimer = 0.0f;
	float m_fTimerWhite = 0.0f;
	bool m_bUpdateWhite = false;
	float m_fBlend = 1.0f;
	float m_fBlendWhite = 1.0f;
	Color m_vColor = new Color(1.0f,1.0f,1.0f, 1.0f);

	void Awake ()
	{
		m_fTimer = TimeFadeOut;
		m_fTimerWhite = TimeFadeOut;

		_GUITextureImage.pixelInset = new Rect(0, (Screen.height-Screen.width)/2, Screen.width, Screen.width);
		_GUITextureBgrnd.pixelInset = new Rect(0, (Screen.height-Screen.width)/2, Screen.width, Screen.width);
		m_vColor = _GUITextureImage.color;
		_GUITextureImage.color = m_vColor;
		_GUITextureBgrnd.color = m_vColor;
	}

	void Update()
	{
		UpdateFadeOut();
		
		if(m_bUpdateWhite)
		{
			UpdateFadeOutWhite();
		}
		
		m_vColor.a = m_fBlendWhite;
		_GUITextureBgrnd.color = m_vColor;
		
		m_vColor.a = m_fBlend;
		_GUITextureImage.color = m_vColor;
	}

	void UpdateFadeOut()
	{
		m_fTimer-= Time.deltaTime;
		if(m_fTimer <= 0.0f)
		{
			m_fTimer = 0.0f;
			m_fBlend = 0.0f;
			m_bUpdateWhite = true;
			return;
		}
		else
		{
			// The blend falls linearly from 1 to 0. With TimeFadeOut 1, it is 0.75 after 0.25
			// seconds.
			m_fBlend = m_fTimer/TimeFadeOut;
		}		
	}
	
	void UpdateFadeOutWhite()
	{
		m_fTimerWhite-= Time.deltaTime;
		if(m_fTimerWhite <= 0.0f)
		{
			m_fTimerWhite = 0.0f;
			m_fBlendWhite = 0.0f;
			// Destroy takes effect after this frame, so Update still writes the final zero alpha
			// to the background.
			Destroy(gameObject);
			return;
		}
		else
		{
			m_fBlendWhite = m_fTimerWhite/TimeFadeOut;
		}		
	}
}
