/*
 * Shows a mesh briefly through a four-state cycle: hidden, fading in, fully visible for
 * _TimeActive, fading out, then hidden again. Update runs only the current state's step, and one
 * timer is shared and reset at each state change. Activate starts the cycle from hidden, reverses
 * a fade-out, or restarts the visible hold. The component disables itself and its renderer once
 * hidden, so Update stops until the next Activate.
 */
using UnityEngine;
[RequireComponent(typeof(MeshRenderer))]
public class FadeInOutItem : MonoBehaviour {

    private enum EState
    {
        HIDE,
        FADE_IN,
        ACTIVE,
        FADE_OUT
    };
    public float _TimeFadeIn = 0.5f;
    public float _TimeActive = 1;
    public float _TimeFadeOut = 0.5f;
    private EState m_eState = EState.HIDE;    
    private Color m_Color = new Color(1, 1, 1, 1);
    private float m_fTimer = 0f;
    private MeshRenderer m_COMeshReneder;
    private Material m_COMaterial;
    
    private void Awake()
    {
        m_COMeshReneder = GetComponent<MeshRenderer>();
        m_COMaterial = m_COMeshReneder.material;
        m_COMeshReneder.enabled = false;
        this.enabled = false;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // HIDE does nothing, but Update is not running in that state anyway, because the component
        // is disabled.
        switch (m_eState)
        {
            case EState.HIDE:
                break;
            case EState.FADE_IN:
                UpdateFadeIn();
                break;
            case EState.FADE_OUT:
                UpdateFadeOut();
                break;
            case EState.ACTIVE:
                UpdateActive();
                break;
        }
	}

    private void UpdateFadeIn()
    {        
        m_fTimer += Time.deltaTime;
        if (m_fTimer <= _TimeFadeIn)
        {
            m_Color.a = m_fTimer / _TimeFadeIn;
        }
        else
        {
            m_Color.a = 1;
            m_fTimer = 0;
            m_eState = EState.ACTIVE;
        }
        m_COMaterial.SetColor("_Color", m_Color);
    }

    private void UpdateFadeOut()
    {        
        m_fTimer += Time.deltaTime;
        if (m_fTimer <= _TimeFadeOut)
        {
            // Example: 0.1 s into a 0.5 s fade-out gives alpha 0.8.
            m_Color.a = 1 - m_fTimer / _TimeFadeOut;
        }
        else
        {
            m_Color.a = 0;
            m_fTimer = 0;
            m_eState = EState.HIDE;
            m_COMeshReneder.enabled = false;
            // Disabling itself stops Update until Activate enables it again.
            this.enabled = false;
        }
        m_COMaterial.SetColor("_Color", m_Color);
    }

    private void UpdateActive()
    {        
        m_fTimer += Time.deltaTime;
        // Alpha stays at 1 while visible, so this state only counts time.
        if (m_fTimer >= _TimeActive)
        {
            m_fTimer = 0;
            m_eState = EState.FADE_OUT;
        }
    }

    public void Activate()
    {
        if (m_eState == EState.HIDE)
        {
            m_eState = EState.FADE_IN;
            m_Color.a = 0;
            m_COMaterial.SetColor("_Color", m_Color);
            m_COMeshReneder.enabled = true;
            this.enabled = true;
        }
        else if (m_eState == EState.FADE_OUT)
        {
            // Sets the timer so the fade-in resumes from the current alpha without a jump.
            // Example: alpha 0.4 with a 0.5 s fade-in gives timer 0.2, and 0.2 / 0.5 = 0.4.
            m_fTimer = m_Color.a * _TimeFadeIn;
            m_eState = EState.FADE_IN;
        }
        else if (m_eState == EState.ACTIVE)
        {
            // Restarts the visible hold, keeping the item up for another full _TimeActive. During
            // FADE_IN a call changes nothing.
            m_fTimer = 0;
        }
    }
}
