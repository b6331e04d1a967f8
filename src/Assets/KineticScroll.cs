/*
 * Free scrolling over the range [0, MaxScroll]. A drag adds the finger movement, projected on
 * Target's up axis, to the previous frame's scroll. After release the scroll coasts on the last
 * drag delta, which decays by Friction. Overscroll past either end eases back at ReturnSpeed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/KineticScroll")]
public class KineticScroll : KineticScrollBase {

    public float MaxScroll;
    public float Friction;

    public float NormalizedValue
    {
        get
        {
            // Gives 0 at the start and 1 at MaxScroll, and falls outside that range during
            // overscroll.
            return CurrentScroll / MaxScroll;
        }
    }

    private Vector3 m_vLastDelta;    
    
    protected override void OnAuto()
    {
        float target = CurrentScroll;
        
        if (CurrentScroll < 0)
        {
            target = 0;
            CurrentScroll = Mathf.Lerp( CurrentScroll, target, Time.deltaTime * ReturnSpeed);
        }
        else if (CurrentScroll > MaxScroll)
        {
            target = MaxScroll;
            CurrentScroll = Mathf.Lerp( CurrentScroll, target, Time.deltaTime * ReturnSpeed);
        }
        else
        {
            Vector3 direction = Target.parent.InverseTransformDirection(Target.up);
            // The leftover drag delta shrinks toward zero each frame, and the result is clamped
            // inside the range.
            m_vLastDelta = Vector3.Lerp( m_vLastDelta, Vector3.zero, Time.deltaTime * Friction );
            CurrentScroll = Mathf.Clamp( CurrentScroll + Vector3.Dot(direction, m_vLastDelta), 0, MaxScroll);
        }
            
    }
    
    protected override void OnManual(iPhoneTouchWrapper touch)
    {
        Vector3 direction = Target.parent.InverseTransformDirection(Target.up);
        
        Vector3 delta = Sensetivity * touch.deltaPosition;
        delta.x /= Screen.width;
        delta.y /= Screen.height;
        delta.z = 0;
        
        m_vLastDelta = delta;
        
        // Offsets from m_fPrevScroll, which the base class stores at the end of every
        // UpdateScroll.
        CurrentScroll = m_fPrevScroll + Vector3.Dot(direction, delta); 

        // A negative ReturnSpeed turns off overscroll by clamping the drag hard.
        if (ReturnSpeed < 0)
            CurrentScroll = Mathf.Clamp( CurrentScroll, 0, MaxScroll);
    }
    
    protected override void OnPressed(iPhoneTouchWrapper touch)
    {
        CurrentScroll = m_fPrevScroll; 
    }
}
