/*
 * Cycles a wing through show, idle, hide and a pause using three animation clips on layer 1. It
 * loops on its own once started and can also be driven through ShowWing and HideWing. Start sets
 * the clip layers and wrap modes and a 2 s first pause; Update polls clip progress or a timer,
 * depending on the state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/Wing")]
public class Wing : MonoBehaviour 
{
    private enum EWingState
    {
        SHOWING,
        IDLE,
        HIDING,
        HIDE
    }

    private Animation   m_COAnimLightning;
	private float		m_fTimer					= 0.0f;

    /// <summary>
    /// Starting in HIDING with no hide clip playing means the first WingShow begins after the pause
    /// that Start puts in m_fTimer.
    /// </summary>
    private EWingState  m_eWingState                = EWingState.HIDING;

    // Use this for initialization
    void Start() 
    {
        m_COAnimLightning = this.gameObject.GetComponent<Animation>();
        if( m_COAnimLightning )
        {
            m_COAnimLightning["WingShow"].layer         = 1;
            // ClampForever holds the last frame, so normalizedTime reaches 1 and stays there,
            // which is what UpdateShowing waits for.
            m_COAnimLightning["WingShow"].wrapMode      = WrapMode.ClampForever;

            m_COAnimLightning["WingIdleShow"].layer     = 1;
            m_COAnimLightning["WingIdleShow"].wrapMode  = WrapMode.Loop;

            m_COAnimLightning["WingHide"].layer         = 1;
            m_COAnimLightning["WingHide"].wrapMode      = WrapMode.Once;

			m_fTimer = 2.0f;
        }
    }
    void Update() 
    {
        switch( m_eWingState )
        {
            case EWingState.SHOWING: UpdateShowing(); break;
            case EWingState.IDLE:    UpdateIdle();    break;
            case EWingState.HIDING:  UpdateHiding();  break;
            case EWingState.HIDE:                     break;
        }
    }

    private void UpdateShowing()
    {
        if( m_COAnimLightning["WingShow"].normalizedTime >= 1.0f )
        {
            // Idle length is random, between 1 and 1.5 s.
            m_fTimer = Random.Range(1.0f, 1.5f);
            m_COAnimLightning.Stop("WingShow");
            m_COAnimLightning.Play("WingIdleShow");
            m_eWingState = EWingState.IDLE;
        }
    }
    private void UpdateIdle()
    {
        m_fTimer -= Time.deltaTime;
        if( m_fTimer <= 0.0f )
        {
            m_COAnimLightning.Stop("WingIdleShow");
            m_COAnimLightning.Play("WingHide");
            // This second random delay only counts down after WingHide stops playing, so the gap
            // between cycles is the clip length plus 1 to 1.5 s.
            m_fTimer = Random.Range(1.0f, 1.5f);

            m_eWingState = EWingState.HIDING;
        }
    }
    private void UpdateHiding()
    {
        if( !m_COAnimLightning.IsPlaying("WingHide") )
        {
            m_fTimer -= Time.deltaTime;
            if( m_fTimer <= 0.0f )
            {
                m_COAnimLightning.Play("WingShow");
                m_eWingState                = EWingState.SHOWING;
            }
        }
    }

    public void ShowWing()
    {
        // Calls made during a show or idle are ignored, so the show clip is not restarted.
        if( m_eWingState != EWingState.IDLE && 
            m_eWingState != EWingState.SHOWING )
        {
            m_COAnimLightning.Play("WingShow");
            m_eWingState                = EWingState.SHOWING;
        }
    }
    public void HideWing()
    {
        if( m_eWingState != EWingState.HIDE && 
            m_eWingState != EWingState.HIDING )
        {
            m_COAnimLightning.Stop("WingIdleShow");
            m_COAnimLightning.Play("WingHide");
            m_eWingState = EWingState.HIDING;
        }
    }
}
