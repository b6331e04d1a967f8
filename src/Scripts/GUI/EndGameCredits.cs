/*
 * Once OnActivate is received, Update scrolls the KineticScroll on this object forward by
 * AutoScrollSpeed per second of frame time whenever the left mouse button is up. When the scroll
 * reaches MaxScroll it wraps to zero; for example, a speed of 0.05 and a MaxScroll of 1 loop every
 * 20 seconds. A press that raycasts this object's collider sets a drag flag, which is cleared on
 * release. Until activation, Update never moves the scroll.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/End Game Credits")]
[RequireComponent(typeof(KineticScroll))]
public class EndGameCredits : MonoBehaviour 
{
	bool m_bDragObj = false;
	bool m_bActive = false;
	
	public float AutoScrollSpeed = 0.05f;
	private KineticScroll m_COKineticScroll;
	
	void Awake () 
	{
		m_COKineticScroll = gameObject.GetComponentInChildren<KineticScroll>();
	}
	
	void Update () 
	{
		if(m_bDragObj == true && Input.GetMouseButtonUp(0))
		{
			m_bDragObj = false;
		}

		RaycastHit coHit;
		if(m_bActive == true && Input.GetMouseButtonDown(0) &&
			collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out coHit, Mathf.Infinity))
		{
			m_bDragObj = true;
		}
		
		if(m_bActive == true && Input.GetMouseButton(0) == false)
		{
			m_COKineticScroll.CurrentScroll += AutoScrollSpeed*Time.deltaTime;

			if(m_COKineticScroll.CurrentScroll >= m_COKineticScroll.MaxScroll)
			{
				m_COKineticScroll.CurrentScroll = 0.0f;
			}
		}
	}
	
	void Restart()
	{
		m_COKineticScroll.CurrentScroll = 0.0f;
	}
	
	void OnActivate()
	{
		m_bActive = true;
		
		Restart();
	}
	
	IEnumerator WaitSecs(float secs)
	{
		yield return new WaitForSeconds(secs);
	}
}
