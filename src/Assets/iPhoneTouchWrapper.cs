using UnityEngine;

// One finger (or the mouse) held by a collider since it began on it; kept up to date by iPhoneInputUtil.
public class iPhoneTouchWrapper
{
	public const int MOUSE_FINGER_ID = -1;
	
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public iPhoneTouchPhase phase;
	
	private bool m_bAssigned = true;
	
	public bool IsAssigned
	{
		get { return m_bAssigned; }
	}
	
	public iPhoneTouchWrapper(int nFingerId, Vector2 vPosition)
	{
		fingerId = nFingerId;
		position = vPosition;
		deltaPosition = Vector2.zero;
		phase = iPhoneTouchPhase.Began;
	}
	
	//----------------------------
	public void Deassign()
	{
		m_bAssigned = false;
	}
}
