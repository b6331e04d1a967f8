using UnityEngine;
using System.Collections.Generic;

// Gives a collider the touch that began on it and follows that finger (Input.touches, or the mouse when there are none).
public static class iPhoneInputUtil
{
	/// <summary>
	/// The frame that ms_vTakenFingers belongs to. The list is cleared on the first call of each
	/// new frame.
	/// </summary>
	private static int ms_nFrame = -1;
	private static List<int> ms_vTakenFingers = new List<int>();		// fingers given to a collider this frame
	
	//----------------------------
	// the held touch updated for this frame (returned once more with Ended/Canceled), else a new touch begun on the collider, else null
	public static iPhoneTouchWrapper UpdateTouchWithAssings(Collider coCollider, Camera coCamera, iPhoneTouchWrapper coTouch)
	{
		// A touch still held is followed by its finger id and never matched against new touches.
		if(coTouch != null && coTouch.IsAssigned && coTouch.phase != iPhoneTouchPhase.Ended && coTouch.phase != iPhoneTouchPhase.Canceled)
		{
			UpdateFinger(coTouch);
			return coTouch;
		}
		if(coTouch != null)
		{
			coTouch.Deassign();
		}
		
		if(ms_nFrame != Time.frameCount)
		{
			ms_nFrame = Time.frameCount;
			ms_vTakenFingers.Clear();
		}
		Touch[] tTouches = Input.touches;
		for(int i = 0; i < tTouches.Length; ++i)
		{
			// Only touches that begin this frame are taken, so a finger already down can't be
			// picked up later.
			if(tTouches[i].phase == TouchPhase.Began && TryTake(coCollider, coCamera, tTouches[i].fingerId, tTouches[i].position))
			{
				return new iPhoneTouchWrapper(tTouches[i].fingerId, tTouches[i].position);
			}
		}
		// The mouse is read only when there are no touches at all.
		if(tTouches.Length == 0 && Input.GetMouseButtonDown(0) && TryTake(coCollider, coCamera, iPhoneTouchWrapper.MOUSE_FINGER_ID, Input.mousePosition))
		{
			return new iPhoneTouchWrapper(iPhoneTouchWrapper.MOUSE_FINGER_ID, Input.mousePosition);
		}
		return null;
	}
	
	//----------------------------
	static void UpdateFinger(iPhoneTouchWrapper coTouch)
	{
		if(coTouch.fingerId == iPhoneTouchWrapper.MOUSE_FINGER_ID)
		{
			Vector2 vPos = Input.mousePosition;
			coTouch.deltaPosition = vPos - coTouch.position;
			coTouch.position = vPos;
			// Button-up is checked first, because on the release frame the button no longer counts
			// as held and would end as Canceled.
			if(Input.GetMouseButtonUp(0))
			{
				coTouch.phase = iPhoneTouchPhase.Ended;
			}
			else if(Input.GetMouseButton(0))
			{
				coTouch.phase = coTouch.deltaPosition.sqrMagnitude > 0.0f ? iPhoneTouchPhase.Moved : iPhoneTouchPhase.Stationary;
			}
			else
			{
				coTouch.phase = iPhoneTouchPhase.Canceled;
			}
			return;
		}
		
		Touch[] tTouches = Input.touches;
		for(int i = 0; i < tTouches.Length; ++i)
		{
			if(tTouches[i].fingerId == coTouch.fingerId)
			{
				coTouch.position = tTouches[i].position;
				coTouch.deltaPosition = tTouches[i].deltaPosition;
				// The cast needs iPhoneTouchPhase values to line up with TouchPhase values.
				coTouch.phase = (iPhoneTouchPhase)tTouches[i].phase;
				return;
			}
		}
		// the finger is gone without an Ended
		coTouch.deltaPosition = Vector2.zero;
		coTouch.phase = iPhoneTouchPhase.Canceled;
	}
	
	//----------------------------
	static bool TryTake(Collider coCollider, Camera coCamera, int nFingerId, Vector2 vPos)
	{
		// A missing or destroyed collider, or a finger already given to another collider this
		// frame, is refused.
		if(!coCollider || ms_vTakenFingers.Contains(nFingerId))
		{
			return false;
		}
		RaycastHit rcHit;
		// Falls back to Camera.main when no camera is given.
		Ray coRay = (coCamera ? coCamera : Camera.main).ScreenPointToRay(new Vector3(vPos.x, vPos.y, 0.0f));
		if(!coCollider.Raycast(coRay, out rcHit, Mathf.Infinity))
		{
			return false;
		}
		ms_vTakenFingers.Add(nFingerId);
		return true;
	}
}
