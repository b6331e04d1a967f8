/*
 * Snaps a kinetic scroll to pages. While idle or coasting it eases CurrentScroll toward
 * CurrentPage * PageWidth. While dragging it follows the finger and tracks the nearest page, and a
 * release straight after movement steps one page.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KineticPageScroll : KineticScrollBase
{
    public int PagesCount;
    public float PageWidth;
    
    public int CurrentPage;    
    private bool m_bLastMoved;
    
    protected override void OnSteady()
    {
        float target = CurrentPage * PageWidth;
        // The same ease is used in OnAuto. Each frame closes a fraction deltaTime * Sensetivity of
        // the remaining gap.
        CurrentScroll = Mathf.Lerp( CurrentScroll, target, Time.deltaTime * Sensetivity);
    }
    
    protected override void OnAuto()
    {
        float target = CurrentPage * PageWidth;
        CurrentScroll = Mathf.Lerp( CurrentScroll, target, Time.deltaTime * Sensetivity);
    }
    
    protected override void OnManual(iPhoneTouchWrapper touch)
    {
        Vector3 direction = Target.parent.InverseTransformDirection(Target.up);        
        Vector3 delta = Sensetivity * touch.deltaPosition;
        delta.x /= Screen.width;
        delta.y /= Screen.height;
        delta.z = 0;
        
        float projection = Vector3.Dot(direction, delta); 
        
        
        // In Unity's phase order, >= Ended covers both Ended and Canceled. It counts as a swipe
        // only if the previous call saw Moved.
        bool swipe = touch.phase >= iPhoneTouchPhase.Ended && m_bLastMoved;
        
        if (touch.phase == iPhoneTouchPhase.Moved)
            m_bLastMoved = true;
        else
            m_bLastMoved = false;
        
        if (swipe)
            CurrentPage = Mathf.Clamp( CurrentPage + (projection > 0 ? 1 : -1), 0 , PagesCount - 1);
        else
        {
            CurrentScroll += projection;
            // Rounds to the nearest page: with PageWidth 1 and scroll 1.6, floor(2.1) gives page
            // 2.
            CurrentPage = Mathf.Clamp( Mathf.FloorToInt(CurrentScroll / PageWidth + 0.5f), 0, PagesCount - 1);
        }
    }
}
