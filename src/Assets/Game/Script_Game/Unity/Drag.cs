/*
 * Keeps a picked-up object under the mouse while the left button is held and sends it
 * "OnDropTower" on release. StartDraging puts the object at a given screen point and records its
 * offset from the cursor. drag then eases that offset away over _MoveTime, so the object slides
 * until it sits OffsetY pixels above the cursor.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/Drag")]
public class Drag : MonoBehaviour
{
	#region variable
	/*pubic*/
	public int		OffsetY;
	public float	_MoveTime = 0.2f;
	
	/*private*/
	private Vector2 m_fDeltaOffset = new Vector2();
	private GameObject m_GODragObject;
	private Vector3 screenSpace;
	private float m_fTimer = 1.0f;
	private int m_nTouchId = -1;
	#endregion
	
	#region update	
	void Update()
	{
		if (m_GODragObject)
		{
			if (Input.GetMouseButton(0))
			{
				drag(m_GODragObject, Input.mousePosition);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				m_GODragObject.SendMessage("OnDropTower", true);
				m_GODragObject = null;
			}
		}
	}
	#endregion
	#region normalne
	private void drag(GameObject PickedObj, Vector3 vTouchPos)
	{
		Vector3 NewTarget, NewScreenSpace;
		if (m_fTimer > 0)
		{
			m_fTimer -= Time.deltaTime / LogicManager.speedUp;
			if (m_fTimer < 0)
			{
				m_fTimer = 0.0f;
			}
			// Goes from 1 to 0. The timer is divided by LogicManager.speedUp, so a speedUp of 2
			// makes the 0.2 s slide last 0.4 s of real time.
			float fTmpTime = m_fTimer / _MoveTime;

			NewTarget = Camera.main.ScreenToWorldPoint(new Vector3(vTouchPos.x - m_fDeltaOffset.x * fTmpTime, vTouchPos.y + OffsetY - m_fDeltaOffset.y * fTmpTime, screenSpace.z));
		}
		else
		{
			NewTarget = Camera.main.ScreenToWorldPoint(new Vector3(vTouchPos.x, vTouchPos.y + OffsetY, screenSpace.z ));
		}

		NewScreenSpace = NewTarget;

		HelperClass.instance.CalcPosY(ref NewScreenSpace);

		PickedObj.transform.position = NewScreenSpace;
	}
	
	public void StartDraging(GameObject newOBJ, Vector2 vScreenPos)
	{
		// An object that is already being dragged is told to KillYourself before the new one
		// replaces it.
		if (m_GODragObject)
		{
			m_GODragObject.SendMessage("KillYourself", SendMessageOptions.DontRequireReceiver);
		}
		m_fDeltaOffset.y = Input.mousePosition.y + OffsetY - vScreenPos.y;
		m_fDeltaOffset.x = Input.mousePosition.x - vScreenPos.x;
		m_GODragObject = newOBJ;
		m_fTimer = _MoveTime;
		m_GODragObject.transform.position = Camera.main.ScreenToWorldPoint( new Vector3(vScreenPos.x, vScreenPos.y, Camera.main.transform.position.y));
		screenSpace = vScreenPos;
	}
	
	public bool IsDragingTower()
	{
		if (m_GODragObject)
		{
			return true;
		}
	
		return false;
	}
	
	#endregion
	
}
