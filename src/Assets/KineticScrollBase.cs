/*
 * Scrolls a Target transform along its own up axis by touch. Each Update gets or keeps a touch
 * through iPhoneInputUtil and drops it when it leaves the optional screen rect. It then runs
 * UpdateScroll's state machine (Steady, Pressed, Manual, Auto), which calls the virtual hooks that
 * subclasses override. After every step Target is placed at the start position plus CurrentScroll
 * along up, and that value is stored as m_fPrevScroll. Init, run from Awake, must come first
 * because it derives the start position from the current pose and scroll.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/KineticScrollBase")]
public class KineticScrollBase : MonoBehaviour
{
	/// <summary>
	/// prevScroll is the value before the change; handlers read the new value through
	/// CurrentScroll.
	/// </summary>
	public delegate void ScrollChangedDelegate( KineticScrollBase scroll, float prevScroll );
	public event ScrollChangedDelegate ScrollChanged;
	
    public float Sensetivity;
    public float ReturnSpeed;
    public Transform Target;
    public float CurrentScroll {
		get
		{
			return m_fCurrentScroll;
		}
		set
		{
			// Assigning an equal value raises nothing. The new value is stored before the event
			// fires.
			if (m_fCurrentScroll!=value)
			{
				if (ScrollChanged != null)
				{
					float prevScroll = m_fCurrentScroll;
					
					m_fCurrentScroll = value;
					
					ScrollChanged( this, prevScroll );
				}else
					m_fCurrentScroll = value;
						
			}
		}
	}
	
    protected enum State
    {
        Steady,
        Pressed,
        Manual,
        Auto
    }
    
    protected State m_State;    
    protected Vector3 m_StartPosition;
    protected float m_fPrevScroll;
    protected State m_PrevState;
    /// <summary>
    /// Writing this field directly skips ScrollChanged.
    /// </summary>
    public float m_fCurrentScroll;
    
    private Camera m_Camera;
    
    private iPhoneTouchWrapper m_Touch;
    
    public Rect ScreenScanRect = new Rect(0, 0, 1, 1);
    private Rect m_ScreenScanRect;
    private bool m_bUseScreenRect;
    
    public bool IsPressed
    {
        get 
        {
            // True from first contact through the whole drag.
            return m_State == State.Pressed || m_State == State.Manual;
        }
    }
    
    public void DeassignTouch()
    {
        if (m_Touch != null)
        {
            // Clearing m_Touch makes the next Update look for a fresh touch.
            m_Touch.Deassign();
            m_Touch = null;
        }
    }
    
    public void Init()
    {   
        // Removes the current scroll offset so that the origin means scroll 0. For example, Target
        // at y = 5 with CurrentScroll 2 and no rotation gives a start of y = 3.
        m_StartPosition = Target.localPosition - Target.localRotation * (Vector3.up * CurrentScroll);        
        m_fPrevScroll = CurrentScroll;
        
        m_State = State.Steady;
        m_PrevState = State.Steady;
        
        // Converts the normalized rect to pixels: x 0.5 and width 0.5 on a 960-pixel screen give
        // 480…960.
        m_ScreenScanRect.xMin = ScreenScanRect.x * Screen.width;
        m_ScreenScanRect.xMax = ScreenScanRect.xMax * Screen.width;
        m_ScreenScanRect.yMin = ScreenScanRect.y * Screen.height;
        m_ScreenScanRect.yMax = ScreenScanRect.yMax * Screen.height;
        
        // The pixel test applies only when the rect is smaller than the full screen.
        m_bUseScreenRect = (ScreenScanRect.xMin > 0) || (ScreenScanRect.yMin > 0) || (ScreenScanRect.xMax < 1 ) || (ScreenScanRect.yMax < 1); 
    }
    
    public void UpdateScroll(iPhoneTouchWrapper touch)
    {
        switch (m_State)
        {
            case State.Steady:
                OnSteady();    
            
                // The touch is only handled from the next call, in Pressed.
                if (touch != null)
                    m_State = State.Pressed;
                else
                    m_State = State.Steady;            
                
                break;
        
            case State.Pressed:
                if (touch != null)
                {
                    OnPressed(touch);
                    // A touch that ends without moving, like a tap, returns to Steady. Stationary
                    // stays Pressed.
                    if (touch.phase == iPhoneTouchPhase.Moved)
                        m_State = State.Manual;
                    else if (touch.phase == iPhoneTouchPhase.Ended || touch.phase == iPhoneTouchPhase.Canceled)
                        m_State = State.Steady;
               }
                else
                    m_State = State.Steady;
            
                break;
        
            case State.Manual:
                if (touch != null)
                {
                    OnManual(touch);
                    // Releasing after a drag hands over to Auto for coasting or snapping.
                    if (touch.phase == iPhoneTouchPhase.Ended || touch.phase == iPhoneTouchPhase.Canceled)
                        m_State = State.Auto;
                }
                else
                    m_State = State.Steady;
            
                break;
        
            case State.Auto:                
                OnAuto();
                
                // Auto has no exit other than a new touch, so OnAuto keeps running after coasting
                // ends.
                if (touch != null)
                    m_State = State.Pressed;
            
                break;
        
        }
           
        // Runs in every state, keeping Target in step with CurrentScroll.
        Target.localPosition = m_StartPosition + CurrentScroll * Target.parent.InverseTransformDirection(Target.up);  
        m_fPrevScroll = CurrentScroll;
        m_PrevState = m_State;
    }

    public void Awake()
    {
        Init();
    }

    public void Start()
    {
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        
        // This camera is used to hit-test touches against Target's collider.
        if (mainCamera != null && mainCamera.camera != null)
            m_Camera = mainCamera.camera;
        else
            m_Camera = Camera.mainCamera;
    }
    
    void OnDisable()
    {
        DeassignTouch();
    }
    
    public void Update()
    {
        m_Touch = iPhoneInputUtil.UpdateTouchWithAssings(Target.collider, m_Camera, m_Touch);
        
        // A touch that wanders outside the scan rect is released.
        if ( m_Touch != null && m_bUseScreenRect && !m_ScreenScanRect.Contains(m_Touch.position))
            DeassignTouch();
        
        UpdateScroll(m_Touch);
    }
    
    public void Reset()
    {
        // Editor defaults: ReturnSpeed copies Sensetivity and the component starts disabled.
        ReturnSpeed = Sensetivity;
        enabled = false;
    }
    
    protected virtual void OnSteady()
    {   
    }

    protected virtual void OnAuto()
    {   
    }
    
    protected virtual void OnManual(iPhoneTouchWrapper touch)
    {
    }
    
    protected virtual void OnPressed(iPhoneTouchWrapper touch)
    {                
    }
}
