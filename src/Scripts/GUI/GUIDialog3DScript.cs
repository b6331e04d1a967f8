/*
 * Update records the collider under the cursor when the left button goes down and compares it with
 * the one under the cursor on release. GetButtonAt picks the nearest child collider hit by a ray
 * from the main camera, so overlapping buttons resolve to the front one.
 */
using UnityEngine;

// 3D menu: its child colliders are buttons; a press released on the same button raises ButtonClicked.
public class GUIDialog3DScript : MonoBehaviour
{
	public delegate void ButtonClickedHandler(GUIDialog3DScript dialog);
	public event ButtonClickedHandler ButtonClicked;
	
	private Collider m_COButtonDown = null;
	private Transform m_COPressedButton = null;
	
	public Transform PressedButton
	{
		get { return m_COPressedButton; }
	}
	
	//----------------------------
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			m_COButtonDown = GetButtonAt(Input.mousePosition);
		}
		else if(Input.GetMouseButtonUp(0))
		{
			Collider coButton = GetButtonAt(Input.mousePosition);
			if(coButton && coButton == m_COButtonDown)
			{
				m_COPressedButton = coButton.transform;
				if(ButtonClicked != null)
				{
					ButtonClicked(this);
				}
			}
			m_COButtonDown = null;
		}
	}
	
	//----------------------------
	Collider GetButtonAt(Vector3 vPos)
	{
		Ray coRay = Camera.main.ScreenPointToRay(vPos);
		Collider[] tButtons = GetComponentsInChildren<Collider>();
		Collider coNearest = null;
		float fDist = Mathf.Infinity;
		RaycastHit rcHit;
		for(int i = 0; i < tButtons.Length; ++i)
		{
			// Skips a collider on the dialog root itself. Passing the best distance so far as the
			// limit means only a nearer hit replaces coNearest.
			if(tButtons[i].transform != transform && tButtons[i].Raycast(coRay, out rcHit, fDist))
			{
				fDist = rcHit.distance;
				coNearest = tButtons[i];
			}
		}
		return coNearest;
	}
}
